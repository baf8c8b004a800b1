/*
 * Gives app settings from ConfigurationManager through IConfigurationManagerWrapper, with one
 * shared instance made when the class is first used.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace TelneLor.Server.Common.Configuration
{
    /// <summary>
    /// Reads app settings from the program's configuration file through ConfigurationManager.
    /// </summary>
    public class ConfigurationManagerWrapper : IConfigurationManagerWrapper
    {
        private static readonly ConfigurationManagerWrapper instance = new ConfigurationManagerWrapper();

        public static ConfigurationManagerWrapper Instance
        {
            get { return instance; }
        }

        public NameValueCollection AppSettings
        {
            // Read on each call; the wrapper keeps no copy.
            get { return ConfigurationManager.AppSettings; }
        }
    }
}
