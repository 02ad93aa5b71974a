// Stand-in for the fax server's settings library: report scopes, file names and report families.
using System;
using System.Linq;

namespace LANDETRO.FaxMaker.Settings
{
    public static class Helper
    {
        /// <summary>
        /// The dates a scope covers, from the start of its first day to the end of today (or of
        /// yesterday); a selected range is given back as chosen.
        /// </summary>
        public static DateRange GetScopeDateRange(Scope scope)
        {
            if (scope.Type == ScopeType.SelectedDateRange)
            {
                return scope.DateRange;
            }

            DateTime today = DateTime.Today;
            DateTime from;
            switch (scope.Type)
            {
                case ScopeType.Today: from = today; break;
                case ScopeType.Yesterday: from = today.AddDays(-1); today = from; break;
                case ScopeType.Last7Days: from = today.AddDays(-7); break;
                case ScopeType.Last10Days: from = today.AddDays(-10); break;
                case ScopeType.Last20Days: from = today.AddDays(-20); break;
                case ScopeType.Last30Days: from = today.AddDays(-30); break;
                case ScopeType.Last60Days: from = today.AddDays(-60); break;
                case ScopeType.ThisMonth: from = today.AddDays(1 - today.Day); break;
                case ScopeType.Last3Months: from = today.AddMonths(-3); break;
                case ScopeType.Last6Months: from = today.AddMonths(-6); break;
                case ScopeType.Last12Months: from = today.AddMonths(-12); break;
                default: throw new ArgumentOutOfRangeException("scope", scope.Type, "Unknown scope type.");
            }

            return new DateRange { DateFrom = from, DateTo = today.AddDays(1).AddSeconds(-1) };
        }

        public static string GetFilename(ReportExportFormat format, string name)
        {
            return name + GetExtension(format);
        }

        public static string GetAttachmentName(ReportExportFormat format, string reportName)
        {
            return string.Join("_", reportName.Split(System.IO.Path.GetInvalidFileNameChars())) + GetExtension(format);
        }

        public static bool IsFaxUsage(this ReportType type)
        {
            return Is(type, ReportType.FaxUsage, ReportType.FaxUsageDaySummary, ReportType.FaxUsageWeekSummary, ReportType.FaxUsageSenderSummary);
        }

        public static bool IsFaxLineUsage(this ReportType type)
        {
            return type == ReportType.TSIDReport;
        }

        public static bool IsFaxArchive(this ReportType type)
        {
            return type == ReportType.FaxReport;
        }

        public static bool IsFaxStatus(this ReportType type)
        {
            return type == ReportType.FaxPerformance;
        }

        public static bool IsDetailedFaxLine(this ReportType type)
        {
            return Is(type, ReportType.DetailedFaxLine, ReportType.DetailedFaxLineDaySummary, ReportType.DetailedFaxLineWeekSummary, ReportType.DetailedFaxLineSenderSummary, ReportType.DetailedFaxLineLineSummary);
        }

        public static bool IsGraphicalLineUsage(this ReportType type)
        {
            return Is(type, ReportType.GraphicalLineUsage, ReportType.GraphicalLineUsageDaySummary, ReportType.GraphicalLineUsageWeekSummary, ReportType.GraphicalLineUsageSenderSummary);
        }

        public static bool IsSMSUsage(this ReportType type)
        {
            return Is(type, ReportType.SMSUsage, ReportType.SMSUsageDaySummary, ReportType.SMSUsageWeekSummary, ReportType.SMSUsageSenderSummary, ReportType.SMSUsageStatusSummary);
        }

        private static bool Is(ReportType type, params ReportType[] family)
        {
            return family.Contains(type);
        }

        private static string GetExtension(ReportExportFormat format)
        {
            switch (format)
            {
                case ReportExportFormat.Excel: return ".xls";
                case ReportExportFormat.CSV: return ".csv";
                case ReportExportFormat.CSVGZip: return ".zip";
                default: return ".pdf";
            }
        }
    }
}
