// Stand-in for the fax server's user service contracts: the settings each user keeps.
using LANDETRO.FaxMaker.Settings;

namespace LANDETRO.FaxMaker.WCF.User.ServiceObjects
{
    public interface IUserSettings
    {
        /// <summary>
        /// The settings the user saved, or null when the user saved none yet.
        /// </summary>
        UserSettings GetUserSettings(Culture culture, string userId);

        bool SaveUserSettings(Culture culture, UserSettings userSettings);
    }
}
