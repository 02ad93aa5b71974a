// Stand-in for the outside user-management library: the permissions a fax server user can hold.
namespace LANDETRO.FaxMaker.UserManagement
{
    public enum FMPermissions
    {
        ClientUsage = 1,
        ClientDetails,
        CanSendFax,
        CanSendSms,
        AllowAddressBookEdit,
        Archive,
        ArchiveAccess,
        Scheduling,
        ViewReporting,
        Monitor,
        ViewLines,
        ViewQueuedFaxes,
        ViewLog,
        ManageSettings,
        ManageAllFaxes
    }
}
