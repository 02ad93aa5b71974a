/*
 * Two shapes of user settings: UserSettingsModel holds form values as strings and integer ids,
 * plus dropdown lists for the view, while UserSettingsResult holds the typed values together with
 * Result's error state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using LANDETRO.FaxMaker.Settings;

namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    public class UserSettingsModel
    {
        public string Signature { get; set; }

        public string Coverpage { get; set; }

        public string Resolution { get; set; } // this is just a description for the logged user
        /// <summary>
        /// Integer id of the selected resolution, kept apart from the Resolution text.
        /// </summary>
        public int ResolutionId { get; set; }

        public string BillingCode { get; set; }

        public bool UseCoverpage { get; set; }

        public IEnumerable<SelectListItem> Resolutions { get; set; }

        public IEnumerable<SelectListItem> ScopeItems { get; set; }

        public IEnumerable<SelectListItem> GroupByItems { get; set; }

        public IEnumerable<SelectListItem> FormatItems { get; set; }

        public int ScopeTypeId { get; set; }

        /// <summary>
        /// Scope dates and the polling interval are held as text here, while UserSettingsResult
        /// holds the polling interval as an int.
        /// </summary>
        public string ScopeDateFrom { get; set; }

        public string ScopeDateTo { get; set; }

        public int GroupById { get; set; }

        public int ExportFormatId { get; set; }

        public string MonitorPollingInSeconds { get; set; }

        /// <summary>
        /// Only the scope, group-by and format lists start empty; Resolutions stays null until it
        /// is assigned.
        /// </summary>
        public UserSettingsModel()
        {
            ScopeItems = Enumerable.Empty<SelectListItem>();
            GroupByItems = Enumerable.Empty<SelectListItem>();
            FormatItems = Enumerable.Empty<SelectListItem>();
        }
    }

    public class UserSettingsResult : Result
    {
        public string Signature { get; set; }

        public string Coverpage { get; set; }

        public FaxResolution Resolution { get; set; }

        public string BillingCode { get; set; }

        public bool UseCoverpage { get; set; }

        public Scope Scope { get; set; }

        public GroupBy GroupBy { get; set; }

        public ReportExportFormat ExportFormat { get; set; }

        public int MonitorPollingInSeconds { get; set; }
    }
}
