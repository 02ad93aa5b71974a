// Stand-in fax server: its SMS web service, which the SMS wrapper delivers to (filled by the
// issue on sending SMS).
using System;
using LANDETRO.FaxMaker.WebServiceWrapper.Models;

namespace FaxServer
{
    public static class SmsWebService
    {
        public static FaxResult SendSMS(string email, string password, string[] recipients, string message)
        {
            throw new NotImplementedException();
        }
    }
}
