using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.SignalRServer.Server;
using TelneLor.Server.RoleOTIProxy.TcpServer.Server;
using TelneLor.Server.RoleOTIProxy.WebServer.Server;
using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Actions;
using TelneLor.Server.Common.Configuration;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.Repository;
using TelneLor.Server.Common.RoleConfiguration;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Common.Services;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.DataAccess.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionGeneration;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionGeneration.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionRetention;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionRetention.Interface;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.TrafficLogging;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.TrafficLogging.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common;
using TelneLor.Server.RoleOTIProxy.Common.MrcAgent;
using TelneLor.Server.RoleOTIProxy.Common.MrcAgent.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.SignalR;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.WebServer;
using TelneLor.Server.RoleOTIProxy.Common.WebServer.Interfaces;
using TelneLor.Server.RoleOTIProxy.Services.Implementation;
using TelneLor.Server.RoleOTIProxy.Services.Implementation.PairingService;
using TelneLor.Server.RoleOTIProxy.Services.Implementation.PingbackService;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using Setting = TelneLor.Server.BusinessObjects.Setting;
using ExecutiveClient = TelneLor.Server.RoleOTIProxy.BusinessObjects.ExecutiveClient;

namespace TelneLor.Server.RoleOTIProxy.Executive
{
	/// <summary>
	/// The implementation of OTIProxy Executive Role that is used by the subsystem loader
	/// after loading the assembly and role and does an initial checking of whether the 
	/// exec should be loaded based on whether this server will act as a data proxy in
	/// this configuration. This interface can be extended to provide methods around 
	/// interacting with this role (loaded into AppDomain of the Executive Development
	/// Server) or the subsystems (loaded in AppDomain of Role Subsystem Loader) directly.
	/// </summary>
	public class Executive : MarshalByRefObject, IExecutive
	{
		private static readonly ISWLogger _log = new SWLogger();

		/// <summary>
		/// The public constructor for the Executive.
		/// </summary>
		public Executive()
		{
			_log.Debug("ctor called");
		}

		/// <summary>
		/// Implementation of the IsRoleEnabled method from the <see cref="IExecutive"/> interface in order to 
		/// allow the subsytem loader (running in separate AppDomain) to check before loading the
		/// test. If false the module will not be loaded or unloaded.
		/// </summary>
		/// <returns></returns>
		public bool IsRoleEnabled()
		{
			// This reads the instance registered in ServiceProvider, not a new one, so Enabled
			// reflects whatever state the loader registered.
			var executiveSubSystems = ServiceProvider.Instance.GetService<ExecutiveSubSystems>();
			return executiveSubSystems.Enabled;
		}

		/// <summary>
		/// Implementation of the IsRoleRunning method from the <see cref="IExecutive"/> interface in order to 
		/// allow the subsytem loader (running in separate AppDomain) to check if the test is running.
		/// Default is false. Note that if the test is run synchronously then the engine should not be able to 
		/// get this state until the RunOnce execution in <see cref="Subsystems"/> is complete. If (for instance)
		/// if threaded execution continues after RunOnce returns then this can return true.
		/// </summary>
		/// <returns></returns>
		public bool IsRoleRunning()
		{
			var executiveSubSystems = ServiceProvider.Instance.GetService<ExecutiveSubSystems>();
			return executiveSubSystems.IsRunning;
		}
	}

	// Using the Attribute specifies whether or not it should be executed only
	// once subsystem run, or different instances should be created for each
	// interval of execution.
	[ExecutiveSubSystemsAttribute(true)]
	public class ExecutiveSubSystems : IExecutiveSubSystems
	{
		private readonly static ISWLogger _log = new SWLogger();

		private TcpServer.Server.TcpServer _tcpServer = null;

		private ISignalRServerConfigurationSettingsProvider _signalRServerConfigurationSettingsProvider;
		private SignalRServer.Server.SignalRServer _signalRServer;

		private EventLogger _eventLogger;

		private ISessionEngine _sessionEngine;
		private IOtiUSessionEngine _otiUSessionEngine;
		private IOtiSessionTrafficLogger _trafficLogger;
		private IOtiSessionRetentionService _otiSessionRetentionService;

