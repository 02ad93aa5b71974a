// Stand-in for the fax web service's data contract: the options of a fax.
namespace LANDETRO.FM.ML.WSAPI.FMDataContract
{
    /// <summary>
    /// The numbers of the settings' FaxResolution, whose list the send page posts.
    /// </summary>
    public enum FaxResolution
    {
        Normal = 1,
        High = 2
    }

    public enum FaxPriority
    {
        Low = 1,
        Normal = 2,
        High = 3,
        VeryHigh = 4
    }

    public enum FaxSchedule
    {
        SendAt = 1,
        Normal = 2
    }
}
