// Stand-in fax server: the settings each user of the store keeps.
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.WCF.User.ServiceObjects;

namespace FaxServer
{
    public class UserSettingsService : IUserSettings
    {
        public UserSettings GetUserSettings(Culture culture, string userId)
        {
            lock (Store.Current)
            {
                User user = Store.Current.FindUserById(userId);
                return user == null ? null : user.Settings;
            }
        }

        public bool SaveUserSettings(Culture culture, UserSettings userSettings)
        {
            lock (Store.Current)
            {
                User user = userSettings == null ? null : Store.Current.FindUserById(userSettings.ObjectId);
                if (user == null)
                {
                    return false;
                }
                user.Settings = userSettings;
                return true;
            }
        }
    }
}
