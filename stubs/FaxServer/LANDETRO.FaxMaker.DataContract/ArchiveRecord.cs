// Stand-in fax server: one fax or SMS as the archive keeps it, which the
// stand-in's reports are built from.
using System;
using LANDETRO.FaxMaker.Archiving.DataLayer.Common;

namespace LANDETRO.FaxMaker.DataContract
{
    public class ArchiveRecord
    {
        public DateTime Date { get; set; }

        public bool IsSms { get; set; }

        public string User { get; set; }

        public int Line { get; set; }

        public DirectionType Direction { get; set; }

        public StatusCodeFax Status { get; set; }

        public string BillingCode { get; set; }

        public string Host { get; set; }

        public string Number { get; set; }
    }
}
