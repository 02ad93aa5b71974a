// Stand-in for the fax server's monitor contract; the stand-in server implements it.
using System.Collections.Generic;
using System.Net;

namespace LANDETRO.FaxMaker.FMDataContract
{
    public interface IFaxMonitor
    {
        MonitorList<FaxLine> GetLines(string lastSyncIdentifier);

        MonitorList<QueuedFaxInfo> GetQueuedFaxes(string lastSyncIdentifier);

        MonitorList<SmsDevice> GetSMSDevices(string lastSyncIdentifier);

        HttpStatusCode RestartService();

        HttpStatusCode RestartMtaService();

        /// <summary>
        /// The line commands answer one result per line found, holding the line as the command
        /// left it; an unknown line id has none.
        /// </summary>
        IDictionary<string, FaxLine> AbortTransmission(string[] lineIds);

        IDictionary<string, FaxLine> InitialiseLine(string[] lineIds);

        IDictionary<string, FaxLine> ToggleDebug(string[] lineIds);

        /// <summary>
        /// One status per fax id: OK when it was deleted from the queue, NotFound when the queue
        /// does not hold it.
        /// </summary>
        IDictionary<string, HttpStatusCode> DeleteQueuedFaxes(string[] faxIds);

        IList<EventLogEntry> GetEventLogEntries(string source);
    }
}
