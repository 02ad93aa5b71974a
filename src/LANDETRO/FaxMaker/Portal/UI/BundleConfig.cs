using LANDETRO.FaxMaker.Portal.UI.Other;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Optimization;

namespace LANDETRO.FaxMaker.Portal.UI
{
    public static class BundleConfig
    {
        public static void RegisterBundles(BundleCollection bundles)
        {
            bundles.IgnoreList.Clear();

            var isDebug = IsDebug;
            var bundleDefinitions = new List<Tuple<string, string, string[]>>();

            bundleDefinitions.AddRange(RegisterScriptBundles(bundles, isDebug));
            bundleDefinitions.AddRange(RegisterStyleBundles(bundles, isDebug));
            if (isDebug)
            {
                UpdateBundlesBatchFile(bundleDefinitions);
            }
        }

        private static List<Tuple<string, string, string[]>> RegisterScriptBundles(BundleCollection bundles, bool isDebug)
        {
            var bundleDefinitions = new List<Tuple<string, string, string[]>>
            {
                new Tuple<string, string, string[]>
                (
                    "~/globalJs",
                    "~/Scripts/global.min.js",
                    new string[]
                    {
                        //vendors
                        "~/Scripts/vendor/jquery-ui.js",
                        "~/Scripts/vendor/jquery-ui-datepicker-regional.js",
                        "~/Scripts/vendor/jquery.unobtrusive-ajax.js",
                        "~/Scripts/vendor/angular.js",
                        "~/Scripts/vendor/handlebars1.3.0.js",
                        "~/Scripts/vendor/clamp.js",
                        "~/Scripts/vendor/timepicker.js",
                        "~/Scripts/vendor/jquery.cookie.js",
                        "~/Scripts/vendor/jquery.tagify.js",
                        "~/Scripts/vendor/icheck.js",
                        //custom
                        "~/Scripts/custom/breadcrumbs.js",
                        "~/Scripts/custom/cards.js",
                        "~/Scripts/custom/side-nav.js",
                        "~/Scripts/custom/form.js",
                        "~/Scripts/custom/modals.js",
                        "~/Scripts/custom/date-time-picker.js",
                        "~/Scripts/custom/daterange-picker.js",
                        "~/Scripts/custom/tagify-cust.js",
                        "~/Scripts/custom/icheck-cust.js",
                        "~/Scripts/custom/login.js",
                        "~/Scripts/custom/settings-controls.js",
                        "~/Scripts/custom/user-profile.js",
                        "~/Scripts/custom/ticker-licensing.js",
                        "~/Scripts/custom/selector.js",
                        //monitor
                        "~/Scripts/pages/monitor/angularHelper.js",
                        "~/Scripts/pages/monitor/dateTime.js",
                        "~/Scripts/pages/monitor/enum.js",
                        "~/Scripts/pages/monitor/keyboardEvents.js",
                        "~/Scripts/pages/monitor/mouseScroll.js",
                        "~/Scripts/pages/monitor/tableSort.js",
                        //others
                        "~/Scripts/pages/helpManual.js",
                        "~/Scripts/pages/site.js",
                        "~/Scripts/custom/ajaxExtensions.js",
                        "~/Content/loader/js/loader.js",
                        "~/Scripts/custom/notif.js",
                        //settings pages
                        "~/Scripts/pages/settings/transit-loaders.js",
                        "~/Scripts/pages/settings/settings-controls.js",
                        "~/Scripts/pages/settings/settingsHelper.js",
                        "~/Scripts/pages/settings/ui-messages.js",
                        "~/Scripts/pages/settings/pageSettings.js",
                        "~/Scripts/pages/settings/pageUserClientSettings.js",
                        "~/Scripts/pages/settings/pageUserReportSettings.js",
                        "~/Scripts/pages/settings/pageUserMonitorSettings.js",
                        "~/Scripts/pages/settings/pageUpdateSettings.js",
                        //login pages
                        "~/Scripts/pages/logon/pageLogon.js",
                        "~/Scripts/pages/logon/pageUserProfile.js"
                    }
                ),
                new Tuple<string, string, string[]>
                (
                    "~/reportJs",
                    "~/Scripts/report.min.js",
                    new string[]
                    {
                        //custom
                        "~/Scripts/custom/globals.js",
                        "~/Scripts/custom/buttons.js",
                        "~/Scripts/custom/filters.js",
                        "~/Scripts/custom/reports.js",
                        "~/Scripts/custom/tabs.js",
                        "~/Scripts/custom/selector.js",
                        //report pages
                        "~/Scripts/pages/reporting/pageCustomReportItem.js",
                        "~/Scripts/pages/reporting/pageCustomReports.js",
                        "~/Scripts/pages/reporting/pageDefaultReportItem.js",
                        "~/Scripts/pages/reporting/pageDefaultReports.js",
                        "~/Scripts/pages/reporting/pageScheduledReports.js",
                        "~/Scripts/pages/reporting/pageScheduledReportItem.js",
                        "~/Scripts/pages/reporting/pageReport.js",
                    }
                ),
                new Tuple<string, string, string[]>
                (
                    "~/clientJs",
                    "~/Scripts/client.min.js",
                    new string[]
                    {
                        //vendors
                        "~/Scripts/vendor/jquery.autosize.js",
                        "~/Scripts/vendor/jquery.datetimepicker.js",
                        //custom
                        "~/Scripts/custom/address-book.js",
                        "~/Scripts/pages/client/client.js",
                        "~/Scripts/custom/fUpload.js"
                    }
                ),
                new Tuple<string, string, string[]>
                (
                    "~/monitorJs",
                    "~/Scripts/monitor.min.js",
                    new string[]
                    {
                        //vendors
                        "~/Scripts/vendor/angular-sanitize.js",
                         //custom
                        "~/Scripts/custom/monitor-faxlines.js",
                        "~/Scripts/custom/selector.js",
                        //monitor pages
                        "~/Scripts/pages/monitor/angularHelper.js",
                        "~/Scripts/pages/monitor/dateTime.js",
                        "~/Scripts/pages/monitor/enum.js",
                        "~/Scripts/pages/monitor/keyboardEvents.js",
                        "~/Scripts/pages/monitor/monitorEnums.js",
                        "~/Scripts/pages/monitor/mouseScroll.js",
                        "~/Scripts/pages/monitor/pageLines.js",
                        "~/Scripts/pages/monitor/pageQueue.js",
                        "~/Scripts/pages/monitor/pageSMS.js",
                        "~/Scripts/pages/monitor/tableSort.js",
                    }
                ),  
                new Tuple<string, string, string[]>
                (
                    "~/notificationsJs",
                    "~/Scripts/notifications.min.js",
                    new string[]
                    {
                         //custom
                        "~/Scripts/custom/selector.js",
                        "~/Scripts/vendor/chosen.jquery.js",
                        //notification pages
                        "~/Scripts/pages/notifications/angularHelper.js",
                        "~/Scripts/pages/notifications/dateTime.js",
                        "~/Scripts/pages/notifications/enum.js",
                        "~/Scripts/pages/notifications/keyboardEvents.js",
                        "~/Scripts/pages/notifications/notificationsEnums.js",
                        "~/Scripts/pages/notifications/mouseScroll.js",
                        "~/Scripts/pages/notifications/pageNotifications.js",
                        "~/Scripts/pages/notifications/tableSort.js",
                    }
                )
            };

            foreach (var bundleDef in bundleDefinitions)
            {
                bundles.Add(GetScriptBundle(isDebug, bundleDef.Item1, bundleDef.Item2, bundleDef.Item3));
            }

            return bundleDefinitions;
        }

