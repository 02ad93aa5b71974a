// Stand-in for the outside logging library: the fax server's logger.
using LANDETRO.Common.Logging;

namespace LANDETRO.FaxMaker.Logging
{
    public interface IFaxMakerLogger : ILogger
    {
    }
}
