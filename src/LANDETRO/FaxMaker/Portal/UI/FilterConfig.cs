/*
 * Adds one filter to the global MVC filter collection, applied to every controller action.
 */
using System.Web;
using System.Web.Mvc;

namespace LANDETRO.FaxMaker.Portal.UI
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
