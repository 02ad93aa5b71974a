/*
 * Builds the select lists, report filters and view models that the portal's reporting and settings
 * pages show, and translates between a base report type, a chosen grouping and the summary report
 * type that grouping runs. Each list builder follows the same pattern: add a fixed, ordered set of
 * options, mark one selected, and on any exception log it and return the single-item "None" list
 * from GetDefaultDropDownList. GetUserSettings feeds stored user values into those builders so
 * that each dropdown opens on the saved choice. GetMappedGroupBy, GetMappedReportType and
 * GetReportType all read the same table from GetReportTypeGroupByMappings, so a change to that
 * table changes all three lookups together. Other members read the current request's context
 * (cookies, URL routing, the session user) and need an active request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Web;
using System.Web.Mvc;
using LANDETRO.Common.Logging;
using LANDETRO.FaxMaker.Portal.UI.Localization;
using LANDETRO.FaxMaker.Portal.UI.Models;
using Filter = LANDETRO.FaxMaker.Portal.UI.Models.Filter;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.UserManagement;
using LANDETRO.FaxMaker.Utilities.Extensions;
using FrequencyType = SchedulingFramework.ScheduleDefinition.FrequencyType;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    public static class Helper
    {
        #region Public

        /// <summary>
        /// Picks the Daily option out of the full frequency list by comparing its Value with the
        /// Daily string value, and returns null when no option matches.
        /// </summary>
        public static SelectListItem GetDefaultFrequency()
        {
            return GetFrequencyItems().FirstOrDefault(x => x.Value == FrequencyType.Daily.GetStringValue());
        }

        /// <summary>
        /// An empty itemsToInclude means every scope is offered. Otherwise only the listed scopes
        /// appear, and they keep this method's fixed order rather than the order of the arguments,
        /// so (Last7Days, Today) still lists Today first. Duplicates add nothing. A null array
        /// makes Any() throw, and the catch then returns the "None" list.
        /// </summary>
        public static IEnumerable<SelectListItem> GetScopeItems(string selectedValue = null, params ScopeType[] itemsToInclude)
        {
            try
            {
                var list = new DropDownList();

                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Today))
                { list.Add((int) ScopeType.Today, ReportingStrings.ScopeType_Today, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Yesterday))
                { list.Add((int) ScopeType.Yesterday, ReportingStrings.ScopeType_Yesterday, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Last7Days))
                { list.Add((int) ScopeType.Last7Days, ReportingStrings.ScopeType_Last7Days, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Last10Days))
                { list.Add((int) ScopeType.Last10Days, ReportingStrings.ScopeType_Last10Days, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Last20Days))
                { list.Add((int) ScopeType.Last20Days, ReportingStrings.ScopeType_Last20Days, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Last30Days))
                { list.Add((int) ScopeType.Last30Days, ReportingStrings.ScopeType_Last30Days, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Last60Days))
                { list.Add((int) ScopeType.Last60Days, ReportingStrings.ScopeType_Last60Days, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.ThisMonth))
                { list.Add((int) ScopeType.ThisMonth, ReportingStrings.ScopeType_ThisMonth, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Last3Months))
                { list.Add((int) ScopeType.Last3Months, ReportingStrings.ScopeType_Last3Months, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Last6Months))
                { list.Add((int) ScopeType.Last6Months, ReportingStrings.ScopeType_Last6Months, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.Last12Months))
                { list.Add((int) ScopeType.Last12Months, ReportingStrings.ScopeType_Last12Months, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ScopeType.SelectedDateRange))
                { list.Add((int) ScopeType.SelectedDateRange, ReportingStrings.ScopeType_Custom, false); }

                // Selection is applied only after every option is added, so the saved value can
                // match whichever option it names.
                list.SetSelectedItem(selectedValue);

                return list.Items;
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a view always gets a list to render.
                Logger.Instance.Error(ex);

                return GetDefaultDropDownList();
            }
        }

        /// <summary>
        /// Picks the groupings each report family supports. Fax status adds Status and detailed fax
        /// line adds Line on top of All, Day, Week and User. Any other report type gets an empty
        /// list, not the "None" fallback.
        /// </summary>
        public static IEnumerable<SelectListItem> GetGroupByItems(ReportType reportType, string selectedValue)
        {
            if (reportType.IsFaxUsage() || reportType.IsSMSUsage())
            { return GetGroupByItems(selectedValue, new[] {GroupBy.All, GroupBy.Day, GroupBy.Week, GroupBy.User}); }

            if (reportType.IsFaxStatus())
            { return GetGroupByItems(selectedValue, new[] {GroupBy.All, GroupBy.Day, GroupBy.Week, GroupBy.User, GroupBy.Status}); }

            if (reportType.IsDetailedFaxLine())
            { return GetGroupByItems(selectedValue, new[] {GroupBy.All, GroupBy.Day, GroupBy.Week, GroupBy.User, GroupBy.Line}); }

            return Enumerable.Empty<SelectListItem>();
        }

        /// <summary>
        /// Uses the same include rule as GetScopeItems. An empty array offers all six groupings in
        /// the order All, Day, Week, User, Line, Status, whatever order the caller passes them in.
        /// </summary>
        public static IEnumerable<SelectListItem> GetGroupByItems(string selectedValue = null, params GroupBy[] itemsToInclude)
        {
            try
            {
                var list = new DropDownList();

                if (!itemsToInclude.Any() || itemsToInclude.Contains(GroupBy.All))
                { list.Add((int) GroupBy.All, ReportingStrings.drpGroupByAll, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(GroupBy.Day))
                { list.Add((int) GroupBy.Day, ReportingStrings.drpGroupByDay, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(GroupBy.Week))
                { list.Add((int) GroupBy.Week, ReportingStrings.drpGroupByWeek, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(GroupBy.User))
                { list.Add((int) GroupBy.User, ReportingStrings.drpGroupByUser, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(GroupBy.Line))
                { list.Add((int) GroupBy.Line, ReportingStrings.drpGroupByLine, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(GroupBy.Status))
                { list.Add((int) GroupBy.Status, ReportingStrings.drpGroupByStatus, false); }

                list.SetSelectedItem(selectedValue);

                return list.Items;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);

                return GetDefaultDropDownList();
            }
        }

        /// <summary>
        /// Only SMSSummaryReport offers the CSV formats. Every other report type, including one not
        /// matched anywhere else, gets PDF and XLS.
        /// </summary>
        public static IEnumerable<SelectListItem> GetExportFormatItems(ReportType reportType, string selectedValue = null)
        {
            if (reportType == ReportType.SMSSummaryReport)
            { return GetExportFormatItems(selectedValue, new[] {ReportExportFormat.CSV, ReportExportFormat.CSVGZip}); }

            return GetExportFormatItems(selectedValue, new[] {ReportExportFormat.Pdf, ReportExportFormat.Excel});
        }

        /// <summary>
        /// The option texts are fixed literals and are not taken from a resource file, so they read
        /// the same in every UI culture.
        /// </summary>
        public static IEnumerable<SelectListItem> GetExportFormatItems(string selectedValue = null, params ReportExportFormat[] itemsToInclude)
        {
            try
            {
                var list = new DropDownList();

                if (!itemsToInclude.Any() || itemsToInclude.Contains(ReportExportFormat.Pdf))
                { list.Add((int) ReportExportFormat.Pdf, "PDF", false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ReportExportFormat.Excel))
                { list.Add((int) ReportExportFormat.Excel, "XLS", false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ReportExportFormat.CSV))
                { list.Add((int) ReportExportFormat.CSV, "CSV", false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(ReportExportFormat.CSVGZip))
                { list.Add((int) ReportExportFormat.CSVGZip, "CSV (Compressed)", false); }

                list.SetSelectedItem(selectedValue);

                return list.Items;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);

                return GetDefaultDropDownList();
            }
        }

        /// <summary>
        /// With no filter array the list offers High and then Normal; the option text comes from
        /// WebClientStrings rather than ReportingStrings.
        /// </summary>
        public static IEnumerable<SelectListItem> GetResolutionItems(string selectedValue = null, params FaxResolution[] itemsToInclude)
        {
            try
            {
                var list = new DropDownList();

                if (!itemsToInclude.Any() || itemsToInclude.Contains(FaxResolution.High))
                { list.Add((int) FaxResolution.High, WebClientStrings.drpResolutionHigh, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(FaxResolution.Normal))
                { list.Add((int) FaxResolution.Normal, WebClientStrings.drpResolutionNormal, false); }

                list.SetSelectedItem(selectedValue);

                return list.Items;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);

                return GetDefaultDropDownList();
            }
        }

        /// <summary>
        /// Offers one-time, daily, weekly and monthly schedules. GetDefaultFrequency relies on this
        /// list containing Daily when it is called with no arguments.
        /// </summary>
        public static IEnumerable<SelectListItem> GetFrequencyItems(string selectedValue = null, params FrequencyType[] itemsToInclude)
        {
            try
            {
                var list = new DropDownList();

                if (!itemsToInclude.Any() || itemsToInclude.Contains(FrequencyType.OneTime))
                { list.Add((int) FrequencyType.OneTime, ReportingStrings.lblScheduleOnce, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(FrequencyType.Daily))
                { list.Add((int) FrequencyType.Daily, ReportingStrings.lblScheduleDaily, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(FrequencyType.Weekly))
                { list.Add((int) FrequencyType.Weekly, ReportingStrings.lblScheduleWeekly, false); }
                if (!itemsToInclude.Any() || itemsToInclude.Contains(FrequencyType.Monthly))
                { list.Add((int) FrequencyType.Monthly, ReportingStrings.lblScheduleMonthly, false); }

                list.SetSelectedItem(selectedValue);

                return list.Items;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);

                return GetDefaultDropDownList();
            }
        }

        /// <summary>
        /// Every filter is built first, and the report type then decides which of them are
        /// returned. The catch-all filter with key -1 always comes first. A report type that falls
        /// in none of the three branches gets only that catch-all.
        /// </summary>
        public static IEnumerable<Filter> GetFilterItems(ReportType reportType)
        {
            try
            {
                var filters = new List<Filter>();
                // -1 is outside the FilterType casts used below, so the catch-all keeps a key of
                // its own.
                var noFilter = GetFilter(-1, ReportingStrings.drpReportForAll, Filter.ControlType.Textbox, null);
                var billingCodeFilter = GetFilter((int) FilterType.BillingCode, ReportingStrings.drpReportForBillingCode, Filter.ControlType.Textbox, null);
                var userFilter = GetFilter((int) FilterType.User, ReportingStrings.drpReportForUserEmail, Filter.ControlType.Textbox, null);
                var lineFilter = GetFilter((int) FilterType.Line, ReportingStrings.drpReportForFaxLine, Filter.ControlType.Textbox, null);
                var hostNameFilter = GetFilter((int) FilterType.HostName, ReportingStrings.drpReportForHostName, Filter.ControlType.Textbox, null);

                var values = new List<SelectListItem>
                {
                    new SelectListItem {Value = ((int) FilterStatus.Success).ToString(), Text = ReportingStrings.lblStatusSuccess, Selected = true},
                    new SelectListItem {Value = ((int) FilterStatus.Failed).ToString(), Text = ReportingStrings.lblStatusFailed, Selected = false}
                };
                var statusFilter = GetFilter((int) FilterType.Status, ReportingStrings.drpReportForStatus, Filter.ControlType.Dropdown, values);

                // values is given a new list here rather than being cleared, because statusFilter
                // still holds the previous list; clearing it would empty the status dropdown.
                values = new List<SelectListItem>
                {
                    new SelectListItem {Value = ((int) FilterDirection.Inbound).ToString(), Text = ReportingStrings._DirectionInbound, Selected = true},
                    new SelectListItem {Value = ((int) FilterDirection.Outbound).ToString(), Text = ReportingStrings._DirectionOutbound, Selected = false}
                };
                var directionFilter = GetFilter((int) FilterType.Direction, ReportingStrings.drpReportForDirection, Filter.ControlType.Dropdown, values);

                // The sender filter shares the user-email label with userFilter but carries its
                // own FilterType key, so the two can be told apart when a request comes back.
                var senderFilter = GetFilter((int) FilterType.Sender, ReportingStrings.drpReportForUserEmail, Filter.ControlType.Textbox, null);

                // The SMS status options repeat the fax status options, Success selected first, in
                // a separate list so that neither filter's options change with the other's.
                values = new List<SelectListItem>
                {
                    new SelectListItem {Value = ((int) FilterStatus.Success).ToString(), Text = ReportingStrings.lblStatusSuccess, Selected = true},
                    new SelectListItem {Value = ((int) FilterStatus.Failed).ToString(), Text = ReportingStrings.lblStatusFailed, Selected = false}
                };
                var smsStatusFilter = GetFilter((int) FilterType.SMSStatus, ReportingStrings.drpReportForStatus, Filter.ControlType.Dropdown, values);

                filters.Add(noFilter);
                // The branches are checked in this order, so a report type that passes both
                // IsFaxOrGraphicalLineUsage and IsFaxStatus gets the status filter and not the
                // direction filter.
                if (IsFaxOrGraphicalLineUsage(reportType))
                {
                    filters.Add(billingCodeFilter);
                    filters.Add(userFilter);
                    filters.Add(lineFilter);
                    filters.Add(hostNameFilter);
                    filters.Add(statusFilter);
                }
                else if (reportType.IsFaxStatus())
                {
                    filters.Add(billingCodeFilter);
                    filters.Add(userFilter);
                    filters.Add(lineFilter);
                    filters.Add(hostNameFilter);
                    filters.Add(directionFilter);
                }
                else if (reportType.IsSMSUsage())
                {
                    filters.Add(senderFilter);
                    filters.Add(smsStatusFilter);
                }

                return filters;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);

                // The fallback is one catch-all textbox filter with key -1, labeled from
                // GlobalStrings.
                return new List<Filter> {GetFilter(-1, GlobalStrings.drpNoValue, Filter.ControlType.Textbox, null)};
            }
        }

        /// <summary>
        /// True when the report type passes any of the five usage, line or archive predicates
        /// below. It picks the filter set that ends with the status dropdown.
        /// </summary>
        private static bool IsFaxOrGraphicalLineUsage(ReportType reportType)
        {
            if (reportType.IsFaxUsage()) return true;
            if (reportType.IsFaxLineUsage()) return true;
            if (reportType.IsFaxArchive()) return true;
            if (reportType.IsDetailedFaxLine()) return true;
            if (reportType.IsGraphicalLineUsage()) return true;

            return false;
        }

        /// <summary>
        /// Loads the stored settings for userId through WCFClient and turns them into a model whose
        /// dropdowns are already set to the saved values. With no stored settings it falls back to
        /// Normal resolution, the last seven days, no grouping, PDF export, a one-second polling
        /// interval and the cover page turned on.
        /// </summary>
        public static UserSettingsModel GetUserSettings(string userId)
        {
            var userSettings = WCFClient.GetUserSettings(userId);

            string signature = null;
            string coverpage = null;
            bool useCoverpage = true;
            string billingCode = null;
            string scopeDateFrom = string.Empty;
            string scopeDateTo = string.Empty;
            var pollingSeconds = 0;

            FaxResolution resolution;
            ScopeType scopeType;
            GroupBy groupBy;
            ReportExportFormat format;

            if (userSettings != null)
            {
                signature = userSettings.Signature;
                coverpage = userSettings.Coverpage;
                resolution = userSettings.Resolution;
                billingCode = userSettings.BillingCode;
                // Only an explicit false turns the cover page off. Any other value keeps it on,
                // which matches the default for a user with no stored settings.
                useCoverpage = (userSettings.UseCoverpage != false);

                scopeType = userSettings.ReportsScope.Type;
                // Dates are kept only for a selected date range. Every other scope leaves both strings
                // empty, and the view then relies on the scope type alone.
                scopeDateFrom = userSettings.ReportsScope.Type == ScopeType.SelectedDateRange ? userSettings.ReportsScope.DateRange.DateFrom.Value.ToShortDateString() : string.Empty;
                // ToShortDateString formats the date in the current thread culture, so the string
                // sent to the view follows that culture.
                scopeDateTo = userSettings.ReportsScope.Type == ScopeType.SelectedDateRange ? userSettings.ReportsScope.DateRange.DateTo.Value.ToShortDateString() : string.Empty;
                groupBy = userSettings.ReportsGroupBy;
                format = userSettings.ReportsExport;
                pollingSeconds = userSettings.MonitorPollingInSeconds;
            }
            else
            {
                resolution = FaxResolution.Normal;
                scopeType = ScopeType.Last7Days;
                groupBy = GroupBy.All;
                format = ReportExportFormat.Pdf;
                pollingSeconds = 1;
            }

            var model = new UserSettingsModel();

            // The saved values are passed as strings to match each option's Value. The group-by
            // and format lists are limited to the choices that fit every report, so the settings
            // page never offers Line, Status or CSV.
            model.ScopeItems = GetScopeItems(scopeType.GetStringValue());
            model.GroupByItems = GetGroupByItems(groupBy.GetStringValue(), new[] {GroupBy.All, GroupBy.Day, GroupBy.Week, GroupBy.User});
            model.FormatItems = GetExportFormatItems(format.GetStringValue(), new[] {ReportExportFormat.Pdf, ReportExportFormat.Excel});
            model.Resolutions = GetResolutionItems(resolution.GetStringValue());
            model.Signature = signature;
            model.Coverpage = coverpage;
            model.BillingCode = billingCode;
            model.UseCoverpage = useCoverpage;
            model.ScopeDateFrom = scopeDateFrom;
            model.ScopeDateTo = scopeDateTo;
            // The polling interval goes to the model as text, for example 1 becomes "1".
            model.MonitorPollingInSeconds = pollingSeconds.ToString();

            // The numeric ids sit next to the select lists so that the view can bind the saved
            // choice directly as well as through the list selection.
            model.ScopeTypeId = (int) scopeType;
            model.ScopeDateFrom = scopeDateFrom;
            model.ScopeDateTo = scopeDateTo;
            model.GroupById = (int) groupBy;
            model.ExportFormatId = (int) format;

            return model;
        }

        /// <summary>
        /// Copies the eight update and notification options from the configuration returned by
        /// WCFClient into the view model, one property for one property.
        /// </summary>
        public static UpdatesConfigurationModel GetUpdateSettingsModel()
        {
            var config = WCFClient.GetUpdateSettings(true);

            return new UpdatesConfigurationModel
            {
                Updates = config.Updates,
                AutoUpdates = config.AutoUpdates,
                InstallMajorUpdates = config.InstallMajorUpdates,
                NewUpdatesNotifications = config.NewUpdatesNotifications,
                NotificationRecipients = config.NotificationRecipients,
                NotifyAdministrators = config.NotifyAdministrators,
                Occurrence = config.Occurrence,
                UpdatesInstalledNotifications = config.UpdatesInstalledNotifications
            };
        }
        #endregion

        #region Private

        /// <summary>
        /// Reverse lookup by the report type that actually runs. FaxUsageWeekSummary gives Week and
        /// plain FaxUsage gives All. A type with no row in the table, such as FaxStatus, gives
        /// None. Each actual report type appears in only one row, so the first match is the only
        /// match.
        /// </summary>
        public static GroupBy GetMappedGroupBy(ReportType reportType)
        {
            var mappings = GetReportTypeGroupByMappings();
            var reportTypeGroupBy = mappings.Where(x => x.ActualReportType == reportType).ToList();

            if (reportTypeGroupBy.Count > 0) return reportTypeGroupBy.FirstOrDefault().GroupBy;

            return GroupBy.None;
        }

        /// <summary>
        /// Forward lookup by base type and grouping. (DetailedFaxLine, Line) gives
        /// DetailedFaxLineLineSummary. A pair with no row, such as (FaxUsage, Status), returns the
        /// base type unchanged, so the caller still gets a report it can run.
        /// </summary>
        public static ReportType GetMappedReportType(ReportType reportType, GroupBy groupBy)
        {
            var mappings = GetReportTypeGroupByMappings();
            var reportTypeGroupBy = mappings.Where(x => x.ReportType == reportType && x.GroupBy == groupBy).ToList();

            if (reportTypeGroupBy.Count > 0) return reportTypeGroupBy.FirstOrDefault().ActualReportType;

            return reportType;
        }

        /// <summary>
        /// Maps a summary type back to its base type. For example, SMSUsageStatusSummary gives
        /// SMSUsage. Unmapped types come back as they are, so for any row in the table
        /// GetReportType(GetMappedReportType(r, g)) returns r.
        /// </summary>
        public static ReportType GetReportType(ReportType reportType)
        {
            var mappings = GetReportTypeGroupByMappings();
            var reportTypeGroupBy = mappings.Where(x => x.ActualReportType == reportType).ToList();

            if (reportTypeGroupBy.Count > 0) return reportTypeGroupBy.FirstOrDefault().ReportType;

            return reportType;
        }

        /// <summary>
        /// Sends the user to the first page their permissions allow, checked in this order: client
        /// pages, then reporting, then line monitoring. A user holding both client and monitor
        /// permissions therefore lands on Client. A missing session user, or one with none of these
        /// permissions, gets the Home Error action with the message passed as a route value.
        /// </summary>
        public static string GetUserDefaultHomePageUrl()
        {
            // The UrlHelper is built from HttpContext.Current, so this method needs a request in
            // progress.
            var url = new UrlHelper(HttpContext.Current.Request.RequestContext);

            var user = SessionHelper.AuthenticatedUser;
            if (user != null)
            {
                if (user.IsAnyRole(FMPermissions.ClientUsage, FMPermissions.ClientDetails)) return url.Action("Index", "Client");
                if (user.IsAnyRole(FMPermissions.Archive, FMPermissions.Scheduling)) return url.Action("Index", "Reporting");
                if (user.IsInRole(FMPermissions.Monitor)) return url.Action("Lines", "Monitor");
            }

            return url.Action("Error", "Home", new {error = "The current user has no access to the FaxMaker portal."});
        }

        /// <summary>
        /// Reads the offset from the request's "UtcOffset" cookie. For example, a cookie value of
        /// "-120" gives -120. A missing cookie or a value that is not an integer, such as "abc",
        /// gives 0 and no error.
        /// </summary>
        public static int UtcOffset
        {
            get
            {
                int offset;
                var cookie = HttpContext.Current.Request.Cookies["UtcOffset"];

                if (cookie == null || !int.TryParse(cookie.Value, out offset))
                { return 0; }

                return offset;
            }
        }

        /// <summary>
        /// Looks up keyName among the ReportingStrings resources for the current UI culture.
        /// ResourceManager returns null for an unknown key, and a new manager is created on every
        /// call.
        /// </summary>
        public static string GetReportingResourceString(string keyName)
        {
            var resourceManager = new ResourceManager(typeof(ReportingStrings));

            return resourceManager.GetString(keyName);
        }

        private static Filter GetFilter(int filterKey, string displayName, Filter.ControlType type, IList<SelectListItem> values)
        {
            var filter = new Filter
            {
                FilterKey = filterKey,
                FilterDisplayName = displayName,
                ValuesType = type,
                Values = values
            };

            return filter;
        }

        /// <summary>
        /// Builds a new list on every call, so callers cannot change a table that other calls
        /// share. Each row is (base report type, report type actually run, grouping). The rows
        /// whose two report types are equal stand for the All grouping.
        /// </summary>
        private static List<ReportTypeGroupBy> GetReportTypeGroupByMappings()
        {
            return new List<ReportTypeGroupBy>
            {
                new ReportTypeGroupBy(ReportType.FaxUsage, ReportType.FaxUsage, GroupBy.All),
                new ReportTypeGroupBy(ReportType.FaxUsage, ReportType.FaxUsageDaySummary, GroupBy.Day),
                new ReportTypeGroupBy(ReportType.FaxUsage, ReportType.FaxUsageWeekSummary, GroupBy.Week),
                new ReportTypeGroupBy(ReportType.FaxUsage, ReportType.FaxUsageSenderSummary, GroupBy.User),
                new ReportTypeGroupBy(ReportType.GraphicalLineUsage, ReportType.GraphicalLineUsage, GroupBy.All),
                new ReportTypeGroupBy(ReportType.GraphicalLineUsage, ReportType.GraphicalLineUsageDaySummary, GroupBy.Day),
                new ReportTypeGroupBy(ReportType.GraphicalLineUsage, ReportType.GraphicalLineUsageWeekSummary, GroupBy.Week),
                new ReportTypeGroupBy(ReportType.GraphicalLineUsage, ReportType.GraphicalLineUsageSenderSummary, GroupBy.User),
                new ReportTypeGroupBy(ReportType.DetailedFaxLine, ReportType.DetailedFaxLine, GroupBy.All),
                new ReportTypeGroupBy(ReportType.DetailedFaxLine, ReportType.DetailedFaxLineDaySummary, GroupBy.Day),
                new ReportTypeGroupBy(ReportType.DetailedFaxLine, ReportType.DetailedFaxLineWeekSummary, GroupBy.Week),
                new ReportTypeGroupBy(ReportType.DetailedFaxLine, ReportType.DetailedFaxLineSenderSummary, GroupBy.User),
                new ReportTypeGroupBy(ReportType.DetailedFaxLine, ReportType.DetailedFaxLineLineSummary, GroupBy.Line),
                new ReportTypeGroupBy(ReportType.SMSUsage, ReportType.SMSUsage, GroupBy.All),
                new ReportTypeGroupBy(ReportType.SMSUsage, ReportType.SMSUsageDaySummary, GroupBy.Day),
                new ReportTypeGroupBy(ReportType.SMSUsage, ReportType.SMSUsageWeekSummary, GroupBy.Week),
                new ReportTypeGroupBy(ReportType.SMSUsage, ReportType.SMSUsageSenderSummary, GroupBy.User),
                new ReportTypeGroupBy(ReportType.SMSUsage, ReportType.SMSUsageStatusSummary, GroupBy.Status)
            };
        }

        #endregion

        #region Internal classes

        /// <summary>
        /// An immutable row of the mapping table. Its private setters mean the values given to the
        /// constructor are the only values a row ever holds.
        /// </summary>
        private class ReportTypeGroupBy
        {
            public ReportTypeGroupBy(ReportType reportType, ReportType actualReportType, GroupBy groupBy)
            {
                ReportType = reportType;
                ActualReportType = actualReportType;
                GroupBy = groupBy;
            }

            public ReportType ReportType { get; private set; }
            public ReportType ActualReportType { get; private set; }
            public GroupBy GroupBy { get; private set; }
        }

        /// <summary>
        /// The fallback returned by every list builder after an exception: one selected "None" item
        /// with an empty value.
        /// </summary>
        private static IEnumerable<SelectListItem> GetDefaultDropDownList()
        {
            var list = new DropDownList();
            list.Add(string.Empty, "None", true);

            return list.Items;
        }

        #endregion
    }
}
