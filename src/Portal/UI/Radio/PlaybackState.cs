/*
 * Carries playback state changes and now-playing stream metadata. RadioStateChangedEventArgs pairs
 * a state with optional detail text, such as a buffering percentage or a retry notice.
 */
using System;
using System.Collections.Concurrent;

namespace Portal.UI.Radio;

public sealed class RadioStateChangedEventArgs : EventArgs
{
    public RadioStateChangedEventArgs(RadioPlaybackState state, string? detail)
    {
        State = state;
        Detail = detail;
    }

    public RadioPlaybackState State { get; }
    public string? Detail { get; }
}

/// <summary>
/// Now-playing metadata for the current stream.
/// </summary>
public sealed class RadioNowPlaying
{
    public string Title { get; init; } = string.Empty;
    public string Artist { get; init; } = string.Empty;
    public string Album { get; init; } = string.Empty;
    public string StationName { get; init; } = string.Empty;
    public string Genre { get; init; } = string.Empty;
    /// <summary>
    /// True when the stream gave a title or an artist, so a caller can fall back to station name
    /// and genre when neither is present.
    /// </summary>
    public bool HasTrackInfo => !string.IsNullOrWhiteSpace(Title) || !string.IsNullOrWhiteSpace(Artist);
}
