// Stand-in for System.Web.Optimization: a change made to a bundle's content (the stand-in makes none).
namespace System.Web.Optimization
{
    public interface IBundleTransform
    {
    }
}
