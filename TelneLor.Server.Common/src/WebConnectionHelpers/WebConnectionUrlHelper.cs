/*
 * Builds web connection URLs by appending a fixed path segment to an absolute base URL, and
 * chooses that base URL from configuration or from a settings cache. Every public Try method goes
 * through the Uri-returning TryCreateUrl, which handles the slash; the string overload only
 * converts its result to text. The download variant can also append a session id as a query
 * string.
 */
using System;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.WebConnectionHelpers
{
    public static class WebConnectionUrlHelper
    {
        public static readonly string HttpDownloadUrlPart = "dwnl/";
        public static readonly string WebAgentConnectionUrlPart = "sess";
        public static readonly string WebAgentUnattendedConnectionUrlPart = "unattended";

        public static bool TryGetWebAgentConnectionUrl(string baseUrl, out string url)
        {
            return TryCreateUrl(baseUrl, WebAgentConnectionUrlPart, out url);
        }

        public static bool TryGetWebUnattendedAgentConnectionUrl(string baseUrl, out string url)
        {
            return TryCreateUrl(baseUrl, WebAgentUnattendedConnectionUrlPart, out url);
        }

        public static bool TryGetSignalRStartupUrl(string baseUrl, out Uri url)
        {
            // Uses the same segment as the web agent URL but returns a Uri instead of a string.
            return TryCreateUrl(baseUrl, WebAgentConnectionUrlPart, out url);
        }

        public static bool TryGetHttpDownloadUrl(string baseUrl, out string url, string sessionId = null)
        {
            var result = TryCreateUrl(baseUrl, HttpDownloadUrlPart, out url);
            if (result && !string.IsNullOrEmpty(sessionId))
            {
                url = string.Format("{0}?{1}", url, sessionId);
            }

            return result;
        }

        private static bool TryCreateUrl(string baseUrl, string urlPart, out string url)
        {
            url = null;
            Uri urlOut;
            bool bRet = TryCreateUrl(baseUrl, urlPart, out urlOut);
            if (bRet)
            {
                url = urlOut.ToString();
            }
            return bRet;
        }

        private static bool TryCreateUrl(string baseUrl, string urlPart, out Uri url)
        {
            url = null;
            // UriBuilder below needs an absolute Uri, so anything else gives false.
            if (Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri baseUri))
            {
                UriBuilder builder = new UriBuilder(baseUri);
                builder.Path += baseUri.AbsolutePath.EndsWith("/", StringComparison.InvariantCultureIgnoreCase)
                                    ? urlPart
                                    : string.Format("/{0}", urlPart);
                url = builder.Uri;
                return true;
            }
            return false;
        }

        public static string GetWebConnectionBaseUrl(ISettingsCache settingsCache)
        {
            string url = Configuration.ConfigurationManagerWrapper.Instance.AppSettings[CommonConstants.ConfigFile_ForcedWebConnectionBaseUrl];
            // The configured forced URL is used when it is a well-formed absolute URI; otherwise
            // the proxy setting is used if a cache is given. With no cache, the configured value
            // is returned as it is, even when it is null or malformed.
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute) && settingsCache != null)
            {
                ISetting setting = settingsCache.GetSetting(CommonConstants.OtiProxy_WebConnectivityBaseUrl);
                // A missing setting gives null.
                url = setting?.Value;
            }
            return url;
        }
    }
}
