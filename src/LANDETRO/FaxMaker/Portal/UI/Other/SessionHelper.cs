/*
 * Keeps the signed-in user in the current HTTP session under one fixed key. Reading returns null
 * when nothing is stored, and fails on the cast if another type is stored there. Assigning null
 * removes the entry; any other value replaces it. Both accessors need HttpContext.Current with a
 * session.
 */
using System.Web;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    public class SessionHelper
    {
        private const string sessionUserIdentifier = @"Session:AuthenticatedUser";

        public static FMPrincipalEx AuthenticatedUser
        {
            get
            {
                var httpContext = HttpContext.Current;
                var userObject = httpContext.Session[sessionUserIdentifier];
                if (null != userObject)
                {
                    return (FMPrincipalEx)userObject;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                var httpContext = HttpContext.Current;

                if (null == value)
                {
                    httpContext.Session.Remove(sessionUserIdentifier);
                }
                else
                {
                    httpContext.Session[sessionUserIdentifier] = value;
                }
            }
        }
    }
}
