/*
 * Serves the line, queue and SMS monitoring pages and the JSON calls behind them, each forwarding
 * its arguments to APIHelper and wrapping the outcome with GetJson. Page actions return a partial
 * view for AJAX requests and the full view otherwise, and fall back to the full view after logging
 * any exception. Data and command actions never let an exception escape: they log it and answer
 * GetJson(false, ...) with a MonitorResult value naming the operation that failed, so the caller
 * gets a failure code rather than an error page.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using LANDETRO.FaxMaker.Portal.UI.Models;
using LANDETRO.FaxMaker.Portal.UI.Other;
using LANDETRO.FaxMaker.UserManagement;

namespace LANDETRO.FaxMaker.Portal.UI.Controllers
{
    /// <summary>
    /// Every action here goes through FMPermissionsAuthorize with the ViewLines and ViewQueuedFaxes
    /// permissions.
    /// </summary>
    [FMPermissionsAuthorize(FMPermissions.ViewLines, FMPermissions.ViewQueuedFaxes)]
    public class MonitorController : BaseController
    {
        public ActionResult Lines()
        {
            try
            {
                // AJAX navigation gets only the partial markup to insert into the existing page,
                // while a direct browser request gets the complete view.
                if (Request.IsAjaxRequest())
                    return PartialView();
                return View();
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return View();
            }
        }

        public ActionResult Queue()
        {
            try
            {
                if (Request.IsAjaxRequest())
                    return PartialView();
                return View();
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return View();
            }
        }

        public ActionResult SMS()
        {
            try
            {
                if (Request.IsAjaxRequest())
                    return PartialView();
                return View();
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return View();
            }
        }

        [HttpGet]
        public JsonResult GetLines(string lastSyncIdentifier)
        {
            try
            {
                // lastSyncIdentifier is passed through unchanged, and whatever APIHelper returns
                // becomes the success payload.
                var data = APIHelper.GetLines(lastSyncIdentifier);
                return GetJson(true, data);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.LinesNotRetrieved);
            }
        }

        [HttpPost]
        public ActionResult RestartService()
        {
            try
            {
                var status = APIHelper.RestartService();
                // Only HTTP 200 counts as success. Any other status, such as 202 or 500, is
                // reported as ServerNotRestarted, the same code used when the call throws.
                return status == System.Net.HttpStatusCode.OK ? GetJson(true) : GetJson(false, MonitorResult.ServerNotRestarted);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.ServerNotRestarted);
            }
        }

        [HttpPost]
        public JsonResult AbortTransmission(string lineId)
        {
            try
            {
                // The single line id is wrapped in a one-element array, and success requires
                // exactly one entry in the result. For example, one id sent and one entry back
                // returns true with lineId echoed, while zero or two entries return
                // AbortFaxFailed. Select only projects values, so Count counts result entries
                // whatever their values.
                var result = APIHelper.AbortTransmission(new string[] { lineId });
                return result.Select(x => x.Value).Count() == 1 ? GetJson(true, lineId) : GetJson(false, MonitorResult.AbortFaxFailed);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.AbortFaxFailed);
            }
        }

        [HttpPost]
        public JsonResult InitialiseLine(string lineId)
        {
            try
            {
                // The same one-id, exactly-one-entry rule as AbortTransmission applies, with
                // InitialiseLineFailed reported otherwise.
                var result = APIHelper.InitialiseLine(new string[] { lineId });
                return result.Select(x => x.Value).Count() == 1 ? GetJson(true, lineId) : GetJson(false, MonitorResult.InitialiseLineFailed);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.InitialiseLineFailed);
            }
        }

        [HttpPost]
        public JsonResult ToggleDebug(string lineId)
        {
            try
            {
                // The same rule applies again, and on success the echoed lineId tells the client
                // which line the call applied to.
                var result = APIHelper.ToggleDebug(new string[] { lineId });
                return result.Select(x => x.Value).Count() == 1 ? GetJson(true, lineId) : GetJson(false, MonitorResult.ToggleDebugFailed);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.ToggleDebugFailed);
            }
        }

        [HttpGet]
        public JsonResult GetQueuedFaxes(string lastSyncIdentifier)
        {
            try
            {
                var data = APIHelper.GetQueuedFaxes(lastSyncIdentifier);
                return GetJson(true, data);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.QueuedFaxesNotRetrieved);
            }
        }

        [HttpPost]
        public JsonResult DeleteFaxes(string[] faxIds)
        {
            try
            {
                DeletedFaxResult[] result;
                // The array filled through the out parameter is sent back only when APIHelper
                // reports success. On failure the client receives DeleteFaxesFailed instead.
                var success = APIHelper.DeleteQueuedFaxes(faxIds, out result);
                return success ? GetJson(success, result) : GetJson(success, MonitorResult.DeleteFaxesFailed);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.DeleteFaxesFailed);
            }
        }

        [HttpPost]
        public ActionResult RestartMtaService()
        {
            try
            {
                var status = APIHelper.RestartMtaService();
                // This mirrors RestartService: only HTTP 200 is success, and anything else is
                // reported as MtaNotRestarted.
                return status == System.Net.HttpStatusCode.OK ? GetJson(true) : GetJson(false, MonitorResult.MtaNotRestarted);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.MtaNotRestarted);
            }
        }

        [HttpGet]
        public JsonResult GetSMSDevices(string lastSyncIdentifier)
        {
            try
            {
                var data = APIHelper.GetSMSDevices(lastSyncIdentifier);
                return GetJson(true, data);

            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.SMSNotRetrieved);
            }
        }
    }
}
