/*
 * Serves unattended-agent requests over WCF, creating a new instance for every call. Each
 * ticket-taking operation carries TicketValidation, so the ticket is checked before the body runs.
 * The body then decodes the ticket and works inside a WcfIdentity scope for that id. The agent
 * list is fetched through the processor, serialized to XML and encoded by ZipHelper. The download
 * link and the install configuration are handed out only while the local OTI proxy reports it is
 * running. Acquiring a session first checks the agent, then opens a session through the central
 * server object. It pushes the agent link over long poll and stops the session unless the agent
 * reports Connected.
 */
using System;
using System.IO;
using System.ServiceModel;

using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.RoleCentralServer.Services.Implementation.HostLists;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.Interfaces;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using TelneLor.Server.Strings;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement;
using ServerInformation = TelneLor.Server.RoleOTIProxy.BusinessObjects.ServerInformation;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation
{
    /// <summary>
    /// PerCall means each request gets a fresh instance. Instance state such as
    /// UnatendedAgentsProcessor therefore never carries over between requests, even with Multiple
    /// concurrency.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple, Namespace = "http://www.vendor.example/product/oti/centralserver")]
    public class UnattendedAgentsService : CentralServerServiceBase, ICentralServerOTIu
    {
        private CentralServiceManager centralServiceManager;

        /// <summary>
        /// Settable so another processor can replace the default one created in the constructor.
        /// </summary>
        public IUnatendedAgentsProcessor UnatendedAgentsProcessor { get; set; }

        public UnattendedAgentsService(ISWLogger logger, ISettingsCache settingsCache, CentralServiceManager centralServiceManager)
            : base(logger)
        {
            UnatendedAgentsProcessor = new UnatendedAgentsProcessor();
            this.centralServiceManager = centralServiceManager;
        }

        /// <summary>
        /// Gets the host list root.
        /// </summary>
        /// <returns>Returns serialized HostList object.</returns>
        [TicketValidation]
        public byte[] GetRootOtiUHostList(OtiUEndpointAvailabilityEnum availState, OtiUEndpointStatusEnum status, byte[] ticket)
        {
            // TicketValidation has already rejected a missing or invalid ticket before this line
            // runs.
            var id = TicketHelper.DeserializeTicket(ticket);
            using (new WcfIdentity(id))
            {
                // Approved is the fallback for any status value the switch below does not list.
                var requestingAgentStatus = UnattendedAgent.AgentStatus.Approved;

                // Maps the contract enum to the business enum; for example, WaitingForApproval
                // becomes Pending.
                switch (status)
                {
                    case OtiUEndpointStatusEnum.WaitingForApproval:
                        requestingAgentStatus = UnattendedAgent.AgentStatus.Pending;
                        break;

                    case OtiUEndpointStatusEnum.Approved:
                        requestingAgentStatus = UnattendedAgent.AgentStatus.Approved;
                        break;

                    case OtiUEndpointStatusEnum.Blocked:
                        requestingAgentStatus = UnattendedAgent.AgentStatus.Blocked;
                        break;
                }

                var listDto = UnatendedAgentsProcessor.GetRootHostList(availState, requestingAgentStatus);

                string hostData = XmlHelper<UnattendedAgentListDto>.Serialize(listDto);
                // Logs the entire serialized list at Info level on every call.
                Logger.Info(hostData);

                // The client must undo both steps: decode the ZipHelper output, then deserialize
                // the XML.
                return ZipHelper.Encode(hostData);
            }
        }

        [TicketValidation]
        public EndUserOtiUDownloadLinkInfo GetEndUserOtiUDownloadLinkInfo(byte[] ticket)
        {
            var id = TicketHelper.DeserializeTicket(ticket);
            using (new WcfIdentity(id))
            {
                var ret = new EndUserOtiUDownloadLinkInfo();
                var otiProxy = ServerInformation.GetServerInformation();
                // The link comes from a stored setting and is returned only while the proxy runs.
                // Otherwise the URL is empty and the status reports that no proxy is paired.
                if (otiProxy.IsRunning)
                {
                    ret.Status = EndUserOtiUDownloadLinkInfoStatus.DownloadLinkSuccess;
                    ret.AgentUrl = Setting.GetSetting(CommonConstants.OTIProxy_DeploymentLink).Value;
                }
                else
                {
                    Logger.Warn("OTI Proxy does not running locally.");
                    ret.Status = EndUserOtiUDownloadLinkInfoStatus.DownloadLinkCentralServerIsNotPairedWithProxy;
                    ret.AgentUrl = string.Empty;
                }

                return ret;
            }
        }

        [TicketValidation]
        public UnattendedConfig GetUnattendedConfig(byte[] ticket)
        {
            var id = TicketHelper.DeserializeTicket(ticket);
            using (var identity = new WcfIdentity(id))
            {
                try
                {
                    var otiProxy = ServerInformation.GetServerInformation();
                    // The proxy check comes before any file access, so a stopped proxy never
                    // reaches the file system.
                    if (!otiProxy.IsRunning)
                    {
                        Logger.Warn("OTI Proxy does not running locally.");
                        return new UnattendedConfig(UnattendedConfigStatus.CentralServerIsNotPairedWithProxy);
                    }

                    // The path is resolved against the application's base directory, not the
                    // process working directory.
                    var unattendedInstallConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CommonConstants.UnattendedInstallFilePath);
                    if (!File.Exists(unattendedInstallConfigFilePath))
                    {
                        Logger.ErrorFormat("Cannot find unattended configuration file [{0}].", unattendedInstallConfigFilePath);
                        return new UnattendedConfig(UnattendedConfigStatus.CannotReadConfigurationFile);
                    }

                    byte[] data;

                    try
                    {
                        data = File.ReadAllBytes(unattendedInstallConfigFilePath);

                        // Only administrators get an approval ticket embedded. Each such call
                        // saves a new ticket, whose id is written in "D" format into the protobuf
                        // config. Non-administrators receive the file bytes unchanged.
                        if (identity.IsAdministrator)
                        {
                            var approvalTicket = UnattendedAgentApprovalTicket.NewUnattendedAgentApprovalTicket().Save();
                            Logger.DebugFormat("New Unattended Agent Approval Ticket is [{0}]", approvalTicket.ID);

                            var unattendedInstallConfig = ProtobufHelper.Deserialize<UnattendedAgentInstallConfig>(data);
                            unattendedInstallConfig.ApprovalTicket = approvalTicket.ID.ToString("D");
                            data = ProtobufHelper.Serialize(unattendedInstallConfig);
                        }

                        return new UnattendedConfig(UnattendedConfigStatus.Success, data);
                    }
                    catch (IOException ioEx)
                    {
                        // IO and access errors map to CannotReadConfigurationFile. The outer catch
                        // maps every other failure, such as a protobuf or ticket-save error, to
                        // the same status, so clients see one status for all failures.
                        Logger.Error("Cannot read unattended configuration file.", ioEx);
                        return new UnattendedConfig(UnattendedConfigStatus.CannotReadConfigurationFile);
                    }
                    catch (UnauthorizedAccessException uaEx)
                    {
                        Logger.Error("Cannot read unattended configuration file.", uaEx);
                        return new UnattendedConfig(UnattendedConfigStatus.CannotReadConfigurationFile);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Cannot obtain unattended configuration file.", ex);
                    return new UnattendedConfig(UnattendedConfigStatus.CannotReadConfigurationFile);
                }
            }
        }

        [TicketValidation]
        public SessionInformation AcquireUnattendedOtiSession(Guid targetComputerId, string targetComputerUserName, byte[] ticket)
        {
            UnattendedAgent agent = null;
            try
            {
                Logger.DebugFormat("Try to find unattended agent with ID={0}", targetComputerId);
                // The checks run in a fixed order: the agent exists, is online, and is Approved.
                // Each failure logs and passes its own resource message to
                // ThrowGeneralFaultException.
                agent = UnattendedAgent.GetUnattendedAgentId(targetComputerId);
            }
            catch (Exception exc)
            {
                var message = Resources.DWLIBCODE_PC0_01;
                Logger.Error(message + exc);
                ThrowGeneralFaultException(message);
                return null;
            }

            if (agent == null)
            {
                var message = Resources.DWLIBCODE_PC0_01;
                Logger.Error(message);
                ThrowGeneralFaultException(message);
            }

            if (!agent.IsOnline)
            {
                var message = Resources.DWLIBCODE_PC0_02;
                Logger.Error(message);
                ThrowGeneralFaultException(message);
            }

            if (agent.Status != UnattendedAgent.AgentStatus.Approved)
            {
                var message = Resources.DWLIBCODE_PC0_03;
                Logger.Error(message);
                ThrowGeneralFaultException(message);
            }

            var currentServer = centralServiceManager.CreateCentralServerObject();

            // The session is opened with a null first argument and the caller's own ticket.
            var sessionInfo = currentServer.AcquireOtiSession(null, ticket);

            // This initial value is replaced by the proxy's reply when SendMessageToProxy returns
            // normally.
            var sendToAgentResult = LongPoll.SendUnattendedLinkToAgentServerMessage.ResultType.InSession;
            try
            {
                sendToAgentResult = LongPoll.SendMessageToProxy(new LongPoll.SendUnattendedLinkToAgentServerMessage
                {
                    SessionId = sessionInfo.SessionId,
                    AgentId = targetComputerId.ToString("D"),
                    Link = sessionInfo.AgentDownloadUrl
                });
            }
            catch (Exception ex)
            {
                var message = string.Format(Resources.DWLIBCODE_PC0_04, Environment.NewLine + Environment.NewLine);
                Logger.Error(message + ex);
                // Stops the just-created session so it is not left open when the link could not be
                // sent to the agent.
                OtiSession.StopSession(sessionInfo.SessionId, true);
                ThrowGeneralFaultException(message);
            }

            // InSession (agent busy) and NotConnected both stop the new session and report a
            // fault. Only Connected records last-in-session data and returns the session. An
            // unrecognized result throws ArgumentOutOfRangeException.
            switch (sendToAgentResult)
            {
                case LongPoll.SendUnattendedLinkToAgentServerMessage.ResultType.InSession:
                    var message = string.Format(Resources.DWLIBCODE_PC0_05);
                    Logger.Error(message);
                    OtiSession.StopSession(sessionInfo.SessionId, true);
                    ThrowGeneralFaultException(message);
                    break;

                case LongPoll.SendUnattendedLinkToAgentServerMessage.ResultType.NotConnected:
                    message = string.Format(Resources.DWLIBCODE_PC0_06);
                    Logger.Info(message);
                    OtiSession.StopSession(sessionInfo.SessionId, true);
                    ThrowGeneralFaultException(message);
                    break;

                case LongPoll.SendUnattendedLinkToAgentServerMessage.ResultType.Connected:
                    // Errors while recording are logged inside the helper and do not affect the
                    // returned session.
                    UpdateLastInSessionInformation(targetComputerId, targetComputerUserName, ticket);
                    return sessionInfo;

                default:
                    Logger.Error("SendUnattendedLinkToAgentServerMessage.ResultType is not handled");
                    throw new ArgumentOutOfRangeException();
            }

            return null;
        }

        /// <summary>
        /// Resolves the caller's user through the base class's ValidateInputTicket and a
        /// LicensedUser lookup. It then stores that login name and the target computer user name on
        /// the agent. Any exception is logged and swallowed, so this recording is best-effort.
        /// </summary>
        private void UpdateLastInSessionInformation(Guid agentId, string targetComputerUserName, byte[] ticket)
        {
            try
            {
                var session = ValidateInputTicket(ticket);
                var mrcUser = LicensedUser.GetLicensedUser(session.UserId, string.Empty);
                Logger.DebugFormat("Update Last In Session Information AgentId: [{0}], MRC User: [{1}], Agent User: [{2}] ",
                    agentId, mrcUser.LoginName, targetComputerUserName);
                UnattendedAgent.SetLastInSession(agentId, mrcUser.LoginName, targetComputerUserName);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot Update in Session information", ex);
            }
        }
    }
}
