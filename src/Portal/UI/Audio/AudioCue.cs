namespace Portal.UI.Audio;

/// <summary>
/// One registered sound: its key, the file under Assets/Audio, and how the engine may play it.
/// A MaxConcurrent of zero or less means no per-cue limit.
/// </summary>
public sealed record AudioCue(
    string CueKey,
    string DisplayName,
    AudioCategory Category,
    string RelativeAssetPath,
    bool IsLooping,
    int Priority,
    double CooldownSeconds,
    int MaxConcurrent,
    double Volume,
    bool AllowDuplicate,
    bool BypassContext,
    bool PlayWhenUnfocused,
    ImplementationStatus Status);

/// <summary>How a cue is registered: played once, or looped until stopped.</summary>
public enum AudioCuePlaybackMode
{
    OneShot,
    ContinuousLoop
}
