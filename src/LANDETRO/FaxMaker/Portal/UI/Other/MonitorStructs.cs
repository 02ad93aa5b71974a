using System.Collections.Generic;
using LANDETRO.FaxMaker.FMDataContract;
using LANDETRO.FaxMaker.Portal.UI.Models;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    /// <summary>
    /// List of commands related to the Monitor
    /// </summary>
    public enum MonitorCommands
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is never a valid command and an unset
        /// value can be told apart.
        /// </summary>
        LineRestart = 1,
        LineAbort,
        LineInitialise,
        FaxesDelete,
        MtaRestart,
        LineToggleDebug
    }

    /// <summary>
    /// List of results related to asynchronous requests in the Monitor
    /// </summary>
    public enum MonitorResult
    {
        /// <summary>
        /// Failure codes for monitor requests; 0 is LinesNotRetrieved, so a default-initialized
        /// value reads as that failure rather than success.
        /// </summary>
        LinesNotRetrieved = 0,
        ServerNotRestarted,
        AbortFaxFailed,
        InitialiseLineFailed,
        ToggleDebugFailed,
        QueuedFaxesNotRetrieved,
        QueuedFaxNotRetrieved,
        DeleteFaxesFailed,
        MtaNotRestarted,
        SMSNotRetrieved,
        NotificationsNotRetrieved,
        NotificationNotRetrieved
    }

    public enum UpdateSettingsResult
    {
        /// <summary>
        /// The only member, so any value of this type is this failure.
        /// </summary>
        SettingsNotRetrieved = 0
    }
}
