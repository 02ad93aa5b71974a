// Stand-in for System.Web.Optimization: the bundles of the running site.
namespace System.Web.Optimization
{
    public static class BundleTable
    {
        private static readonly BundleCollection bundles = new BundleCollection();

        public static BundleCollection Bundles
        {
            get { return bundles; }
        }
    }
}
