// Stand-in for System.Web.Optimization: puts the files of a bundle in order.
using System.Collections.Generic;
using System.IO;

namespace System.Web.Optimization
{
    public interface IBundleOrderer
    {
        IEnumerable<FileInfo> OrderFiles(BundleContext context, IEnumerable<FileInfo> files);
    }
}
