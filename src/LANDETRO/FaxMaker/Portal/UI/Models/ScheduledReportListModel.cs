/*
 * Display row for a scheduled report; schedule, scope and frequency are already strings, and only
 * a count of recipients is kept.
 */
namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    public class ScheduledReportListModel
    {
        public string Id { get; set; }

        public string ReportName { get; set; }

        public string ReportDescription { get; set; }

        public string Scheduled { get; set; }

        public string ScopeType { get; set; }

        public string Frequency { get; set; }

        public int TotalRecipients { get; set; }
    }
}
