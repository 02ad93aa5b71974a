// Stand-in for the fax server's monitor data contracts: an entry of the server's event log.
using System;

namespace LANDETRO.FaxMaker.FMDataContract
{
    public class EventLogEntry
    {
        /// <summary>
        /// The entry's number: 1 for the first entry, one more for each entry after it.
        /// </summary>
        public int Index { get; set; }

        public string Source { get; set; }

        public DateTime Time { get; set; }

        public string Message { get; set; }
    }
}
