// Stand-in for the fax server's monitor data contracts: what a fax line is doing.
namespace LANDETRO.FaxMaker.FMDataContract
{
    public enum LineState
    {
        Idle = 0,
        Sending = 1,
        Receiving = 2
    }
}
