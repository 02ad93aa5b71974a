/*
 * Adds view helper extensions: a localized resource string, action links whose text goes into the
 * markup unencoded, and a content URL that prefers a culture-specific file. Each method works
 * alone from the helper it extends and the current request; they share no state.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Routing;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    using System.IO;
    using System.Resources;
    using System.Threading;

    using LANDETRO.FaxMaker.Portal.UI.Localization;

    public static class HtmlHelpersExtensions
    {
        public static MvcHtmlString ResourceHelper(this HtmlHelper htmlHelper, string keyName)
        {
            // A new ResourceManager per call looks up keyName under the current UI culture, and
            // the result is emitted without HTML encoding.
            var rm = new ResourceManager(typeof(WebClientStrings));
            return MvcHtmlString.Create(rm.GetString(keyName));
        }

        public static MvcHtmlString RawActionLink(this AjaxHelper ajaxHelper, string linkText, string actionName, string controllerName, object routeValues, AjaxOptions ajaxOptions, object htmlAttributes)
        {
            // A random GUID stands in for the link text so ActionLink's encoding has nothing to
            // change; swapping it back afterwards leaves linkText unencoded.
            string magicString = System.Guid.NewGuid().ToString();
            MvcHtmlString linkHtml = AjaxExtensions.ActionLink(ajaxHelper, magicString, actionName, controllerName, routeValues, ajaxOptions, htmlAttributes);
            return MvcHtmlString.Create(linkHtml.ToString().Replace(magicString, linkText));
        }

        public static MvcHtmlString RawActionLink(this HtmlHelper htmlHelper, string linkText, string actionName, string controllerName, object routeValues, object htmlAttributes, string cssClass)
        {
            UrlHelper urlHelper = new UrlHelper(htmlHelper.ViewContext.RequestContext);

            // InnerHtml is not encoded, so linkText is output as raw markup.
            TagBuilder tag = new TagBuilder("a") { InnerHtml = linkText };
            tag.Attributes["href"] = urlHelper.Action(actionName, controllerName, routeValues);

            if (!String.IsNullOrEmpty(cssClass))
            {
                tag.MergeAttribute("class", cssClass);
            }

            // Without the replace flag, existing href or class values win over same-named entries
            // in htmlAttributes.
            tag.MergeAttributes(HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));

            return MvcHtmlString.Create(tag.ToString());
        }

        public static string LocalizationContent(this UrlHelper urlHelper, string folder, string filename, string extension)
        {

            string physicalPath = urlHelper.RequestContext.HttpContext.Server.MapPath(folder);

            // Example: filename help, extension pdf, UI culture fr-FR gives help.fr.pdf, used only
            // when that file exists on disk.
            string localizationReadyFilename = string.Format("{0}.{1}.{2}", filename, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, extension);
            if (File.Exists(Path.Combine(physicalPath, localizationReadyFilename)))
            {
                return UrlHelper.GenerateContentUrl(VirtualPathUtility.AppendTrailingSlash(folder) + localizationReadyFilename, urlHelper.RequestContext.HttpContext);
            }

            // Otherwise falls back to the neutral name, e.g. help.pdf, without checking that it
            // exists.
            localizationReadyFilename = string.Format("{0}.{1}", filename, extension);
            return UrlHelper.GenerateContentUrl(VirtualPathUtility.AppendTrailingSlash(folder) + localizationReadyFilename, urlHelper.RequestContext.HttpContext);
        }
    }
}
