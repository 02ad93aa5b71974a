using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Portal.UI;

/// <summary>
/// One of the character's allocatable stats as the server last reported it. The owner updates
/// Value and Cap from each stats snapshot, and every row wrapping the stat reads them through.
/// </summary>
public sealed class AllocatableStatViewModel : INotifyPropertyChanged
{
    private int _value;
    private int _cap;

    public AllocatableStatViewModel(string statId, string name)
    {
        StatId = statId;
        Name = name;
    }

    public string StatId { get; }
    public string Name { get; }

    public int Value
    {
        get => _value;
        internal set
        {
            if (_value == value) return;
            _value = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsCapped));
        }
    }

    public int Cap
    {
        get => _cap;
        internal set
        {
            if (_cap == value) return;
            _cap = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsCapped));
        }
    }

    public bool IsCapped => _value >= _cap;

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
