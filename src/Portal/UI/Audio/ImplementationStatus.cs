/*
 * Declares a three-value status enum for audio items.
 */
namespace Portal.UI.Audio;

public enum ImplementationStatus
{
    PortalReady,
    WaitingForKeystone,
    UnsupportedMechanic
}
