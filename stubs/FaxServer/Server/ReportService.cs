// Stand-in fax server: its reporting service. Reports are built from the server's records of
// faxes and SMS, inside the date range and filters asked for, and handed out in chunks.
using System;
using System.Collections.Generic;
using System.Linq;
using LANDETRO.FaxMaker.Archiving.DataLayer.Common;
using LANDETRO.FaxMaker.DataContract;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.WCF.Reporting.ServiceObjects;
using SettingsHelper = LANDETRO.FaxMaker.Settings.Helper;

namespace FaxServer
{
    public class ReportService : IReportService
    {
        /// <summary>
        /// The reports being downloaded, by the caller's session id, until their last chunk is out.
        /// </summary>
        private readonly Dictionary<Guid, byte[]> reports = new Dictionary<Guid, byte[]>();

        public byte[] GetPartialReport(Culture culture, string reportName, ReportType reportType, ReportExportFormat exportFormat, DateRange periodDates, IList<ReportFilter> reportFilters, Guid sessionId, int chunkSize, int byteIndex, out bool isFinished)
        {
            byte[] report;
            lock (reports)
            {
                if (!reports.TryGetValue(sessionId, out report))
                {
                    report = CreateReport(reportName, reportType, exportFormat, periodDates, reportFilters);
                    reports[sessionId] = report;
                }

                isFinished = byteIndex + chunkSize >= report.Length;
                if (isFinished)
                {
                    reports.Remove(sessionId);
                }
            }

            int length = Math.Max(0, Math.Min(chunkSize, report.Length - byteIndex));
            var chunk = new byte[length];
            Array.Copy(report, byteIndex, chunk, 0, length);
            return chunk;
        }

        /// <summary>
        /// Writes the mail, with the report attached, into the outbox folder.
        /// </summary>
        public void SendUsageEmail(Culture culture, string emailTo, string reportName, ReportType reportType, DateRange periodDates, IList<ReportFilter> reportFilters, byte[] attachment, ReportExportFormat exportFormat)
        {
            const string boundary = "report-attachment";
            string attachmentName = SettingsHelper.GetAttachmentName(exportFormat, reportName);
            string mail = string.Join("\r\n",
                "To: " + emailTo,
                "Subject: " + reportName,
                "MIME-Version: 1.0",
                "Content-Type: multipart/mixed; boundary=\"" + boundary + "\"",
                "",
                "--" + boundary,
                "Content-Type: text/plain; charset=utf-8",
                "",
                string.Format("The report {0} from {1} to {2} is attached.", reportName, Format(periodDates.DateFrom), Format(periodDates.DateTo)),
                "--" + boundary,
                "Content-Type: application/octet-stream; name=\"" + attachmentName + "\"",
                "Content-Transfer-Encoding: base64",
                "Content-Disposition: attachment; filename=\"" + attachmentName + "\"",
                "",
                Convert.ToBase64String(attachment, Base64FormattingOptions.InsertLineBreaks),
                "--" + boundary + "--",
                "");
            Store.WriteMail(mail, ".eml");
        }

        private static byte[] CreateReport(string reportName, ReportType reportType, ReportExportFormat exportFormat, DateRange periodDates, IList<ReportFilter> reportFilters)
        {
            bool sms = reportType.IsSMSUsage() || reportType == ReportType.SMSSummaryReport;
            DateTime from = periodDates == null || periodDates.DateFrom == null ? DateTime.MinValue : periodDates.DateFrom.Value;
            DateTime to = periodDates == null || periodDates.DateTo == null ? DateTime.MaxValue : periodDates.DateTo.Value;
            List<IGrouping<int, ReportFilter>> filters = (reportFilters ?? new List<ReportFilter>()).GroupBy(f => f.FilterType).ToList();
            List<ArchiveRecord> records = Records()
                .Where(r => r.IsSms == sms && r.Date >= from && r.Date <= to)
                .Where(r => filters.All(f => f.Any(filter => Matches(r, (FilterType)f.Key, filter.FilterValue))))
                .OrderBy(r => r.Date)
                .ToList();

            var rows = new List<string[]>();
            string groupName;
            Func<ArchiveRecord, string> group = GetGrouping(reportType, out groupName);
            if (group != null)
            {
                rows.Add(new[] { groupName, "Total", "Successful", "Failed" });
                rows.AddRange(records.GroupBy(group).OrderBy(g => g.Key).Select(g => new[]
                {
                    g.Key, g.Count().ToString(), g.Count(r => r.Status == StatusCodeFax.Success).ToString(), g.Count(r => r.Status != StatusCodeFax.Success).ToString()
                }));
            }
            else if (sms)
            {
                rows.Add(new[] { "Date", "Status", "Sender", "Number", "Host" });
                rows.AddRange(records.Select(r => new[] { Format(r.Date), r.Status.ToString(), r.User, r.Number, r.Host }));
            }
            else
            {
                rows.Add(new[] { "Date", "Direction", "Status", "User", "Line", "Number", "Billing code", "Host" });
                rows.AddRange(records.OrderBy(r => reportType.IsDetailedFaxLine() ? r.Line : 0).Select(r => new[]
                {
                    Format(r.Date), r.Direction.ToString(), r.Status.ToString(), r.User, r.Line.ToString(), r.Number, r.BillingCode, r.Host
                }));
            }

            string title = string.Format("{0} ({1} - {2})", reportName, Format(periodDates == null ? null : periodDates.DateFrom), Format(periodDates == null ? null : periodDates.DateTo));
            return ReportFile.Write(exportFormat, reportName, title, rows);
        }

