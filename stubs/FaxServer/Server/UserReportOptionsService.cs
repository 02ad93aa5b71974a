// Stand-in fax server: the custom and scheduled reports each user saves.
using System;
using System.Collections.Generic;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.WCF.Reporting.ServiceObjects;
using UserCulture = LANDETRO.FaxMaker.WCF.User.ServiceObjects.Culture;

namespace FaxServer
{
    public class UserReportOptionsService : IUserReportOptions
    {
        public bool SaveCustomReport(CustomReport report)
        {
            throw new NotImplementedException();
        }

        public IDictionary<Guid, bool> DeleteCustomReports(Guid[] reportIDs)
        {
            throw new NotImplementedException();
        }

        public CustomReport GetCustomReportByID(UserCulture culture, Guid reportID)
        {
            throw new NotImplementedException();
        }

        public IList<CustomReport> GetAllUserCustomReports(UserCulture culture, Guid userID)
        {
            throw new NotImplementedException();
        }

        public bool SaveScheduledReport(UserCulture culture, ScheduledReport report)
        {
            throw new NotImplementedException();
        }

        public IDictionary<Guid, bool> DeleteScheduledReports(Guid[] reportIDs)
        {
            throw new NotImplementedException();
        }

        public ScheduledReport GetScheduledReportByID(UserCulture culture, Guid reportID)
        {
            throw new NotImplementedException();
        }

        public IList<ScheduledReport> GetAllUserScheduledReports(UserCulture culture, Guid userID)
        {
            throw new NotImplementedException();
        }

        public ReportsCount GetReportsCount(Guid userID)
        {
            throw new NotImplementedException();
        }
    }
}
