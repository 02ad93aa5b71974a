// Stand-in fax server: its monitor. It shows the store's fax lines, outgoing queue and SMS devices,
// runs the line and service commands on them, and writes each change to the event log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LANDETRO.FaxMaker.FMDataContract;

namespace FaxServer
{
    public class MonitorService : IFaxMonitor
    {
        public MonitorList<FaxLine> GetLines(string lastSyncIdentifier)
        {
            return List(lastSyncIdentifier, () => Store.Current.Lines.ToArray());
        }

        public MonitorList<QueuedFaxInfo> GetQueuedFaxes(string lastSyncIdentifier)
        {
            return List(lastSyncIdentifier, () => Store.Current.Queue
                .Select(f => new QueuedFaxInfo { Id = f.Id, User = f.User, Recipients = f.Recipients, Subject = f.Subject, Time = f.Time })
                .ToArray());
        }

        public MonitorList<SmsDevice> GetSMSDevices(string lastSyncIdentifier)
        {
            return List(lastSyncIdentifier, () => Store.Current.SmsDevices.ToArray());
        }

        /// <summary>
        /// Restarting the fax service ends every transmission: each line starts idle again.
        /// </summary>
        public HttpStatusCode RestartService()
        {
            lock (Store.Current)
            {
                foreach (FaxLine line in Store.Current.Lines)
                {
                    SetIdle(line);
                }
                Store.Current.WriteEvent("The fax service restarted.");
                return HttpStatusCode.OK;
            }
        }

        public HttpStatusCode RestartMtaService()
        {
            lock (Store.Current)
            {
                Store.Current.WriteEvent("The mail transfer service restarted.");
                return HttpStatusCode.OK;
            }
        }

        /// <summary>
        /// Ends what a sending or receiving line transmits.
        /// </summary>
        public IDictionary<string, FaxLine> AbortTransmission(string[] lineIds)
        {
            return RunOnLines(lineIds, line =>
            {
                if (line.State != LineState.Idle)
                {
                    Store.Current.WriteEvent("{0}: the transmission of the fax {1} was aborted.", line.Name, line.Fax);
                    SetIdle(line);
                }
            });
        }

        public IDictionary<string, FaxLine> InitialiseLine(string[] lineIds)
        {
            return RunOnLines(lineIds, line =>
            {
                SetIdle(line);
                Store.Current.WriteEvent("{0} was initialised.", line.Name);
            });
        }

        public IDictionary<string, FaxLine> ToggleDebug(string[] lineIds)
        {
            return RunOnLines(lineIds, line =>
            {
                line.Debug = !line.Debug;
                Store.Current.WriteEvent("{0}: debug logging {1}.", line.Name, line.Debug ? "on" : "off");
            });
        }

        public IDictionary<string, HttpStatusCode> DeleteQueuedFaxes(string[] faxIds)
        {
            lock (Store.Current)
            {
                var result = new Dictionary<string, HttpStatusCode>();
                foreach (string id in (faxIds ?? new string[0]).Distinct())
                {
                    bool deleted = Store.Current.Queue.RemoveAll(f => f.Id == id) > 0;
                    if (deleted)
                    {
                        Store.Current.WriteEvent("The fax {0} was deleted from the queue.", id);
                    }
                    result[id] = deleted ? HttpStatusCode.OK : HttpStatusCode.NotFound;
                }
                return result;
            }
        }

        public IList<EventLogEntry> GetEventLogEntries(string source)
        {
            lock (Store.Current)
            {
                return Store.Current.EventLog.Where(e => e.Source == source).ToList();
            }
        }

        /// <summary>
        /// The items, unless the caller's sync identifier is the store's: then nothing changed.
        /// </summary>
        private static MonitorList<T> List<T>(string lastSyncIdentifier, Func<T[]> items)
        {
            lock (Store.Current)
            {
                string sync = Store.Current.SyncIdentifier;
                return new MonitorList<T> { SyncIdentifier = sync, Items = sync == lastSyncIdentifier ? null : items() };
            }
        }

        private static IDictionary<string, FaxLine> RunOnLines(string[] lineIds, Action<FaxLine> command)
        {
            lock (Store.Current)
            {
                var result = new Dictionary<string, FaxLine>();
                foreach (FaxLine line in Store.Current.Lines.Where(l => lineIds != null && lineIds.Contains(l.Id)))
                {
                    command(line);
                    result[line.Id] = line;
                }
                return result;
            }
        }

        private static void SetIdle(FaxLine line)
        {
            line.State = LineState.Idle;
            line.Fax = null;
        }
    }
}
