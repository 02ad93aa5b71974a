// Stand-in for System.Web.Optimization: renders a script tag per file of each bundle named, or
// for the path itself when no bundle has that path.
namespace System.Web.Optimization
{
    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths)
        {
            return BundleTags.Render("<script src=\"{0}\"></script>", paths);
        }
    }
}
