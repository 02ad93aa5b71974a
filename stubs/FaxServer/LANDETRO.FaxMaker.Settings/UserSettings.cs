// Stand-in for the fax server's settings library: what a user keeps between sessions. A new
// one holds the defaults the portal shows for a user without settings.
namespace LANDETRO.FaxMaker.Settings
{
    public class UserSettings
    {
        public UserSettings()
        {
            Resolution = FaxResolution.Normal;
            ReportsScope = new Scope { Type = ScopeType.Last7Days };
            ReportsGroupBy = GroupBy.All;
            ReportsExport = ReportExportFormat.Pdf;
            MonitorPollingInSeconds = 1;
        }

        public string ObjectId { get; set; }

        public string Language { get; set; }

        public string Signature { get; set; }

        public string Coverpage { get; set; }

        public FaxResolution Resolution { get; set; }

        public string BillingCode { get; set; }

        public bool? UseCoverpage { get; set; }

        public Scope ReportsScope { get; set; }

        public GroupBy ReportsGroupBy { get; set; }

        public ReportExportFormat ReportsExport { get; set; }

        public int MonitorPollingInSeconds { get; set; }
    }
}
