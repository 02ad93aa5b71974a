// Stand-in for the outside utilities library: reads the appSettings of the running program.
using System.Configuration;

namespace LANDETRO.FaxMaker.Utilities
{
    public static class ConfigManager
    {
        public static string GetStringConfig(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// A missing key or a value that is not a number gives 0.
        /// </summary>
        public static int GetIntConfig(string key)
        {
            int value;
            return int.TryParse(GetStringConfig(key), out value) ? value : 0;
        }
    }
}
