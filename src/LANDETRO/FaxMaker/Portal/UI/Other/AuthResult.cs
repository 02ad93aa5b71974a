/*
 * Enumerates the possible results of authentication; Authenticated is pinned to zero and the
 * following members take consecutive values from one.
 */
using System.Web;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    /// <summary>
    /// Result for the authentication process.
    /// </summary>
    public enum AuthResult
    {
        Authenticated = 0,
        InvalidCredentials,
        PasswordHistConflict,
        PasswordNotComplexEnough,
        UserPasswordMustBeChanged,
        UserLockedOut,
        ConfirmPasswordNotMatch,
        ChangePwdFailed,
        NoAccessRights,
        LicenseEvaluationExpired
    }

}
