/*
 * Hosts the SignalR endpoints in OWIN. The constructor copies its dependencies into static
 * properties of SignalRServerWebAPIConfiguration and both connection classes, Start launches the
 * web app on the configured URL, and Stop or Dispose tears it down. Because setup writes statics,
 * an instance must be constructed before Start, and the most recently constructed instance's
 * dependencies apply to every connection.
 */
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.SignalRServer.Server;
using Microsoft.Owin.Hosting;
using System;

namespace TelneLor.Server.RoleOTIProxy.SignalRServer.Server
{
    public class SignalRServer: IDisposable
    {
        public static string SignalRServerDefaultMessageBufferSizeKey = "SignalRDefaultMessageBufferSize";

        private readonly ISWLogger _log;
        /// <summary>
        /// Host handle returned by WebApp.Start; non-null only while the server runs.
        /// </summary>
        private IDisposable _signalRServerObject;
        private ISignalRServerConfigurationSettingsProvider _configurationProvider;
        private ISessionEngine _sessionEngine;
        private IOtiUSessionEngine _otiUSessionEngine;
        private int _messageBufferSize;

        public SignalRServer(ISessionEngine sessionEngine, IOtiUSessionEngine otiUSessionEngine, ISignalRServerConfigurationSettingsProvider configurationProvider, int messageBufferSize, ISWLogger log)
        {
            _configurationProvider = configurationProvider;
            _messageBufferSize = messageBufferSize;
            _log = log;
            _sessionEngine = sessionEngine;
            _otiUSessionEngine = otiUSessionEngine;

            // Runs in the constructor so the statics are set before Start maps the connection
            // classes.
            SetUp();
        }

        private void SetUp()
        {
            SignalRServerWebAPIConfiguration.SignalRConfigurationProvider = _configurationProvider;
            SignalRServerWebAPIConfiguration.DefaultMessageBufferSize = _messageBufferSize;

            SignalRConnection.Logger = _log;
            SignalRConnection.SessionEngine = _sessionEngine;

            SignalROtiUConnection.Logger = _log;
            SignalROtiUConnection.OtiUSessionEngine = _otiUSessionEngine;
        }

        public void Start()
        {
            try
            {
                _log.Info($"SignalRServer - Starting SignalR Server on proxy role on URL {_configurationProvider.SignalRServerStartupUrl}.");
                // WebApp.Start instantiates SignalRServerWebAPIConfiguration and calls its
                // Configuration method. A failure is logged and swallowed, so Start returns
                // normally with _signalRServerObject left null.
                _signalRServerObject = WebApp.Start<SignalRServerWebAPIConfiguration>(_configurationProvider.SignalRServerStartupUrl);
                _log.Info($"SignalRServer - SignalR Server on proxy role sucessfully started.");
            }
            catch (Exception e)
            {
                _log.Error($"SignalRServer - Exception caught during signalR server start. Exception message: {e.Message}, stack trace: {e.StackTrace}.");
            }
        }

        public void Stop()
        {
            try
            {
                _log.Info($"SignalRServer - Stopping SignalR Server on proxy role.");
                // Stop only wraps Dispose with logging and exception handling.
                this.Dispose();
                _log.Info($"SignalRServer - SignalR Server on proxy role sucessfully stopped.");
            }
            catch (Exception e)
            {
                _log.Error($"SignalRServer - Exception caught during signalR server stopping. Exception message: {e.Message}, stack trace: {e.StackTrace}.");
            }
        }

        public void Dispose()
        {
            // The null check makes a repeated Stop or Dispose a no-op for the host.
            if (_signalRServerObject != null)
            {
                _signalRServerObject.Dispose();
                _signalRServerObject = null;
            }

            // Only this instance's reference is dropped; the statics assigned in SetUp keep their
            // values.
            _sessionEngine = null;
        }
    }
}
