/*
 * Update settings: switches for automatic and major installs, a schedule, switches and recipients
 * for notifications, and the list of available updates.
 */
using System.Collections.Generic;
using System.Linq;
using LANDETRO.FaxMaker.Settings;
using SchedulingFramework;

namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    public class UpdatesConfigurationModel
    {
        public bool AutoUpdates { get; set; }
        public bool InstallMajorUpdates { get; set; }

        public ScheduleDefinition Occurrence { get; set; }

        public bool NewUpdatesNotifications { get; set; }
        public bool UpdatesInstalledNotifications { get; set; }
        public bool NotifyAdministrators { get; set; }

        public List<string> NotificationRecipients { get; set; }

        public List<UpdateDefinition> Updates { get; set; }
        /// <summary>
        /// Scans Updates on each read and returns the first entry classed as MajorUpgrade, or null
        /// if there is none; the constructor leaves Updates unset, so it must be assigned before
        /// this is read.
        /// </summary>
        public UpdateDefinition MajorUpgrade { get { return Updates.FirstOrDefault(u => u.Classification == UpdateClassification.MajorUpgrade); } }

        public UpdatesConfigurationModel() 
        {
            NotificationRecipients = new List<string>(); 
            Occurrence = new ScheduleDefinition();
        }
    }
}
