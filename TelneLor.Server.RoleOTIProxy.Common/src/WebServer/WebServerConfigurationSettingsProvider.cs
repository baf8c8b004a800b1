/*
 * Derives web server settings from the cached web connectivity base URL setting. Every read of the
 * public download URL recomputes and checks it. Scheme, port and path come from one Uri that is
 * parsed on first access and then kept in a field. Both paths run the base URL through the shared
 * download-URL helper and require a well-formed absolute result. A missing setting throws
 * ArgumentNullException, and an unusable URL throws ArgumentException.
 */
using System;
using TelneLor.Server.Common;
using TelneLor.Server.Common.WebConnectionHelpers;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.WebServer.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.Common.WebServer
{
    public class WebServerConfigurationSettingsProvider : IWebServerConfigurationSettingsProvider
    {
        private readonly ISettingsCache _settingsCache;
        /// <summary>
        /// Holds the parsed startup Uri after the first successful read. It stays null if parsing
        /// throws, so the next access tries again.
        /// </summary>
        private Uri _serverUri;

        public WebServerConfigurationSettingsProvider(ISettingsCache settingsCache)
        {
            _settingsCache = settingsCache;
        }

        public string MrcAgentDonwloadUrl
        {
            get
            {
                var webConnectionBaseUrl = WebConnectionUrlHelper.GetWebConnectionBaseUrl(_settingsCache);
                if (webConnectionBaseUrl == null)
                {
                    throw new ArgumentNullException(
                        string.Format("WebServerConfigurationSettingsProvider - Cannot load setting: {0} from database.",
                            CommonConstants.OtiProxy_WebConnectivityBaseUrl));
                }

                string downloadUrlToParse;
                // Rejects both a helper failure and a relative or malformed result, so callers
                // only ever get an absolute URL string.
                if (!WebConnectionUrlHelper.TryGetHttpDownloadUrl(webConnectionBaseUrl, out downloadUrlToParse, null) ||
                    !Uri.IsWellFormedUriString(downloadUrlToParse, UriKind.Absolute))
                {
                    throw new ArgumentException(
                        string.Format(
                            "WebServerConfigurationSettingsProvider - Unable to start HTTP server. {0} parameter value has invalid Uri - {1}",
                            CommonConstants.OtiProxy_WebConnectivityBaseUrl, webConnectionBaseUrl));
                }

                return downloadUrlToParse;
            }
        }

        /// <summary>
        /// Reads the raw setting value directly instead of using the base-URL helper, then parses
        /// the converted result into a Uri. Each access reloads it.
        /// </summary>
        private Uri ServerStartupUri
        {
            get
            {
                ISetting setting;
                if ((setting = _settingsCache.GetSetting(CommonConstants.OtiProxy_WebConnectivityBaseUrl)) == null)
                {
                    throw new ArgumentNullException(
                        string.Format("WebServerConfigurationSettingsProvider - Cannot load setting: {0} from database.",
                            CommonConstants.OtiProxy_WebConnectivityBaseUrl));
                }

                string downloadUrlToParse;
                if (!WebConnectionUrlHelper.TryGetHttpDownloadUrl(setting.Value, out downloadUrlToParse, null) ||
                    !Uri.IsWellFormedUriString(downloadUrlToParse, UriKind.Absolute))
                {
                    throw new ArgumentException(
                        string.Format(
                            "WebServerConfigurationSettingsProvider - Unable to start HTTP server. {0} parameter value has invalid Uri - {1}",
                            CommonConstants.OtiProxy_WebConnectivityBaseUrl, setting.Value));
                }

                return new Uri(downloadUrlToParse);
            }
        }

        private Uri ServerUri
        {
            // Caches the result of ServerStartupUri, so later changes to the setting do not reach
            // Protocol, Port or VirtualDir.
            get { return _serverUri ?? (_serverUri = ServerStartupUri); }
        }

        public string Protocol
        {
            // Uri.Scheme is lowercase, for example "https".
            get { return ServerUri.Scheme; }
        }

        public int Port
        {
            // When the URL gives no explicit port, Uri supplies the scheme default, for example
            // 443 for https.
            get { return ServerUri.Port; }
        }

        public string VirtualDir
        {
            // AbsolutePath keeps the leading slash and is "/" when the URL has no path.
            get { return ServerUri.AbsolutePath; }
        }
    }
}
