using System.Collections.ObjectModel;
using Portal.Protocol;

namespace Portal.State;

/// <summary>The titles the character has earned and the one it shows.</summary>
public sealed class TitlesState : ObservableState
{
    private string _activeTitle = string.Empty;
    private string? _activeTitleId;

    public string ActiveTitle { get => _activeTitle; set => Set(ref _activeTitle, value ?? string.Empty); }
    public string? ActiveTitleId { get => _activeTitleId; set => Set(ref _activeTitleId, value); }
    public ObservableCollection<TitleRecord> Titles { get; } = new();
}
