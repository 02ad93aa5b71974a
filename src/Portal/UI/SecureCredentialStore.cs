/*
 * Persists a session token in PortalSettings, encrypted with Windows DPAPI under the current-user
 * scope and stored as Base64 text. Reading reverses that chain and, on any decode or decrypt
 * failure, wipes and saves the stored value so the bad entry isn't retried. On other platforms
 * storing does nothing and reading yields null.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Portal.UI
{
    public static class SecureCredentialStore
    {
        private const string AppName = "Portal";
        private const string SessionTokenKey = $"{AppName}.SessionToken";

        public static void StoreSessionToken(string sessionToken)
        {
            // A null or empty token is ignored rather than clearing the stored one;
            // ClearSessionToken handles that.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && !string.IsNullOrEmpty(sessionToken))
            {
                try
                {
                    var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(sessionToken), null, DataProtectionScope.CurrentUser);
                    PortalSettings.Current.SessionToken = Convert.ToBase64String(data);
                    PortalSettings.Current.Save();
                }
                catch
                {
                    // Silently fail
                    PortalSettings.Current.SessionToken = null;
                    PortalSettings.Current.Save();
                }
            }
        }

        public static string GetStoredSessionToken()
        {
            // Returns null without touching settings when not on Windows or when nothing is
            // stored.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && !string.IsNullOrEmpty(PortalSettings.Current.SessionToken))
            {
                try
                {
                    var data = ProtectedData.Unprotect(
                        Convert.FromBase64String(PortalSettings.Current.SessionToken),
                        null,
                        DataProtectionScope.CurrentUser
                    );
                    return Encoding.UTF8.GetString(data);
                }
                catch
                {
                    // Silently fail
                    PortalSettings.Current.SessionToken = null;
                    PortalSettings.Current.Save();
                    return null;
                }
            }

            return null;
        }

        public static void ClearSessionToken()
        {
            PortalSettings.Current.SessionToken = null;
            PortalSettings.Current.Save();
        }
    }
}
