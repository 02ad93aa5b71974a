// Stand-in for the fax server's reporting service contracts: the reports each user saves; the
// stand-in server implements it.
using System;
using System.Collections.Generic;
using LANDETRO.FaxMaker.Settings;
using UserCulture = LANDETRO.FaxMaker.WCF.User.ServiceObjects.Culture;

namespace LANDETRO.FaxMaker.WCF.Reporting.ServiceObjects
{
    public interface IUserReportOptions
    {
        /// <summary>
        /// Adds or replaces the report by its ID; a name the user already gives another report
        /// throws FaultException&lt;DuplicateReportNameException&gt;.
        /// </summary>
        bool SaveCustomReport(CustomReport report);

        IDictionary<Guid, bool> DeleteCustomReports(Guid[] reportIDs);

        CustomReport GetCustomReportByID(UserCulture culture, Guid reportID);

        IList<CustomReport> GetAllUserCustomReports(UserCulture culture, Guid userID);

        bool SaveScheduledReport(UserCulture culture, ScheduledReport report);

        IDictionary<Guid, bool> DeleteScheduledReports(Guid[] reportIDs);

        ScheduledReport GetScheduledReportByID(UserCulture culture, Guid reportID);

        IList<ScheduledReport> GetAllUserScheduledReports(UserCulture culture, Guid userID);

        ReportsCount GetReportsCount(Guid userID);
    }
}
