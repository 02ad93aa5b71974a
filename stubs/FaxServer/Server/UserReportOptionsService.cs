// Stand-in fax server: the custom and scheduled reports each user saves, in memory by ID.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.WCF.Reporting.ServiceObjects;
using UserCulture = LANDETRO.FaxMaker.WCF.User.ServiceObjects.Culture;

namespace FaxServer
{
    public class UserReportOptionsService : IUserReportOptions
    {
        private readonly Dictionary<Guid, CustomReport> customReports = new Dictionary<Guid, CustomReport>();
        private readonly Dictionary<Guid, ScheduledReport> scheduledReports = new Dictionary<Guid, ScheduledReport>();

        public bool SaveCustomReport(CustomReport report)
        {
            return Save(customReports, report);
        }

        public IDictionary<Guid, bool> DeleteCustomReports(Guid[] reportIDs)
        {
            return Delete(customReports, reportIDs);
        }

        public CustomReport GetCustomReportByID(UserCulture culture, Guid reportID)
        {
            return Get(customReports, reportID);
        }

        public IList<CustomReport> GetAllUserCustomReports(UserCulture culture, Guid userID)
        {
            return OfUser(customReports, userID);
        }

        public bool SaveScheduledReport(UserCulture culture, ScheduledReport report)
        {
            return Save(scheduledReports, report);
        }

        public IDictionary<Guid, bool> DeleteScheduledReports(Guid[] reportIDs)
        {
            return Delete(scheduledReports, reportIDs);
        }

        public ScheduledReport GetScheduledReportByID(UserCulture culture, Guid reportID)
        {
            return Get(scheduledReports, reportID);
        }

        public IList<ScheduledReport> GetAllUserScheduledReports(UserCulture culture, Guid userID)
        {
            return OfUser(scheduledReports, userID);
        }

        public ReportsCount GetReportsCount(Guid userID)
        {
            return new ReportsCount { Custom = OfUser(customReports, userID).Count, Scheduled = OfUser(scheduledReports, userID).Count };
        }

        /// <summary>
        /// Adds the report or replaces the one with its ID; another of the user's reports of the
        /// same kind with the same name (whatever the case) refuses it.
        /// </summary>
        private static bool Save<T>(Dictionary<Guid, T> reports, T report) where T : CustomReport
        {
            lock (reports)
            {
                if (reports.Values.Any(r => r.UserID == report.UserID && r.ID != report.ID && string.Equals(r.DisplayName, report.DisplayName, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new FaultException<DuplicateReportNameException>(new DuplicateReportNameException(), "The user already has a report named " + report.DisplayName + ".");
                }

                reports[report.ID] = report;
                return true;
            }
        }

        private static IDictionary<Guid, bool> Delete<T>(Dictionary<Guid, T> reports, Guid[] reportIDs)
        {
            lock (reports)
            {
                return reportIDs.Distinct().ToDictionary(id => id, id => reports.Remove(id));
            }
        }

        private static T Get<T>(Dictionary<Guid, T> reports, Guid reportID) where T : class
        {
            lock (reports)
            {
                T report;
                return reports.TryGetValue(reportID, out report) ? report : null;
            }
        }

        private static IList<T> OfUser<T>(Dictionary<Guid, T> reports, Guid userID) where T : CustomReport
        {
            lock (reports)
            {
                return reports.Values.Where(r => r.UserID == userID).ToList();
            }
        }
    }
}
