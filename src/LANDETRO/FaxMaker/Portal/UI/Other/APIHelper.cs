using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LANDETRO.Common.WCF.Base;
using LANDETRO.FaxMaker.FMDataContract;
using LANDETRO.FaxMaker.Portal.UI.Models;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    /// <summary>
    /// Calls to the fax server's monitor: the fax lines, the outgoing queue, the SMS devices and
    /// the event log. Each call opens its own client, as WCFClient's do.
    /// </summary>
    public static class APIHelper
    {
        /// <summary>
        /// The lines, or no items when nothing changed since the caller's last sync identifier.
        /// </summary>
        public static MonitorList<FaxLine> GetLines(string lastSyncIdentifier)
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                return client.Client.GetLines(lastSyncIdentifier);
            }
        }

        public static MonitorList<QueuedFaxInfo> GetQueuedFaxes(string lastSyncIdentifier)
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                return client.Client.GetQueuedFaxes(lastSyncIdentifier);
            }
        }

        public static MonitorList<SmsDevice> GetSMSDevices(string lastSyncIdentifier)
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                return client.Client.GetSMSDevices(lastSyncIdentifier);
            }
        }

        public static HttpStatusCode RestartService()
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                return client.Client.RestartService();
            }
        }

        public static HttpStatusCode RestartMtaService()
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                return client.Client.RestartMtaService();
            }
        }

        /// <summary>
        /// One result per line found, the line as the command left it.
        /// </summary>
        public static IDictionary<string, FaxLine> AbortTransmission(string[] lineIds)
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                return client.Client.AbortTransmission(lineIds);
            }
        }

        public static IDictionary<string, FaxLine> InitialiseLine(string[] lineIds)
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                return client.Client.InitialiseLine(lineIds);
            }
        }

        public static IDictionary<string, FaxLine> ToggleDebug(string[] lineIds)
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                return client.Client.ToggleDebug(lineIds);
            }
        }

        /// <summary>
        /// Deletes the faxes from the queue; result holds the server's status code for each fax
        /// (200 deleted, 404 not in the queue). False when the server answered for no fax.
        /// </summary>
        public static bool DeleteQueuedFaxes(string[] faxIds, out DeletedFaxResult[] result)
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                result = client.Client.DeleteQueuedFaxes(faxIds)
                    .Select(x => new DeletedFaxResult { Id = x.Key, Status = (long)x.Value })
                    .ToArray();
                return result.Length > 0;
            }
        }

        /// <summary>
        /// The entries the source wrote to the server's event log, those the filter admits when one
        /// is given.
        /// </summary>
        public static IList<EventLogEntry> GetEventLogEntries(string source, Func<EventLogEntry, bool> filter)
        {
            using (var client = new WCFClient<IFaxMonitor, WindowsClientMessageInspector>())
            {
                var entries = client.Client.GetEventLogEntries(source);
                return filter == null ? entries : entries.Where(filter).ToList();
            }
        }
    }
}
