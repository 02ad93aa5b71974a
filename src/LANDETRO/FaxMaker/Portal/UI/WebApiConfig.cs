/*
 * Registers the single Web API route on startup configuration.
 */
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Filters;

namespace LANDETRO.FaxMaker.Portal.UI
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // With id optional, both "api/items" and "api/items/7" map to the items controller.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
