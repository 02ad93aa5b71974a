// Stand-in fax server: its fax web service, which the fax wrapper delivers to (filled by the
// issue on sending faxes).
using System;
using System.Collections.Generic;
using LANDETRO.FaxMaker.WebServiceWrapper.Models;
using LANDETRO.FM.ML.WSAPI.FMDataContract;

namespace FaxServer
{
    public static class FaxWebService
    {
        public static FaxResult SendFax(string email, string password, List<UserDetails> recipients, List<FileData> documents, CoverPageDetailsModel coverpage, FaxPriority priority, FaxResolution resolution, FaxSchedule schedule, string billingCode, DateTime? scheduleDateTime)
        {
            throw new NotImplementedException();
        }
    }
}
