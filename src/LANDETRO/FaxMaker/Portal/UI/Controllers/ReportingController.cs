/*
 * Serves the reporting pages: it lists the built-in fax and SMS reports and the signed-in user's
 * saved custom and scheduled reports, fills an edit form for each, and generates, saves,
 * schedules, emails and deletes reports through WCFClient. Posted forms go through
 * ValidateReportGeneralSettings, plus ValidateReportScheduleSettings for schedules or
 * ValidateReportSendNowSettings for immediate email, which turn raw ReportModel fields into a
 * typed scope, filters, report type and export format. On-demand generation writes the report
 * bytes to the upload directory under a random GUID name and returns that name in JSON. The
 * browser then calls DownloadReport, which serves the file and deletes it. Default reports are
 * built in code with fixed GUIDs, so their ids are the same on every request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Web.Mvc;

using LANDETRO.FaxMaker.Archiving.DataLayer.Common;
using LANDETRO.FaxMaker.Portal.UI;
using LANDETRO.FaxMaker.Portal.UI.Localization;
using LANDETRO.FaxMaker.Portal.UI.Models;
using LANDETRO.FaxMaker.Portal.UI.Other;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.UserManagement;
using LANDETRO.FaxMaker.Utilities;
using LANDETRO.FaxMaker.Utilities.Extensions;
using SchedulingFramework.Interfaces;
using FrequencyType = SchedulingFramework.ScheduleDefinition.FrequencyType;
using Helper = LANDETRO.FaxMaker.Portal.UI.Other.Helper;
using SettingsHelper = LANDETRO.FaxMaker.Settings.Helper;
using ConfigManager = LANDETRO.FaxMaker.Portal.UI.Other.ConfigManager;
using Filter = LANDETRO.FaxMaker.Portal.UI.Models.Filter;

namespace LANDETRO.FaxMaker.Portal.UI.Controllers
{
    /// <summary>
    /// Every action in this controller is gated by FMPermissionsAuthorize with the ArchiveAccess
    /// and ViewReporting permissions.
    /// </summary>
    [FMPermissionsAuthorize(FMPermissions.ArchiveAccess, FMPermissions.ViewReporting)]
    public class ReportingController : BaseController
    {
        #region Fields

        /// <summary>
        /// Lead time in minutes added to the client's current time. It prefills the schedule time
        /// in the forms and sets the earliest start accepted for a new schedule. Example: at 14:07
        /// client time the form suggests 14:09.
        /// </summary>
        private const int minScheduleMinutes = 2;
        /// <summary>
        /// 24-hour hour:minute pattern. Schedule times are written into the forms in this format
        /// and read back with DateTime.TryParse in ValidateReportScheduleSettings.
        /// </summary>
        private const string timeFormat = "HH:mm";

        #endregion

        #region Controller Methods

        /// <summary>
        /// Shows every default report, fax first and SMS after, along with an export panel whose
        /// dates come from the user's saved scope.
        /// </summary>
        public ActionResult Index()
        {
            ActionResult res;
            try
            {
                DateRange exportDateRange = GetExportDateRange();
                ViewBag.ExportTitle = ReportingStrings.lblExportData;
                ViewBag.ExportText = ReportingStrings.lblDumpAllToCSV;
                ViewBag.ExportDateFrom = exportDateRange.DateFrom.Value.ToShortDateString();
                ViewBag.ExportDateTo = exportDateRange.DateTo.Value.ToShortDateString();

                ViewBag.SidebarMenuItemId = "sidebarMenuAllReports";

                IList<DefaultReport> reports = GetDefaultReports();
                IList<DefaultReportListModel> model = ConvertDefaultReportToModel(reports);
                // AJAX requests get the partial view without the layout; normal requests get the
                // full page. Both use the same model.
                res = Request.IsAjaxRequest() ? (ActionResult)PartialView("DefaultReports", model) : View("DefaultReports", model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                // On any failure the exception is logged and the DefaultReports view renders
                // without a model.
                res = View("DefaultReports");
            }

            return res;
        }

        /// <summary>
        /// Same flow as Index, but it lists only the fax reports, uses fax-specific export labels
        /// and sends a different sidebar menu id through ViewBag. It renders the same
        /// DefaultReports view.
        /// </summary>
        public ActionResult DefaultFaxReports()
        {
            ActionResult res;
            try
            {
                DateRange exportDateRange = GetExportDateRange();
                ViewBag.ExportTitle = ReportingStrings.lblExportFaxData;
                ViewBag.ExportText = ReportingStrings.lblDumpFaxToCSV;
                ViewBag.ExportDateFrom = exportDateRange.DateFrom.Value.ToShortDateString();
                ViewBag.ExportDateTo = exportDateRange.DateTo.Value.ToShortDateString();

                ViewBag.SidebarMenuItemId = "sidebarMenuFaxReports";

                IList<DefaultReport> reports = GetDefaultFaxReports();
                IList<DefaultReportListModel> model = ConvertDefaultReportToModel(reports);
                res = Request.IsAjaxRequest() ? (ActionResult)PartialView("DefaultReports", model) : View("DefaultReports", model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = View();
            }

            return res;
        }

        /// <summary>
        /// Same flow as Index, restricted to the SMS report, with SMS export labels and the SMS
        /// sidebar menu id.
        /// </summary>
        public ActionResult DefaultSmsReports()
        {
            ActionResult res;
            try
            {
                DateRange exportDateRange = GetExportDateRange();
                ViewBag.ExportTitle = ReportingStrings.lblExportSMSData;
                ViewBag.ExportText = ReportingStrings.lblDumpSmsToCSV;
                ViewBag.ExportDateFrom = exportDateRange.DateFrom.Value.ToShortDateString();
                ViewBag.ExportDateTo = exportDateRange.DateTo.Value.ToShortDateString();

                ViewBag.SidebarMenuItemId = "sidebarMenuSMSReports";

                IList<DefaultReport> reports = GetDefaultSMSReports();
                IList<DefaultReportListModel> model = ConvertDefaultReportToModel(reports);
                res = Request.IsAjaxRequest() ? (ActionResult)PartialView("DefaultReports", model) : View("DefaultReports", model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = View();
            }

            return res;
        }

        /// <summary>
        /// Builds the edit form for one built-in report. Name, description and type come from the
        /// list defined in code. Scope, group-by and export format are prefilled from the user's
        /// saved settings. An id that is not a GUID returns a JSON failure instead of a view.
        /// </summary>
        public ActionResult DefaultReportInfo(string reportId)
        {
            ActionResult res;
            try
            {
                Guid reportIdGuid;
                if (!Guid.TryParse(reportId, out reportIdGuid))
                {
                    return GetJson(false, ReportingStrings.Invalid_ReportId);
                }

                // Searches the combined fax and SMS lists, which are rebuilt on each call.
                DefaultReport report = GetDefaultReportsById(reportIdGuid);
                UserSettingsModel settingsModel = Helper.GetUserSettings(SessionHelper.AuthenticatedUser.FMIdentity.Guid);
                var model = new ReportModel();
                model.Id = reportId;
                model.ReportName = report.DisplayName;
                model.ReportDescription = report.Description;
                model.ReportTypeId = (int) report.ReportType;
                model.ScopeItems = settingsModel.ScopeItems;
                model.ScopeDateFrom = settingsModel.ScopeDateFrom;
                model.ScopeDateTo = settingsModel.ScopeDateTo;
                // Suggests the client's current time plus minScheduleMinutes, without seconds. If
                // the form is submitted in the same minute, this value passes the lead-time check
                // in ValidateReportScheduleSettings.
                model.ScheduledTime = DateTime.UtcNow.ToClientTime().AddMinutes(minScheduleMinutes).ToString(timeFormat);
                model.FilterItems = Helper.GetFilterItems(report.ReportType);
                model.GroupByItems = Helper.GetGroupByItems(report.ReportType, settingsModel.GroupById.ToString());
                model.FormatItems = Helper.GetExportFormatItems(report.ReportType, settingsModel.ExportFormatId.ToString());
                model.FrequencyItems = Helper.GetFrequencyItems(Helper.GetDefaultFrequency().Value);
                res = Request.IsAjaxRequest() ? (ActionResult)PartialView("_DefaultReportItem", model) : View("_DefaultReportItem", model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = View("_DefaultReportItem");
            }

            return res;
        }

        /// <summary>
        /// Lists the signed-in user's saved custom reports, sorted by display name, as id, name and
        /// description rows.
        /// </summary>
        public ActionResult CustomReports()
        {
            ActionResult res;
            try
            {
                var model = new List<CustomReportListModel>();
                IList<CustomReport> reports = WCFClient.GetAllUserCustomReports(SessionHelper.AuthenticatedUser.UserId);
                reports = reports.OrderBy(x => x.DisplayName).ToList();
                foreach (CustomReport report in reports)
                {
                    var listModel = new CustomReportListModel();
                    listModel.Id = report.ID.ToString();
                    listModel.ReportName = report.DisplayName;
                    listModel.ReportDescription = report.Description;

                    model.Add(listModel);
                }

                res = Request.IsAjaxRequest() ? (ActionResult) PartialView(model) : View(model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = View();
            }

            return res;
        }

        /// <summary>
        /// Builds the edit form for a saved custom report. Unlike the default-report form, scope,
        /// dates, group-by and export format come from the stored report rather than from user
        /// settings. The stored type was built from both the type and group-by selections via
        /// GetMappedReportType, so GetReportType and GetMappedGroupBy read each selection back out
        /// of it.
        /// </summary>
        public ActionResult CustomReportInfo(string reportId)
        {
            ActionResult res;
            try
            {
                Guid reportIdGuid;
                if (!Guid.TryParse(reportId, out reportIdGuid))
                {
                    return GetJson(false, ReportingStrings.Invalid_ReportId);
                }

                CustomReport report = WCFClient.GetCustomReportByID(reportIdGuid);
                var model = new ReportModel();
                model.Id = reportId;
                model.ReportName = report.DisplayName;
                model.ReportDescription = report.Description;
                model.ReportTypeId = (int) Helper.GetReportType(report.ReportType);
                model.ScopeItems = Helper.GetScopeItems(report.Scope.Type.GetStringValue());
                // Only a SelectedDateRange scope stores dates. Other scope types leave both date
                // boxes empty, because GetScopeDateRange computes their range when the report
                // runs.
                model.ScopeDateFrom = report.Scope.Type == ScopeType.SelectedDateRange ? report.Scope.DateRange.DateFrom.Value.ToShortDateString() : string.Empty;
                model.ScopeDateTo = report.Scope.Type == ScopeType.SelectedDateRange ? report.Scope.DateRange.DateTo.Value.ToShortDateString() : string.Empty;
                model.ScheduledTime = DateTime.UtcNow.ToClientTime().AddMinutes(minScheduleMinutes).ToString(timeFormat);
                model.FilterItems = Helper.GetFilterItems(report.ReportType);
                model.GroupByItems = Helper.GetGroupByItems(report.ReportType, Helper.GetMappedGroupBy(report.ReportType).GetStringValue());
                model.FormatItems = Helper.GetExportFormatItems(report.ReportType, report.ExportFormat.GetStringValue());
                model.FrequencyItems = Helper.GetFrequencyItems(Helper.GetDefaultFrequency().Value);
                res = Request.IsAjaxRequest() ? (ActionResult)PartialView("_CustomReportItem", model) : View("_CustomReportItem", model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = View("_CustomReportItem");
            }

            return res;
        }

        /// <summary>
        /// Lists the user's scheduled reports ordered by frequency, then by name. Each row shows
        /// the next run in client time, frequency and scope labels, and the recipient count.
        /// </summary>
        public ActionResult ScheduledReports()
        {
            ActionResult res;
            try
            {
                var model = new List<ScheduledReportListModel>();
                IList<ScheduledReport> reports = WCFClient.GetAllUserScheduledReports(SessionHelper.AuthenticatedUser.UserId);
                reports = reports.OrderBy(x => x.Frequency).ThenBy(x => x.DisplayName).ToList();
                foreach (ScheduledReport report in reports)
                {
                    // StartDate is held in client time, so ToUtc converts it before the trigger
                    // computes the next run. The result is converted back to client time for
                    // display. A one-time report simply shows its stored start.
                    ITrigger trigger = new SchedulingFramework.Triggers.Trigger(report.Frequency, report.StartDate.ToUtc());
                    trigger.CalculateNextRun();
                    DateTime scheduled = report.Frequency == FrequencyType.OneTime ? report.StartDate : trigger.NextRun.Value.ToClientTime();

                    var listModel = new ScheduledReportListModel();
                    listModel.Id = report.ID.ToString();
                    listModel.ReportName = report.DisplayName;
                    listModel.ReportDescription = report.Description;
                    listModel.Scheduled = scheduled.ToShortDateTimeString();
                    // The frequency and scope cells take the display text of the first item the
                    // helper returns for this report's value.
                    listModel.Frequency = Helper.GetFrequencyItems(report.Frequency.GetStringValue(), report.Frequency).FirstOrDefault().Text;
                    listModel.ScopeType = Helper.GetScopeItems(report.Scope.Type.GetStringValue(), report.Scope.Type).FirstOrDefault().Text;
                    // A report without an action shows zero recipients.
                    listModel.TotalRecipients = report.Action != null ? report.Action.TotalRecipients : 0;

                    model.Add(listModel);
                }

                res = Request.IsAjaxRequest() ? (ActionResult) PartialView(model) : View(model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = View();
            }

            return res;
        }

        /// <summary>
        /// Builds the edit form for a scheduled report: the custom-report fields plus recipients,
        /// stored start date and time, and saved frequency. The time shown is the stored start, not
        /// now plus the lead time. Resubmitting an unchanged start is therefore exempt from the
        /// lead-time check for existing schedules.
        /// </summary>
        public ActionResult ScheduledReportInfo(string reportId)
        {
            ActionResult res;
            try
            {
                Guid reportIdGuid;
                if (!Guid.TryParse(reportId, out reportIdGuid))
                {
                    return GetJson(false, ReportingStrings.Invalid_ReportId);
                }

                ScheduledReport report = WCFClient.GetScheduledReportByID(reportIdGuid);
                var model = new ReportModel();
                model.Id = reportId;
                model.ReportName = report.DisplayName;
                model.ReportDescription = report.Description;
                model.ReportTypeId = (int) Helper.GetReportType(report.ReportType);
                model.ScopeItems = Helper.GetScopeItems(report.Scope.Type.GetStringValue());
                model.ScopeDateFrom = report.Scope.Type == ScopeType.SelectedDateRange ? report.Scope.DateRange.DateFrom.Value.ToShortDateString() : string.Empty;
                model.ScopeDateTo = report.Scope.Type == ScopeType.SelectedDateRange ? report.Scope.DateRange.DateTo.Value.ToShortDateString() : string.Empty;
                model.FilterItems = Helper.GetFilterItems(report.ReportType);
                model.GroupByItems = Helper.GetGroupByItems(report.ReportType, Helper.GetMappedGroupBy(report.ReportType).GetStringValue());
                model.FormatItems = Helper.GetExportFormatItems(report.ReportType, report.ExportFormat.GetStringValue());
                model.Recipients = report.Action.EmailTo;
                model.ScheduledDate = report.StartDate.ToShortDateString();
                model.ScheduledTime = report.StartDate.ToString(timeFormat);
                model.FrequencyItems = Helper.GetFrequencyItems(report.Frequency.GetStringValue());
                res = Request.IsAjaxRequest() ? (ActionResult)PartialView("_ScheduledReportItem", model) : View("_ScheduledReportItem", model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = View("_ScheduledReportItem");
            }

            return res;
        }

        /// <summary>
        /// Exports all archived data of the posted category for a date range as CSV. It validates
        /// the dates and normalises them to whole days, fetches the report bytes, and stores them
        /// under a new GUID name. The JSON reply carries both that stored name and a readable
        /// download name for DownloadReport.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateCSV(ExportModel model)
        {
            try
            {
                ExportModel validatedModel = ValidateExportValues(model);
                if (!validatedModel.Valid)
                {
                    return GetJson(validatedModel.Valid, validatedModel.ErrorMessage);
                }

                var dateRange = new DateRange();
                dateRange.DateFrom = validatedModel.DateFrom;
                dateRange.DateTo = validatedModel.DateTo;
                ReportExportFormat exportFormat = ReportExportFormat.CSV;
                // Both dates are embedded in the file name as yyyy-MM-dd, whatever the current
                // culture.
                string exportName = string.Format(ReportingStrings.ArchiveExportFileName, model.Category, dateRange.DateFrom.Value.ToString("yyyy-MM-dd"), dateRange.DateTo.Value.ToString("yyyy-MM-dd"));
                // The category is passed where the other calls pass a report type, and no filters
                // are sent.
                byte[] bReport = WCFClient.GetReport(exportName, model.Category, exportFormat, dateRange, null);

                Logger.Instance.Info("Upload file to temp folder");
                string filename = SettingsHelper.GetFilename(exportFormat, Guid.NewGuid().ToString());
                // The random GUID name stops two simultaneous exports from colliding on one file
                // name.
                UploadDirectory.SaveFile(new MemoryStream(bReport), filename);
                string downloadFilename = SettingsHelper.GetAttachmentName(exportFormat, exportName);
                return GetJson(true, new {displayFilename = downloadFilename, filename});
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_GeneratingCSV);
            }
        }

        /// <summary>
        /// Runs a built-in report using the user's saved scope, group-by and format, then hands the
        /// model to GenerateReport so the same validation and file handling apply.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateDefaultExternalReport(string reportId)
        {
            try
            {
                Logger.Instance.Info(string.Format("ReportId: {0}", reportId));

                Guid reportIdGuid;
                if (!Guid.TryParse(reportId, out reportIdGuid))
                {
                    return GetJson(false, ReportingStrings.Invalid_ReportId);
                }

                UserSettingsModel settingsModel = Helper.GetUserSettings(SessionHelper.AuthenticatedUser.FMIdentity.Guid);
                DefaultReport report = GetDefaultReportsById(reportIdGuid);
                var model = new ReportModel();
                model.ReportName = report.DisplayName;
                model.ReportDescription = report.Description;
                model.ScopeTypeId = settingsModel.ScopeTypeId;
                model.ScopeDateFrom = settingsModel.ScopeDateFrom;
                model.ScopeDateTo = settingsModel.ScopeDateTo;
                model.GroupById = settingsModel.GroupById;
                // Fax archive reports are always produced as CSV, whatever export format the user
                // has saved.
                if (SettingsHelper.IsFaxArchive(report.ReportType))
                {
                    model.ExportFormatId = (int) ReportExportFormat.CSV;
                }
                else
                {
                    model.ExportFormatId = settingsModel.ExportFormatId;
                }
                model.ReportTypeId = (int)report.ReportType;
                return GenerateReport(model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_GeneratingReport);
            }
        }

        /// <summary>
        /// Runs a saved custom report by id. Its stored scope, group-by, format and filters are
        /// copied into a ReportModel and passed to GenerateReport. The model's Id stays unset, so
        /// validation assigns a fresh GUID as the filters' report id for this one-off run only.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateCustomExternalReport(string reportId)
        {
            try
            {
                Logger.Instance.Info(string.Format("ReportId: {0}", reportId));

                Guid reportIdGuid;
                if (!Guid.TryParse(reportId, out reportIdGuid))
                {
                    return GetJson(false, ReportingStrings.Invalid_ReportId);
                }

                Logger.Instance.Info("Get report options");
                CustomReport report = WCFClient.GetCustomReportByID(reportIdGuid);
                if (report == null)
                {
                    Logger.Instance.Error("Custom report options could not be retrieved");
                    return GetJson(false, ReportingStrings.Error_GeneratingReport);
                }

                var model = new ReportModel();
                model.ReportName = report.DisplayName;
                model.ReportDescription = report.Description;
                model.ScopeTypeId = (int)report.Scope.Type;
                // The dates go back into short date strings so that GenerateReport validates them
                // the same way as a form post.
                model.ScopeDateFrom = report.Scope.Type == ScopeType.SelectedDateRange ? report.Scope.DateRange.DateFrom.Value.ToShortDateString() : string.Empty;
                model.ScopeDateTo = report.Scope.Type == ScopeType.SelectedDateRange ? report.Scope.DateRange.DateTo.Value.ToShortDateString() : string.Empty;
                model.GroupById = (int)Helper.GetMappedGroupBy(report.ReportType);
                model.ExportFormatId = (int)report.ExportFormat;
                model.ReportTypeId = (int)Helper.GetReportType(report.ReportType);
                IList<ReportFilterModel> filters = new List<ReportFilterModel>();
                ReportFilterModel filterModel;
                // Each filter keeps its stored id, and validation reuses it rather than creating a
                // new one.
                foreach (ReportFilter reportFilter in report.Filters)
                {
                	filterModel = new ReportFilterModel();
                	filterModel.Id = reportFilter.ID.ToString();
                    filterModel.ReportId = reportFilter.ReportID.ToString();
                    filterModel.FilterKey = reportFilter.FilterType;
                    filterModel.FilterValue = reportFilter.FilterValue;
                    filters.Add(filterModel);
                }
                model.SelectedFilters = filters;
                return GenerateReport(model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_GeneratingReport);
            }
        }

        /// <summary>
        /// Same as GenerateCustomExternalReport but reads a scheduled report. The schedule and
        /// recipients are ignored, and the report is produced once for download.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateScheduledExternalReport(string reportId)
        {
            try
            {
                Logger.Instance.Info(string.Format("ReportId: {0}", reportId));

                Guid reportIdGuid;
                if (!Guid.TryParse(reportId, out reportIdGuid))
                {
                    return GetJson(false, ReportingStrings.Invalid_ReportId);
                }

                Logger.Instance.Info("Get report options");
                ScheduledReport report = WCFClient.GetScheduledReportByID(reportIdGuid);
                if (report == null)
                {
                    Logger.Instance.Error("Scheduled report options could not be retrieved");
                    return GetJson(false, ReportingStrings.Error_GeneratingReport);
                }

                var model = new ReportModel();
                model.ReportName = report.DisplayName;
                model.ReportDescription = report.Description;
                model.ScopeTypeId = (int)report.Scope.Type;
                model.ScopeDateFrom = report.Scope.Type == ScopeType.SelectedDateRange ? report.Scope.DateRange.DateFrom.Value.ToShortDateString() : string.Empty;
                model.ScopeDateTo = report.Scope.Type == ScopeType.SelectedDateRange ? report.Scope.DateRange.DateTo.Value.ToShortDateString() : string.Empty;
                model.GroupById = (int)Helper.GetMappedGroupBy(report.ReportType);
                model.ExportFormatId = (int)report.ExportFormat;
                model.ReportTypeId = (int)Helper.GetReportType(report.ReportType);
                IList<ReportFilterModel> filters = new List<ReportFilterModel>();
                ReportFilterModel filterModel;
                foreach (ReportFilter reportFilter in report.Filters)
                {
                    filterModel = new ReportFilterModel();
                    filterModel.Id = reportFilter.ID.ToString();
                    filterModel.ReportId = reportFilter.ReportID.ToString();
                    filterModel.FilterKey = reportFilter.FilterType;
                    filterModel.FilterValue = reportFilter.FilterValue;
                    filters.Add(filterModel);
                }
                model.SelectedFilters = filters;
                return GenerateReport(model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_GeneratingReport);
            }
        }

        /// <summary>
        /// Common path for on-demand generation. It validates the model and turns the scope into a
        /// concrete date range, either fixed dates or one derived from a relative scope type. It
        /// then asks the service for the report bytes in the chosen format and stores them for
        /// DownloadReport. Validation problems come back as JSON with the message; exceptions are
        /// logged and return a generic error.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateReport(ReportModel model)
        {
            try
            {
                ReportSettingsResult reportSettings = ValidateReportGeneralSettings(model);
                if (!reportSettings.Valid)
                {
                    return GetJson(reportSettings.Valid, reportSettings.ErrorMessage);
                }

                DateRange dateRange = SettingsHelper.GetScopeDateRange(reportSettings.Scope);

                byte[] bReport = WCFClient.GetReport(reportSettings.ReportName, reportSettings.ReportType, reportSettings.ExportFormat, dateRange, reportSettings.Filters);

                Logger.Instance.Info("Upload file to temp folder");
                // DownloadReport picks the content type from the extension of the display name, so
                // the name GetAttachmentName builds must carry the format's extension, or the file
                // is served as PDF.
                string filename = SettingsHelper.GetFilename(reportSettings.ExportFormat, Guid.NewGuid().ToString());
                UploadDirectory.SaveFile(new MemoryStream(bReport), filename);
                string downloadFilename = SettingsHelper.GetAttachmentName(reportSettings.ExportFormat, reportSettings.ReportName);
                return GetJson(true, new {displayFilename = downloadFilename, filename});
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_GeneratingReport);
            }
        }

        /// <summary>
        /// Second step after every generate call. It reads the stored file by its random name,
        /// serves it under the display name and removes it in the finally block, whether serving
        /// succeeded or not.
        /// </summary>
        [HttpGet]
        public ActionResult DownloadReport(string displayFilename, string filename)
        {
            ActionResult res;
            try
            {
                Logger.Instance.Info("Get report from temp folder");
                byte[] bReport = UploadDirectory.ReadFile(filename);
                if (bReport != null)
                {
                    var fi = new FileInfo(displayFilename);
                    // The extension is compared in lower case. .xls and .csv both go out with the
                    // Excel content type, .zip as zip, and any other extension, including none, as
                    // PDF.
                    switch (fi.Extension.ToLowerInvariant())
                    {
                        case ".xls":
                            Logger.Instance.Info("Return excel report");
                            res = File(bReport, "application/vnd.ms-excel", displayFilename);
                            break;
                        case ".csv":
                            Logger.Instance.Info("Return excel report");
                            res = File(bReport, "application/vnd.ms-excel", displayFilename);
                            break;
                        case ".zip":
                            Logger.Instance.Info("Return zipped report");
                            res = File(bReport, "application/zip", displayFilename);
                            break;
                        default:
                            Logger.Instance.Info("Return pdf report");
                            res = File(bReport, "application/pdf", displayFilename);
                            break;
                    }
                }
                else
                {
                    Logger.Instance.Error("Report could not be downloaded because it was not generated");
                    // A missing file still returns a file result, an empty one named
                    // downloadError, because the request expects a download rather than a view or
                    // JSON.
                    res = File(new byte[0], "application/octet-stream", "downloadError");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = File(new byte[0], "application/octet-stream", "downloadError");
            }
            finally
            {
                UploadDirectory.DeleteFile(filename);
            }

            return res;
        }

        /// <summary>
        /// Validates and saves a custom report for the current user. A posted Id keeps that id; no
        /// Id gets a fresh GUID from validation. A duplicate-name fault from the service returns
        /// its own message without logging, while every other failure is logged.
        /// </summary>
        [HttpPost]
        public ActionResult SaveCustomReport(ReportModel model)
        {
            try
            {
                ReportSettingsResult reportSettings = ValidateReportGeneralSettings(model);
                if (!reportSettings.Valid)
                {
                    return GetJson(reportSettings.Valid, reportSettings.ErrorMessage);
                }

                var reportData = new CustomReport();
                reportData.ID = reportSettings.Id;
                reportData.UserID = SessionHelper.AuthenticatedUser.UserId;
                reportData.ReportType = reportSettings.ReportType;
                reportData.DisplayName = reportSettings.ReportName;
                reportData.Description = reportSettings.ReportDescription;
                reportData.Scope = reportSettings.Scope;
                reportData.ExportFormat = reportSettings.ExportFormat;
                reportData.Filters = reportSettings.Filters;
                bool result = WCFClient.SaveCustomReport(reportData);
                return GetJson(result);
            }
            catch (FaultException<DuplicateReportNameException>)
            {
                return GetJson(false, ReportingStrings.Error_DuplicateReportName);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_SaveReportFailed);
            }
        }

        /// <summary>
        /// Runs the general checks first and the schedule checks second, so schedule errors appear
        /// only once the report fields are valid. The report is saved enabled, with an email action
        /// holding the recipients, the culture ids and the client UTC offset.
        /// </summary>
        [HttpPost]
        public ActionResult SaveScheduledReport(ReportModel model)
        {
            try
            {
                ReportSettingsResult reportSettings = ValidateReportGeneralSettings(model);
                if (!reportSettings.Valid)
                {
                    return GetJson(reportSettings.Valid, reportSettings.ErrorMessage);
                }

                ReportSettingsResult scheduleSettings = ValidateReportScheduleSettings(model);
                if (!scheduleSettings.Valid)
                {
                    return GetJson(scheduleSettings.Valid, scheduleSettings.ErrorMessage);
                }

                var reportData = new ScheduledReport();
                reportData.ID = reportSettings.Id;
                reportData.UserID = SessionHelper.AuthenticatedUser.UserId;
                reportData.ReportType = reportSettings.ReportType;
                reportData.DisplayName = reportSettings.ReportName;
                reportData.Description = reportSettings.ReportDescription;
                reportData.Scope = reportSettings.Scope;
                reportData.ExportFormat = reportSettings.ExportFormat;
                reportData.Filters = reportSettings.Filters;
                reportData.Enabled = true;
                reportData.Frequency = scheduleSettings.Frequency;
                reportData.StartDate = scheduleSettings.ScheduledDate;
                var action = new ScheduledReportEmailAction();
                action.EmailTo = scheduleSettings.Recipients;
                // Culture and UI culture are taken from the thread handling this save request, so
                // the stored action keeps the culture of the request that saved it.
                action.CultureID = Thread.CurrentThread.CurrentCulture.LCID;
                action.UICultureID = Thread.CurrentThread.CurrentUICulture.LCID;
                action.UtcOffset = Helper.UtcOffset;
                reportData.Action = action;
                bool result = WCFClient.SaveScheduledReport(reportData);
                return GetJson(result);
            }
            catch (FaultException<DuplicateReportNameException>)
            {
                return GetJson(false, ReportingStrings.Error_DuplicateReportName);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_SaveReportFailed);
            }
        }

        /// <summary>
        /// Parses every id before deleting anything. One malformed id aborts the request with a
        /// JSON failure, and nothing is deleted. A null array throws inside the try block and
        /// returns the delete error message.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteCustomReports(string[] reportIds)
        {
            ActionResult res;
            try
            {
                var reportIdGuids = new List<Guid>();
                Guid reportIdGuid;
                foreach (string reportId in reportIds)
                {
                    if (!Guid.TryParse(reportId, out reportIdGuid))
                    {
                        return GetJson(false, string.Format(ReportingStrings.Invalid_ReportId, reportId));
                    }

                    reportIdGuids.Add(reportIdGuid);
                }

                WCFClient.DeleteCustomReports(reportIdGuids.ToArray());
                res = GetJson(true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = GetJson(false, ReportingStrings.Error_DeletingReport);
            }

            return res;
        }

        /// <summary>
        /// Same all-or-nothing id parsing as DeleteCustomReports, applied to scheduled reports.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteScheduledReports(string[] reportIds)
        {
            ActionResult res;
            try
            {
                var reportIdGuids = new List<Guid>();
                Guid reportIdGuid;
                foreach (string reportId in reportIds)
                {
                    if (!Guid.TryParse(reportId, out reportIdGuid))
                    {
                        return GetJson(false, string.Format(ReportingStrings.Invalid_ReportId, reportId));
                    }

                    reportIdGuids.Add(reportIdGuid);
                }

                WCFClient.DeleteScheduledReports(reportIdGuids.ToArray());
                res = GetJson(true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                res = GetJson(false, ReportingStrings.Error_DeletingReport);
            }

            return res;
        }

        /// <summary>
        /// Default, fax and SMS counts come from the lists built in code, and the default count is
        /// fax plus SMS: with six fax reports and one SMS report it is 7. Scheduled and custom
        /// counts come from the service for the current user.
        /// </summary>
        [HttpGet]
        public ActionResult GetReportsCount()
        {
            try
            {
                IList<DefaultReport> defaults = GetDefaultReports();
                IList<DefaultReport> faxes = GetDefaultFaxReports();
                IList<DefaultReport> sms = GetDefaultSMSReports();
                ReportsCount user = WCFClient.GetReportsCount(SessionHelper.AuthenticatedUser.UserId);
                var data = new { Default = defaults.Count(), Faxes = faxes.Count(), Sms = sms.Count(), Scheduled = user.Scheduled, Custom = user.Custom };
                return GetJson(true, data);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_GettingReportCounts);
            }
        }

        /// <summary>
        /// Generates a report immediately and emails it to the send-now recipients instead of
        /// offering a download, so nothing is written to the upload directory. Recipients are
        /// checked only after the general settings pass.
        /// </summary>
        [HttpPost]
        public ActionResult SendNowReport(ReportModel model)
        {
            try
            {
                ReportSettingsResult reportSettings = ValidateReportGeneralSettings(model);
                if (!reportSettings.Valid)
                {
                    return GetJson(reportSettings.Valid, reportSettings.ErrorMessage);
                }

                ReportSettingsResult sendNowSettings = ValidateReportSendNowSettings(model);
                if (!sendNowSettings.Valid)
                {
                    return GetJson(sendNowSettings.Valid, sendNowSettings.ErrorMessage);
                }

                DateRange dateRange = SettingsHelper.GetScopeDateRange(reportSettings.Scope);
                byte[] bReport = WCFClient.GetReport(reportSettings.ReportName, reportSettings.ReportType, reportSettings.ExportFormat, dateRange, reportSettings.Filters);
                WCFClient.SendUsageEmail(sendNowSettings.SendNowRecipients, reportSettings.ReportName, reportSettings.ReportType, dateRange, reportSettings.Filters, bReport, reportSettings.ExportFormat);
                return GetJson(true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_SendingReport);
            }
        }

        /// <summary>
        /// Returns a custom report's stored filters as display models. An id that matches no report
        /// gives success with an empty list rather than an error.
        /// </summary>
        [HttpGet]
        public ActionResult GetCustomReportFilters(string reportId)
        {
            try
            {
                Guid reportIdGuid;
                if (!Guid.TryParse(reportId, out reportIdGuid))
                {
                    return GetJson(false, ReportingStrings.Invalid_ReportId);
                }

                CustomReport report = WCFClient.GetCustomReportByID(reportIdGuid);
                IList<ReportFilterModel> filters = new List<ReportFilterModel>();
                if (report != null)
                {
                    filters = ConvertReportFilterToModel(report.ReportType, report.Filters);
                }
                return GetJson(true, filters);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_GettingReportFilters);
            }
        }

        /// <summary>
        /// Same as GetCustomReportFilters, for a scheduled report.
        /// </summary>
        [HttpGet]
        public ActionResult GetScheduledReportFilters(string reportId)
        {
            try
            {
                Guid reportIdGuid;
                if (!Guid.TryParse(reportId, out reportIdGuid))
                {
                    return GetJson(false, ReportingStrings.Invalid_ReportId);
                }

                ScheduledReport report = WCFClient.GetScheduledReportByID(reportIdGuid);
                IList<ReportFilterModel> filters = new List<ReportFilterModel>();
                if (report != null)
                {
                    filters = ConvertReportFilterToModel(report.ReportType, report.Filters);
                }
                return GetJson(true, filters);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, ReportingStrings.Error_GettingReportFilters);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks the export dates in order: both present, From not after To, neither in the
        /// future, span within the configured number of years. The first failure sets ErrorMessage
        /// and returns the same model. On success From becomes midnight of its day, and To becomes
        /// the result of GetEndDate; both are written back into the model.
        /// </summary>
        private ExportModel ValidateExportValues(ExportModel model)
        {
            DateTime dateFrom, dateTo;
            if (model.DateFrom == null)
            {
                model.ErrorMessage = ReportingStrings.Invalid_DateFrom;
                return model;
            }

            if (model.DateTo == null)
            {
                model.ErrorMessage = ReportingStrings.Invalid_DateTo;
                return model;
            }

            if (model.DateFrom > model.DateTo)
            {
                model.ErrorMessage = ReportingStrings.Invalid_DateRange;
                return model;
            }

            // Compared with the server's local clock.
            if (model.DateFrom > DateTime.Now || model.DateTo > DateTime.Now)
            {
                model.ErrorMessage = ReportingStrings.Invalid_DateThanNow;
                return model;
            }

            dateFrom = model.DateFrom.Value.Date;
            dateTo = DateTimeHelpers.GetEndDate(model.DateTo.Value);
            // A configured maximum of zero or less turns the span check off. With a maximum of 2,
            // From on day D passes with To on the same calendar day two years later and fails with
            // the next day, because only the date parts are compared.
            int maxYearsDiff = ConfigManager.DateRangeMaxYearDifference;
            if (maxYearsDiff > 0)
            {
            	DateTime maxDate = dateFrom.AddYears(maxYearsDiff);
                if (dateTo.Date > maxDate.Date)
                {
                    model.ErrorMessage = string.Format(GlobalStrings.Invalid_DateRangePeriod, maxYearsDiff);
                    return model;
                }
            }

            model.DateFrom = dateFrom;
            model.DateTo = dateTo;
            return model;
        }

        /// <summary>
        /// Turns the raw form model into a ReportSettingsResult. It checks id, name, description,
        /// scope and its dates, filters, report type, group-by and export format in that order. The
        /// first failure returns with only ErrorMessage set; success fills id, name, description,
        /// scope, filters, mapped report type and export format.
        /// </summary>
        private ReportSettingsResult ValidateReportGeneralSettings(ReportModel model)
        {
            var result = new ReportSettingsResult();
            Guid id = Guid.Empty;
            // An empty Id is allowed and means a new report; a non-empty one must parse as a GUID.
            if (!string.IsNullOrEmpty(model.Id) && !Guid.TryParse(model.Id, out id))
            {
                result.ErrorMessage = ReportingStrings.Invalid_ReportId;
                return result;
            }

            // An absent id is replaced here, before the filters are built, so every filter's
            // ReportID equals the id the report is saved with.
            id = id == Guid.Empty ? Guid.NewGuid() : id;
            if (string.IsNullOrEmpty(model.ReportName))
            {
                result.ErrorMessage = ReportingStrings.Required_ReportName;
                return result;
            }

            if (string.IsNullOrEmpty(model.ReportDescription))
            {
                result.ErrorMessage = ReportingStrings.Required_ReportDesc;
                return result;
            }

            // Zero means nothing was chosen for scope, report type and export format, and each is
            // rejected before its numeric string is parsed with Enum.TryParse. Group-by has no
            // zero check.
            if (model.ScopeTypeId == 0)
            {
                result.ErrorMessage = ReportingStrings.Required_Scope;
                return result;
            }

            ScopeType scopeType;
            if (!Enum.TryParse(model.ScopeTypeId.ToString(), out scopeType))
            {
                result.ErrorMessage = ReportingStrings.Invalid_Scope;
                return result;
            }

            DateTime? dateFrom, dateTo;
            dateFrom = dateTo = null;
            // Only a fixed date range needs dates. Relative scope types leave dateFrom and dateTo
            // null, and their range is worked out by GetScopeDateRange when the report runs.
            if (scopeType == ScopeType.SelectedDateRange)
            {
                if (model.ScopeDateFrom == null)
                {
                    result.ErrorMessage = ReportingStrings.Required_DateFrom;
                    return result;
                }

                // Dates arrive as text and go through JvDateParser; a null result counts as an
                // invalid date.
                dateFrom = DateTimeHelpers.JvDateParser(model.ScopeDateFrom);
                if (!dateFrom.HasValue)
                {
                    result.ErrorMessage = ReportingStrings.Invalid_DateFrom;
                    return result;
                }

                if (model.ScopeDateTo == null)
                {
                    result.ErrorMessage = ReportingStrings.Required_DateTo;
                    return result;
                }

                dateTo = DateTimeHelpers.JvDateParser(model.ScopeDateTo);
                if (!dateTo.HasValue)
                {
                    result.ErrorMessage = ReportingStrings.Invalid_DateTo;
                    return result;
                }

                if (dateFrom > dateTo)
                {
                    result.ErrorMessage = ReportingStrings.Invalid_DateRange;
                    return result;
                }

                if (dateFrom > DateTime.Now || dateTo > DateTime.Now)
                {
                    result.ErrorMessage = ReportingStrings.Invalid_DateThanNow;
                    return result;
                }

                // Same year-span limit as ValidateExportValues, compared on date parts; a maximum
                // of zero or less turns it off.
                int maxYearsDiff = ConfigManager.DateRangeMaxYearDifference;
                if (maxYearsDiff > 0)
                {
                    DateTime maxDate = dateFrom.Value.AddYears(maxYearsDiff);
                    if (dateTo.Value.Date > maxDate.Date)
                    {
                        result.ErrorMessage = string.Format(GlobalStrings.Invalid_DateRangePeriod, maxYearsDiff);
                        return result;
                    }
                }
            }

            // Filters always end up as a list, empty when none were posted, so the save and
            // generate calls never receive null filters from here.
            result.Filters = new List<ReportFilter>();
            if (model.SelectedFilters != null)
            {
                // filterId is shared across loop passes. It is read only when the current filter's
                // Id has just parsed into it, so an earlier filter's value never carries over.
                Guid filterId = Guid.Empty;
                foreach (ReportFilterModel filterModel in model.SelectedFilters)
                {
                    if (!string.IsNullOrEmpty(filterModel.Id) && !Guid.TryParse(filterModel.Id, out filterId))
                    {
                        result.ErrorMessage = ReportingStrings.Invalid_ReportId;
                        return result;
                    }

                    int value;
                    // Only the end-line filter value is checked, and it must be an integer; other
                    // values pass through as text.
                    if (filterModel.FilterKey == (int) FilterKey.Endline && !int.TryParse(filterModel.FilterValue, out value))
                    {
                        result.ErrorMessage = ReportingStrings.Invalid_LineNumber;
                        return result;
                    }

                    var filter = new ReportFilter();
                    // A posted filter keeps its id and a new one gets a fresh GUID. All filters
                    // are tied to the report id chosen above.
                    filter.ID = string.IsNullOrEmpty(filterModel.Id) ? Guid.NewGuid() : filterId;
                    filter.ReportID = id;
                    filter.FilterType = filterModel.FilterKey;
                    filter.FilterValue = filterModel.FilterValue;
                    result.Filters.Add(filter);
                }
            }

            if (model.ReportTypeId == 0)
            {
                result.ErrorMessage = ReportingStrings.Required_ReportType;
                return result;
            }

            ReportType reportType;
            if (!Enum.TryParse(model.ReportTypeId.ToString(), out reportType))
            {
                result.ErrorMessage = ReportingStrings.Invalid_ReportType;
                return result;
            }

            GroupBy groupBy;
            if (!Enum.TryParse(model.GroupById.ToString(), out groupBy))
            {
                result.ErrorMessage = ReportingStrings.Invalid_GrpBy;
                return result;
            }

            if (model.ExportFormatId == 0)
            {
                result.ErrorMessage = ReportingStrings.Required_ExportFormat;
                return result;
            }

            ReportExportFormat exportFormat;
            if (!Enum.TryParse(model.ExportFormatId.ToString(), out exportFormat))
            {
                result.ErrorMessage = ReportingStrings.Invalid_ExportFormat;
                return result;
            }

            result.Id = id;
            result.ReportName = model.ReportName;
            result.ReportDescription = model.ReportDescription;
            result.Scope = new Scope();
            result.Scope.Type = scopeType;
            if (result.Scope.Type == ScopeType.SelectedDateRange)
            {
                result.Scope.DateRange = new DateRange();
                result.Scope.DateRange.DateFrom = dateFrom;
                // The end date is stored through GetEndDate, while the start date is kept as
                // parsed.
                result.Scope.DateRange.DateTo = DateTimeHelpers.GetEndDate(dateTo.Value);
            }
            // The stored report type combines the chosen type and group-by; the edit forms split
            // it back apart with GetReportType and GetMappedGroupBy.
            result.ReportType = Helper.GetMappedReportType(reportType, groupBy);
            result.ExportFormat = exportFormat;
            return result;
        }

        /// <summary>
        /// Checks recipients, frequency, time and date, and combines date and time into one
        /// client-time start. A one-time start in the past is rejected. A start before the
        /// lead-time limit is rejected, except for an existing schedule whose start is unchanged.
        /// </summary>
        private ReportSettingsResult ValidateReportScheduleSettings(ReportModel model)
        {
            var result = new ReportSettingsResult();
            if (string.IsNullOrEmpty(model.Recipients))
            {
                result.ErrorMessage = ReportingStrings.Required_Recipients;
                return result;
            }

            // Each comma-separated part goes to IsValidEmail exactly as split, without trimming.
            // One invalid part rejects the whole list.
            string[] emails = model.Recipients.Split(new[] { ',' });
            foreach (string email in emails)
            {
                bool validEmail = ValidationHelper.IsValidEmail(email);
                if (!validEmail)
                {
                    result.ErrorMessage = ReportingStrings.Invalid_Recipients;
                    return result;
                }
            }

            if (model.FrequencyId == 0)
            {
                result.ErrorMessage = ReportingStrings.Required_Frequency;
                return result;
            }

            FrequencyType frequency;
            if (!Enum.TryParse(model.FrequencyId.ToString(), out frequency))
            {
                result.ErrorMessage = ReportingStrings.Invalid_Freq;
                return result;
            }

            if (string.IsNullOrEmpty(model.ScheduledTime))
            {
                result.ErrorMessage = ReportingStrings.Required_ScheduledTime;
                return result;
            }

            // Only the time of day from this parse is used; the date part it fills in is dropped
            // when the start is assembled below.
            DateTime scheduledTime;
            if (!DateTime.TryParse(model.ScheduledTime, out scheduledTime))
            {
                result.ErrorMessage = ReportingStrings.Invalid_ScheduledTime;
                return result;
            }

            if (string.IsNullOrEmpty(model.ScheduledDate))
            {
                result.ErrorMessage = ReportingStrings.Required_ScheduledDate;
                return result;
            }

            DateTime? scheduledDate = DateTimeHelpers.JvDateParser(model.ScheduledDate);
            if (!scheduledDate.HasValue)
            {
                result.ErrorMessage = ReportingStrings.Invalid_ScheduledDate;
                return result;
            }

            // Adds the parsed time of day to the parsed date. A date at midnight plus a time of
            // 14:30 gives a start of 14:30 that day.
            DateTime actualScheduleDate = scheduledDate.Value.Add(scheduledTime.TimeOfDay);
            if (frequency == FrequencyType.OneTime && actualScheduleDate < DateTime.Now)
            {
                result.ErrorMessage = ReportingStrings.Invalid_Schedule;
                return result;
            }

            // Earliest acceptable start: the client's current time plus the lead, truncated to the
            // minute. At 09:58:40 client time the limit is 10:00, so a 10:00 start passes and
            // 09:59 fails.
            DateTime serverTime = DateTimeHelpers.TruncateToMinute(DateTime.UtcNow.ToClientTime().AddMinutes(minScheduleMinutes));
            if (actualScheduleDate < serverTime)
            {
                // A new schedule must meet the limit. An existing one may keep an earlier start
                // only if it equals the stored StartDate, so other fields of a schedule that is
                // due soon can still be edited. If the stored report is not found, the check is
                // skipped.
                if (string.IsNullOrEmpty(model.Id))
                {
                    result.ErrorMessage = string.Format(ReportingStrings.Invalid_MinScheduleTime, serverTime.ToShortTimeString());
                    return result;
                }
                else
                {
                    // Guid.Parse relies on ValidateReportGeneralSettings having already accepted
                    // Id as a GUID before this method runs.
                    ScheduledReport schedReport = WCFClient.GetScheduledReportByID(Guid.Parse(model.Id));
                    if (schedReport != null && schedReport.StartDate != actualScheduleDate)
                    {
                        result.ErrorMessage = string.Format(ReportingStrings.Invalid_MinScheduleTime, serverTime.ToShortTimeString());
                        return result;
                    }
                }
            }

            result.Recipients = model.Recipients;
            result.Frequency = frequency;
            result.ScheduledDate = actualScheduleDate;
            return result;
        }

        /// <summary>
        /// Same comma-split recipient check as the schedule validation, applied to the send-now
        /// field. Success returns the raw recipient string unchanged.
        /// </summary>
        private ReportSettingsResult ValidateReportSendNowSettings(ReportModel model)
        {
            var result = new ReportSettingsResult();
            if (string.IsNullOrEmpty(model.SendNowRecipients))
            {
                result.ErrorMessage = ReportingStrings.Required_Recipients;
                return result;
            }

            string[] emails = model.SendNowRecipients.Split(new[] { ',' });
            foreach (string email in emails)
            {
                bool validEmail = ValidationHelper.IsValidEmail(email);
                if (!validEmail)
                {
                    result.ErrorMessage = ReportingStrings.Invalid_Recipients;
                    return result;
                }
            }

            result.SendNowRecipients = model.SendNowRecipients;
            return result;
        }

        /// <summary>
        /// Maps stored filters to display models and labels each one by matching its key against
        /// the filters this report type supports. Status and direction filters store an integer
        /// code. It is turned into localized text through a resource key made from a prefix and the
        /// enum value's name. A filter the type does not support is still returned, with only its
        /// ids and key set.
        /// </summary>
        private IList<ReportFilterModel> ConvertReportFilterToModel(ReportType reportType, IList<ReportFilter> reportFilters)
        {
            IList<ReportFilterModel> filters = new List<ReportFilterModel>();
            ReportFilterModel model;
            IEnumerable<Filter> supportedFilters = Helper.GetFilterItems(reportType);
            Filter currentFilter;
            foreach (ReportFilter filter in reportFilters)
            {
            	model = new ReportFilterModel();
            	model.Id = filter.ID.ToString();
            	model.ReportId = filter.ReportID.ToString();
                model.FilterKey = filter.FilterType;
                currentFilter = supportedFilters.Where(x => x.FilterKey == filter.FilterType).FirstOrDefault();
                if (currentFilter != null)
                {
                    model.FilterText = currentFilter.FilterDisplayName;
                    if (currentFilter.FilterKey == (int) FilterKey.FaxStatus)
                    {
                        // int.Parse throws on a non-numeric stored value; both calling actions
                        // catch this and return the filter error message.
                        model.FilterKeyValue = int.Parse(filter.FilterValue);
                        model.FilterValue = Helper.GetReportingResourceString("_FaxStatus" + ((StatusCodeFax)model.FilterKeyValue.Value));
                    }
                    else if (currentFilter.FilterKey == (int) FilterKey.Direction)
                    {
                        model.FilterKeyValue = int.Parse(filter.FilterValue);
                        model.FilterValue = Helper.GetReportingResourceString("_Direction" + ((DirectionType)model.FilterKeyValue.Value));
                    }
                    else if (currentFilter.FilterKey == (int) FilterKey.SMSStatus)
                    {
                        model.FilterKeyValue = int.Parse(filter.FilterValue);
                        model.FilterValue = Helper.GetReportingResourceString("_SMSStatus" + ((StatusCodeFax)model.FilterKeyValue.Value));
                    }
                    else
                    {
                        model.FilterValue = filter.FilterValue;
                    }
                }
                filters.Add(model);
            }

            return filters;
        }

        /// <summary>
        /// Projects reports into list rows, keeping the input order.
        /// </summary>
        private IList<DefaultReportListModel> ConvertDefaultReportToModel(IList<DefaultReport> reports)
        {
            IList<DefaultReportListModel> model = new List<DefaultReportListModel>();
            DefaultReportListModel listModel;
            foreach (DefaultReport report in reports)
            {
                listModel = new DefaultReportListModel();
                listModel.Id = report.ID.ToString();
                listModel.ReportName = report.DisplayName;
                listModel.ReportDescription = report.Description;
                model.Add(listModel);
            }

            return model;
        }

        /// <summary>
        /// Searches the combined fax and SMS lists and returns null when no id matches.
        /// </summary>
        private DefaultReport GetDefaultReportsById(Guid id)
        {
            IList<DefaultReport> reports = GetDefaultReports();
            return reports.Where(x => x.ID == id).FirstOrDefault();
        }

        /// <summary>
        /// Fax reports come first, then SMS. Each call builds new objects whose names and
        /// descriptions are read from ReportingStrings at that moment.
        /// </summary>
        private IList<DefaultReport> GetDefaultReports()
        {
            var reports = new List<DefaultReport>();
            IList<DefaultReport> faxes = GetDefaultFaxReports();
            reports.AddRange(faxes);

            IList<DefaultReport> sms = GetDefaultSMSReports();
            reports.AddRange(sms);
            return reports;
        }

        /// <summary>
        /// The ids are fixed literals, so each report keeps the same id across requests and the ids
        /// the pages post back still match. GUID parsing ignores case, so the mixed casing makes no
        /// difference.
        /// </summary>
        private IList<DefaultReport> GetDefaultFaxReports()
        {
            IList<DefaultReport> reports = new List<DefaultReport>();
            var report = new DefaultReport();
            report.ID = new Guid("821721b5-7d01-4765-bff9-51f5a0b68484");
            report.DisplayName = ReportingStrings.lblFaxUsage;
            report.Description = ReportingStrings.lblFaxUsageDesc;
            report.ReportType = ReportType.GlobalReport;
            reports.Add(report);
            report = new DefaultReport();
            report.ID = new Guid("db732694-02e6-4283-beab-a70f21a47634");
            report.DisplayName = ReportingStrings.lblFaxLineUsage;
            report.Description = ReportingStrings.lblFaxLineUsageDesc;
            report.ReportType = ReportType.TSIDReport;
            reports.Add(report);
            report = new DefaultReport();
            report.ID = new Guid("5e533bc6-4afb-41f3-b308-d10baa0b5f19");
            report.DisplayName = ReportingStrings.lblFaxArchive;
            report.Description = ReportingStrings.lblFaxArchiveDesc;
            report.ReportType = ReportType.FaxReport;
            reports.Add(report);
            report = new DefaultReport();
            report.ID = new Guid("A0E3D545-7363-4763-B170-9A570C68FCC4");
            report.DisplayName = ReportingStrings.lblFaxPerformance;
            report.Description = ReportingStrings.lblFaxPerformanceDesc;
            report.ReportType = ReportType.FaxPerformance;
            reports.Add(report);
            report = new DefaultReport();
            report.ID = new Guid("38100064-2646-42A3-83DE-DE455CCF837D");
            report.DisplayName = ReportingStrings.lblDetailLine;
            report.Description = ReportingStrings.lblDetailLineDesc;
            report.ReportType = ReportType.FaxLines;
            reports.Add(report);
            report = new DefaultReport();
            report.ID = new Guid("EA501EEA-16DA-403B-9C26-5E793A7616BD");
            report.DisplayName = ReportingStrings.lblGraphicalLineUsage;
            report.Description = ReportingStrings.lblGraphicalLineUsageDesc;
            report.ReportType = ReportType.LineUsage;
            reports.Add(report);

            return reports;
        }

        /// <summary>
        /// Builds the single default SMS report.
        /// </summary>
        private IList<DefaultReport> GetDefaultSMSReports()
        {
            IList<DefaultReport> reports = new List<DefaultReport>();
            var report = new DefaultReport();
            report.ID = new Guid("b108398a-bdce-4c03-84f9-f6168d88ed14");
            report.DisplayName = ReportingStrings.lblSMSUsage;
            report.Description = ReportingStrings.lblSMSUsageDesc;
            report.ReportType = ReportType.SMSReport;
            reports.Add(report);
            return reports;
        }

        /// <summary>
        /// Finds the default dates for the export panel from the user's saved scope. Fixed dates
        /// are parsed from the settings strings with DateTime.Parse in the current culture, and a
        /// relative scope is resolved by GetScopeDateRange. Without saved settings the range runs
        /// from seven UTC days ago to GetEndDate of today.
        /// </summary>
        private DateRange GetExportDateRange()
        {
            UserSettingsModel settingsModel = Helper.GetUserSettings(SessionHelper.AuthenticatedUser.FMIdentity.Guid);
            if (settingsModel != null)
            {
                // The stored scope id is cast straight to ScopeType.
                var scopeType = (ScopeType) settingsModel.ScopeTypeId;
                if (scopeType == ScopeType.SelectedDateRange)
                {
                    return new DateRange()
                    {
                        DateFrom = DateTime.Parse(settingsModel.ScopeDateFrom),
                        DateTo = DateTime.Parse(settingsModel.ScopeDateTo)
                    };
                }
                else
                {
                    var scope = new Scope() { Type = scopeType };
                    return SettingsHelper.GetScopeDateRange(scope);
                }
            }

            // On UTC day D this gives midnight of D minus 7 through the GetEndDate value for D.
            return new DateRange() { DateFrom = DateTime.UtcNow.Date.AddDays(-7), DateTo = DateTimeHelpers.GetEndDate(DateTime.UtcNow.Date) };
        }

        #endregion
    }
}
