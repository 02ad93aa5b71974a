/*
 * Lets a request through to an MVC action only when the base forms check passes and the session
 * holds a signed-in user with at least one of the permissions listed on the attribute.
 */
using System.Web;
using System.Web.Mvc;
using LANDETRO.FaxMaker.UserManagement;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    /// <summary>
    /// Admits a signed-in user that holds any of the given permissions.
    /// </summary>
    public class FMPermissionsAuthorizeAttribute : AuthorizeAttribute
    {
        private readonly FMPermissions[] permissions;

        public FMPermissionsAuthorizeAttribute(params FMPermissions[] permissions)
        {
            this.permissions = permissions;
        }

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            // The user is read from the session, so a valid forms cookie alone fails this check
            // until AutoAuthenticateUser has restored the session's user.
            FMPrincipalEx user = SessionHelper.AuthenticatedUser;
            return base.AuthorizeCore(httpContext) && user != null && user.IsAnyRole(permissions);
        }
    }
}
