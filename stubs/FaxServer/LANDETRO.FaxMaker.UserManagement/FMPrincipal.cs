// Stand-in for the outside user-management library: a user and the permissions it holds.
using System;
using System.Linq;
using System.Security.Principal;

namespace LANDETRO.FaxMaker.UserManagement
{
    public class FMPrincipal : IPrincipal
    {
        public FMPrincipal(FMIdentity identity)
        {
            FMIdentity = identity;
        }

        public FMIdentity FMIdentity { get; private set; }

        public IIdentity Identity
        {
            get { return FMIdentity; }
        }

        public bool IsInRole(string role)
        {
            FMPermissions permission;
            return Enum.TryParse(role, out permission) && IsInRole(permission);
        }

        public bool IsInRole(FMPermissions permission)
        {
            return FMIdentity != null && FMIdentity.Permissions != null && FMIdentity.Permissions.Contains(permission);
        }

        public bool IsAnyRole(params FMPermissions[] permissions)
        {
            return permissions.Any(IsInRole);
        }
    }
}
