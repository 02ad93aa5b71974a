/*
 * Adds the portal's sign-in name, password and language to the user-management principal, and
 * exposes the identity's GUID text as a typed Guid.
 */
using LANDETRO.FaxMaker.UserManagement;
using System;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    public class FMPrincipalEx : FMPrincipal
    {
        public string Username
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }
                
        public string Language
        {
            get;
            set;
        }

        public Guid UserId
        {
            get
            {
                // Falls back to Guid.Empty with no identity or empty Guid text; malformed text
                // makes the Guid constructor throw.
                if (FMIdentity != null && !string.IsNullOrEmpty(FMIdentity.Guid))
                    return new Guid(FMIdentity.Guid);
                return new Guid();
            }
        }


        public FMPrincipalEx(FMIdentity identity)
            : base(identity)
        {
        }
    }
}
