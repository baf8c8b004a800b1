// Stand-in for SignalR 2's GlobalHost and its configuration: written from this product's callers
// (TransportConnectTimeout, DefaultMessageBufferSize); not the library's code.
using System;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// Process-wide SignalR settings.
    /// </summary>
    public static class GlobalHost
    {
        private static readonly IConfigurationManager _configuration = new DefaultConfigurationManager();

        public static IConfigurationManager Configuration
        {
            get { return _configuration; }
        }
    }

    public interface IConfigurationManager
    {
        /// <summary>
        /// How long a client waits for a transport to connect; sent to the client in the negotiate answer.
        /// </summary>
        TimeSpan TransportConnectTimeout { get; set; }

        /// <summary>
        /// How many messages are kept for a connection that no transport is reading; the oldest are
        /// dropped beyond it. Zero or less keeps every message.
        /// </summary>
        int DefaultMessageBufferSize { get; set; }
    }

    internal sealed class DefaultConfigurationManager : IConfigurationManager
    {
        /// <summary>Idle time after which a transport sends a keep-alive.</summary>
        internal static readonly TimeSpan KeepAlive = TimeSpan.FromSeconds(10);

        /// <summary>Time without a transport after which a connection counts as disconnected.</summary>
        internal static readonly TimeSpan DisconnectTimeout = TimeSpan.FromSeconds(30);

        /// <summary>Longest time a long-poll request is held open.</summary>
        internal static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(110);

        public DefaultConfigurationManager()
        {
            TransportConnectTimeout = TimeSpan.FromSeconds(5);
            DefaultMessageBufferSize = 1000;
        }

        public TimeSpan TransportConnectTimeout { get; set; }

        public int DefaultMessageBufferSize { get; set; }
    }
}
