/*
 * Enumerates radio playback states; Stopped is the zero value and so the default.
 */
namespace Portal.UI.Radio;

public enum RadioPlaybackState
{
    Stopped,
    Connecting,
    Buffering,
    Playing,
    Paused,
    Error
}
