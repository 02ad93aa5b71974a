// Stand-in for System.Web.Optimization: a bundle of style sheets.
namespace System.Web.Optimization
{
    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath)
            : base(virtualPath)
        {
        }
    }
}
