using System;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Security;
using LANDETRO.FaxMaker.UserManagement;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    /// <summary>
    /// Signs users on and off: the session keeps the signed-in principal, the forms-authentication
    /// cookie keeps the sign-in (with the credentials in its encrypted ticket) so that a new session
    /// can restore the user.
    /// </summary>
    public static class AuthenticationHelper
    {
        public static AuthResult AuthenticateUser(string uname, string pwd, bool rememberMe)
        {
            FMPrincipalEx user = Authenticate(uname, pwd);
            if (user == null)
            {
                return AuthResult.InvalidCredentials;
            }

            HttpCookie cookie = FormsAuthentication.GetAuthCookie(uname, rememberMe);
            FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
            ticket = new FormsAuthenticationTicket(ticket.Version, ticket.Name, ticket.IssueDate, ticket.Expiration, ticket.IsPersistent, pwd, ticket.CookiePath);
            cookie.Value = FormsAuthentication.Encrypt(ticket);
            cookie.HttpOnly = true;
            HttpContext.Current.Response.Cookies.Add(cookie);

            return AuthResult.Authenticated;
        }

        /// <summary>
        /// Restores the session's user from a valid forms cookie when the session has none; signs
        /// the request out when the credentials of the cookie no longer hold.
        /// </summary>
        public static void AutoAuthenticateUser(HttpContextBase httpContext)
        {
            FMPrincipalEx user = SessionHelper.AuthenticatedUser;
            if (user == null && httpContext.Request.IsAuthenticated)
            {
                var identity = httpContext.User.Identity as FormsIdentity;
                if (identity != null && !identity.Ticket.Expired)
                {
                    user = Authenticate(identity.Ticket.Name, identity.Ticket.UserData);
                }
                if (user == null)
                {
                    FormsAuthentication.SignOut();
                    httpContext.User = new GenericPrincipal(new GenericIdentity(String.Empty), new string[0]);
                }
            }
            if (user != null)
            {
                SetCulture(user.Language);
            }
        }

        public static void LogOff()
        {
            SessionHelper.AuthenticatedUser = null;
            FormsAuthentication.SignOut();
        }

        /// <summary>
        /// Signs the user on in this session, in the language of the user's settings or else of
        /// the account.
        /// </summary>
        private static FMPrincipalEx Authenticate(string uname, string pwd)
        {
            FMPrincipal principal = WCFClient.Authenticate(uname, pwd);
            if (principal == null)
            {
                return null;
            }

            var user = new FMPrincipalEx(principal.FMIdentity) { Username = uname, Password = pwd, Language = principal.FMIdentity.Language };
            var settings = WCFClient.GetUserSettings(user.FMIdentity.Guid);
            if (settings != null && !String.IsNullOrEmpty(settings.Language))
            {
                user.Language = settings.Language;
            }

            SessionHelper.AuthenticatedUser = user;
            SetCulture(user.Language);
            return user;
        }

        private static void SetCulture(string language)
        {
            if (!String.IsNullOrEmpty(language))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            }
        }
    }
}
