// Stand-in for System.Web.Optimization: renders a style sheet link per file of each bundle
// named, or for the path itself when no bundle has that path.
namespace System.Web.Optimization
{
    public static class Styles
    {
        public static IHtmlString Render(params string[] paths)
        {
            return BundleTags.Render("<link href=\"{0}\" rel=\"stylesheet\"/>", paths);
        }
    }
}
