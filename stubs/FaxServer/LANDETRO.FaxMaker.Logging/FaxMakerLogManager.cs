// Stand-in for the outside logging library: loggers that write one line per entry to the
// standard error stream of the hosting process.
using System;

namespace LANDETRO.FaxMaker.Logging
{
    public static class FaxMakerLogManager
    {
        public static IFaxMakerLogger GetLogger(string name, bool isDefault)
        {
            return new ConsoleLogger(name);
        }

        private class ConsoleLogger : IFaxMakerLogger
        {
            private readonly string name;

            public ConsoleLogger(string name)
            {
                this.name = name;
            }

            public void Error(Exception exception)
            {
                Write("ERROR", exception.ToString());
            }

            public void Error(string message)
            {
                Write("ERROR", message);
            }

            public void Error(string message, Exception exception)
            {
                Write("ERROR", message + " " + exception);
            }

            public void Info(string format, params object[] args)
            {
                Write("INFO", Format(format, args));
            }

            public void Warn(string format, params object[] args)
            {
                Write("WARN", Format(format, args));
            }

            public void WarnFormat(string format, params object[] args)
            {
                Write("WARN", Format(format, args));
            }

            private static string Format(string format, object[] args)
            {
                return args.Length == 0 ? format : string.Format(format, args);
            }

            private void Write(string level, string message)
            {
                Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1} {2}: {3}", DateTime.Now, level, name, message);
            }
        }
    }
}
