// Stand-in for the fax server's settings library: the report options the portal saves and runs.
using System;
using System.Collections.Generic;
using SchedulingFramework;

namespace LANDETRO.FaxMaker.Settings
{
    public class DateRange
    {
        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }
    }

    public class Scope
    {
        public ScopeType Type { get; set; }

        public DateRange DateRange { get; set; }
    }

    public class ReportFilter
    {
        public Guid ID { get; set; }

        public Guid ReportID { get; set; }

        public int FilterType { get; set; }

        public string FilterValue { get; set; }
    }

    public class DefaultReport
    {
        public Guid ID { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public ReportType ReportType { get; set; }
    }

    public class CustomReport : DefaultReport
    {
        public Guid UserID { get; set; }

        public Scope Scope { get; set; }

        public ReportExportFormat ExportFormat { get; set; }

        public IList<ReportFilter> Filters { get; set; }
    }

    public class ScheduledReport : CustomReport
    {
        public bool Enabled { get; set; }

        public ScheduleDefinition.FrequencyType Frequency { get; set; }

        public DateTime StartDate { get; set; }

        public ScheduledReportEmailAction Action { get; set; }
    }

    public class ScheduledReportEmailAction
    {
        /// <summary>
        /// Comma-separated addresses.
        /// </summary>
        public string EmailTo { get; set; }

        public int CultureID { get; set; }

        public int UICultureID { get; set; }

        public int UtcOffset { get; set; }

        public int TotalRecipients
        {
            get { return string.IsNullOrEmpty(EmailTo) ? 0 : EmailTo.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length; }
        }
    }

    public class ReportsCount
    {
        public int Custom { get; set; }

        public int Scheduled { get; set; }
    }

    /// <summary>
    /// The detail of the fault thrown when a user saves a second report under a name they already use.
    /// </summary>
    public class DuplicateReportNameException : Exception
    {
    }
}
