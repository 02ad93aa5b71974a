// Stand-in for the fax server's settings library: the enums the portal uses. Values that the
// portal's drop-downs offer are non-zero, since the portal treats 0 as "nothing chosen".
namespace LANDETRO.FaxMaker.Settings
{
    /// <summary>
    /// The legacy names of the default reports (GlobalReport, FaxLines, LineUsage, SMSReport) carry
    /// the numbers of the report families they open, so a default report maps to its groupings.
    /// </summary>
    public enum ReportType
    {
        FaxUsage = 1,
        GlobalReport = 1,
        FaxUsageDaySummary = 2,
        FaxUsageWeekSummary = 3,
        FaxUsageSenderSummary = 4,
        TSIDReport = 5,
        FaxReport = 6,
        FaxPerformance = 7,
        DetailedFaxLine = 8,
        FaxLines = 8,
        DetailedFaxLineDaySummary = 9,
        DetailedFaxLineWeekSummary = 10,
        DetailedFaxLineSenderSummary = 11,
        DetailedFaxLineLineSummary = 12,
        GraphicalLineUsage = 13,
        LineUsage = 13,
        GraphicalLineUsageDaySummary = 14,
        GraphicalLineUsageWeekSummary = 15,
        GraphicalLineUsageSenderSummary = 16,
        SMSUsage = 17,
        SMSReport = 17,
        SMSUsageDaySummary = 18,
        SMSUsageWeekSummary = 19,
        SMSUsageSenderSummary = 20,
        SMSUsageStatusSummary = 21,
        SMSSummaryReport = 22
    }

    public enum ReportExportFormat
    {
        Pdf = 1,
        Excel = 2,
        CSV = 3,
        CSVGZip = 4
    }

    public enum GroupBy
    {
        None = 0,
        All = 1,
        Day = 2,
        Week = 3,
        User = 4,
        Line = 5,
        Status = 6
    }

    public enum ScopeType
    {
        Today = 1,
        Yesterday = 2,
        Last7Days = 3,
        Last10Days = 4,
        Last20Days = 5,
        Last30Days = 6,
        Last60Days = 7,
        ThisMonth = 8,
        Last3Months = 9,
        Last6Months = 10,
        Last12Months = 11,
        SelectedDateRange = 12
    }

    public enum FaxResolution
    {
        Normal = 1,
        High = 2
    }

    /// <summary>
    /// Line, Status, Direction and SMSStatus carry the numbers of the archive's FilterKey.
    /// </summary>
    public enum FilterType
    {
        BillingCode = 1,
        User = 2,
        Line = 3,
        HostName = 4,
        Status = 5,
        Direction = 6,
        Sender = 7,
        SMSStatus = 8
    }

    /// <summary>
    /// The numbers of the archive's StatusCodeFax.
    /// </summary>
    public enum FilterStatus
    {
        Success = 1,
        Failed = 2
    }

    /// <summary>
    /// The numbers of the archive's DirectionType.
    /// </summary>
    public enum FilterDirection
    {
        Inbound = 1,
        Outbound = 2
    }

    public enum UpdateClassification
    {
        MajorUpgrade = 1,
        Update = 2
    }
}
