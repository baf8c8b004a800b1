/*
 * Brings up and tears down the central server role's subsystems for the host executive.
 * LoadSubsystems runs a fixed startup sequence: it finishes any pending backup or restore, starts
 * licensing and the licensed-session monitor, opens the central, host list and unattended agent
 * endpoints on the configured host and port, and starts the clean-up and sync workers. It starts
 * the long-poll channel only when an OTI proxy is in use. Managers are registered in the shared
 * ServiceProvider and kept in fields so UnloadSubsystems can stop them. Changes to three
 * unattended agent listening settings go through a delay invoker, which asks the proxy over long
 * poll to regenerate its unattended package.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.RoleConfiguration;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Common.Services;
using TelneLor.Server.Executive;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleCentralServer.Executive.LongPollManagement;
using TelneLor.Server.RoleCentralServer.Services.Implementation;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using UnattendedAgent = TelneLor.Server.RoleCentralServer.BusinessObjects.UnattendedAgent;

namespace TelneLor.Server.RoleCentralServer.Executive
{
    [ExecutiveSubSystemsAttribute(true)]
    public class ExecutiveSubSystems : IExecutiveSubSystems
    {
        #region private fields

        /// <summary>
        /// The managers and workers below are created in LoadSubsystems and stopped in
        /// UnloadSubsystems. They stay null until LoadSubsystems runs, so UnloadSubsystems depends
        /// on it having completed first.
        /// </summary>
        private CentralServiceManager centralServiceManager;
        private HostListServiceManager hostListServiceManager;
        private UnattendedAgentsServiceManager unattendedAgentsServiceManager;
        private LicensedSessionManager _licensedSessionManager;
        private ADUsersCleanUpManager usersCleanUpManager;
        private RemoteHostsCleanUpManager remoteHostsCleanUpManager;
        private SyncScheduler _syncScheduler;
        private LongPollChannel longPoll;
        /// <summary>
        /// This is the delay passed to the DelayInvoker that is created near the end of
        /// LoadSubsystems.
        /// </summary>
        private readonly int sendRegenerateMSTMessageDelay = 1000;    // 1 secs
        /// <summary>
        /// Its Elapsed event sends the regenerate message to the proxy, and the setting-change
        /// handler calls CheckPoint on it.
        /// </summary>
        private DelayInvoker _sendCSRegenerateMessageDelayInvoke;

        #endregion

        #region properties

        /// <summary>
        /// Read once in the constructor from the role configuration for this runtime type; only
        /// this class or a subclass can change it afterwards.
        /// </summary>
        public virtual bool Enabled { get; protected set; }

        public virtual bool IsRunning { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Construction only initializes ExecutiveClient and records role state; no manager,
        /// endpoint or worker starts until LoadSubsystems.
        /// </summary>
        public ExecutiveSubSystems()
        {
            IsRunning = false;

            ExecutiveClient.Instance.Initialize();

            Enabled = RoleConfigurationReader.GetRoleState(GetType());
        }
        #endregion

        #region public methods

        public void InstallExtraItems()
        {
            EventLogger.Instance.LogInfo("Installing Central Server extra items", EventLogger.EventId.DWS_EXECUTIVE);
        }

        public void UninstallExtraItems()
        {
            EventLogger.Instance.LogInfo("Uninstalling Central Server extra items", EventLogger.EventId.DWS_EXECUTIVE);
        }

        public void LoadSubsystems(CancellationToken cancellationToken, ISettingsCache settingsCache)
        {
            // Runs first, so SHA512 lookups through CryptoConfig resolve to the provider
            // registered here before any licensing or certificate work.
            CryptographyRedirection();

            // Any backup or restore left active is finished before any manager or endpoint is
            // started.
            if (Recovery.BackupActive)
                Recovery.BackupFinish();

            if (Recovery.RestoreActive)
                Recovery.RestoreFinish();

            // The session manager is registered before licensing is initialized because
            // LicensingManager receives its ClearUnlicensedSessions method as a callback, along
            // with the shutdown wait handle.
            ServiceProvider.Instance.RegisterService(typeof(LicensedSessionManager), new LicensedSessionManager());
            LicensingManager.Instance.Initialize(cancellationToken.WaitHandle, ServiceProvider.Instance.GetService<LicensedSessionManager>().ClearUnlicensedSessions);
            LicensingManager.Instance.LoadLicense(new List<string>() { "DMRCC", "DRSC" });
            // The instance is read back from the provider so this field and the provider hold the
            // same object.
            _licensedSessionManager = ServiceProvider.Instance.GetService<LicensedSessionManager>();
            _licensedSessionManager.Start(cancellationToken);

            var serverSettings = ServiceProvider.GetOrRegisterObject<ServerSettings>();

            var centralServerServiceUri = new Uri(
                string.Format("https://{0}:{1}/{2}", serverSettings.HostName, serverSettings.Port,
                    CommonConstants.CentralServerEndPointPath), UriKind.Absolute);

            // Started before the unattended agents manager, which takes it as a constructor
            // argument.
            centralServiceManager = new CentralServiceManager(settingsCache, log, new Uri[] { centralServerServiceUri });
            centralServiceManager.Start();

            // Create root certificate that can potentially be used to revoke certificates as well
            UnattendedCertificateManager.GetOrCreateRootCACertificate(false);

            // If this is the first run and auto approval setting is not set by the installer, auto approval will be enabled for Central Server Evaluation licenses
            UnattendedOnStartAutoApprove();

            ServiceProvider.Instance.RegisterService(typeof(ADUsersCleanUpManager), new ADUsersCleanUpManager());
            usersCleanUpManager = ServiceProvider.Instance.GetService<ADUsersCleanUpManager>();
            usersCleanUpManager.Start(cancellationToken);

            // initial removal of duplicate remote hosts
            ServiceProvider.Instance.RegisterService(typeof(RemoteHostsCleanUpManager), new RemoteHostsCleanUpManager());
            remoteHostsCleanUpManager = ServiceProvider.Instance.GetService<RemoteHostsCleanUpManager>();
            remoteHostsCleanUpManager.Start(cancellationToken);

            // Registering it in the provider makes this the shared instance that
            // SetSyncSchedulerEvent signals through the field below.
            ServiceProvider.Instance.RegisterService(typeof(SyncScheduler), new SyncScheduler(log));
            _syncScheduler = ServiceProvider.Instance.GetService<SyncScheduler>();
            _syncScheduler.Start(cancellationToken);

            var hostListServiceUri = new Uri(
                string.Format("https://{0}:{1}/{2}", serverSettings.HostName, serverSettings.Port,
                    CommonConstants.HostListEndPointPath), UriKind.Absolute);

            hostListServiceManager = new HostListServiceManager(log, new Uri[] { hostListServiceUri });
            hostListServiceManager.Start();

            var unattendedServiceUri = new Uri(
                string.Format("https://{0}:{1}/{2}", serverSettings.HostName, serverSettings.Port,
                    CommonConstants.UnattendedAgentsEndPointPath), UriKind.Absolute);

            unattendedAgentsServiceManager = new UnattendedAgentsServiceManager(log,
                                                                                new Uri[] { unattendedServiceUri },
                                                                                settingsCache, centralServiceManager);
            unattendedAgentsServiceManager.Start();

            // The channel is always created, so UnloadSubsystems can call Stop on it even when it
            // was never started.
            longPoll = new LongPollChannel(log);

            // Start LongPoll if OTI Proxy is configured or the role is enabled
            var otiProxy = RoleOTIProxy.BusinessObjects.Role.GetRole();

            // Long polling starts if either condition holds: a remote OTI proxy is configured in
            // server settings, or the proxy role is enabled on this machine.
            if (serverSettings.RemoteOtiProxyConfigured || otiProxy.Enabled)
            {
                log.Info("RoleOTIProxy role is enabled. Starting LongPoll");
                longPoll.Start();
            }
            else
            {
                log.Info("RoleOTIProxy role is not enabled. LongPoll is not started");
            }

            EventLogger.Instance.LogInfo("WCF in Central Server communication listener opened", EventLogger.EventId.DWS_COMMUNICATION_OPENED);
            EventLogger.Instance.LogInfo("The TelneLor Central Server subsystem has been started.", EventLogger.EventId.DWS_EXECUTIVE);

            // create CheckPoint
            _sendCSRegenerateMessageDelayInvoke = new DelayInvoker(this.sendRegenerateMSTMessageDelay);
            // The Elapsed handler is attached before the setting-change subscription, so a
            // checkpoint raised by a setting change already has a receiver.
            _sendCSRegenerateMessageDelayInvoke.Elapsed += SendCSRegenerateMessageDelayInvoke_Elapsed;
            Setting.OnServerSettingChanged += Setting_ServerSettingChanged;

            // Clearing flag at the end of finishing loading subsystems
            var centralServerExeAlreadyRun = Setting.GetSetting(CommonConstants.CentralServer_ExecutiveFirstRun);
            // Cleared only after every step above, including UnattendedOnStartAutoApprove, has
            // read it as the first-run marker. If startup throws earlier, the flag stays set and
            // the next start is treated as a first run again.
            centralServerExeAlreadyRun.Value = bool.FalseString;
            centralServerExeAlreadyRun.Save();
        }

        /// <summary>
        /// Runs when the delay invoker fires. If long poll is offline, the request is logged and
        /// dropped, and nothing here retries it.
        /// </summary>
        private void SendCSRegenerateMessageDelayInvoke_Elapsed(object sender, EventArgs e)
        {
            log.Trace("Send Long Poll message to regenerate mst + msi on proxy.");
            if (LongPoll.IsLongPollOffline == false)
            {
                LongPoll.SendMessageToProxy(new LongPoll.RegenerateUnattendedPackageServerMessage());
            }
            else
            {
                log.Warn("LongPoll is offline.");
            }
        }

        private void Setting_ServerSettingChanged(object sender, Setting.ServerSettingChangedEventArgs e)
        {
            // Only the forwarding type, listening address and listening port settings trigger
            // regeneration; any other setting change is ignored.
            if (e.SettingName == CommonConstants.CentralServer_UnattendedAgentForwardingType
                || e.SettingName == CommonConstants.CentralServer_UnattendedAgentListeningIpAddress
                || e.SettingName == CommonConstants.CentralServer_UnattendedAgentListeningPort)
            {
                log.Trace("Send long poll message to server check point.");
                _sendCSRegenerateMessageDelayInvoke.CheckPoint();
                return;
            }
        }

        public void UnloadSubsystems()
        {
            // The delay invoker is closed first, well before the long-poll channel it sends
            // through is stopped at the end.
            _sendCSRegenerateMessageDelayInvoke.Close();
            _syncScheduler.Stop();
            hostListServiceManager.Stop();
            unattendedAgentsServiceManager.Stop();
            centralServiceManager.Stop();
            _licensedSessionManager.Stop();
            usersCleanUpManager.Stop();
            remoteHostsCleanUpManager.Stop();
            longPoll.Stop();

            EventLogger.Instance.LogInfo("WCF in Central Server communication listener closed", EventLogger.EventId.DWS_COMMUNICATION_CLOSED);
            EventLogger.Instance.LogInfo("The TelneLor Central Server subsytem is shutdown.", EventLogger.EventId.DWS_EXECUTIVE);
        }

        #endregion

        #region private methods

        /*This is added because R2 product SHA512CryptoServiceProvider is available only with framework 4.7 and later, So instead of upgrading framework we used to override this.*/
        private void CryptographyRedirection()
        {
            // Maps the names SHA512 and SHA-512 to SHA512CryptoServiceProvider for every later
            // CryptoConfig lookup in the process.
            CryptoConfig.AddAlgorithm(typeof(SHA512CryptoServiceProvider), "SHA512", "SHA-512");
        }

        /// <summary>
        /// Depends on LoadSubsystems having run, since the scheduler field is assigned there.
        /// </summary>
        public void SetSyncSchedulerEvent()
        {
            _syncScheduler.SetSyncNotificationEvent();
        }

        private void UnattendedOnStartAutoApprove()
        {
            try
            {
                // Workflow
                // 1) upon first run of CSE, DRSC is Eval ONLY, Auto-approve initially set enabled;
                // 2) upon first run of CSE, DRSC is Eval + Enterprise, Auto-approve initially set disabled;
                // 3) If CSE already run once, then Auto-approve was queries 
                // 4) If auto-approve befor binary upgrade was enabled - it will be enabled after binary upgrade.

                var cseFirst = Setting.GetSetting(CommonConstants.CentralServer_ExecutiveFirstRun);
                var remoteAgentAutoApproval = Setting.GetSetting(CommonConstants.CentralServer_RemoteAgentAutoApproval);

                // The value is compared as a string against bool.TrueString, so only the exact
                // text True counts as a first run.
                if (cseFirst.Value == bool.TrueString)
                {
                    // Setting.cseFirst.Value would be true only at fresh installation or after major upgrade
                    var licenseInformation = LicensingManager.Instance.GetLicenseInformation("DRSC");
                    // A missing DRSC license is handled like a non-evaluation one and disables
                    // auto-approval.
                    if (licenseInformation != null && licenseInformation.IsEvaluation)
                    {
                        log.Info("Enabling auto-approval on first run. Evaluation license.");
                        remoteAgentAutoApproval.Value = bool.TrueString;
                    }
                    else
                    {
                        log.Info("Disabling auto-approval on first run. Non-Evaluation license.");
                        remoteAgentAutoApproval.Value = bool.FalseString;
                    }

                    remoteAgentAutoApproval.Save();
                }

                // This check runs on every start, not only the first, so a saved True value
                // approves pending agents at each startup.
                if (remoteAgentAutoApproval.Value == bool.TrueString)
                {
                    // actual approval that makes sanity checks
                    int count = UnattendedAgentList.CountUnattendedAgentsByStatus(UnattendedAgent.AgentStatus.Pending);

                    // ApproveAll is called only when at least one agent is pending.
                    if (count > 0)
                    {
                        log.InfoFormat("{0} pending agents for approval. Starting approval now.", count);

                        UnattendedAgentList.ApproveAll();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so an auto-approval problem does not stop the
                // rest of LoadSubsystems.
                log.ErrorFormat("Error occured during auto-approval check on CS role startup.", ex);
            }
        }

        #endregion

        /// <summary>
        /// This static logger is shared by all instances. Static initialization runs before any
        /// instance member uses it.
        /// </summary>
        private static readonly ISWLogger log = new SWLogger();

    }
}
