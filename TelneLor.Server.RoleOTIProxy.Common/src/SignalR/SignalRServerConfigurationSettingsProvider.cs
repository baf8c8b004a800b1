/*
 * Derives the SignalR addresses from the stored web connectivity base URL, consulting the settings
 * cache on every property get. Uri and UnattendedUri pass the base URL to WebConnectionUrlHelper
 * to get the agent and unattended-agent endpoints. SignalRServerStartupUrl turns the helper's
 * startup URL into a binding string with a wildcard host. Each property throws
 * ArgumentNullException naming the setting when the setting is missing or the helper cannot derive
 * an address.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TelneLor.Server.Common;
using TelneLor.Server.Common.WebConnectionHelpers;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.Common.SignalR
{
	/// <summary>
	/// Helper class for loading needed data for starting a SignalR Host server from the 
	/// configuration database
	/// </summary>
	public class SignalRServerConfigurationSettingsProvider : ISignalRServerConfigurationSettingsProvider
	{
		private readonly ISettingsCache _settingsCache;

		/// <summary>
		/// Constructor of the SignalR configuration settings
		/// </summary>
		/// <param name="settingCache"></param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public SignalRServerConfigurationSettingsProvider(ISettingsCache settingCache)
		{
			_settingsCache = settingCache;
		}

		/// <summary>
		/// The Uri of the signalR server
		/// </summary>
		public Uri Uri
		{
			get
			{
				string uri = string.Empty;
				string webConnectBaseUrl = WebConnectionUrlHelper.GetWebConnectionBaseUrl(_settingsCache);

				// The null test short-circuits, so the helper is never handed a null base URL.
				if(webConnectBaseUrl == null || !WebConnectionUrlHelper.TryGetWebAgentConnectionUrl(webConnectBaseUrl, out uri))
				{
					throw new ArgumentNullException(
					string.Format(
						"SignalRServerConfigurationSettingsProvider - Cannot load setting: {0} from database.",
						CommonConstants.OtiProxy_WebConnectivityBaseUrl));
				}

				// A string the helper accepts but Uri cannot parse throws UriFormatException here,
				// not the ArgumentNullException above.
				return new Uri(uri);
			}
		}

		public Uri UnattendedUri
		{
			get
			{
				string uri = string.Empty;
				string webConnectBaseUrl = WebConnectionUrlHelper.GetWebConnectionBaseUrl(_settingsCache);

				if(webConnectBaseUrl == null || !WebConnectionUrlHelper.TryGetWebUnattendedAgentConnectionUrl(webConnectBaseUrl, out uri))
				{
					throw new ArgumentNullException(
					string.Format(
						"SignalRServerConfigurationSettingsProvider - Cannot load setting: {0} from database.",
						CommonConstants.OtiProxy_WebConnectivityBaseUrl));
				}

				return new Uri(uri);
			}
		}

		/// <summary>
		/// URL that can be passed to <seealso cref="MrcHost.SignalRServer"/>
		/// </summary>
		public string SignalRServerStartupUrl
		{
			get
			{
				// Reads the setting object directly rather than through GetWebConnectionBaseUrl,
				// so the null test is on the setting, and its Value goes to the helper as stored.
				ISetting settingWebConnectionBaseUrl = _settingsCache.GetSetting(CommonConstants.OtiProxy_WebConnectivityBaseUrl);
				Uri url;
				if (settingWebConnectionBaseUrl == null || !WebConnectionUrlHelper.TryGetSignalRStartupUrl(settingWebConnectionBaseUrl.Value, out url))
				{
					throw new ArgumentNullException(
							string.Format(
							"SignalRServerConfigurationSettingsProvider - Cannot load setting: {0} from database.",
							CommonConstants.OtiProxy_WebConnectivityBaseUrl));
				}

				return String.Format("{0}://*:{1}{2}", url.Scheme, url.Port, url.AbsolutePath);
			}
		}
	}
}