        private static List<Tuple<string, string, string[]>> RegisterStyleBundles(BundleCollection bundles, bool isDebug)
        {
            var bundleDefinitions = new List<Tuple<string, string, string[]>>
            {
                new Tuple<string, string, string[]>
                (
                    "~/Content/fonts/_",
                    "~/Content/fonts/fonts.min.css",
                    new string[]
                    {
                        "~/Content/fonts/font-awesome.css",
                        "~/Content/fonts/pictos.css"
                    }
                ),
                new Tuple<string, string, string[]>
                (
                    "~/Content/_",
                    "~/Content/content.min.css",
                    new string[]
                    {
                        "~/Content/main.css",
                        "~/Content/mirage.css",
                        "~/Content/chosen.css"
                    }
                ),
                new Tuple<string, string, string[]>
                (
                    "~/Content/loader/css/_",
                    "~/Content/loader/css/loader.min.css",
                    new string[]
                    {
                        "~/Content/loader/css/loader.css"
                    }
                )
            };

            foreach (var bundleDef in bundleDefinitions)
            {
                bundles.Add(GetStyleBundle(isDebug, bundleDef.Item1, bundleDef.Item2, bundleDef.Item3));
            }

            return bundleDefinitions;
        }

        public static void RegisterBundles(BundleCollection bundles, CultureInfo culture)
        {
            var isDebug = IsDebug;

            //add localization
            var messagesScript = new StringBuilder("~/Scripts/localization/messages");
            if (culture != null)
            {
                var localeTag = culture.TwoLetterISOLanguageName.ToLowerInvariant();
                if (!string.IsNullOrEmpty(localeTag) && localeTag != "en")
                {
                    var localePath = HttpContext.Current.Server.MapPath(messagesScript.ToString()) + "." + localeTag;
                    if (File.Exists(localePath + ".js") || File.Exists(localePath + ".min.js"))
                    {
                        //language file exists
                        messagesScript.Append(".");
                        messagesScript.Append(localeTag);
                    }
                }
            }
            var messagesScriptLocale = messagesScript.ToString();
            var messagesScriptDebug = messagesScriptLocale + ".js";
            var messagesScriptRelease = messagesScriptLocale + ".min.js";
            var messagesScriptBundle = GetScriptBundle(isDebug, GetMessagesBundleName(culture), messagesScriptRelease,
                                                        new[] { messagesScriptDebug });
            lock (bundles)
            {
                bundles.Add(messagesScriptBundle);
            }
        }

