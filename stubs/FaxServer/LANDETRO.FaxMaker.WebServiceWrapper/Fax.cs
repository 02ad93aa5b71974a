// Stand-in for the fax web-service wrapper: hands a fax to the stand-in fax server.
using System;
using System.Collections.Generic;
using LANDETRO.FaxMaker.Logging;
using FaxServer;
using LANDETRO.FaxMaker.WebServiceWrapper.Models;
using LANDETRO.FM.ML.WSAPI.FMDataContract;

namespace LANDETRO.FaxMaker.WebServiceWrapper
{
    public class Fax
    {
        public Fax(string wsapiUrl, IFaxMakerLogger logger)
        {
            // The stand-in server is in this process: neither the address nor the logger is needed.
        }

        public FaxResult SendFax(string email, string password, List<UserDetails> recipients, List<FileData> documents, CoverPageDetailsModel coverpage, FaxPriority priority, FaxResolution resolution, FaxSchedule schedule, string billingCode, DateTime? scheduleDateTime)
        {
            return FaxWebService.SendFax(email, password, recipients, documents, coverpage, priority, resolution, schedule, billingCode, scheduleDateTime);
        }
    }
}