		private IWebEngine _webServer;
		private IWebServerConfigurationSettingsProvider _webServerConfigurationSettingsProvider;
		
		private PairingServiceManager _pairingServiceManager;
		private PingbackServiceManager _echoServiceManager;
		private PerformanceCheckManager _performanceCheckManager;

		private ISettingsCache _settingsCache;

		public virtual bool Enabled { get; protected set; }
		public virtual bool IsRunning { get; set; }

		public ExecutiveSubSystems()
		{
			IsRunning = false;

			// The client is initialized in the constructor, before the role state is read.
			ExecutiveClient.Instance.Initialize();

			// the role is enabled by default but the Enabled property can be updated
			// directly to false to disable it from executing
			this.Enabled = RoleConfigurationReader.GetRoleState(this.GetType());
		}

		/// <summary>
		/// Install extra items related to the role
		/// </summary>
		public void InstallExtraItems()
		{
			EventLogger.Instance.LogInfo("Installing OTI Proxy extra items", EventLogger.EventId.RegularMessageId);
		}

		/// <summary>
		/// Uninstalls extra items related to the role
		/// </summary>
		public void UninstallExtraItems()
		{
			EventLogger.Instance.LogInfo("Uninstalling OTI Proxy extra items", EventLogger.EventId.RegularMessageId);
		}

		/// <summary>
		/// Starts the subsystem.  A cancellationToken is provided in order to provide notice that this service is being shutdown
		/// and that the thread in question should also be terminated.
		/// </summary>
		/// <param name="cancellationToken"></param>
		public void LoadSubsystems(CancellationToken cancellationToken, ISettingsCache settingsCache)
		{
			SettingsValidator.ValidateSettings(settingsCache, _log);
			// The pairing certificate validator is set up from settings before any listener
			// starts.
			PairingX509CertificateValidator.SetUp(settingsCache);
			
			// For some stupid reason, default Csla indexing is using Diasync proxy for dataportal on the client side and
			// using the client side call. It doesn't doesn't allow you to use the Local type as ApplicationProxy which
			// don't act as dataportal. So I have to use the 'Default' type here if I want to use 'Local' on the client.
			ApplicationContext.DataPortalProxyFactory = "Default";

			ServiceProvider.Instance.RegisterService(typeof (ISessionIdGeneratingStrategy), new SessionIdGeneratingStrategy());

			_eventLogger = EventLogger.Instance;
			_settingsCache = settingsCache;
			
			// Start order matters because later services take earlier ones as constructor
			// arguments. The session engine takes _trafficLogger, and retention, SignalR and TCP
			// take _sessionEngine. SignalR also takes _otiUSessionEngine. Moving a call earlier
			// would pass null.
			EnableTrafficLogger(cancellationToken);
			EnableSessionEngine(settingsCache);
			EnableOtiUSessionEngine(settingsCache);
			EnableSessionRetentionService(cancellationToken);

			EnableSignalRServer(settingsCache);
			EnableTcpServer(cancellationToken, settingsCache);

			var serverSettings = ServiceProvider.GetOrRegisterObject<ServerSettings>();

			EnablePairingService(settingsCache, serverSettings);
			EnablePingbackService(settingsCache, serverSettings);
			EnableWebServer(cancellationToken, settingsCache);
			EnablePerformanceChecks(cancellationToken);			
				
			UpdateProxyDeploymentLink();
			UnattendedPackageGenerator.DeleteCorruptedUnattendedData();

			// The handlers are attached before LongPoll.Start so the first connection already
			// triggers a certificate sync and an agent-list refresh. Every reconnect repeats both,
			// with force replace off.
			LongPoll.InitialConnect += () => DoCertificatesSync(settingsCache, false);
			// The lambda reads _otiUSessionEngine when it runs, so the engine must already be
			// created above.
			LongPoll.InitialConnect += () => GetValidAgentsList();

			LongPoll.Reconnected += () => DoCertificatesSync(settingsCache, false);
			LongPoll.Reconnected += () => GetValidAgentsList();

			LongPoll.Start();
			LongPoll.RegisterExternalProxyHandler<LongPoll.RegenerateUnattendedPackageServerMessage>( RegenerateUnattendedPackageHandler);

			EventLogger.Instance.LogInfo("The TelneLor OTI Proxy subsytem has been started.", EventLogger.EventId.RegularMessageId);
		}

