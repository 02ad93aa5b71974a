// Stand-in for the fax server's user service contracts: user management.
using LANDETRO.FaxMaker.UserManagement;

namespace LANDETRO.FaxMaker.WCF.User.ServiceObjects
{
    public interface IFMUserManagement
    {
        /// <summary>
        /// The user with that name or e-mail and password, or null.
        /// </summary>
        FMPrincipal Authenticate(string username, string password);

        DSType GetDirectoryServiceType();

        bool ResetPassword(string username, string oldPassword, string newPassword);

        bool ResetPasswordByMail(string userName);

        bool SetPasswordBytoken(string username, string token, string newPassword);
    }
}
