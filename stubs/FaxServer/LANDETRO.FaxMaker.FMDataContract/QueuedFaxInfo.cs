// Stand-in for the fax server's monitor data contracts: a fax of the outgoing queue as the
// monitor shows it.
using System;
using System.Collections.Generic;

namespace LANDETRO.FaxMaker.FMDataContract
{
    public class QueuedFaxInfo
    {
        public string Id { get; set; }

        /// <summary>
        /// The name of the user who sent it.
        /// </summary>
        public string User { get; set; }

        public List<string> Recipients { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// When the fax was queued.
        /// </summary>
        public DateTime Time { get; set; }
    }
}
