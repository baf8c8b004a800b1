/*
 * Forces the stored web connectivity base URL onto https. A non-blank value with any other scheme
 * is rebuilt and saved, and then a second setting is saved as true to flag the change, so the flag
 * is only written after the URL save succeeds. Any exception, such as a value that is not an
 * absolute URI, is logged and swallowed.
 */
using System;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.Common
{
	public class SettingsValidator
	{
		private const string HttpsUrlSheme = "https";

		public static void ValidateSettings(ISettingsCache settings, ISWLogger logger)
		{
			logger.Debug("Validate OTI Settings");
			try
			{
				ISetting settingWebConnectionBaseUrl = settings.GetSetting(CommonConstants.OtiProxy_WebConnectivityBaseUrl);
				if (!string.IsNullOrWhiteSpace(settingWebConnectionBaseUrl.Value))
				{
					logger.DebugFormat("Validate setting [{0}] link {1}", CommonConstants.OtiProxy_WebConnectivityBaseUrl, settingWebConnectionBaseUrl.Value);
					Uri url = new Uri(settingWebConnectionBaseUrl.Value);
					if (string.Compare(url.Scheme, HttpsUrlSheme, StringComparison.OrdinalIgnoreCase) != 0)
					{
						UriBuilder builder = new UriBuilder(url) { Scheme = HttpsUrlSheme, Port = -1 };
						settingWebConnectionBaseUrl.Value = builder.ToString();
						settingWebConnectionBaseUrl.Save();
						logger.WarnFormat("Setting [{0}] was updated to [{1}]", CommonConstants.OtiProxy_WebConnectivityBaseUrl, settingWebConnectionBaseUrl.Value);

						ISetting urlChangedSettings = settings.GetSetting(CommonConstants.OTIProxy_IsWebConnectionBaseUrlChanged);
						urlChangedSettings.Value  = bool.TrueString;
						urlChangedSettings.Save();
					}
				}
			}
			catch (Exception err)
			{
				logger.Error("Cannot validate proxy settings", err);
			}
		}
	}
}
