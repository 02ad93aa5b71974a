// Stand-in for the fax server's settings library: the product-updates configuration.
using System;
using System.Collections.Generic;
using SchedulingFramework;

namespace LANDETRO.FaxMaker.Settings
{
    public class UpdatesConfiguration
    {
        public List<UpdateDefinition> Updates { get; set; }

        public bool AutoUpdates { get; set; }

        public bool InstallMajorUpdates { get; set; }

        public bool NewUpdatesNotifications { get; set; }

        public List<string> NotificationRecipients { get; set; }

        public bool NotifyAdministrators { get; set; }

        public ScheduleDefinition Occurrence { get; set; }

        public bool UpdatesInstalledNotifications { get; set; }
    }

    public class UpdateDefinition
    {
        public string Name { get; set; }

        public UpdateClassification Classification { get; set; }

        public DateTime ReleaseDate { get; set; }

        public string Description { get; set; }
    }
}
