/*
 * Stores a fax image sent as the raw request body under a fresh identifier plus .tif and returns
 * that identifier as JSON; CheckServer always returns true.
 */
using System;
using System.Web;
using System.Web.Mvc;
using LANDETRO.FaxMaker.Portal.UI.Other;

namespace LANDETRO.FaxMaker.Portal.UI.Controllers
{
    public class ClientPrinterController : BaseController
    {
        public static string Extension = ".tif";

        [HttpPost]
        [Authorize]
        public JsonResult UploadFax()
        {
            JsonResult json;

            try
            {
                // The "N" format yields 32 hex digits without hyphens, so the file name holds no
                // separator characters.
                var fileId = Guid.NewGuid().ToString("N");
                UploadDirectory.SaveFile(Request.InputStream, fileId + Extension);
                json = GetJson(true, fileId);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                json = GetJson(false);
            }

            return json;
        }

        public bool CheckServer()
        {
            return true;
        }
    }
}
