// Stand-in for the outside user-management library: a signed-in fax server user.
using System.Collections.Generic;
using System.Security.Principal;

namespace LANDETRO.FaxMaker.UserManagement
{
    public class FMIdentity : IIdentity
    {
        public string Guid { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Language { get; set; }

        public IList<FMPermissions> Permissions { get; set; }

        public string AuthenticationType
        {
            get { return "FaxMaker"; }
        }

        public bool IsAuthenticated
        {
            get { return true; }
        }
    }
}
