// Stand-in for the fax server's updates service contract; the stand-in server implements it.
using LANDETRO.FaxMaker.Settings;

namespace LANDETRO.FaxMaker.WCF.Update.ServiceObjects
{
    public interface IUpdatesConfiguration
    {
        UpdatesConfiguration GetUpdateSettings(bool includeUpdateEntries);

        bool SaveUpdateSettings(UpdatesConfiguration updateSettings);

        bool InstallAvailableUpdates();
    }
}
