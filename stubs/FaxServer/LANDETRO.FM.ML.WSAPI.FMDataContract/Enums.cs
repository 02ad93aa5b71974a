// Stand-in for the fax web service's data contract: the options of a fax.
namespace LANDETRO.FM.ML.WSAPI.FMDataContract
{
    public enum FaxResolution
    {
    }

    public enum FaxPriority
    {
    }

    public enum FaxSchedule
    {
        SendAt = 1
    }
}
