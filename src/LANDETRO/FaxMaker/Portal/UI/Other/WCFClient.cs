using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LANDETRO.FaxMaker.AddressBook;
using LANDETRO.FaxMaker.WCF.Reporting.ServiceObjects;
using LANDETRO.FaxMaker.WCF.Update.ServiceObjects;
using LANDETRO.FaxMaker.WCF.User.ServiceObjects;
using LANDETRO.Common.WCF.Base;
using LANDETRO.FaxMaker.Settings;
using Newtonsoft.Json;
using System.Threading;
using System.IO;
using System.Web;
using LANDETRO.FaxMaker.UserManagement;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    /// <summary>
    /// Static helpers that open one service client per call and dispose it once that call returns,
    /// so no connection is shared between requests or threads.
    /// </summary>
    public class WCFClient
    {
        /// <summary>
        /// Size of each chunk asked for when a report is downloaded in parts: 10 * 1024 * 1024 =
        /// 10485760 bytes.
        /// </summary>
        private const int fileTransferSizeInBytes = 10485760; // 10 MB 

        #region address book operations

        /// <summary>
        /// The service result is copied into a list of IContact so the caller gets a list and not
        /// the service's own collection type.
        /// </summary>
        public static IList<IContact> GetPersonalAddressBookContacts(string userId)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.GetPersonalAddressBookContacts(userId).ToList<IContact>();
            }
        }

        public static bool AddPersonalAddressBookContact(string userId, IContact contact)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                // The cast throws InvalidCastException if the contact passed in is an IContact of
                // any class other than AddressBook.Contact, because the service only takes that
                // concrete type.
                return client.Client.AddPersonalAddressBookContact(userId, (LANDETRO.FaxMaker.AddressBook.Contact)contact);
            }
        }

        public static bool UpdatePersonalAddressBookContact(string userId, IContact contact)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.UpdatePersonalAddressBookContact(userId, (LANDETRO.FaxMaker.AddressBook.Contact)contact);
            }
        }

        public static bool DeletePersonalAddressBookContact(string userId, string contactId)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.DeletePersonalAddressBookContact(userId, contactId);
            }
        }

        public static IList<IContact> GetSharedAddressBookContacts(string userId)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.GetSharedAddressBookContacts(userId).ToList<IContact>();
            }
        }

        public static bool AddSharedAddressBookContact(string userId, IContact contact)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.AddSharedAddressBookContact(userId, (LANDETRO.FaxMaker.AddressBook.Contact)contact);
            }
        }

        public static bool UpdateSharedAddressBookContact(string userId, IContact contact)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.UpdateSharedAddressBookContact(userId, (LANDETRO.FaxMaker.AddressBook.Contact)contact);
            }
        }

        public static bool DeleteSharedAddressBookContact(string userId, string contactId)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.DeleteSharedAddressBookContact(userId, contactId);
            }
        }

        /// <summary>
        /// Username, password and e-mail are passed on with every mail-server call, so the caller
        /// must keep them for as long as it works with that address book.
        /// </summary>
        public static bool HasExchange(string username, string password, string email)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.HasExchange(username, password, email);
            }
        }

        public static IList<IContact> GetExchangeAddressBookContacts(string username, string password, string email)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.GetExchangeAddressBookContacts(username, password, email).ToList<IContact>();
            }
        }

        public static bool AddExchangeAddressBookContact(string username, string password, string email, IContact contact)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.AddExchangeAddressBookContact(username, password, email, (LANDETRO.FaxMaker.AddressBook.Contact)contact);
            }
        }

        public static bool UpdateExchangeAddressBookContact(string username, string password, string email, IContact contact)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.UpdateExchangeAddressBookContact(username, password, email, (LANDETRO.FaxMaker.AddressBook.Contact)contact);
            }
        }

        public static bool DeleteExchangeAddressBookContact(string username, string password, string email, string contactId)
        {
            using (var client = new WCFClient<IAddressBook, WindowsClientMessageInspector>())
            {
                return client.Client.DeleteExchangeAddressBookContact(username, password, email, contactId);
            }
        }

        #endregion



        /// <summary>
        /// The sync identifier is not used; the result is always the whole content of lines.txt in
        /// the temp folder.
        /// </summary>
        public static string GetLines(string lastSyncIdentifier)
        {
            return ReadJsonFile("lines.txt");
        }

        public static string GetQueuedFaxes(string lastSyncIdentifier)
        {
            return ReadJsonFile("queue.txt");
        }

        /// <summary>
        /// The fax id is not used, so every id gets the same properties file.
        /// </summary>
        public static string GetQueuedFax(string faxId)
        {
            return ReadJsonFile("faxProperties.txt");
        }

        /// <summary>
        /// Unlike ReadJsonFile, this returns sms.txt exactly as stored, with line breaks and tabs
        /// left in place.
        /// </summary>
        public static string GetSMSInfo(string lastSyncIdentifier)
        {
            string tempPath = HttpContext.Current.Server.MapPath("~/temp");
            string filename = Path.Combine(tempPath, "sms.txt");
            using (StreamReader sr = new StreamReader(filename))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Joins the lines of a file in the temp folder into one string, with tabs made into spaces
        /// and each line trimmed. For example "{\n\t\"a\": 1\n}" becomes "{\"a\": 1}". Throws if
        /// the file does not exist, and needs a current HttpContext.
        /// </summary>
        private static string ReadJsonFile(string filename)
        {
            string tempPath = HttpContext.Current.Server.MapPath("~/temp");
            string path = Path.Combine(tempPath, filename);
            StringBuilder sb = new StringBuilder();
            using (StreamReader sr = new StreamReader(path))
            {
                string line;

                do
                {
                    line = sr.ReadLine();
                    if (line != null)
                    {
                        // ReadLine already removes the line ends, so the only change these
                        // replacements make is to turn tabs into spaces before the trim.
                        line = line.Replace('\t', ' ');
                        line = line.Replace('\r', ' ');
                        line = line.Replace('\n', ' ');
                        line = line.Replace('\t', ' ');
                        line = line.Replace('\r', ' ');
                        line = line.Replace('\n', ' ');
                        line = line.Replace('\t', ' ');
                        line = line.Replace('\r', ' ');
                        line = line.Replace('\n', ' ');
                        line = line.Trim();

                        // Lines are joined with nothing between them, so a JSON string value that
                        // runs over two lines loses the line break.
                        sb.Append(line);
                    }
                }
                while (line != null);
            }
            return sb.ToString();
        }


        /// <summary>
        /// Saves the custom report.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <returns>
        /// Returns a bool value depending on the result of the save operation
        /// </returns>
        public static bool SaveCustomReport(CustomReport report)
        {
            using (var client = new WCFClient<IUserReportOptions, WindowsClientMessageInspector>())
            {
                return client.Client.SaveCustomReport(report);
            }
        }

        /// <summary>
        /// Deletes the custom reports.
        /// </summary>
        /// <param name="reportIDs">The report id.</param>
        public static IDictionary<Guid, bool> DeleteCustomReports(Guid[] reportIDs)
        {
            using (var client = new WCFClient<IUserReportOptions, WindowsClientMessageInspector>())
            {
                return client.Client.DeleteCustomReports(reportIDs);
            }
        }

        /// <summary>
        /// Retrieves the custom report by ID.
        /// </summary>
        /// <param name="reportID">The unique ID of the report</param>
        /// <returns>
        /// Returns null if the requested report has not been found in database, otherwise - the requested report
        /// </returns>
        public static CustomReport GetCustomReportByID(Guid reportID)
        {
            using (var client = new WCFClient<IUserReportOptions, WindowsClientMessageInspector>())
            {
                // The current thread's culture and UTC offset go with the request so that the
                // service formats the report for this user.
                return client.Client.GetCustomReportByID(GetWCFUserServiceCulture(), reportID);
            }
        }

        /// <summary>
        /// Gets all custom reports for a given user.
        /// </summary>
        /// <param name="userID">The user ID</param>
        /// <returns>
        /// Returns the list of available Custom Reports for the given user
        /// </returns>
        public static IList<CustomReport> GetAllUserCustomReports(Guid userID)
        {
            using (var client = new WCFClient<IUserReportOptions, WindowsClientMessageInspector>())
            {
                return client.Client.GetAllUserCustomReports(GetWCFUserServiceCulture(), userID);
            }
        }

        /// <summary>
        /// Saves a scheduled report into the database
        /// </summary>
        /// <param name="report">The report object to be saved</param>
        /// <returns>
        /// Returns a bool value depending on the result of the 'save scheduled report' operation
        /// </returns>
        public static bool SaveScheduledReport(ScheduledReport report)
        {
            using (var client = new WCFClient<IUserReportOptions, WindowsClientMessageInspector>())
            {
                return client.Client.SaveScheduledReport(GetWCFUserServiceCulture(), report);
            }
        }

        /// <summary>
        /// Deletes several scheduled reports based on an array of unique identifiers.
        /// If a scheduled report is not found, it will be skipped.
        /// </summary>
        /// <param name="reportIDs">The scheduled report unique ID</param>
        /// <returns>
        /// Returns the result of the delete operation for each of the specified unique IDs
        /// </returns>
        public static IDictionary<Guid, bool> DeleteScheduledReports(Guid[] reportIDs)
        {
            using (var client = new WCFClient<IUserReportOptions, WindowsClientMessageInspector>())
            {
                return client.Client.DeleteScheduledReports(reportIDs);
            }
        }

        /// <summary>
        /// Retrieves the scheduled report by ID.
        /// </summary>
        /// <param name="ID">The unique ID of the report</param>
        /// <returns>
        /// Returns null if the requested report has not been found in database, otherwise - the requested report
        /// </returns>
        public static ScheduledReport GetScheduledReportByID(Guid ID)
        {
            using (var client = new WCFClient<IUserReportOptions, WindowsClientMessageInspector>())
            {
                return client.Client.GetScheduledReportByID(GetWCFUserServiceCulture(), ID);
            }
        }

        /// <summary>
        /// Gets all scheduled reports for a given user.
        /// </summary>
        /// <param name="userID">The user ID</param>
        /// <returns>
        /// Returns the list of available scheduled reports for the given user
        /// </returns>
        public static IList<ScheduledReport> GetAllUserScheduledReports(Guid userID)
        {
            using (var client = new WCFClient<IUserReportOptions, WindowsClientMessageInspector>())
            {
                return client.Client.GetAllUserScheduledReports(GetWCFUserServiceCulture(), userID);
            }
        }
        
        /// <summary>
        /// Gets the reports count for a specified client
        /// </summary>
        /// <param name="userID">The user ID</param>
        /// <returns>
        /// Returns the count of custom and scheduled reports for the specified client
        /// </returns>
        public static ReportsCount GetReportsCount(Guid userID)
        {
            using (var client = new WCFClient<IUserReportOptions, WindowsClientMessageInspector>())
            {
                return client.Client.GetReportsCount(userID);
            }
        }

        /// <summary>
        /// Gets the culture for WCF calls
        /// </summary>
        /// <returns>
        /// Returns the culture
        /// </returns>
        private static WCF.User.ServiceObjects.Culture GetWCFUserServiceCulture()
        {
            return new WCF.User.ServiceObjects.Culture()
            {
                UtcOffset = Helper.UtcOffset,
                CultureID = Thread.CurrentThread.CurrentCulture.LCID,
                UICultureID = Thread.CurrentThread.CurrentUICulture.LCID
            };
        }

        #region User Management

        public static bool ResetPasswordByMail(string userName)
        {
            using (var client = new WCFClient<IFMUserManagement, WindowsClientMessageInspector>())
            {
                return client.Client.ResetPasswordByMail(userName);
            }
        }

        public static bool SetPasswordBytoken(string username, string token, string newPassword)
        {
            using (var client = new WCFClient<IFMUserManagement, WindowsClientMessageInspector>())
            {
                return client.Client.SetPasswordBytoken(username, token, newPassword);
            }
        }

        
        public static FMPrincipal Authenticate(string username, string password)
        {
            using (var client = new WCFClient<IFMUserManagement, WindowsClientMessageInspector>())
            {
                return client.Client.Authenticate(username, password);
            }
        }
        
        /// <summary>
        /// The user id is not passed on; the service gives back one directory service type for
        /// everyone.
        /// </summary>
        public static DSType GetDirectoryServiceType(string userId)
        {
            using (var client = new WCFClient<IFMUserManagement, WindowsClientMessageInspector>())
            {
                return client.Client.GetDirectoryServiceType();
            }
        }

        public static bool ResetPassword(string username, string oldPassword, string newPassword)
        {
            using (var client = new WCFClient<IFMUserManagement, WindowsClientMessageInspector>())
            {
                return client.Client.ResetPassword(username, oldPassword, newPassword);
            }
        }        

        #endregion

        public static UpdatesConfiguration GetUpdateSettings(bool includeUpdateEntries = true)
        {
            using (var client = new WCFClient<IUpdatesConfiguration, WindowsClientMessageInspector>())
            {
                return client.Client.GetUpdateSettings(includeUpdateEntries);
            }
        }

        public static bool SaveUpdatesConfiguration(UpdatesConfiguration updateSettings)
        {
            using (var client = new WCFClient<IUpdatesConfiguration, WindowsClientMessageInspector>())
            {
                return client.Client.SaveUpdateSettings(updateSettings);
            }
        }

        public static bool InstallAvailableUpdates()
        {
            using (var client = new WCFClient<IUpdatesConfiguration, WindowsClientMessageInspector>())
            {
                return client.Client.InstallAvailableUpdates();
            }
        }
        
        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>
        /// UserSettings
        /// </returns>
        public static UserSettings GetUserSettings(string userId)
        {
            using (var client = new WCFClient<IUserSettings, WindowsClientMessageInspector>())
            {
                return client.Client.GetUserSettings(GetWCFUserServiceCulture(), userId);
            }
        }

        /// <summary>
        /// Saves a particular user's static settings entry into the database.
        /// </summary>
        /// <param name="userSettings">The user settings to be saved.</param>
        /// <returns>
        /// Returns a bool value depending on the result of the "save user settings" operation.
        /// </returns>
        public static bool SaveUserSettings(UserSettings userSettings)
        {
            using (var client = new WCFClient<IUserSettings, WindowsClientMessageInspector>())
            {
                return client.Client.SaveUserSettings(GetWCFUserServiceCulture(), userSettings);
            }
        }

        /// <summary>
        /// Gets the report.
        /// </summary>
        /// <param name="reportName">Name of the report.</param>
        /// <param name="reportType">Type of the report.</param>
        /// <param name="exportFormat">The export format.</param>
        /// <param name="periodDates">The period dates.</param>
        /// <param name="reportFilters">The report filters.</param>
        public static byte[] GetReport(string reportName, ReportType reportType, ReportExportFormat exportFormat, DateRange periodDates, IList<ReportFilter> reportFilters)
        {
            // Downloads a report in chunks of at most fileTransferSizeInBytes and joins them. The
            // same session id on every call lets the service keep returning parts of one generated
            // report. The index is the byte offset of the next chunk: after chunks of 10485760 and
            // 2000 bytes it is 10487760.
            byte[] response = null;
            int index = 0;
            bool isFinished = false;
            MemoryStream memoryStream = new MemoryStream();
            using (var client = new WCFClient<WCF.Reporting.ServiceObjects.IReportService, WindowsClientMessageInspector>())
            {
                var generateSessionId = Guid.NewGuid();
                while (!isFinished)
                {
                    response = client.Client.GetPartialReport(GetWCFReportingServiceCulture(), reportName, reportType, exportFormat, periodDates, reportFilters, generateSessionId, fileTransferSizeInBytes, index, out isFinished);
                    if (response != null && response.Length > 0)
                    {
                        memoryStream.Write(response, 0, response.Length);
                        index += response.Length;
                    }
                }

                return memoryStream.ToArray();
            }
        }

        public static void SendUsageEmail(string emailTo, string reportName, ReportType reportType, DateRange periodDates, IList<ReportFilter> reportFilters, byte[] attachment, ReportExportFormat exportFormat)
        {
            using (var client = new WCFClient<WCF.Reporting.ServiceObjects.IReportService, WindowsClientMessageInspector>())
            {
                client.Client.SendUsageEmail(GetWCFReportingServiceCulture(), emailTo, reportName, reportType, periodDates, reportFilters, attachment, exportFormat);
            }
        }

        /// <summary>
        /// Gets the culture for WCF calls
        /// </summary>
        /// <returns>
        /// Returns the culture
        /// </returns>
        private static WCF.Reporting.ServiceObjects.Culture GetWCFReportingServiceCulture()
        {
            return new WCF.Reporting.ServiceObjects.Culture()
            {
                UtcOffset = Helper.UtcOffset,
                CultureID = Thread.CurrentThread.CurrentCulture.LCID,
                UICultureID = Thread.CurrentThread.CurrentUICulture.LCID
            };
        }

    }
}
