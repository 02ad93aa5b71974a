/*
 * Maps URL patterns to controllers, and ASP.NET tries them in the order they are added, so the
 * first match wins.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace LANDETRO.FaxMaker.Portal.UI
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Keeps requests for .axd handler resources out of controller routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // Bare "/Monitor" resolves to the Lines action; "/Monitor/Queue" resolves to the Queue
            // action.
            routes.MapRoute(
                "Monitor",
                "Monitor/{action}", 
                new { controller = "Monitor", action = "Lines" } 
            );

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );

            // Default accepts at most three segments, so only four-segment URLs such as
            // "/Home/Index/5/bob" reach this route.
            routes.MapRoute(
                name: "SetPassword",
                url: "{controller}/{action}/{id}/{username}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional, username = UrlParameter.Optional,}
            );
        }
    }
}
