// Stand-in for System.Web.Optimization: the tags Scripts and Styles render.
using System.Text;

namespace System.Web.Optimization
{
    internal static class BundleTags
    {
        public static IHtmlString Render(string tagFormat, string[] paths)
        {
            var html = new StringBuilder();
            foreach (string path in paths)
            {
                Bundle bundle = BundleTable.Bundles.GetBundleFor(path);
                // Always one tag per file; System.Web.Optimization, when optimizing, renders one
                // per bundle.
                var urls = bundle == null ? new[] { VirtualPathUtility.ToAbsolute(path) } : bundle.GetFileUrls(HttpContext.Current);
                foreach (string url in urls)
                {
                    html.AppendFormat(tagFormat, HttpUtility.HtmlAttributeEncode(url)).AppendLine();
                }
            }
            return new HtmlString(html.ToString());
        }
    }
}
