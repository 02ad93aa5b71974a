using LANDETRO.FaxMaker.Portal.UI.Other;
using System;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.Mvc;

namespace LANDETRO.FaxMaker.Portal.UI.Controllers
{
    public abstract class BaseController : Controller
    {
        protected override void OnException(ExceptionContext filterContext)
        {
            // Skips exceptions another filter already handled, so they are not logged twice or
            // given a different result.
            if (!filterContext.ExceptionHandled)
            {
                var ex = filterContext.Exception;
                Logger.Instance.Error(ex);

                filterContext.Result = View("Error");
                filterContext.ExceptionHandled = true;
            }
            base.OnException(filterContext);
        }

        protected override void OnAuthorization(AuthorizationContext filterContext)
        {
            //authenticate the user automatically where possible
            AuthenticationHelper.AutoAuthenticateUser(filterContext.HttpContext);

            //register the localized bundles again for every new session, and for a language that has none yet
            var culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            if (Session.IsNewSession || System.Web.Optimization.BundleTable.Bundles.GetBundleFor(BundleConfig.GetMessagesBundleName(culture)) == null)
            {
                // Each UI language has its own messages bundle, so this adds or renews the one of
                // this session's culture only.
                BundleConfig.RegisterBundles(System.Web.Optimization.BundleTable.Bundles, culture);
            }
            base.OnAuthorization(filterContext);
        }

        protected JsonResult GetJson(bool success, object data = null)
        {
            if (data == null)
            {
                // AllowGet is needed because MVC refuses JSON results for GET requests by default.
                return Json(new { success = success }, "application/json", Encoding.UTF8, JsonRequestBehavior.AllowGet);
            }
            else
            {
                // Enums are sent by name rather than by numeric value.
                if (data is Enum)
                {
                    return Json(new { success = success, data = data.ToString() }, "application/json", Encoding.UTF8, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { success = success, data = data }, "application/json", Encoding.UTF8, JsonRequestBehavior.AllowGet);
                }
            }
        }
    }
}
