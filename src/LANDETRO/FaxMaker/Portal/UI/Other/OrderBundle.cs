/*
 * Returns the files unchanged, so the bundle keeps whatever order it passes in.
 */
using System.Collections.Generic;
using System.IO;
using System.Web.Optimization;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    public class OrderBundle : IBundleOrderer
    {
        public virtual IEnumerable<FileInfo> OrderFiles(
            BundleContext context,
            IEnumerable<FileInfo> files)
        {
            return files;
        }
    }
}
