// Stand-in for the outside logging library: the logging calls the portal makes.
using System;

namespace LANDETRO.Common.Logging
{
    public interface ILogger
    {
        void Error(Exception exception);

        void Error(string message);

        void Error(string message, Exception exception);

        void Info(string format, params object[] args);

        void Warn(string format, params object[] args);

        void WarnFormat(string format, params object[] args);
    }
}
