// Stand-in for System.Web.Optimization: a bundle of scripts.
namespace System.Web.Optimization
{
    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath)
            : base(virtualPath)
        {
        }
    }
}
