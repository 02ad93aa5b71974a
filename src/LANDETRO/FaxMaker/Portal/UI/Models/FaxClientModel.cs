/*
 * A user's fax defaults: signature, coverpage and whether to use it, resolution and billing code.
 */
using LANDETRO.FaxMaker.Settings;

namespace LANDETRO.FaxMaker.Portal.UI.Models
{
    public class FaxClientModel
    {
        public string Signature { get; set; }

        public string Coverpage { get; set; }

        public FaxResolution Resolution { get; set; }

        public string BillingCode { get; set; }

        public bool UseCoverPage { get; set; }
    }
}