		private void GetValidAgentsList()
		{
			_log.Info("Getting list of valid agents from CS.");

			try
			{
				// This blocks until the central server answers. The received list is passed as-is
				// to SetValidAgents.
				var validAgentsList = LongPoll.SendMessageToCentralServer(new LongPoll.GetValidAgentListProxyMessage()).Result;
				_otiUSessionEngine.SetValidAgents(validAgentsList.List);
			}
			catch (System.Exception e)
			{
				_log.Error("Error during RebindProxyCertificate: " + e.ToString());
				// The exception is rethrown to the LongPoll event that invoked this handler.
				throw;
			}
		}

		/// <summary>
		/// Runs four steps in a fixed order: download, rebind the port, record the bound
		/// certificate, then regenerate the unattended data. Each step logs and rethrows, so a
		/// failure stops the later steps and reaches the caller.
		/// </summary>
		private void DoCertificatesSync(ISettingsCache settingsCache, bool forceReplaceProxyCert)
		{
			X509Certificate2 caRootPublicCert = null;
			X509Certificate2 masterCert = null;
			X509Certificate2 installCert = null;

			SignalRServerConfigurationSettingsProvider signalRSettingsProvider;

			try
			{
				signalRSettingsProvider = new SignalRServerConfigurationSettingsProvider(settingsCache);
				
				_log.Info("Downloading certificates from CS to proxy.");
				// .Result blocks this thread until the central server replies. A failed call
				// arrives here wrapped in an AggregateException.
				var result = LongPoll.SendMessageToCentralServer(new LongPoll.CertificateSyncProxyMessage()
				{
					ProxyHostname = signalRSettingsProvider.Uri.Host
				}).Result;
				_log.Info("Downloading certificates from CS to proxy is finished.");

				caRootPublicCert = new X509Certificate2(result.CARootPublicCertificate);
				// The master certificate's private key goes into the machine key set and is
				// persisted. The port binding made below refers to it by thumbprint, so the key
				// must stay usable after this object is gone. An empty password means the blob is
				// read as a PFX without a password.
				masterCert = new X509Certificate2(result.MasterCertificate, string.Empty, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
				// The install-time certificate is loaded without MachineKeySet or PersistKeySet.
				// Only its public part and thumbprint are used afterwards.
				installCert = new X509Certificate2(result.InstallTimeCertificate, string.Empty, X509KeyStorageFlags.Exportable);

				_log.InfoFormat("Unattended certificates: CA:{0}, Master:{1}, Install:{2}", caRootPublicCert.Thumbprint, masterCert.Thumbprint, installCert.Thumbprint);

				// This is set before the rebind, so it still takes effect if the rebind or a later
				// step throws.
				_otiUSessionEngine.InstallTimeCertificateThumbprint = installCert.Thumbprint;
			}
			catch (System.Exception e)
			{
				_log.Error("Exception during synchronizetion certificates from CS: " + e.ToString());
				throw;
			}

			try
			{				
				RebindProxyCertificate(masterCert, signalRSettingsProvider.Uri.Port, caRootPublicCert, forceReplaceProxyCert);
			}
			catch (System.Exception e)
			{
				_log.Error("Error during RebindProxyCertificate: " + e.ToString());
				throw;
			}

			try
			{
				// This reads back whatever certificate is actually bound after the rebind. If a
				// non-TelneLor certificate was kept on the port, the setting records that
				// certificate rather than the downloaded master.
				UpdateProxySettingWithActualCertificate(signalRSettingsProvider.Uri.Port);
			}
			catch (System.Exception e)
			{
				_log.Error("Error during UpdateSettingWithActualCertificate: " + e.ToString());
				throw;
			}

			try
			{
				UnattendedPackageGenerator.RegenerateUnattendedData(settingsCache, caRootPublicCert, installCert);
			}
			catch (System.Exception e)
			{
				_log.Error("Error during RegenerateUnattendedData: " + e.ToString());
				throw;
			}
		}
		
		private void RebindProxyCertificate(X509Certificate2 targetCert, int port, X509Certificate2 rootCA, bool forceReplaceProxyCert)
		{
			_log.DebugFormat("Called RebindProxyCertificate(targetCert={0}, port={1}, rootCA={2}, forceReplaceProxyCert={3} )", targetCert, port, rootCA, forceReplaceProxyCert);

			string certThumbPrint;

			// The port ends up with a new binding in only two cases: nothing is bound, or the
			// bound certificate is missing from every store, is TelneLor-generated, or force
			// replace is requested. A foreign certificate returns early, before any store is
			// touched.
			if (CertManagement.TryGetCertBindedToPort(port, _log, out certThumbPrint))
			{
				var boundCert = CertManagement.FindCertificateEverywhereByThumbprint(certThumbPrint);

				// A binding whose certificate is in no store is removed, and the method falls
				// through to bind the new one.
				if (boundCert == null)
				{
					_log.WarnFormat("On port {0} is binded certificate with hash {1} but certificate is not found in any store.", port, certThumbPrint);
					if (CertManagement.RemoveSslBindingByThumbprint(certThumbPrint, port, _log))
					{
						_log.InfoFormat("Non existing certificate {0} is unbind from port {1}.", certThumbPrint, port);
					}
					else
					{
						_log.ErrorFormat("Unable to unbind non existing certificate {0} from port {1}.", certThumbPrint, port);
					}
				}
				else
				{
					_log.InfoFormat("On port {0} is bind certificate {1}", port, boundCert);

					// X509Certificate.Equals compares issuer and serial number. A re-downloaded
					// master with the same pair counts as already bound, and nothing is changed.
					if (targetCert.Equals(boundCert))
					{
						_log.InfoFormat("On port {0} is actual certificate. Skiping binding.", port);
						return;
					}

					if (CertManagement.IsCertificateGeneratedByTelneLor(boundCert) || forceReplaceProxyCert)
					{
						_log.InfoFormat("On port {0} is old TelneLor certificate or force replace is called.", port);

						// If the unbind fails, the code still goes on to add the new binding. That
						// attempt then reports its own failure.
						if (CertManagement.RemoveSslBindingByThumbprint(certThumbPrint, port, _log))
						{
							_log.InfoFormat("Certificate {0} is unbind from port {1}.", boundCert, port);
						}
						else
						{
							_log.ErrorFormat("Unable to unbind certificate {0} from port {1}.", boundCert, port);
						}
					}
					else
					{
						_log.InfoFormat("Certificate is not Telnelor certificate - skiping binding new certificate", port);
						return;
					}
				}
			}
			else
			{
				_log.InfoFormat("On port {0} is not binded any certificate", port);
			}

			_log.InfoFormat("Adding certificate {0} to local machine My and Root. Also adding CA {1} to Root.", targetCert, rootCA);
			// The master is added to My so the SSL binding can find its private key, and to Root
			// as well. The CA goes to Root so the chain can be built.
			CertManagement.AddCert(targetCert, StoreName.My, StoreLocation.LocalMachine, _log);
			CertManagement.AddCert(targetCert, StoreName.Root, StoreLocation.LocalMachine, _log);
			CertManagement.AddCert(rootCA, StoreName.Root, StoreLocation.LocalMachine, _log);

			if (CertManagement.AddSslBindingByThumbprint(targetCert.Thumbprint, port, _log))
			{
				_log.InfoFormat("New Master certificate {0} is binded to port {1}", targetCert, port);
			}
			else
			{
				_log.ErrorFormat("Unable to bind new Master certificate {0} to port {1}", targetCert, port);
			}
		}

		private void UpdateProxySettingWithActualCertificate(int port)
		{
			_log.DebugFormat("Called UpdateSettingWithActualCertificate(port={0})", port);

			string certThumbPrint;

			// This only reads and records what is bound; it never changes the binding. A missing
			// binding or certificate is logged and leaves the setting unchanged.
			if (CertManagement.TryGetCertBindedToPort(port, _log, out certThumbPrint))
			{
				var boundCert = CertManagement.FindCertificateEverywhereByThumbprint(certThumbPrint);

				if (boundCert != null)
				{
					_log.DebugFormat("Saving certificate {0} to setting {1}.", boundCert, CommonConstants.OTIProxy_MasterCertificate);
					var masterCertificateSetting = _settingsCache.GetSetting(CommonConstants.OTIProxy_MasterCertificate);
					// Only the raw DER certificate data is stored, base64-encoded. No private key
					// is saved in the setting.
					masterCertificateSetting.Value = Convert.ToBase64String(boundCert.GetRawCertData());
					masterCertificateSetting.Save();
					_log.DebugFormat("Certificate saved.");
				}
				else
				{
					_log.ErrorFormat("Unable to find certificate with hash {0} in cert store.", certThumbPrint);
				}
			}
			else
			{
				_log.ErrorFormat("On port {0} is not binded any certificate", port);
			}
		}

		private void RegenerateUnattendedPackageHandler(LongPoll.RegenerateUnattendedPackageServerMessage message)
		{
			_log.Trace("RegenerateUnattendedPackageHandler method called.");
			// The server message decides whether a bound certificate that is not
			// TelneLor-generated may be replaced. Reconnect syncs never force this.
			DoCertificatesSync(_settingsCache, message.ForceReplaceProxyCertificate);
			// Result is set only after the sync finishes without throwing. An exception leaves it
			// unset and propagates to the LongPoll dispatcher.
			message.Result = true;
		}

		private void EnablePerformanceChecks(CancellationToken cancellationToken)
		{
			_performanceCheckManager = new PerformanceCheckManager(CommonConstants.ConfigFile_PerformanceCheckIntervalSettingName, cancellationToken, _log);
			ServiceProvider.Instance.RegisterService(typeof(IPeriodicActionExecutor), _performanceCheckManager);
			_performanceCheckManager.Start();
		}

		private void EnablePairingService(ISettingsCache settingsCache, ServerSettings settings)
		{
			// The pairing endpoint is always HTTPS, on the host and port from ServerSettings.
			var url = new UriBuilder(Uri.UriSchemeHttps, settings.HostName, settings.Port, CommonConstants.OtiProxyPairingServiceEndPointPath).Uri;

			_pairingServiceManager = new PairingServiceManager(_log, new[] { url }, settingsCache);
			_pairingServiceManager.Start();

			EventLogger.Instance.LogInfo("WCF in OTI Proxy communication listener opened", EventLogger.EventId.PairingServiceStarted);
		}
			
		private void EnableWebServer(CancellationToken cancellationToken, ISettingsCache settingsCache)
		{
			_webServerConfigurationSettingsProvider = new WebServerConfigurationSettingsProvider(settingsCache);
			_webServer = new HttpListenerWebEngine( cancellationToken, _log, _webServerConfigurationSettingsProvider )
			             	{
							RequestProcessorExecutor = new MultiRequestProcessorExecutor()
			             	                           	{
			             	                           		RequestProcessorFactory = new RequestProcessorFactory()
			             	                           	}
			             	};

			_webServer.Start();

			EventLogger.Instance.LogInfo("HTTP server has been started", EventLogger.EventId.ServerStarted);
		}
		
		private void EnablePingbackService(ISettingsCache settingsCache, ServerSettings settings)
		{
			var echoServiceUrl = ConfigurationManager.AppSettings[CommonConstants.EchoServiceUrl];
			// The pingback endpoint shares the pairing service's host and port and differs only in
			// path. The echo URL comes from the app config and may be null when the key is absent.
			var url = new UriBuilder(Uri.UriSchemeHttps, settings.HostName, settings.Port, CommonConstants.PingbackServiceEndPointPath).Uri;

			_echoServiceManager = new PingbackServiceManager(_log, new[] {url}, echoServiceUrl, settingsCache);
			_echoServiceManager.Start();
		}

		private void EnableTcpServer(CancellationToken cancellationToken, ISettingsCache settingsCache)
		{
			var configurationHelper = new TcpServerConfigurationHelper(settingsCache);

			var tcpServerConfiguration = configurationHelper.GetTcpServerConfiguration();
			_tcpServer = new TcpServer.Server.TcpServer(tcpServerConfiguration, _sessionEngine, _log, cancellationToken);
			_tcpServer.Start();

			EventLogger.Instance.LogInfo("TCP communication listener opened", EventLogger.EventId.ServerStarted);
		}

		private void EnableSignalRServer(ISettingsCache settingsCache)
		{
			_signalRServerConfigurationSettingsProvider = new SignalRServerConfigurationSettingsProvider(settingsCache);
			ServiceProvider.Instance.RegisterService(typeof (IAgentConnectionUrlBuilder), new AgentConnectionUrlBuilder(_signalRServerConfigurationSettingsProvider));

			// The out parameter is assigned by TryReadAppSetting, so the default is assigned again
			// when the read fails.
			int signalRServerDefaultMessageBufferSizeKey = 50;

			if (!ConfigurationFileSettingsHelper.TryReadAppSetting(SignalRServer.Server.SignalRServer.SignalRServerDefaultMessageBufferSizeKey, out signalRServerDefaultMessageBufferSizeKey))
			{
				signalRServerDefaultMessageBufferSizeKey = 50;
				_log.Warn(string.Format("Could not load {0} app setting from config file. Default value: {1} is used.", SignalRServer.Server.SignalRServer.SignalRServerDefaultMessageBufferSizeKey, signalRServerDefaultMessageBufferSizeKey));
			}

			_signalRServer = new SignalRServer.Server.SignalRServer(_sessionEngine, _otiUSessionEngine, _signalRServerConfigurationSettingsProvider, signalRServerDefaultMessageBufferSizeKey, _log);
			_signalRServer.Start();

			EventLogger.Instance.LogInfo("SignalR communication listener opened", EventLogger.EventId.ServerStarted);
		}

		private void EnableSessionEngine(ISettingsCache settingsCache)
		{
			_sessionEngine = new SessionEngine(new InMemoryRepository<string, ISessionConnectionInfo>(), _trafficLogger, settingsCache, _log);
			ServiceProvider.Instance.RegisterService(typeof (ISessionEngine), _sessionEngine);
		}

		private void EnableOtiUSessionEngine(ISettingsCache settingsCache)
		{
			_otiUSessionEngine = new OtiUSessionEngine(_log);
			ServiceProvider.Instance.RegisterService(typeof(IOtiUSessionEngine), _otiUSessionEngine);
		}

		private void EnableSessionRetentionService(CancellationToken cancellationToken)
		{

			int otiSessionRetentionPeriod = 300000;  // 5 minutes
			if (!ConfigurationFileSettingsHelper.TryReadAppSetting(OtiSessionRetentionService.OtiRetentionServiceSettingName, out otiSessionRetentionPeriod))
			{
				otiSessionRetentionPeriod = 300000;  // 5 minutes
				_log.Warn(string.Format("Could not load {0} app setting from config file. Default value: {1} is used.", OtiSessionRetentionService.OtiRetentionServiceSettingName, otiSessionRetentionPeriod));
			}
			_otiSessionRetentionService = new OtiSessionRetentionService(otiSessionRetentionPeriod, _sessionEngine, _log, cancellationToken);
			_otiSessionRetentionService.Start();
		}

		private void EnableTrafficLogger(CancellationToken cancellationToken)
		{
			int otiSessionRetentionPeriod = 15000;  // 15 seconds
			if (!ConfigurationFileSettingsHelper.TryReadAppSetting(OtiSessionTrafficLogger.IntervalFileSettingName, out otiSessionRetentionPeriod))
			{
				otiSessionRetentionPeriod = 15000;  // 15 seconds
				_log.Warn(string.Format("Could not load {0} app setting from config file. Default value: {1} is used.", OtiSessionTrafficLogger.IntervalFileSettingName, otiSessionRetentionPeriod));
			}
			_trafficLogger = new OtiSessionTrafficLogger(otiSessionRetentionPeriod, cancellationToken, _log);
			_trafficLogger.Start();
		}

		private void UpdateProxyDeploymentLink()
		{
			try
			{
				_log.Debug("Checking proxy deployment link");
		
				var baseProxyUrlSetting = Setting.GetSetting(CommonConstants.OtiProxy_WebConnectivityBaseUrl);
				var proxyDeploymentLinkSetting = Setting.GetSetting(CommonConstants.OTIProxy_DeploymentLink);

				// A link is regenerated when it is empty, or when it does not begin with the base
				// proxy URL (compared case-insensitively). If the base URL changes, a link built
				// for the old base no longer matches its prefix and is rebuilt.
				if (string.IsNullOrEmpty(proxyDeploymentLinkSetting.Value))
				{
					_log.Info("Proxy deployment link is empty on default. Generating new one.");
					GenerateLink();
					return;
				}

				if(!proxyDeploymentLinkSetting.Value.StartsWith(baseProxyUrlSetting.Value, StringComparison.InvariantCultureIgnoreCase))
				{
					_log.InfoFormat("Proxy deployment link '{0}' doesn't match base proxy url '{1}'. Generating new one.", proxyDeploymentLinkSetting.Value, baseProxyUrlSetting.Value);
					GenerateLink();
					return;
				}
			}
			catch (Exception e)
			{
				_log.ErrorFormat("Error occured during checking of proxy deployment link", e);
			}
		}

		private void GenerateLink()
		{
			var generatedLink = UnattendedAgentDeployment.GenerateDeploymentLink();

			// A null or empty result is turned into an exception, which the caller's catch logs.
			if(string.IsNullOrEmpty(generatedLink))
			{
				throw new Exception("GenerateDeploymentLink call failed to return a link.");
			}

			_log.DebugFormat("Proxy deployment link is now: '{0}'", generatedLink);
		}

		/// <summary>
		/// Shuts the sub system down
		/// </summary>
		public void UnloadSubsystems()
		{
			// Services are dropped from the ServiceProvider before the servers stop, so no new
			// lookups get the instances being torn down.
			ServiceProvider.Instance.DropService(typeof(ISessionEngine));
			ServiceProvider.Instance.DropService(typeof(IOtiSessionTrafficLogger));
			ServiceProvider.Instance.DropService(typeof(IOtiSessionDAL));
			ServiceProvider.Instance.DropService(typeof(IAgentConnectionUrlBuilder));

			_webServer.Stop();
			// The web engine is disposed only when its runtime type implements IDisposable.
			// IWebEngine itself does not require it.
			if (_webServer is IDisposable)
			{
				(_webServer as IDisposable).Dispose();
			}

			EventLogger.Instance.LogInfo("HTTP server has been stopped", EventLogger.EventId.ServerStarted);

			_tcpServer.Stop();
			_tcpServer.Dispose();

			EventLogger.Instance.LogInfo("TCP communication listener closed", EventLogger.EventId.ServerStarted);

			_signalRServer.Stop();
			_signalRServer.Dispose();

			EventLogger.Instance.LogInfo("SignalR communication listener closed", EventLogger.EventId.ServerStarted);

			_performanceCheckManager.Stop();
			_performanceCheckManager.Dispose();
			_performanceCheckManager = null;

			_otiSessionRetentionService.Stop();
			((IDisposable)_otiSessionRetentionService).Dispose();
			_otiSessionRetentionService = null;

			_trafficLogger.Stop();
			_trafficLogger = null;

			_pairingServiceManager.Stop();
			_pairingServiceManager = null;

			_echoServiceManager.Stop();
			_echoServiceManager = null;

			// The session engine is shut down last because the TCP, SignalR and retention services
			// above hold it. Stopping it earlier would leave them working with a shut-down engine.
			_sessionEngine.Shutdown();
			((IDisposable)_sessionEngine).Dispose();			

			_signalRServerConfigurationSettingsProvider = null;

			EventLogger.Instance.LogInfo("The TelneLor OTI Proxy subsytem is shutdown.", EventLogger.EventId.RegularMessageId);
		}
	}
}
