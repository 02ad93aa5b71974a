// Stand-in fax server: its updates service. The options and the available updates are the
// store's; installing takes every available update, so none is listed afterwards.
using System.Linq;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.UserManagement;
using LANDETRO.FaxMaker.WCF.Update.ServiceObjects;
using Newtonsoft.Json;

namespace FaxServer
{
    public class UpdatesConfigurationService : IUpdatesConfiguration
    {
        /// <summary>
        /// A copy of the stored configuration, as the service would send it; without the updates
        /// when they are not asked for.
        /// </summary>
        public UpdatesConfiguration GetUpdateSettings(bool includeUpdateEntries)
        {
            lock (Store.Current)
            {
                var copy = JsonConvert.DeserializeObject<UpdatesConfiguration>(JsonConvert.SerializeObject(Store.Current.UpdatesConfiguration));
                if (!includeUpdateEntries)
                {
                    copy.Updates = null;
                }
                return copy;
            }
        }

        /// <summary>
        /// Keeps the options; the available updates stay the server's own.
        /// </summary>
        public bool SaveUpdateSettings(UpdatesConfiguration updateSettings)
        {
            if (updateSettings == null)
            {
                return false;
            }
            lock (Store.Current)
            {
                updateSettings.Updates = Store.Current.UpdatesConfiguration.Updates;
                Store.Current.UpdatesConfiguration = updateSettings;
                return true;
            }
        }

        /// <summary>
        /// Installs the available updates and, when asked to, tells the recipients (and the
        /// administrators) which ones were installed.
        /// </summary>
        public bool InstallAvailableUpdates()
        {
            lock (Store.Current)
            {
                UpdatesConfiguration config = Store.Current.UpdatesConfiguration;
                var installed = config.Updates.Select(u => u.Name).ToList();
                config.Updates.Clear();
                if (installed.Count > 0 && config.UpdatesInstalledNotifications)
                {
                    var recipients = (config.NotificationRecipients ?? Enumerable.Empty<string>()).ToList();
                    if (config.NotifyAdministrators)
                    {
                        recipients.AddRange(Store.Current.Users.Where(u => u.Permissions.Contains(FMPermissions.ManageSettings)).Select(u => u.Email));
                    }
                    foreach (string recipient in recipients.Distinct())
                    {
                        Store.SendMail(recipient, "Updates installed", string.Join("\n", installed));
                    }
                }
                return true;
            }
        }
    }
}
