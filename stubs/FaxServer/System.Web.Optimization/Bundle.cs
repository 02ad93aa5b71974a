// Stand-in for System.Web.Optimization, which no registry serves: a bundle is the list of the
// files it includes, rendered one tag per file that exists, in the orderer's order (no minifying).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace System.Web.Optimization
{
    public class Bundle
    {
        private readonly List<string> files = new List<string>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
            Transforms = new List<IBundleTransform>();
        }

        public string Path { get; private set; }

        public IBundleOrderer Orderer { get; set; }

        public IList<IBundleTransform> Transforms { get; private set; }

        public Bundle Include(params string[] virtualPaths)
        {
            files.AddRange(virtualPaths);
            return this;
        }

        /// <summary>
        /// The URLs of the included files that exist on disk.
        /// </summary>
        internal IEnumerable<string> GetFileUrls(HttpContext context)
        {
            var existing = new Dictionary<FileInfo, string>();
            foreach (string file in files)
            {
                var info = new FileInfo(context.Server.MapPath(file));
                if (info.Exists)
                {
                    existing.Add(info, file);
                }
            }
            IEnumerable<FileInfo> ordered = Orderer == null ? existing.Keys : Orderer.OrderFiles(new BundleContext(), existing.Keys);
            return ordered.Select(info => VirtualPathUtility.ToAbsolute(existing[info])).ToList();
        }
    }
}
