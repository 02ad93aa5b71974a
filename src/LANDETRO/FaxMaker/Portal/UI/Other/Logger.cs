namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    using System;

    using LANDETRO.FaxMaker.Logging;

    /// <summary>
    /// A class that is used to provide one logging manager object that is used by the Portal UI
    /// </summary>
    internal static class Logger
    {
        /// <summary>
        /// The logger instance.
        /// </summary>
        public static IFaxMakerLogger Instance { get; set; }

        /// <summary>
        /// Initializes static members of the <see cref="Logger"/> class.
        /// </summary>
        static Logger()
        {
            // Runs once per AppDomain on first use of Logger; an exception here surfaces as a
            // TypeInitializationException and makes Logger unusable for the rest of the AppDomain.
            string sName = "Portal.UI";
            Logger.Instance = FaxMakerLogManager.GetLogger(sName, true);
            if (Logger.Instance == null)
            {
                throw new NullReferenceException(string.Format("Failed to initialize logger {0}", sName));
            }
        }
    }
}
