/*
 * Serves the notifications page, using a partial view for AJAX requests, and returns event log
 * entries under the "LANDETRO.FaxMaker" name as JSON, either unfiltered or narrowed to one index.
 * Errors are logged and reported with a MonitorResult code.
 */
using System;
using System.Web.Mvc;
using LANDETRO.FaxMaker.Portal.UI.Other;
using LANDETRO.FaxMaker.UserManagement;

namespace LANDETRO.FaxMaker.Portal.UI.Controllers
{
    [FMPermissionsAuthorize(FMPermissions.ViewLog)]
    public class NotificationsController : BaseController
    {
        public ActionResult Notifications()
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
        public JsonResult GetNotifications(string lastSyncIdentifier)
        {
            try
            {
                // Null is passed in place of a filter, so this call supplies no index predicate.
                var data = APIHelper.GetEventLogEntries("LANDETRO.FaxMaker", null);
                return GetJson(true, data);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.NotificationsNotRetrieved);
            }
        }

        [HttpGet]
        public JsonResult GetNotification(int notificationId)
        {
            try
            {
                // The lambda keeps entries whose Index equals notificationId, so 42 matches only
                // entries with Index 42. The result is returned as is, without checking how many
                // entries matched.
                var data = APIHelper.GetEventLogEntries("LANDETRO.FaxMaker", e => e.Index == notificationId);
                return GetJson(true, data);
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, MonitorResult.NotificationNotRetrieved);
            }
        }
    }
}
