using System.Windows.Media;

namespace Portal.UI;

/// <summary>
/// One run of same-colored text in a terminal line. Segments are immutable once built.
/// </summary>
public sealed class TerminalSegment
{
    /// <summary>
    /// Never null by default, so renderers can measure or append it without checks.
    /// </summary>
    public string Text { get; init; } = string.Empty;
    public TerminalColor Color { get; init; }
    public bool Bold { get; init; }
    public bool Italic { get; init; }
    public bool Underline { get; init; }
    public bool Strikethrough { get; init; }

    /// <summary>
    /// An explicit foreground brush, for runs whose color is a literal color rather
    /// than a <see cref="TerminalColor"/> category.
    /// </summary>
    public Brush? BrushOverride { get; init; }

    /// <summary>A background brush, when a run set one.</summary>
    public Brush? Background { get; init; }
}
