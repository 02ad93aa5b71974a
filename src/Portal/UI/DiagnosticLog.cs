/*
 * Declares diagnostic category and severity enums; severity runs from Info up to Critical.
 */
namespace Portal.UI;

public enum DiagnosticCategory
{
    Connection, Authentication, Protocol, UI, Audio, Artwork, Update, System
}

public enum DiagnosticSeverity
{
    Info, Warning, Error, Critical
}
