/*
 * Row data for a listed default report: a string id, a name and a description.
 */
namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    public class DefaultReportListModel
    {
        public string Id { get; set; }

        public string ReportName { get; set; }

        public string ReportDescription { get; set; }
    }
}
