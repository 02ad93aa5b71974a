// Stand-in for the SMS web-service wrapper: hands an SMS to the stand-in fax server.
using LANDETRO.FaxMaker.Logging;
using FaxServer;
using LANDETRO.FaxMaker.WebServiceWrapper.Models;

namespace LANDETRO.FaxMaker.WebServiceWrapper
{
    public class SMS
    {
        public SMS(string wsapiUrl, IFaxMakerLogger logger)
        {
            // The stand-in server is in this process: neither the address nor the logger is needed.
        }

        public FaxResult SendSMS(string email, string password, string[] recipients, string message)
        {
            return SmsWebService.SendSMS(email, password, recipients, message);
        }
    }
}
