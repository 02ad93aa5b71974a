// Stand-in for the fax server's monitor data contracts: a device that sends SMS.
namespace LANDETRO.FaxMaker.FMDataContract
{
    public class SmsDevice
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public string Status { get; set; }
    }
}
