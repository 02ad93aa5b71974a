// Stand-in for the fax server's user service contracts: where the fax server keeps its users.
namespace LANDETRO.FaxMaker.WCF.User.ServiceObjects
{
    public enum DSType
    {
        Local = 1,
        ActiveDirectory
    }
}
