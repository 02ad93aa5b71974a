// Stand-in for System.Web.Optimization: the bundles of the site by their path; adding a bundle
// under a path that is taken replaces the old one.
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace System.Web.Optimization
{
    public class BundleCollection
    {
        private readonly ConcurrentDictionary<string, Bundle> bundles = new ConcurrentDictionary<string, Bundle>(StringComparer.OrdinalIgnoreCase);

        public BundleCollection()
        {
            IgnoreList = new List<string>();
        }

        public IList<string> IgnoreList { get; private set; }

        public void Add(Bundle bundle)
        {
            bundles[bundle.Path] = bundle;
        }

        public Bundle GetBundleFor(string virtualPath)
        {
            Bundle bundle;
            return bundles.TryGetValue(virtualPath, out bundle) ? bundle : null;
        }
    }
}
