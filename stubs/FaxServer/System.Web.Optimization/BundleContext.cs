// Stand-in for System.Web.Optimization: what an orderer is told of the bundle it orders.
namespace System.Web.Optimization
{
    public class BundleContext
    {
    }
}
