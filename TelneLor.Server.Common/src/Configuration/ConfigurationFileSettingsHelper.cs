using System;
using System.ComponentModel;
using System.Globalization;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.Configuration
{
    /// <summary>
    /// Reads typed values from the app settings of the program's configuration file.
    /// </summary>
    public static class ConfigurationFileSettingsHelper
    {
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Reads the app setting under the key and converts it to T with the invariant culture.
        /// Returns false, and default(T) in value, when the key is missing or its text does not
        /// convert. Settings come from configurationManager, or the program's configuration file
        /// when it is null; each failure is logged as a warning unless its flag is off.
        /// </summary>
        public static bool TryReadAppSetting<T>(string key, out T value, IConfigurationManagerWrapper configurationManager = null,
            bool logMissingKey = true, bool logInvalidValue = true)
        {
            value = default(T);

            string text = (configurationManager ?? ConfigurationManagerWrapper.Instance).AppSettings[key];
            if (text == null)
            {
                if (logMissingKey)
                {
                    log.WarnFormat("App setting [{0}] is not in the configuration file.", key);
                }
                return false;
            }

            try
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                value = (T)converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
                return true;
            }
            catch (Exception ex)
            {
                if (logInvalidValue)
                {
                    log.WarnFormat("App setting [{0}] value '{1}' is not a valid {2}: {3}", key, text, typeof(T).Name, ex.Message);
                }
                value = default(T);
                return false;
            }
        }
    }
}
