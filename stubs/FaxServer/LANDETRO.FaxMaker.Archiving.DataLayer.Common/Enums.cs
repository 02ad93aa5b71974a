// Stand-in for the fax archive's data layer: the codes its records and filters carry.
namespace LANDETRO.FaxMaker.Archiving.DataLayer.Common
{
    /// <summary>
    /// The numbers of the settings' FilterType.
    /// </summary>
    public enum FilterKey
    {
        Endline = 3,
        FaxStatus = 5,
        Direction = 6,
        SMSStatus = 8
    }

    /// <summary>
    /// The status of a fax or SMS; the settings' FilterStatus carries the same numbers.
    /// </summary>
    public enum StatusCodeFax
    {
        Success = 1,
        Failure_Generic = 2
    }

    /// <summary>
    /// The settings' FilterDirection carries the same numbers.
    /// </summary>
    public enum DirectionType
    {
        Inbound = 1,
        Outbound = 2
    }
}
