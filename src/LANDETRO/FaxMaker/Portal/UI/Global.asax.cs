/*
 * Configures the MVC application at startup and adjusts responses to Ajax requests at the end of
 * each request. Application_Start registers areas, Web API, filters, routes and bundles, and then
 * gives the WCF client layer the site's physical root as its settings path. Application_EndRequest
 * turns redirects on Ajax requests into 401 responses.
 */
using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Optimization;
using System.Web.Routing;
using LANDETRO.Common.Logging;
using LANDETRO.Common.WCF.Base;
using LANDETRO.FaxMaker.Portal.UI.Other;

namespace LANDETRO.FaxMaker.Portal.UI
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            try
            {
                AreaRegistration.RegisterAllAreas();
                WebApiConfig.Register(GlobalConfiguration.Configuration);
                FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
                RouteConfig.RegisterRoutes(RouteTable.Routes);
                BundleConfig.RegisterBundles(BundleTable.Bundles);

                // The WCF client layer looks for its settings under the application's physical
                // root folder.
                WCFEnvironment.ClientSettingsPath = System.Web.HttpContext.Current.Server.MapPath("~/");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                // Rethrows after logging so the application fails to start instead of running half
                // configured.
                throw;
            }
        }

        protected void Application_EndRequest()
        {
            var httpContext = new HttpContextWrapper(Context);
            // The browser follows a 302 on XMLHttpRequest silently, so script would receive the
            // redirect target's page. Clearing the response and sending 401 lets Ajax callers
            // detect the rejection.
            if (Context.Response.StatusCode == 302 && httpContext.Request.IsAjaxRequest())
            {
                Context.Response.Clear();
                Context.Response.StatusCode = 401;
            }
        }
    }
}