        /// <summary>
        /// The "~/resources" messages bundle of a UI language: each language has its own, so a
        /// session in one language does not change the messages of another.
        /// </summary>
        public static string GetMessagesBundleName(CultureInfo culture)
        {
            return culture == null ? "~/resources" : "~/resources/" + culture.TwoLetterISOLanguageName.ToLowerInvariant();
        }

        private static ScriptBundle GetScriptBundle(bool isDebug, string bundleName, string releaseFile, string[] debugFiles)
        {
            var bundle = new ScriptBundle(bundleName);
            return (ScriptBundle)GetBundle(isDebug, bundle, releaseFile, debugFiles);
        }

        private static StyleBundle GetStyleBundle(bool isDebug, string bundleName, string releaseFile, string[] debugFiles)
        {
            var bundle = new StyleBundle(bundleName);
            return (StyleBundle)GetBundle(isDebug, bundle, releaseFile, debugFiles);
        }

        private static Bundle GetBundle(bool isDebug, Bundle bundle, string releaseFile, string[] debugFiles)
        {
            var filesToInclude = UseMinifiedFiles(isDebug, releaseFile) ? new[] { releaseFile } : debugFiles;

            bundle.Orderer = new OrderBundle();
            bundle.Include(filesToInclude);
            bundle.Transforms.Clear();
            return bundle;
        }

        private static bool UseMinifiedFiles(bool isDebug, string releaseFile)
        {
            return !isDebug && File.Exists(HttpContext.Current.Server.MapPath(releaseFile));
        }

        private static bool IsDebug
        {
            get 
            {
                var isDebug = false;
                #if DEBUG
                    isDebug = true;
                #endif
                return isDebug;
            }
        }

        #region Update Batch File

        private static void UpdateBundlesBatchFile(List<Tuple<string, string, string[]>> bundleDefinitions)
        {
            var delimiter = "REM BUNDLES";
            var bundleCalls = CreateBundleCalls(bundleDefinitions, delimiter);
            WriteBundlesBatchFile(delimiter, bundleCalls);
        }

        private static string CreateBundleCalls(List<Tuple<string, string, string[]>> bundleDefinitions, string delimiter)
        {
            var bundleCalls = new StringBuilder();
            bundleCalls.AppendLine(delimiter);

            foreach (var bundleDef in bundleDefinitions)
            {
                bundleCalls.Append("\"%PROJECT_DIR%\\..\\..\\..\\Tools\\MicrosoftAjaxMinifier\\ajaxmin.exe\" ");
                foreach (var inputFile in bundleDef.Item3)
                {
                    bundleCalls.Append(inputFile.ToCmdLinePath());
                }
                bundleCalls.AppendFormat("-out {0} -clobber", bundleDef.Item2.ToCmdLinePath());
                bundleCalls.AppendLine();
            }

            bundleCalls.Append(delimiter);

            return bundleCalls.ToString();
        }

        private static void WriteBundlesBatchFile(string delimiter, string bundleCalls)
        {
            var batchFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\..\\..\\build\\build_web.cmd");

            var originalBatch = File.ReadAllText(batchFilePath);

            var newBatch = Regex.Replace(originalBatch, string.Format("{0}.+{0}", delimiter), bundleCalls, RegexOptions.Singleline);
            
            if (originalBatch != newBatch)
            {
                File.WriteAllText(batchFilePath, newBatch);
            }
        }

        private static string ToCmdLinePath(this string filePath)
        {
            filePath = filePath.Replace("/", "\\");
            filePath = filePath.Replace("~", "%PROJECT_DIR%");
            filePath = String.Format("\"{0}\" ", filePath);

            return filePath;
        }
        #endregion Update Batch File

    }
}
