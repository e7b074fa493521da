using System.Configuration;
using DRALETO.Framework;

namespace DRALETO.Framework.Config
{
    public class AppSettings
    {
        /// <summary>
        /// Retrieves the specified element from the application settings section of the configuration file.
        /// </summary>
        /// <param name="key">The key that corresponds with a single configured value.</param>
        /// <returns>Returns a string with the configured value related to the specified key.</returns>
        public static string GetSetting(string key)
        {
            // A missing key gives null rather than an exception, so callers must handle a null
            // result.
            return ConfigurationSettings.AppSettings[key];
        }

    }
}