        /// <summary>
        /// The seeded records and, one a recipient, the faxes in the queue and the SMS in the log.
        /// </summary>
        private static IEnumerable<ArchiveRecord> Records()
        {
            Store store = Store.Current;
            lock (store)
            {
                return store.Records
                    .Concat(store.Queue.SelectMany(fax => fax.Recipients.Select(number => Sent(store, fax.User, fax.Time, number, false, fax.BillingCode))))
                    .Concat(store.SmsLog.SelectMany(sms => sms.Recipients.Select(number => Sent(store, sms.User, sms.Time, number, true, null))))
                    .ToList();
            }
        }

        /// <summary>
        /// A fax or SMS that a user sent through the portal and the server accepted.
        /// </summary>
        private static ArchiveRecord Sent(Store store, string userName, DateTime time, string number, bool sms, string billingCode)
        {
            User user = store.FindUser(userName);
            return new ArchiveRecord { Date = time, IsSms = sms, User = user == null ? userName : user.Email, Direction = DirectionType.Outbound, Status = StatusCodeFax.Success, BillingCode = billingCode, Number = number };
        }

        private static bool Matches(ArchiveRecord record, FilterType type, string value)
        {
            value = (value ?? string.Empty).Trim();
            switch (type)
            {
                case FilterType.BillingCode: return string.Equals(record.BillingCode, value, StringComparison.OrdinalIgnoreCase);
                case FilterType.User:
                case FilterType.Sender: return string.Equals(record.User, value, StringComparison.OrdinalIgnoreCase);
                case FilterType.Line: return record.Line.ToString() == value;
                case FilterType.HostName: return string.Equals(record.Host, value, StringComparison.OrdinalIgnoreCase);
                case FilterType.Status:
                case FilterType.SMSStatus: return ((int)record.Status).ToString() == value;
                case FilterType.Direction: return ((int)record.Direction).ToString() == value;
                default: return true;
            }
        }

        /// <summary>
        /// What a summary report counts by; null for a report that lists each record.
        /// </summary>
        private static Func<ArchiveRecord, string> GetGrouping(ReportType reportType, out string name)
        {
            switch (reportType)
            {
                case ReportType.FaxUsageDaySummary:
                case ReportType.DetailedFaxLineDaySummary:
                case ReportType.GraphicalLineUsageDaySummary:
                case ReportType.SMSUsageDaySummary:
                    name = "Day";
                    return r => r.Date.ToString("yyyy-MM-dd");
                case ReportType.FaxUsageWeekSummary:
                case ReportType.DetailedFaxLineWeekSummary:
                case ReportType.GraphicalLineUsageWeekSummary:
                case ReportType.SMSUsageWeekSummary:
                    name = "Week from";
                    return r => r.Date.Date.AddDays(-(((int)r.Date.DayOfWeek + 6) % 7)).ToString("yyyy-MM-dd");
                case ReportType.FaxUsageSenderSummary:
                case ReportType.DetailedFaxLineSenderSummary:
                case ReportType.GraphicalLineUsageSenderSummary:
                case ReportType.SMSUsageSenderSummary:
                    name = "User";
                    return r => r.User;
                case ReportType.TSIDReport:
                case ReportType.DetailedFaxLineLineSummary:
                case ReportType.GraphicalLineUsage:
                    name = "Line";
                    return r => r.Line.ToString();
                case ReportType.FaxPerformance:
                case ReportType.SMSUsageStatusSummary:
                    name = "Status";
                    return r => r.Status.ToString();
                default:
                    name = null;
                    return null;
            }
        }

        private static string Format(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("yyyy-MM-dd HH:mm") : string.Empty;
        }
    }
}
