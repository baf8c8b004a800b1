/*
 * OWIN startup class that WebApp.Start uses: it applies global SignalR settings from its static
 * properties and maps the two persistent connections at paths taken from the configuration
 * provider. Those statics must be assigned before Start, as SignalRServer.SetUp does.
 */
using System;
using Microsoft.AspNet.SignalR;
using Owin;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.SignalRServer.Server
{
    public class SignalRServerWebAPIConfiguration
    {
        public static int DefaultMessageBufferSize { get; set; }

        public static ISignalRServerConfigurationSettingsProvider SignalRConfigurationProvider { get; set; }

        public void Configuration(IAppBuilder app)
        {
            // Global settings apply to both mapped connections.
            GlobalHost.Configuration.TransportConnectTimeout = TimeSpan.FromSeconds(30);
            GlobalHost.Configuration.DefaultMessageBufferSize = DefaultMessageBufferSize;
            app.MapSignalR<SignalRConnection>(SignalRConfigurationProvider.Uri.AbsolutePath);
            app.MapSignalR<SignalROtiUConnection>(SignalRConfigurationProvider.UnattendedUri.AbsolutePath);
        }
    }
}
