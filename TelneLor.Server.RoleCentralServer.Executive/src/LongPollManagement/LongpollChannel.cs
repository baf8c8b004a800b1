using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using static TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement.LongPoll;
using TelneLor.Server.Strings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace TelneLor.Server.RoleCentralServer.Executive.LongPollManagement
{
    /// <summary>
    /// Used to poll and process central server messages from GW proxy
    /// </summary>
    public class LongPollChannel
    {
        /// <summary>
        /// Gets a delay between retries on error
        /// </summary>
        private readonly TimeSpan waitTime = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Gets or sets the session identifier of this central server
        /// </summary>
        private Guid serverSessionID = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the last known session identifier of the GW proxy
        /// </summary>
        private Guid proxySessionID;

        /// <summary>
        /// Gets a dictionary of messages and handlers
        /// </summary>
        private Dictionary<Type, Action<ProxyMessageBase>> handlers = new Dictionary<Type, Action<ProxyMessageBase>>();

        /// <summary>
        /// Gets logger for LongPoll channel
        /// </summary>
        private ISWLogger log;

        /// <summary>
        /// Gets or sets a value indicating whether it need to stop main polling loop
        /// </summary>
        private bool stopLoop;

        /// <summary>
        /// Gets a polling task
        /// </summary>
        private Task loopTask;

        /// <summary>
        /// Gets or sets a value indicating whether first connection is established
        /// </summary>
        private bool firstConnection;

        /// <summary>
        /// Gets or sets a value indicating whether Longpoll session state was changed
        /// </summary>
        private bool longpollStateChanged;

        /// <summary>
        /// Indicates that Longpoll connection is offline.
        /// </summary>
        private bool isLongPollOffline = true;

        /// <summary>
        /// Indicates that Longpoll connection is offline.
        /// </summary>
        private bool IsLongPollOffline
        {
            get
            {
                return this.isLongPollOffline;
            }

            set
            {
                // The change flag is raised only on a real transition, so repeated failures or
                // successes do not fire LostConnection or Reconnected again.
                if (value == this.isLongPollOffline)
                {
                    return;
                }

                this.isLongPollOffline = value;
                this.longpollStateChanged = true;
            }
        }

        /// <summary>
        /// Initializes a new instance of the LongPollChannel class.
        /// </summary>
        public LongPollChannel(ISWLogger log)
        {
            this.log = log;
            this.RegisterAllHandlers();
        }

        /// <summary>
        /// Gets a event raised when first connection to server is established
        /// </summary>
        public static event Action InitialConnect;

        /// <summary>
        /// Gets a event raised when connection to server is lost (proxy down or network error)
        /// </summary>
        public static event Action LostConnection;

        /// <summary>
        /// Gets a event raised when connection to server is restored after downtime.
        /// </summary>
        public static event Action Reconnected;

        /// <summary>
        /// Registers new handler for incomming message type
        /// </summary>
        /// <typeparam name="T">Messages type</typeparam>
        /// <param name="action">Handler action</param>
        private void RegisterHandler<T>(Action<T> action)
            where T : TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement.LongPoll.ProxyMessageBase
        {
            // The cast relies on HandleMessage looking up by the exact runtime type. Each key only
            // ever receives a message of type T, and subclasses of T find no handler.
            this.handlers[typeof(T)] = new Action<ProxyMessageBase>(a => action((T)a));
        }

        /// <summary>
        /// Handles a incoming message with appropriate handler
        /// </summary>
        /// <param name="message">Incoming message</param>
        private void HandleMessage(TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement.LongPoll.ProxyMessageBase message)
        {
            var messageType = message.GetType();
            // Lookup is by exact type, so a derived message type needs its own registration.
            if (this.handlers.ContainsKey(messageType))
            {
                this.handlers[messageType].Invoke(message);
            }
            else
            {
                this.log.ErrorFormat("Message {0} doesn't have registered handler on central server.", messageType);
            }
        }

        /// <summary>
        /// Main connecting loop. It sends poll request, handles events, and sends responses back to GW proxy when it's necessary.
        /// </summary>
        private void ConnectingLoop()
        {
            this.loopTask = Task.Factory.StartNew(() =>
            {
                List<ProxyMessageResponse> responses = new List<ProxyMessageResponse>();
                this.log.Info("LongPoll proxy reading loop is running.");
                // stopLoop is only read at the top of each pass. Stop therefore waits until the
                // current poll returns or fails, plus a possible retry delay.
                while (!this.stopLoop)
                {
                    ProxyEventsResponse response = null;
                    bool updatedResponse = false;

                    try
                    {
                        // Responses from the previous pass ride along with this poll. They are
                        // cleared only after the call succeeds, so a failed poll resends the same
                        // replies on the next pass instead of losing them.
                        response = LongPoll.GetProxyEvents(responses, this.serverSessionID);

                        responses.Clear();
                        updatedResponse = true;
                        this.IsLongPollOffline = false;
                    }
                    catch (LongPollChannelException ex)
                    {
                        this.log.ErrorFormat("Error in communication on LongPoll: {0}", ex.ToString());
                        Thread.Sleep(this.waitTime);
                        this.IsLongPollOffline = true;
                    }
                    catch (Exception ex)
                    {
                        this.log.ErrorFormat("Error during getting proxy events: {0}", ex.ToString());
                        Thread.Sleep(this.waitTime);
                    }

                    try
                    {
                        if (updatedResponse && !this.firstConnection)
                        {
                            this.firstConnection = true;
                            // The first success also flips IsLongPollOffline from its initial true
                            // to false, which sets the change flag. Clearing the flag here stops
                            // the same pass from firing Reconnected straight after InitialConnect.
                            this.longpollStateChanged = false;
                            this.proxySessionID = response.ProxySessionID;
                            this.OnInitialConnect();
                        }

                        if (this.longpollStateChanged)
                        {
                            this.longpollStateChanged = false;
                            if (this.IsLongPollOffline)
                            {
                                // A fresh server session ID goes with the next successful poll, so
                                // the proxy can tell that this server treats the earlier session
                                // as ended.
                                this.OnLostConnection(generateNewSessionId: true);
                            }
                            else
                            {
                                // The response is never null here. The flag only changes to
                                // "online" in the first try block, after a response was assigned.
                                this.proxySessionID = response.ProxySessionID;
                                this.OnReconnected();
                            }
                        }
                        else if (response != null && response.ProxySessionID != this.proxySessionID)
                        {
                            this.proxySessionID = response.ProxySessionID;
                            this.OnLostConnection(false);
                            this.OnReconnected();
                        }
                    }
                    catch (Exception ex)
                    {
                        this.log.ErrorFormat("Error during processing LongPoll channel events: {0}", ex.ToString());
                    }

                    // Messages are handled only after the session checks. A restarted proxy
                    // therefore triggers TurnAllAgentsOffline before the new session's agent online
                    // messages are applied.
                    if (response != null && response.Messages != null)
                    {
                        // One shared database connection serves the whole batch of messages.
                        using (Database.UseSharedDBConnection)
                        {
                            foreach (ProxyMessageBase message in response.Messages)
                            {
                                try
                                {
                                    this.log.DebugFormat("Accept message {0} from proxy.", message);
                                    this.HandleMessage(message);

                                    // A reply is queued even when the handler set IsFaulted. If
                                    // HandleMessage throws or no handler is registered, no reply
                                    // is queued for that message.
                                    ProxyMessageResponse serverResponse = message.CreateResponse();
                                    responses.Add(serverResponse);
                                }
                                catch (Exception ex)
                                {
                                    this.log.ErrorFormat("Error during handling message {0}, exception: {1}", message, ex.ToString());
                                }
                            }
                        }
                    }
                }

                this.log.Info("Exiting LongPoll reading loop.");
            });
        }

        /// <summary>
        /// Starts LongPoll channel loop
        /// </summary>
        public void Start()
        {
            this.stopLoop = false;

            this.ConnectingLoop();

            this.log.Info("LongPoll channel was started.");
        }

        /// <summary>
        /// Stops LongPoll channel loop
        /// </summary>
        public void Stop()
        {
            this.stopLoop = true;
            if (this.loopTask != null)
            {
                this.loopTask.Wait();
            }

            // Resetting this lets the next Start raise InitialConnect again. The reset happens
            // after the wait, so the loop's last pass cannot raise InitialConnect during the stop.
            this.firstConnection = false;

            this.log.Info("LongPoll channel was stopped.");
        }

        /// <summary>
        /// Called when first connection to server is established
        /// </summary>
        private void OnInitialConnect()
        {
            this.log.Info("LongPoll OnInitialConnect fired.");

            // Writes the backing field directly so the change flag is not raised again.
            this.isLongPollOffline = false;

            try
            {
                if (InitialConnect != null)
                {
                    // Subscribers run on a pool task, so a slow handler does not hold up polling.
                    // Their exceptions surface on that task and are not caught by the try block
                    // here.
                    Task.Factory.StartNew(InitialConnect);
                }
            }
            catch (Exception ex)
            {
                this.log.ErrorFormat("Error on handling OnInitialConnect event. {0}", ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Called when connection to server is lost
        /// </summary>
        /// <param name="generateNewSessionId">True if need to generate new serverSessionId</param>
        private void OnLostConnection(bool generateNewSessionId)
        {
            this.log.Info("LongPoll OnLostConnection fired.");

            if (generateNewSessionId)
            {
                this.serverSessionID = Guid.NewGuid();
            }

            try
            {
                // Every agent is marked offline, because online state reported through a lost
                // proxy session can no longer be trusted.
                UnattendedAgent.TurnAllAgentsOffline();

                if (LostConnection != null)
                {
                    Task.Factory.StartNew(LostConnection);
                }
            }
            catch (Exception ex)
            {
                this.log.ErrorFormat("Error on handling OnLostConnection event. {0}", ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Called when connection to server is restored
        /// </summary>
        private void OnReconnected()
        {
            this.log.Info("LongPoll OnReconnected fired.");

            try
            {
                if (Reconnected != null)
                {
                    Task.Factory.StartNew(Reconnected);
                }
            }
            catch (Exception ex)
            {
                this.log.ErrorFormat("Error on handling OnReconnected event. {0}", ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Register all possible handlers
        /// </summary>
        private void RegisterAllHandlers()
        {
            this.RegisterHandler<UnattendedInstallFileChangedProxyMessage>(this.HandleInstallFileChanged);
            this.RegisterHandler<AgentOnlineProxyMessage>(this.HandleAgentOnline);
            this.RegisterHandler<AgentOfflineProxyMessage>(this.HandleAgentOffline);
            this.RegisterHandler<CertificateSyncProxyMessage>(this.HandleCertificateSync);
            this.RegisterHandler<GetValidAgentListProxyMessage>(this.HandleGetValidAgentList);
            this.RegisterHandler<AgentApprovalMessage>(this.HandleAgentApproval);
            this.RegisterHandler<GetCsSettingsProxyMessage>(this.HandleGetCsSettings);
            this.RegisterHandler<GetProxySummaryInformationProxyMessage>(this.HandleGetProxySummaryInformation);
        }

        /// <summary>
        /// Handle settings update request should be sent from proxy
        /// </summary>
        /// <param name="message">Incoming settings request message</param>
        private void HandleGetCsSettings(GetCsSettingsProxyMessage message)
        {
            try
            {
                TelneLor.Server.BusinessObjects.SettingList settings = TelneLor.Server.BusinessObjects.SettingList.GetSettingsList();
                // First throws when a setting is missing, which the catch block turns into a
                // faulted reply.
                var forwardingType = settings.First(el => el.Name == CommonConstants.CentralServer_UnattendedAgentForwardingType);
                var listeningHost = settings.First(el => el.Name == CommonConstants.CentralServer_UnattendedAgentListeningIpAddress);
                var listeningPort = settings.First(el => el.Name == CommonConstants.CentralServer_UnattendedAgentListeningPort);
                this.log.DebugFormat("Forwarding Type: {0}", forwardingType.Value);
                this.log.DebugFormat("Listening Host: {0}", listeningHost.Value);
                this.log.DebugFormat("Listening Port: {0}", listeningPort.Value);

                // A stored value of "1" means no forwarding. Any other value, including an empty
                // one, means forwarding. int.Parse throws on a non-numeric port, and the catch
                // block reports that as a fault.
                message.Result = new CsSettingsResponse() { IsUnattendedForwarding = forwardingType.Value != 1.ToString(), UnattendedListeningHost = listeningHost.Value, UnattendedListeningPort = int.Parse(listeningPort.Value) };
            }
            catch (Exception ex)
            {
                message.IsFaulted = true;
                this.log.Error("Error during get CS settings. " + ex.ToString());
            }
        }

        /// <summary>
        /// Handle agent approval request should be sent from proxy
        /// </summary>
        /// <param name="message">Incoming approval request message</param>
        private void HandleAgentApproval(AgentApprovalMessage message)
        {
            try
            {
                // new Guid throws on a malformed or null ticket ID, and that ends in a faulted
                // reply rather than a refusal.
                UnattendedAgentApprovalTicket ticket = UnattendedAgentApprovalTicket.GetUnattendedAgentApprovalTickedById(new Guid(message.TicketId));
                if (ticket != null)
                {
                    message.Result = new AgentApprovalResponse() { IsApproved = true, Message = Resources.DWLIBCODE_YS0_01 };
                    UnattendedAgent.ApproveAgent(Guid.Parse(message.AgentId));
                    // The ticket is deleted after approval, so each ticket can approve only once.
                    // A repeated request with the same ticket is refused.
                    UnattendedAgentApprovalTicket.DeleteUnattendedAgentApprovalTicketById(ticket.ID);
                    this.log.DebugFormat("Approval Ticket [{0}] found and unattended agent [{1}] is approved.", message.TicketId, message.AgentId);
                }
                else
                {
                    message.Result = new AgentApprovalResponse() { IsApproved = false, Message = Resources.DWLIBCODE_YS0_02 };
                    this.log.DebugFormat("Cannot find ticket [{0}] and approve unattended agent [{1}].", message.TicketId, message.AgentId);
                }
            }
            catch (Exception ex)
            {
                message.IsFaulted = true;
                this.log.Error("Error during unattended agent approval. " + ex.ToString());
            }
        }

        /// <summary>
        /// Handle install file was changed should be sent from proxy
        /// </summary>
        /// <param name="message">Incoming filesize changed message</param>
        private void HandleInstallFileChanged(UnattendedInstallFileChangedProxyMessage message)
        {
            this.log.Debug("Handling HandleInstallFileChanged.");
            try
            {
                // The whole file is replaced in one write. A null FileData throws, and the catch
                // block reports that as a fault.
                File.WriteAllBytes(FileHelper.UpdatePathToInstalledPath(CommonConstants.UnattendedInstallFilePath), message.FileData);

                this.log.Info("New unattended install file from server is saved. Size: " + message.FileData.Length);
                message.Result = true;
            }
            catch (Exception ex)
            {
                message.IsFaulted = true;
                this.log.Error("Error during new unattended install file from server. " + ex.ToString());
            }
        }

        /// <summary>
        /// Handle unattended agent online should be sent from proxy
        /// </summary>
        /// <param name="message">Incoming unattended agent online message</param>
        private void HandleAgentOnline(AgentOnlineProxyMessage message)
        {
            this.log.Debug("Handling AgentOnlineProxyMessage.");
            try
            {
                // A null ID means the agent has never registered. A new pending record is created
                // and its ID is returned to the proxy as the agent's identity.
                if (message.AgentId == null)
                {
                    this.log.InfoFormat("New agent with computer name {0} requesting ID.", message.ComputerName);
                    var newAgent = UnattendedAgent.NewUnattendedAgent(message.ComputerName, true, UnattendedAgent.AgentStatus.Pending);
                    newAgent.Save();
                    UnattendedAgent.SetLastSeenDate(newAgent.ID);
                    message.Result = newAgent.ID;

                    var testSetting = TelneLor.Server.BusinessObjects.Setting.GetSetting(CommonConstants.CentralServer_RemoteAgentAutoApproval);
                    // Only the exact string "True" enables auto approval. Values such as "true"
                    // leave the agent pending.
                    if (testSetting.Value == bool.TrueString)
                    {
                        this.log.InfoFormat("Agent ID={0}, Name={1} is automatically approved.", newAgent.ID, message.ComputerName);
                        UnattendedAgent.ApproveAgent(newAgent.ID);
                    }
                }
                else
                {
                    this.log.DebugFormat("Agent ID={0}, Name={1} is online.", message.AgentId, message.ComputerName);
                    Guid agentGuid = Guid.Parse(message.AgentId);
                    // The result is not checked for null here. An unknown ID therefore ends in the
                    // catch block as a faulted reply.
                    UnattendedAgent Agent = UnattendedAgent.GetUnattendedAgentId(agentGuid);

                    // Once the agent connects with its unique certificate, the stored copy is
                    // deleted and no longer needed. This must run before the check below, so the
                    // certificate is not sent back to the proxy.
                    if (message.ConnectedWithUniqueCertificate && Agent.Certificate != null)
                    {
                        this.log.InfoFormat("First time when agent {0} is connect to proxy with unique certificate {1}. Deleting certificate details.", Agent.ID, Agent.CertificateThumbprint);
                        UnattendedCertificate.DeleteUnattendedCertificateById(Agent.Certificate.ID);
                        Agent.Certificate = null;
                    }

                    Agent.IsOnline = true;
                    Agent.ComputerName = message.ComputerName;
                    Agent.Save();
                    UnattendedAgent.SetLastSeenDate(Agent.ID);

                    // After GW proxy service has restarted we need resend unique certificate to Agent loopback connection send new registration agent
                    // request with unique certificate and send to central server ID without unique certificate
                    if (!message.ConnectedWithUniqueCertificate && Agent.Certificate != null)
                    {
                        this.log.InfoFormat("Sending agent ID={0} unique certificate {1} .", Agent.ID, Agent.CertificateThumbprint);
                        LongPoll.SendMessageToProxy(new ApproveAgentServerMessage() { AgentId = Agent.ID.ToString("D"), CertificateThumbprint = Agent.CertificateThumbprint, UniqueCertificate = Agent.Certificate.CertificateBytes });
                    }

                    message.Result = Agent.ID;
                }
            }
            catch (Exception ex)
            {
                message.IsFaulted = true;
                this.log.Error("Error during handling AgentOnlineProxyMessage. " + ex.ToString());
            }
        }

        /// <summary>
        /// Handle unattended agent offline should be sent from proxy
        /// </summary>
        /// <param name="message">Incoming unattended agent offline message</param>
        private void HandleAgentOffline(AgentOfflineProxyMessage message)
        {
            this.log.Debug("Handling AgentOfflineProxyMessage.");
            try
            {
                this.log.DebugFormat("Agent ID={0} is offline.", message.AgentId);
                Guid agentGuid = Guid.Parse(message.AgentId);
                UnattendedAgent Agent = UnattendedAgent.GetUnattendedAgentId(agentGuid);
                // An agent deleted on this server still gets a successful reply, so the proxy does
                // not retry.
                if (Agent == null)
                {
                    this.log.DebugFormat("Agent ID={0} was removed and can't be set to offline.", message.AgentId);
                    message.Result = true;
                    return;
                }

                Agent.IsOnline = false;
                Agent.Save();
                UnattendedAgent.SetLastSeenDate(Agent.ID);
                message.Result = true;
            }
            catch (Exception ex)
            {
                message.IsFaulted = true;
                this.log.Error("Error during handling AgentOfflineProxyMessage. " + ex.ToString());
            }
        }

        /// <summary>
        /// Handle certificate sync request should be sent from proxy
        /// </summary>
        /// <param name="message">Incoming certificate sync request message</param>
        private void HandleCertificateSync(CertificateSyncProxyMessage message)
        {
            this.log.Debug("Handling CertificateSyncProxyMessage.");
            try
            {
                var rootCa = UnattendedCertificateManager.GetOrCreateRootCACertificate();
                var caPub = new X509Certificate2(rootCa.CertificateBytes);
                string proxyHostname = message.ProxyHostname;
                // Only the raw public part of the root CA is sent, so the root private key does
                // not leave this server. The master certificate is created for the hostname the
                // proxy reports.
                message.Result = new CertificateSyncResponse() { CARootPublicCertificate = caPub.GetRawCertData(), InstallTimeCertificate = UnattendedCertificateManager.GetOrCreateInstallCertificate().CertificateBytes, MasterCertificate = UnattendedCertificateManager.GetOrCreateMasterCertificate(proxyHostname).CertificateBytes };
            }
            catch (Exception ex)
            {
                message.IsFaulted = true;
                this.log.Error("Error during handling CertificateSyncProxyMessage. " + ex.ToString());
            }
        }

        /// <summary>
        /// Handle get valid agent list request should be sent from proxy
        /// </summary>
        /// <param name="message">Incoming agent list request message</param>
        private void HandleGetValidAgentList(GetValidAgentListProxyMessage message)
        {
            this.log.Debug("Handling GetValidAgentListProxyMessage.");
            try
            {
                // Blocked agents stay in the list, flagged with IsBlocked, so the proxy can reject
                // them rather than treat them as unknown.
                message.Result = new ValidAgentsListResponse() { List = UnattendedAgentList.GetUnattendedAgentsByFilterAsDto().Select(o => new TelneLor.Server.Common.AgentIdentity() { AgentId = o.ID.ToString("D"), CertificateThumbprint = o.CertificateThumbprint, IsBlocked = (o.Status == UnattendedAgent.AgentStatus.Blocked) }).ToList() };
            }
            catch (Exception ex)
            {
                message.IsFaulted = true;
                this.log.Error("Error during handling GetValidAgentListProxyMessage. " + ex.ToString());
            }
        }

        /// <summary>
        /// Handle summary info request should be sent from proxy
        /// </summary>
        /// <param name="message">Incoming summary info request message</param>
        private void HandleGetProxySummaryInformation(GetProxySummaryInformationProxyMessage message)
        {
            this.log.Debug("Handling GetProxySummaryInformationProxyMessage.");
            try
            {
                var unattendedAgents = UnattendedAgentList.GetUnattendedAgentsByFilterAsDto();

                // The three counts overlap: an online agent is also counted under its approval
                // status, so the totals need not add up to the number of agents.
                message.Result = new ProxySummaryInformationResponse() { OnlineRemoteHosts = unattendedAgents.Count(o => o.IsOnline), ApprovedRemoteHosts = unattendedAgents.Count(o => o.Status == UnattendedAgent.AgentStatus.Approved), PendingRemoteHosts = unattendedAgents.Count(o => o.Status == UnattendedAgent.AgentStatus.Pending) };
            }
            catch (Exception ex)
            {
                message.IsFaulted = true;
                this.log.Error("Error during handling GetProxySummaryInformationProxyMessage. " + ex.ToString());
            }
        }
    }
}
