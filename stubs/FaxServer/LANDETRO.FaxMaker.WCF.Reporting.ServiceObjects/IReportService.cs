// Stand-in for the fax server's reporting service contract; the stand-in server implements it.
using System;
using System.Collections.Generic;
using LANDETRO.FaxMaker.Settings;

namespace LANDETRO.FaxMaker.WCF.Reporting.ServiceObjects
{
    public interface IReportService
    {
        /// <summary>
        /// The part of the report from byteIndex, at most chunkSize bytes; isFinished tells whether
        /// it is the last. Calls with the same session id read the same generated report.
        /// </summary>
        byte[] GetPartialReport(Culture culture, string reportName, ReportType reportType, ReportExportFormat exportFormat, DateRange periodDates, IList<ReportFilter> reportFilters, Guid sessionId, int chunkSize, int byteIndex, out bool isFinished);

        void SendUsageEmail(Culture culture, string emailTo, string reportName, ReportType reportType, DateRange periodDates, IList<ReportFilter> reportFilters, byte[] attachment, ReportExportFormat exportFormat);
    }
}
