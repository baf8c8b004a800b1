namespace TelneLor.Server.RoleOTIProxy.Common.WebServer.Interfaces
{
    public interface IWebServerConfigurationSettingsProvider
    {
        /// <summary>
        /// Used by URL Email, which tech sends to client to start session.
        /// </summary>
        string MrcAgentDonwloadUrl { get; }

        /// <summary>
        /// The scheme of the configured URL, such as http or https.
        /// </summary>
        string Protocol { get; }

        /// <summary>
        /// http.sys will need to bind SSL & non-SSL port to https & http protocols respectively.
        /// </summary>
        int Port { get; }

        /// <summary>
        /// The URL path, beginning with a slash.
        /// </summary>
        string VirtualDir { get; }
    }
}
