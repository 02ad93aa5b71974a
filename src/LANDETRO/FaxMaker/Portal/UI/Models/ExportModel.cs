/*
 * Export request: an optional date range and a report category, with the error message and
 * validity inherited from Result.
 */
using System;

namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    public class ExportModel : Result 
    {
        public DateTime? DateFrom { get; set; }
        
        public DateTime? DateTo { get; set; }

        public Settings.ReportType Category { get; set; }
    }
}
