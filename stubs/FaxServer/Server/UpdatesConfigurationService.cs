// Stand-in fax server: its updates service (filled by the settings' issue).
using System;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.WCF.Update.ServiceObjects;

namespace FaxServer
{
    public class UpdatesConfigurationService : IUpdatesConfiguration
    {
        public UpdatesConfiguration GetUpdateSettings(bool includeUpdateEntries)
        {
            throw new NotImplementedException();
        }

        public bool SaveUpdateSettings(UpdatesConfiguration updateSettings)
        {
            throw new NotImplementedException();
        }

        public bool InstallAvailableUpdates()
        {
            throw new NotImplementedException();
        }
    }
}
