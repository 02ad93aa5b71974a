/*
 * Holds one help topic's text fields, set only at initialization, plus a flag for whether the
 * topic is available.
 */
namespace Portal.UI;

public sealed class HelpEntry
{
    public string Topic { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    public string Body { get; init; } = string.Empty;
    public string Commands { get; init; } = string.Empty;
    public bool IsAvailable { get; init; } = true;
    public string AvailabilityNote { get; init; } = string.Empty;
    public string Keywords { get; init; } = string.Empty;

    /// <summary>
    /// Joins all text fields with spaces and lowercases them, recomputing the string on each read.
    /// </summary>
    public string SearchText => (Topic + " " + Title + " " + Body + " " + Commands + " " + AvailabilityNote + " " + Keywords).ToLowerInvariant();
}
