// Stand-in fax server: its reporting service.
using System;
using System.Collections.Generic;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.WCF.Reporting.ServiceObjects;

namespace FaxServer
{
    public class ReportService : IReportService
    {
        public byte[] GetPartialReport(Culture culture, string reportName, ReportType reportType, ReportExportFormat exportFormat, DateRange periodDates, IList<ReportFilter> reportFilters, Guid sessionId, int chunkSize, int byteIndex, out bool isFinished)
        {
            throw new NotImplementedException();
        }

        public void SendUsageEmail(Culture culture, string emailTo, string reportName, ReportType reportType, DateRange periodDates, IList<ReportFilter> reportFilters, byte[] attachment, ReportExportFormat exportFormat)
        {
            throw new NotImplementedException();
        }
    }
}
