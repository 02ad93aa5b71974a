using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Portal.State;

/// <summary>
/// Base of the state objects the windows bind to: a property raises PropertyChanged only when its
/// value actually changes.
/// </summary>
public abstract class ObservableState : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected bool Set<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    protected void OnPropertyChanged(string? propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
