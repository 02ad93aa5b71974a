/*
 * View models for the reporting pages. ReportModel holds the option lists that populate the report
 * form's dropdowns together with the values the user picked, and Filter describes one selectable
 * report filter and how its input control is drawn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    /// <summary>
    /// One filter option offered on a report form.
    /// </summary>
    public class Filter
    {
        public int FilterKey { get; set; }

        public string FilterDisplayName { get; set; }

        /// <summary>
        /// Decides whether the filter is rendered as a free-text box or a dropdown built from
        /// Values.
        /// </summary>
        public ControlType ValuesType { get; set; }

        public IEnumerable<SelectListItem> Values { get; set; }

        /// <summary>
        /// Specifies the way the UI control is rendered.
        /// </summary>
        public enum ControlType
        {
            Textbox = 0,
            Dropdown = 1
        }
    }

    public class ReportModel
    {
        public string Id { get; set; }

        public string ReportName { get; set; }

        public string ReportDescription { get; set; }

        #region DROP DOWN ITEMS
        public IEnumerable<SelectListItem> ScopeItems { get; set; }

        public IEnumerable<SelectListItem> GroupByItems { get; set; }

        public IEnumerable<SelectListItem> FormatItems { get; set; }

        public IEnumerable<Filter> FilterItems { get; set; }

        public IEnumerable<SelectListItem> FrequencyItems { get; set; }

        #endregion DROP DOWN ITEMS

        /// <summary>
        /// The chosen options are bound back as numeric ids, alongside the lists that were offered.
        /// </summary>
        public int ScopeTypeId { get; set; }

        /// <summary>
        /// The scope dates travel as raw strings and are parsed later.
        /// </summary>
        public string ScopeDateFrom { get; set; }

        public string ScopeDateTo { get; set; }

        public IList<ReportFilterModel> SelectedFilters { get; set; }

        public int GroupById { get; set; }

        public int ExportFormatId { get; set; }

        public string Recipients { get; set; }

        public int FrequencyId { get; set; }

        public string ScheduledTime { get; set; }

        public string ScheduledDate { get; set; }

        public string SendNowRecipients { get; set; }

        public int ReportTypeId { get; set; }

        /// <summary>
        /// Every collection starts out empty rather than null, so views can enumerate them without
        /// null checks. SelectedFilters is a List so that filters can be added to it.
        /// </summary>
        public ReportModel()
        {
            ScopeItems = Enumerable.Empty<SelectListItem>();
            GroupByItems = Enumerable.Empty<SelectListItem>();
            FormatItems = Enumerable.Empty<SelectListItem>();
            FilterItems = Enumerable.Empty<Filter>();
            FrequencyItems = Enumerable.Empty<SelectListItem>();
            SelectedFilters = new List<ReportFilterModel>();
        }
    }
}
