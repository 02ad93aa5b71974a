// Stand-in for the fax server's user service contracts: the caller's culture and UTC offset.
namespace LANDETRO.FaxMaker.WCF.User.ServiceObjects
{
    public class Culture
    {
        public int UtcOffset { get; set; }

        public int CultureID { get; set; }

        public int UICultureID { get; set; }
    }
}
