// Stand-in for the fax server's reporting service contracts: the caller's culture and UTC offset.
namespace LANDETRO.FaxMaker.WCF.Reporting.ServiceObjects
{
    public class Culture
    {
        public int UtcOffset { get; set; }

        public int CultureID { get; set; }

        public int UICultureID { get; set; }
    }
}
