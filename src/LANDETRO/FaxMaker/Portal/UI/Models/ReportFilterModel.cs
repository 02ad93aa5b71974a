/*
 * One report filter, linked to its report by ReportId; FilterKey is always an int, while
 * FilterKeyValue may be absent.
 */
namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    public class ReportFilterModel
    {
        public string Id { get; set; }

        public string ReportId { get; set; }

        public int FilterKey { get; set; }

        public string FilterText { get; set; }

        public string FilterValue { get; set; }

        public int? FilterKeyValue { get; set; }
    }
}
