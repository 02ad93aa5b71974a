using System.Configuration;
using System.Web;
using LANDETRO.FaxMaker.Utilities;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    /// <summary>
    /// Class used to get configuration values
    /// </summary>
    public class ConfigManager
    {
        #region Configuration keys

        private const string FaxWsapiFromConfigKey = "FaxWsapi";
        private const string SmsWsapiFromConfigKey = "SmsWsapi";
        private const string DateRangeMaxYearDiffConfigKey = "DateRangeMaxYearPeriod";

        #endregion

        #region Proeprties

        /// <summary>
        /// Gets the Fax WSAPI configured.
        /// </summary>
        /// <value>
        /// The WSAPI.
        /// </value>
        public static string FaxWSAPI
        {
            get
            {
                // Reads the string setting under the key "FaxWsapi".
                return Utilities.ConfigManager.GetStringConfig(FaxWsapiFromConfigKey);
            }
        }

        /// <summary>
        /// Gets the SMS WSAPI configured.
        /// </summary>
        /// <value>
        /// The WSAPI.
        /// </value>
        public static string SmsWSAPI
        {
            get
            {
                return LANDETRO.FaxMaker.Utilities.ConfigManager.GetStringConfig(SmsWsapiFromConfigKey);
            }
        }

        /// <summary>
        /// Gets the maximum limit for the date difference between the start and end date of a report/.
        /// </summary>
        /// <value>
        /// The max date difference value in years.
        /// </value>
        public static int DateRangeMaxYearDifference
        {
            // Upper limit, in years, on the time between a report's start and end dates. What
            // happens when the key is missing or not a number depends on
            // Utilities.ConfigManager.GetIntConfig.
            get
            {
                return Utilities.ConfigManager.GetIntConfig(DateRangeMaxYearDiffConfigKey);
            }
        }

        #endregion
    }
}
