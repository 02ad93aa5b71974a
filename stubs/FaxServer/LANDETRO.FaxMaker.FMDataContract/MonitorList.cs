// Stand-in for the fax server's monitor data contracts: what the monitor answers to a caller that
// gives the sync identifier of its last answer.
namespace LANDETRO.FaxMaker.FMDataContract
{
    public class MonitorList<T>
    {
        /// <summary>
        /// Identifies the monitor's data as it is now; the caller hands it back on its next call.
        /// </summary>
        public string SyncIdentifier { get; set; }

        /// <summary>
        /// The items; null when nothing changed since the caller's sync identifier.
        /// </summary>
        public T[] Items { get; set; }
    }
}
