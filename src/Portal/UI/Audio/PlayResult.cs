/*
 * Lists the outcomes a play request can report, from Started to Failed.
 */
namespace Portal.UI.Audio;

public enum PlayResult
{
    Started,
    Disabled,
    MissingAsset,
    OnCooldown,
    DuplicateSuppressed,
    ContextBlocked,
    VoiceLimitReached,
    Failed
}
