using System;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.TcpServer.Server
{
    /// <summary>
    /// What the TCP server for the console listens with.
    /// </summary>
    public class TcpServerConfiguration
    {
        /// <summary>
        /// The port the console connects to (setting OTIProxy_TcpServerPort).
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// The most console connections served at once (setting OTIProxy_TcpServerMaxConnections);
        /// a connection beyond it is closed at once.
        /// </summary>
        public int MaxConnections { get; set; }
    }

    /// <summary>
    /// Reads the TCP server's configuration from the settings.
    /// </summary>
    public class TcpServerConfigurationHelper
    {
        private readonly ISettingsCache _settingsCache;

        public TcpServerConfigurationHelper(ISettingsCache settingsCache)
        {
            if (settingsCache == null)
            {
                throw new ArgumentNullException("settingsCache");
            }

            _settingsCache = settingsCache;
        }

        /// <summary>
        /// A missing or non-integer setting throws, naming the setting.
        /// </summary>
        public TcpServerConfiguration GetTcpServerConfiguration()
        {
            return new TcpServerConfiguration
                       {
                           Port = ReadInt32Setting(CommonConstants.OTIProxy_TcpServerPort),
                           MaxConnections = ReadInt32Setting(CommonConstants.OTIProxy_TcpServerMaxConnections),
                       };
        }

        private int ReadInt32Setting(string settingName)
        {
            int value;
            ISetting setting = _settingsCache.GetSetting(settingName);
            if (setting == null || !int.TryParse(setting.Value, out value))
            {
                throw new ArgumentNullException(string.Format("TcpServerConfigurationHelper - Cannot load setting: {0} from database.", settingName));
            }

            return value;
        }
    }
}
