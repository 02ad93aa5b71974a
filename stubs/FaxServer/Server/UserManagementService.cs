// Stand-in fax server: user management over the users of the store.
using System;
using System.Linq;
using System.ServiceModel;
using System.Web;
using LANDETRO.FaxMaker.UserManagement;
using LANDETRO.FaxMaker.WCF.User.ServiceObjects;

namespace FaxServer
{
    public class UserManagementService : IFMUserManagement
    {
        public FMPrincipal Authenticate(string username, string password)
        {
            lock (Store.Current)
            {
                User user = Store.Current.FindUser(username, password);
                if (user == null)
                {
                    return null;
                }
                return new FMPrincipal(user.ToIdentity());
            }
        }

        public DSType GetDirectoryServiceType()
        {
            return DSType.Local;
        }

        public bool ResetPassword(string username, string oldPassword, string newPassword)
        {
            lock (Store.Current)
            {
                User user = Store.Current.FindUser(username, oldPassword);
                if (user == null)
                {
                    throw new FaultException("The user name or the old password is wrong.");
                }
                if (!IsComplexEnough(newPassword))
                {
                    return false;
                }
                user.Password = newPassword;
                return true;
            }
        }

        /// <summary>
        /// Mails the user a token that lets SetPasswordBytoken set a new password.
        /// </summary>
        public bool ResetPasswordByMail(string userName)
        {
            lock (Store.Current)
            {
                User user = Store.Current.FindUser(userName);
                if (user == null || string.IsNullOrEmpty(user.Email))
                {
                    return false;
                }
                user.PasswordToken = Guid.NewGuid().ToString("N");
                // The stand-in runs inside the portal: the link leads to the portal that asked.
                var link = new Uri(HttpContext.Current.Request.Url, VirtualPathUtility.ToAbsolute(string.Format("~/Home/SetPassword/{0}/{1}", user.PasswordToken, Uri.EscapeDataString(user.Name))));
                Store.SendMail(user.Email, "Password reset", string.Format("Set a new password for {0} at {1}", user.Name, link));
                return true;
            }
        }

        public bool SetPasswordBytoken(string username, string token, string newPassword)
        {
            lock (Store.Current)
            {
                User user = Store.Current.FindUser(username);
                if (user == null || user.PasswordToken == null || user.PasswordToken != token || !IsComplexEnough(newPassword))
                {
                    return false;
                }
                user.Password = newPassword;
                user.PasswordToken = null;
                return true;
            }
        }

        /// <summary>
        /// At least eight characters, with a letter and a digit.
        /// </summary>
        private static bool IsComplexEnough(string password)
        {
            return password != null && password.Length >= 8 && password.Any(char.IsLetter) && password.Any(char.IsDigit);
        }
    }
}
