/*
 * Serves the portal's settings pages and saves each section of a user's settings through
 * WCFClient. Index picks a section by redirect, and Client, Monitor, Reports and Updates load the
 * current data and render a full or partial view depending on whether the request is Ajax. Each
 * user-settings Save action first runs a private Validate method, which fills a UserSettingsResult
 * and returns at the first error. It then reads the stored UserSettings, overwrites only its own
 * section's fields and writes the whole object back, so sections saved separately keep each
 * other's values. Every action catches exceptions, logs them and answers with a view or a false
 * JSON result.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using LANDETRO.Common.Logging;
using LANDETRO.FaxMaker.DataContract;
using LANDETRO.FaxMaker.Portal.UI.Localization;
using LANDETRO.FaxMaker.Portal.UI.Models;
using LANDETRO.FaxMaker.Portal.UI.Other;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.UserManagement;
using LANDETRO.FaxMaker.Utilities;
using ConfigManager = LANDETRO.FaxMaker.Portal.UI.Other.ConfigManager;
using Helper = LANDETRO.FaxMaker.Portal.UI.Other.Helper;

namespace LANDETRO.FaxMaker.Portal.UI.Controllers
{
    /// <summary>
    /// Every action here also needs an authenticated user, because SessionHelper.AuthenticatedUser
    /// is dereferenced without a null check.
    /// </summary>
    [AuthorizeAttribute]
    public class SettingsController : BaseController
    {
        // GET: Settings
        public ActionResult Index()
        {
            try
            {
                // Users coming from the Reporting controller, or lacking ManageSettings, land on
                // Reports, and everyone else lands on Client. With no Referer header,
                // GetReferrerController returns null, which never equals "Reporting".
                if (GetReferrerController() == "Reporting" ||
                    !SessionHelper.AuthenticatedUser.IsInRole(FMPermissions.ManageSettings))
                    return RedirectToAction("Reports", "Settings");

                return RedirectToAction("Client", "Settings");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                // Falls back to the Index view with no model when the redirect logic throws.
                return View();
            }
        }

        [FMPermissionsAuthorize(FMPermissions.ManageSettings, FMPermissions.ManageAllFaxes)]
        public ActionResult Client()
        {
            try
            {
                // Settings are looked up by the signed-in user's FMIdentity Guid, so each user
                // only sees their own values.
                var settings = Helper.GetUserSettings(SessionHelper.AuthenticatedUser.FMIdentity.Guid);
                // Ajax loads get PartialView, which renders without the layout so the markup can
                // be injected into an existing page, and direct navigation gets the full View.
                return Request.IsAjaxRequest() ? (ActionResult)PartialView(settings) : View(settings);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                // On failure the view is rendered without a model, so the view must cope with a
                // null Model.
                return View();
            }
        }

       
        public ActionResult Monitor()
        {
            try
            {
                var settings = Helper.GetUserSettings(SessionHelper.AuthenticatedUser.FMIdentity.Guid);
                return Request.IsAjaxRequest() ? (ActionResult)PartialView(settings) : View(settings);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return View();
            }
        }

        public ActionResult Reports()
        {
            try
            {
                var settings = Helper.GetUserSettings(SessionHelper.AuthenticatedUser.FMIdentity.Guid);
                return Request.IsAjaxRequest() ? (ActionResult)PartialView(settings) : View(settings);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return View();
            }
        }

        public ActionResult Updates()
        {
            try
            {
                // Update settings are global rather than per user, so no user Guid is passed here.
                UpdatesConfigurationModel settings = Helper.GetUpdateSettingsModel();
                return Request.IsAjaxRequest() ? (ActionResult)PartialView(settings) : View(settings);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return View();
            }
        }


        [HttpPost]
        public ActionResult SaveClientSettings(UserSettingsModel model)
        {
            try
            {
                // The method stops at the first failed check, and its localized message is
                // returned to the client unchanged.
                var result = ValidateClientSettings(model);
                if (!result.Valid)
                {
                    return GetJson(result.Valid, result.ErrorMessage);
                }

                // Reads the full stored record first so that monitor and report fields survive
                // this client-only save. GetUserSettings supplies a fresh object when the user has
                // none yet.
                UserSettings userSettings = GetUserSettings();
                userSettings.Signature = result.Signature;
                userSettings.Coverpage = result.Coverpage;
                userSettings.Resolution = result.Resolution;
                userSettings.BillingCode = result.BillingCode;
                userSettings.UseCoverpage = result.UseCoverpage;

                // SaveUserSettings reports false without calling the service only when given null,
                // which cannot happen here.
                bool success = SaveUserSettings(userSettings);
                return GetJson(success);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                // Exceptions come back as a normal JSON response carrying success false and a
                // localized message, not as an HTTP error status.
                return GetJson(false, SettingsStrings.Error_SavingSettings);
            }
        }

        [HttpPost]
        public ActionResult SaveMonitorSettings(UserSettingsModel model)
        {
            try
            {
                var result = ValidateMonitorSettings(model);
                if (!result.Valid)
                {
                    return GetJson(result.Valid, result.ErrorMessage);
                }

                UserSettings userSettings = GetUserSettings();
                // Only the polling interval is changed, and it arrives already parsed and checked
                // to be positive.
                userSettings.MonitorPollingInSeconds = result.MonitorPollingInSeconds;

                bool success = SaveUserSettings(userSettings);
                return GetJson(success);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, SettingsStrings.Error_SavingSettings);
            }
        }

        [HttpPost]
        public ActionResult SaveReportSettings(UserSettingsModel model)
        {
            try
            {
                var result = ValidateReportSettings(model);
                if (!result.Valid)
                {
                    return GetJson(result.Valid, result.ErrorMessage);
                }

                UserSettings userSettings = GetUserSettings();
                // Scope carries the date range only when its type is SelectedDateRange. Otherwise
                // DateRange is left unset by ValidateReportSettings.
                userSettings.ReportsScope = result.Scope;
                userSettings.ReportsGroupBy = result.GroupBy;
                userSettings.ReportsExport = result.ExportFormat;

                bool success = SaveUserSettings(userSettings);
                return GetJson(success);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, SettingsStrings.Error_SavingSettings);
            }
        }

        [HttpPost]
        [FMPermissionsAuthorize(FMPermissions.ManageSettings)]
        public ActionResult SaveUpdateSettings(UpdatesConfigurationModel model)
        {
            try
            {
                // Unlike the user-settings saves, this maps the posted model straight into a new
                // UpdatesConfiguration with no validation and no read of the stored values.
                UpdatesConfiguration settings = new UpdatesConfiguration
                {
                    Updates = model.Updates,
                    AutoUpdates = model.AutoUpdates,
                    InstallMajorUpdates = model.InstallMajorUpdates,
                    NewUpdatesNotifications = model.NewUpdatesNotifications,
                    NotificationRecipients = model.NotificationRecipients,
                    NotifyAdministrators = model.NotifyAdministrators,
                    Occurrence = model.Occurrence,
                    UpdatesInstalledNotifications = model.UpdatesInstalledNotifications
                };

                // Overload resolution on the UpdatesConfiguration argument selects the private
                // helper, not this action, so this is not recursion.
                bool success = SaveUpdateSettings(settings);
                return GetJson(success);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, SettingsStrings.Error_SavingUpdates);
            }
        }

        [HttpPost]
        [FMPermissionsAuthorize(FMPermissions.ManageSettings)]
        public ActionResult InstallAvailableUpdates()
        {
            try
            {
                // Whatever the service returns is passed straight to GetJson as the response.
                var result = WCFClient.InstallAvailableUpdates();
                return GetJson(result);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return GetJson(false, SettingsStrings.Error_InstallingUpdates);
            }
        }

        [HttpGet]
        public JsonResult GetUpdateSettingsJson()
        {
            try
            {
                // GetUpdateSettings never returns null, because a missing configuration is
                // replaced with an empty one. It asks for the update entries too, since
                // includeUpdateEntries defaults to true.
                var updateSettings = GetUpdateSettings();
                return GetJson(true, updateSettings);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                // On failure the client receives the SettingsNotRetrieved value in place of a
                // settings object.
                return GetJson(false, UpdateSettingsResult.SettingsNotRetrieved);
            }
        }
        #region Private methods

        /// <summary>
        /// validate Client Settings
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private UserSettingsResult ValidateClientSettings(UserSettingsModel model)
        {
            UserSettingsResult result = new UserSettingsResult();


            //Resolution
            if (model.ResolutionId == 0)
            {
                // A ResolutionId of 0 counts as "nothing chosen", and this check runs before
                // parsing.
                result.ErrorMessage = SettingsStrings.Required_Resolution;
                return result;
            }

            FaxResolution resolution;
            // The numeric id is turned into its string form so Enum.TryParse can map it to a
            // FaxResolution member.
            if (!Enum.TryParse(model.ResolutionId.ToString(), out resolution))
            {
                result.ErrorMessage = SettingsStrings.Invalid_Resolution;
                return result;
            }

            //at this stage, all entered values are all valid...
            result.Signature = model.Signature;
            result.Coverpage = model.Coverpage;
            result.Resolution = resolution;
            result.BillingCode = model.BillingCode;
            result.UseCoverpage = model.UseCoverpage;
            return result;
        }

        private UserSettingsResult ValidateReportSettings(UserSettingsModel model)
        {
            // Checks run in a fixed order: scope, then dates for a date-range scope, then
            // group-by, then export format. The first failure sets ErrorMessage and returns at
            // once.
            UserSettingsResult result = new UserSettingsResult();

            //SCOPE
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
            DateTime? dtFrom = null;
            DateTime? dtTo = null;

            // Dates are validated only for the SelectedDateRange scope, and other scope types
            // ignore ScopeDateFrom and ScopeDateTo.
            if (scopeType == ScopeType.SelectedDateRange)
            {
                //validate FROM date
                if (model.ScopeDateFrom == null)
                {
                    result.ErrorMessage = ReportingStrings.Required_DateFrom;
                    return result;
                }
                // JvDateParser yields a nullable DateTime, and an unparseable string gives no
                // value, which is reported separately from a missing one.
                dtFrom = DateTimeHelpers.JvDateParser(model.ScopeDateFrom);
                if (!dtFrom.HasValue)
                {
                    result.ErrorMessage = ReportingStrings.Invalid_DateFrom;
                    return result;
                }

                //validate TO date
                if (model.ScopeDateTo == null)
                {
                    result.ErrorMessage = ReportingStrings.Required_DateTo;
                    return result;
                }
                dtTo = DateTimeHelpers.JvDateParser(model.ScopeDateTo);
                if (!dtTo.HasValue)
                {
                    result.ErrorMessage = ReportingStrings.Invalid_DateTo;
                    return result;
                }

                //compare DATES
                if (dtFrom.HasValue && dtTo.HasValue && dtFrom.Value > dtTo.Value)
                {
                    // A range whose start is after its end is rejected, while equal dates pass.
                    result.ErrorMessage = ReportingStrings.Invalid_DateRange;
                    return result;
                }

                //compare date with NOW
                if (dtFrom.HasValue && dtFrom.Value > DateTime.Now || dtTo.HasValue && dtTo.Value > DateTime.Now)
                {
                    // Reached when either date lies after the current local time, because && binds
                    // tighter than || in the condition.
                    result.ErrorMessage = ReportingStrings.Invalid_DateThanNow;
                    return result;
                }

                //check if period is not more than maximum number of years difference
                int numOfMaxYearDifference = ConfigManager.DateRangeMaxYearDifference;
                // A configured limit of 0 or less turns the maximum-span check off.
                if (numOfMaxYearDifference > 0)
                {
                    // Only calendar dates are compared. With a limit of 2 and a start of 15 March,
                    // an end of 15 March two years later passes and 16 March is rejected.
                    DateTime maxDtTo = dtFrom.Value.AddYears(numOfMaxYearDifference);
                    if (dtTo.Value.Date > maxDtTo.Date)
                    {
                        result.ErrorMessage = String.Format(GlobalStrings.Invalid_DateRangePeriod, numOfMaxYearDifference);
                        return result;
                    }
                }
            }

            //GROUP BY
            if (model.GroupById == 0)
            {
                result.ErrorMessage = ReportingStrings.Required_GrpBy;
                return result;
            }
            GroupBy grpBy;
            if (!Enum.TryParse(model.GroupById.ToString(), out grpBy))
            {
                result.ErrorMessage = ReportingStrings.Invalid_GrpBy;
                return result;
            }

            //EXPORT FORMAT
            if (model.ExportFormatId == 0)
            {
                result.ErrorMessage = ReportingStrings.Required_ExportFormat;
                return result;
            }
            ReportExportFormat reportFormat;
            if (!Enum.TryParse(model.ExportFormatId.ToString(), out reportFormat))
            {
                result.ErrorMessage = ReportingStrings.Invalid_ExportFormat;
                return result;
            }

            //at this stage, all entered values are all valid...
            result.Scope = new Scope();
            result.Scope.Type = scopeType;
            if (result.Scope.Type == ScopeType.SelectedDateRange)
            {
                result.Scope.DateRange = new DateRange();
                result.Scope.DateRange.DateFrom = dtFrom;
                // DateFrom is stored exactly as parsed, but DateTo is first passed through
                // DateTimeHelpers.GetEndDate.
                result.Scope.DateRange.DateTo = DateTimeHelpers.GetEndDate(dtTo.Value);
            }

            result.GroupBy = grpBy;
            result.ExportFormat = reportFormat;

            return result;
        }

        private UserSettingsResult ValidateMonitorSettings(UserSettingsModel model)
        {
            UserSettingsResult result = new UserSettingsResult();

            // The parsed value lands here, and TryParse overwrites it in every case.
            int refreshPeriod = 0;

            //Monitor polling in seconds cannot be empty
            if (String.IsNullOrEmpty(model.MonitorPollingInSeconds))
            {
                result.ErrorMessage = SettingsStrings.Required_RefreshFrq;
                return result;
            }

            // Int32.TryParse with default styles accepts surrounding whitespace, so " 30 " gives
            // 30. Text such as "abc", or a number beyond Int32 range, fails and yields
            // Invalid_Seconds.
            bool isValid = Int32.TryParse(model.MonitorPollingInSeconds, out refreshPeriod);
            if (!isValid)
            {
                result.ErrorMessage = SettingsStrings.Invalid_Seconds;
                return result;
            }

            // Parsed values of 0 or below, for example "0" or "-5", are rejected with a message
            // distinct from the not-a-number case.
            if (refreshPeriod <= 0)
            {
                result.ErrorMessage = SettingsStrings.Invalid_SecondValue;
                return result;
            }

            result.MonitorPollingInSeconds = refreshPeriod;

            return result;
        }

        /// <summary>
        /// Get current user settings object from WCF service
        /// </summary>
        /// <returns></returns>
        private UserSettings GetUserSettings()
        {
            // May return null for a user who has never saved settings.
            var userSettings = WCFClient.GetUserSettings(SessionHelper.AuthenticatedUser.FMIdentity.Guid);

            //if user setting is not yet existing, create a new one with default values
            if (userSettings == null)
            {
                userSettings = new UserSettings();
                // The new object is tied to the current user's Guid so that a later save is stored
                // for this user.
                userSettings.ObjectId = SessionHelper.AuthenticatedUser.FMIdentity.Guid;
            }

            return userSettings;
        }

        /// <summary>
        /// Save user settings by invoking the WCF service
        /// </summary>
        /// <param name="userSettings"></param>
        /// <returns></returns>
        private bool SaveUserSettings(UserSettings userSettings)
        {
            // Stays false when given null, so the caller sees a failed save without a service
            // call.
            bool result = false;
            if (userSettings != null)
            {
                result = WCFClient.SaveUserSettings(userSettings);
            }
            return result;
        }

        /// <summary>
        /// Get updates configuration object from WCF service
        /// </summary>
        /// <returns></returns>
        private UpdatesConfiguration GetUpdateSettings(bool includeUpdateEntries = true)
        {
            // The ?? fallback gives callers an empty configuration in place of null.
            return WCFClient.GetUpdateSettings(includeUpdateEntries) ?? new UpdatesConfiguration();
        }

        /// <summary>
        /// Save updates configuration by invoking the WCF service
        /// </summary>
        /// <param name="updateSettings"></param>
        /// <returns></returns>
        private bool SaveUpdateSettings(UpdatesConfiguration updateSettings)
        {
            bool result = false;
            if (updateSettings != null)
            {
                result = WCFClient.SaveUpdatesConfiguration(updateSettings);
            }
            return result;
        }

        private string GetReferrerController()
        {
            // A request without a Referer header has no referring controller.
            if (Request.UrlReferrer == null)
                return null;

            string url = Request.UrlReferrer.ToString();
            // The referrer is split at its first '?'. For a referrer ending in
            // Reporting/Index?x=1, the text before '?' becomes the path and "x=1" the query.
            int pos = url.IndexOf('?');
            string query = null;
            string path;

            if (pos != -1)
            {
                path = url.Substring(0, pos);
                query = url.Substring(pos + 1);
            }
            else
            {
                path = url;
            }

            // Builds a throwaway HttpContext for the referrer URL so the application's routing
            // table can match it as if it were an incoming request. The response writes into a
            // StringWriter and is never sent.
            HttpRequest request = new HttpRequest(null, path, query);
            HttpResponse response = new HttpResponse(new StringWriter());
            HttpContext context = new HttpContext(request, response);
            // Under Mono a request made here has the file path "/", which routing reads: give it the path.
            context.RewritePath(request.Path);

            // Get the RouteData from the path
            RouteData rd = RouteTable.Routes.GetRouteData(new HttpContextWrapper(context));
            // No route matches the referrer, or the matched route gives no controller value, so
            // there is no controller name to report.
            if (rd == null || rd.Values["controller"] == null)
                return null;

            // Get the controller from the RouteData
            return rd.Values["controller"].ToString();
        }

        #endregion
    }
}
