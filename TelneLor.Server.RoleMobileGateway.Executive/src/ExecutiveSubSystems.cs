/*
 * Starts and stops the mobile gateway role. `LoadSubsystems` first initializes settings and the
 * protocol library (with a new `Executive` and event handlers), then the "DMG" license, the
 * session manager and the task pool. After that it reads the port and certificate thumbprint,
 * opens the listening socket, and starts the pairing service on an https address.
 * `UnloadSubsystems` stops the pairing service, the socket and the sessions, in that order. Each
 * client socket the library accepts is wrapped in a `TaskInfo` and queued on the task pool.
 * Install and uninstall create and delete performance counters.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.RoleConfiguration;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Common.Services;
using TelneLor.Server.Executive;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using TelneLor.Server.RoleMobileGateway.Common;
using TelneLor.Server.Common;
using TelneLor.Server.RoleMobileGateway.Services.Implementation;
using ProtocolLibrary = BrideTra;

namespace TelneLor.Server.RoleMobileGateway.Executive
{
    /// <summary>
    /// This exception is caught by the client-connection handler below, which closes that client's
    /// socket.
    /// </summary>
    [Serializable]
    public class MaxTheadPoolLimitException : ApplicationException
    {
        public MaxTheadPoolLimitException()
            : base("A new task could not be created because the maximum number of threadpool threads are already in use.")
        { }
    }

    /// <summary>
    /// `Enabled` is read from role configuration once, at construction. `IsRunning` starts `false`
    /// and has a public setter, so callers set it.
    /// </summary>
    [ExecutiveSubSystems(true)]
    public class ExecutiveSubSystems : IExecutiveSubSystems
    {
        private static readonly ISWLogger _log = new SWLogger();
        
        /// <summary>
        /// Created in `LoadSubsystems` and stopped and cleared in `UnloadSubsystems`, so unloading
        /// expects a load that got past the pairing step.
        /// </summary>
        private PairingServiceManager _pairingServiceManager;

        public virtual bool Enabled { get; protected set; }
        public virtual bool IsRunning { get; set; }

        public ExecutiveSubSystems()
        {
            IsRunning = false;
            // `ExecutiveClient` is initialized before anything else, as soon as the subsystem
            // object is built.
            ExecutiveClient.Instance.Initialize();
            Enabled = RoleConfigurationReader.GetRoleState(GetType());
        }

        public void LoadSubsystems(CancellationToken cancellationToken, ISettingsCache settingsCache)
        {
            // Must run first, because `SettingsCache.Instance` is read later in this method to get
            // the port.
            SettingsCache.Init(settingsCache);
            // Initialize Gateway Protocol Library
            ProtocolLibrary.GatewayLibrary.Initialize(new Executive());
            // Handlers are attached before the listening socket is opened, so no early connection
            // or fatal error is missed.
            ProtocolLibrary.GatewayLibrary.Instance.OnClientSocketConnected += ProtocolLibraryOnClientSocketConnected;
            ProtocolLibrary.GatewayLibrary.Instance.OnFatalError += ProtocolLibraryOnFatalError;

            // Load the Gateway license
            LicensingManager.Instance.Initialize(cancellationToken.WaitHandle, null);
            // Only the "DMG" product license is loaded, which is the one
            // `Executive.GetLicenseStatus` reads.
            LicensingManager.Instance.LoadLicense(new List<string> { "DMG" });

            // Start Session Manager
            SessionManager.Instance.Start(cancellationToken.WaitHandle);

            // Start the Task Manager
            TaskEngineThreadPool.Instance.Start(cancellationToken.WaitHandle);

            // Get Listen Port
            int port;
            // A missing or unreadable port aborts the load with a wrapped exception, even though
            // sessions and the task pool are already running.
            try
            {
                ISetting setting = SettingsCache.Instance.GetSetting(CommonConstants.MobileGateway_GatewayPortNumber);
                port = setting.GetInt32Value();
            }
            catch (Exception ex)
            {
                _log.Error("Unable to get GatewayPortNumber setting: " + ex.Message);
                throw new ApplicationException("Unable to get GatewayPortNumber setting.", ex);
            }

            // Get Cert Thumbprint
            ISetting thumbprintSetting = settingsCache.GetSetting(CommonConstants.General_CertificateThumbprint);
            // The thumbprint is read from the `settingsCache` argument directly; a missing or
            // empty value aborts the load before any socket is opened.
            if (thumbprintSetting == null || String.IsNullOrEmpty(thumbprintSetting.Value))
            {
                throw new ArgumentNullException("TcpServerConfigurationHelper - Cannot load server certificate: {0} from database.", CommonConstants.General_CertificateThumbprint);
            }

            // Open Listening Socket
            if (!ProtocolLibrary.GatewayLibrary.Instance.OpenListeningSocket(port, thumbprintSetting.Value))
            {
                // `OpenListeningSocket` reports failure by returning `false`, which is turned into
                // an exception here.
                _log.Error("Unable to open listening socket.");
                throw new ApplicationException("Unable to open protocol listening socket.");
            }
            EventLogger.Instance.LogInfo("Mobile Gateway communication listener opened", EventLogger.EventId.Running);

            // Start Pairing Service manager
            var serverSettings = TelneLor.Server.Common.ServiceProvider.ServiceProvider.GetOrRegisterObject<TelneLor.Server.Common.ServerSettings>();
            // The pairing endpoint address is built from the server's host name and port and the
            // fixed pairing path, always using the https scheme.
            var baseUri = new UriBuilder("https", serverSettings.HostName, serverSettings.Port, CommonConstants.MobileGatewayPairingServiceEndPointPath).Uri;
            _pairingServiceManager = new PairingServiceManager(_log, new Uri[] { baseUri }, settingsCache);
            _pairingServiceManager.Start();
            EventLogger.Instance.LogInfo("WCF in Mobile Gateway communication listener opened", EventLogger.EventId.Running);

            EventLogger.Instance.LogInfo("The TelneLor Mobile Gateway subsytem has been started.", EventLogger.EventId.Startup);
        }

        /// <summary>
        /// Shuts down in reverse dependency order: the pairing service, then the listening socket
        /// so no new clients arrive, then the open sessions.
        /// </summary>
        public void UnloadSubsystems()
        {
            // Stop Pairing Service manager
            _pairingServiceManager.Stop();
            _pairingServiceManager = null;

            // Close listening socket
            ProtocolLibrary.GatewayLibrary.Instance.ShutdownListeningSocket();
            EventLogger.Instance.LogInfo("Mobile Gateway communication listener opened", EventLogger.EventId.Running);

            // Close All Sessions
            SessionManager.Instance.CloseAllSessions();

            // Log
            EventLogger.Instance.LogInfo("The TelneLor Mobile Gateway subsytem is shutdown.", EventLogger.EventId.Startup);
        }

        /// <summary>
        /// Getting `GatewayPerfMonCounters.Instance` is the only registration step shown here; any
        /// failure is wrapped in an `ApplicationException` with the original as its inner
        /// exception.
        /// </summary>
        public void InstallExtraItems()
        {
            EventLogger.Instance.LogInfo("Installing Mobile Gateway extra items", EventLogger.EventId.Startup);
            // Initialize the Gateway PerfMon counters
            try
            {
                // Register the Performance Counter
                GatewayPerfMonCounters perfmon = GatewayPerfMonCounters.Instance;

                _log.InfoFormat("GatewayService has begun registering the Gateway PerfMon counters");
            }
            catch (Exception e)
            {
                string msg = String.Format("Error occurred registering Performance Counters - {0}", e.Message);

                throw new ApplicationException(msg, e);
            }
        }


        public void UninstallExtraItems()
        {
            EventLogger.Instance.LogInfo("Uninstalling Mobile Gateway extra items", EventLogger.EventId.Startup);

            // delete the Gateway PerfMon counters
            try
            {
                GatewayPerfMonCounters perfmon = GatewayPerfMonCounters.Instance;
                // Counter deletion goes through the same singleton that installation obtained.
                perfmon.DeletePerformanceCounters();

                _log.DebugFormat("GatewayService has deleted the Gateway PerfMon counters");
            }
            catch (Exception e)
            {
                string msg = String.Format("Error occurred unregistering Performance Counters - {0}", e.Message);

                throw new ApplicationException(msg, e);
            }
        }

        /// <summary>
        /// Runs for each client socket the protocol library accepts; the connection is served only
        /// if the task pool takes its `TaskInfo`.
        /// </summary>
        private void ProtocolLibraryOnClientSocketConnected(object sender, ProtocolLibrary.ManagedSocketWrapper clientSocket)
        {
            var taskInfo = new ProtocolLibrary.TaskInfo(clientSocket);

            _log.Info("AddTask called");

            try
            {
                TaskEngineThreadPool.Instance.AddTaskInfo(taskInfo);
            }
            catch (MaxTheadPoolLimitException ex)
            {
                // When the pool is full, the error is logged and the socket is closed, so the
                // client is refused rather than left waiting.
                var msg = String.Format("Error creation new connection: {0}", ex.Message);
                EventLogger.Instance.LogError(msg, EventLogger.EventId.Startup);

                // Close this client socket, as we have nothing to do with it
                clientSocket.CloseClientSocket();

                _log.Error("The thread pool reached its max value, no more Tasks can be executed at this time.");
            }
            catch (Exception ex)
            {
                // Other failures are logged as warnings, and the socket is not closed here.
                var msg = String.Format("Error creation new connection: {0}", ex.Message);
                EventLogger.Instance.LogWarning(msg, EventLogger.EventId.Startup);
                _log.Error(msg);
            }
        }

        private void ProtocolLibraryOnFatalError(object sender, ProtocolLibrary.ErrorInfo errorInfo)
        {
            var msg = String.Format("Fatal Error in Protocol Library: {0}", errorInfo.ErrorMessage);
            _log.Error(msg);
            EventLogger.Instance.LogError(msg, EventLogger.EventId.Startup);
            // Rethrowing here sends the error back into the protocol library code that raised the
            // event.
            throw new ApplicationException(msg);
        }
    }
}
