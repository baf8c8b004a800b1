/*
 * Loads, creates and saves unattended-agent records through the CSLA data portal and an
 * IUnattendedAgentDAL data layer, and runs approve, block, mark-as-deleted and timestamp
 * operations as nested command objects. Whether an agent is online is not read from the database:
 * it comes from a process-wide static set of agent IDs, guarded by one lock. Fetching copies a row
 * into the object through the InitializeFrom callback and looks up the online flag in that set.
 * Insert and Update write the object's IsOnline back into the set. Approve and block save the new
 * status first, then notify the proxy over long poll when it is not offline. Every command funnels
 * its failures through WrapExceptionAndRethrow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Csla;
using Csla.Data;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using System.Xml.Serialization;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [Serializable]
    public sealed class UnattendedAgent : BusinessBase<UnattendedAgent>
    {

        /// <summary>
        /// Name of the table that holds agent rows, exposed to other code in this assembly.
        /// </summary>
        [NonSerialized]
        internal const string TableName = "CentralServer_UnattendedAgents";

        /// <summary>
        /// One static logger shared by the object and all nested command classes.
        /// </summary>
        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// In-memory registry of agent IDs currently online, and the only source of IsOnline when
        /// an agent is fetched. Insert and Update add or remove the ID, Delete removes it, and
        /// TurnAllAgentsOfflineCommand empties it. Because it is static and in memory, it is per
        /// process and starts empty whenever the process starts.
        /// </summary>
        [NonSerialized]
        private static readonly HashSet<Guid> onlineAgents = new HashSet<Guid>();

        /// <summary>
        /// Every read and write of onlineAgents takes this lock, because HashSet is not thread-safe
        /// and commands may run concurrently.
        /// </summary>
        [NonSerialized]
        private static readonly object locker = new object();

        #region Business Properties

        /// <summary>
        /// New objects get a fresh Guid in DataPortal_Create; fetched objects take the ID column.
        /// </summary>
        private static readonly PropertyInfo<Guid> IDProp = RegisterProperty<Guid>(c => c.ID);
        public Guid ID
        {
            get { return GetProperty(IDProp); }
            set { SetProperty(IDProp, value); }
        }

        private static readonly PropertyInfo<string> ComputerNameProp = RegisterProperty<string>(c => c.ComputerName);
        public string ComputerName
        {
            get { return GetProperty(ComputerNameProp); }
            set { SetProperty(ComputerNameProp, value); }
        }

        /// <summary>
        /// Not a database column: on fetch it reflects membership in onlineAgents, and on Save its
        /// value is written back into that set.
        /// </summary>
        private static readonly PropertyInfo<bool> IsOnlineProp = RegisterProperty<bool>(c => c.IsOnline);
        public bool IsOnline
        {
            get { return GetProperty(IsOnlineProp); }
            set { SetProperty(IsOnlineProp, value); }
        }

        /// <summary>
        /// Required when creating a new Agent on Central Server DB.
        /// </summary>
        private static readonly PropertyInfo<AgentStatus> StatusProp = RegisterProperty<AgentStatus>(c => c.Status);
        public AgentStatus Status
        {
            get { return GetProperty(StatusProp); }
            set { SetProperty(StatusProp, value); }
        }

        /// <summary>
        /// Set during approval from the generated certificate. A non-blank value makes a later
        /// re-approval reuse the existing certificate instead of generating one.
        /// </summary>
        private static readonly PropertyInfo<string> CertificateThumbprintProp = RegisterProperty<string>(c => c.CertificateThumbprint);
        public string CertificateThumbprint
        {
            get { return GetProperty(CertificateThumbprintProp); }
            set { SetProperty(CertificateThumbprintProp, value); }
        }

        /// <summary>
        /// Loaded only when the row's Certificate_ID is not null. DataPortal_Update stores its ID,
        /// or null when there is no certificate.
        /// </summary>
        private static readonly PropertyInfo<UnattendedCertificate> CertificateProp = RegisterProperty<UnattendedCertificate>(c => c.Certificate);
        public UnattendedCertificate Certificate
        {
            get { return GetProperty(CertificateProp); }
            set { SetProperty(CertificateProp, value); }
        }

        /// <summary>
        /// Read from the row only. Insert and Update do not write it; MarkAsDeletedCommand sets it
        /// in the data layer directly.
        /// </summary>
        private static readonly PropertyInfo<bool> MarkedAsDeletedProp = RegisterProperty<bool>(c => c.MarkedAsDeleted);
        public bool MarkedAsDeleted
        {
            get { return GetProperty(MarkedAsDeletedProp); }
            set { SetProperty(MarkedAsDeletedProp, value); }
        }

        private static readonly PropertyInfo<DateTime?> MarkedAsDeletedDateProp = RegisterProperty<DateTime?>(c => c.MarkedAsDeletedDate);
        public DateTime? MarkedAsDeletedDate
        {
            get { return GetProperty(MarkedAsDeletedDateProp); }
            set { SetProperty(MarkedAsDeletedDateProp, value); }
        }

        /// <summary>
        /// Read from the row only; SetLastSeenDateCommand changes it in the data layer without
        /// going through Save.
        /// </summary>
        private static readonly PropertyInfo<DateTime?> LastSeenDateProp = RegisterProperty<DateTime?>(c => c.LastSeenDate);
        public DateTime? LastSeenDate
        {
            get { return GetProperty(LastSeenDateProp); }
            set { SetProperty(LastSeenDateProp, value); }
        }

        /// <summary>
        /// Like the other last-in-session fields, read from the row and changed only through
        /// SetLastInSessionCommand.
        /// </summary>
        private static readonly PropertyInfo<DateTime?> LastInSessionDateProp = RegisterProperty<DateTime?>(c => c.LastInSessionDate);
        public DateTime? LastInSessionDate
        {
            get { return GetProperty(LastInSessionDateProp); }
            set { SetProperty(LastInSessionDateProp, value); }
        }

        private static readonly PropertyInfo<string> LastInSessionTechNameProp = RegisterProperty<string>(c => c.LastInSessionTechName);
        public string LastInSessionTechName
        {
            get { return GetProperty(LastInSessionTechNameProp); }
            set { SetProperty(LastInSessionTechNameProp, value); }
        }

        private static readonly PropertyInfo<string> LastInSessionUserNameProp = RegisterProperty<string>(c => c.LastInSessionUserName);
        public string LastInSessionUserName
        {
            get { return GetProperty(LastInSessionUserNameProp); }
            set { SetProperty(LastInSessionUserNameProp, value); }
        }

        /// <summary>
        /// Becomes true only on the last step of InitializeFrom. GetUnattendedAgentId uses it to
        /// tell a loaded row from an object the data layer never filled.
        /// </summary>
        private bool IsInitializedFromReader { get; set; }

        /// <summary>
        /// Convert this object to a human-readable form.
        /// </summary>
        /// <returns>A human-readable representation of this object.</returns>
        public override string ToString()
        {
            // Reads under BypassPropertyChecks so no authorization checks apply. The parts are
            // joined with no separators, so an online approved agent on "PC1" gives
            // "<guid>PC1TrueApproved".
            string agentInfo;
            using (BypassPropertyChecks) 
                agentInfo = ID.ToString() + ComputerName + IsOnline + Status;

            return agentInfo;
        }

        #endregion

        /// <summary>
        /// Carries the agent ID to DataPortal_Fetch and DataPortal_Delete. It is Serializable so
        /// the data portal can pass it along with the call.
        /// </summary>
        [Serializable]
        public class Criteria
        {
            public Guid ID { get; private set; }
            public Criteria(Guid id)
            {
                ID = id;
            }
        }
        #region SearchCriteria

        /// <summary>
        /// Holds an optional online flag and an optional status; the nullable types let either be
        /// left unset.
        /// </summary>
        [Serializable]
        public class SearchCriteria
        {
            public bool? IsOnline { get; private set; }

            public AgentStatus? Status { get; private set; }

            public SearchCriteria(bool? isOnline, AgentStatus? status)
            {
                IsOnline = isOnline;
                Status = status;
            }
        } 
        #endregion

        // Constructors are private only to force use of C.S.L.A methods
        private UnattendedAgent() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnattendedAgent"/> class using a data reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        internal UnattendedAgent(SafeDataReader dataReader)
        {
            // Lets other code in this assembly build an agent straight from a reader row, marked
            // old and clean like a fetched one.
            InitializeFrom(dataReader);
        }

        #region FetchById

        /// <summary>
        /// Return a UnattendedAgent with the given agent ID.
        /// </summary>
        /// <param name="id">The id  of the agent.</param>
        /// <returns>When a unattended agent matching the <paramref name="id"/> is found it is returned. When no agent 
        /// is found, <see langword="null"/> is returned instead.</returns>
        public static UnattendedAgent GetUnattendedAgentId(Guid id)
        {
            // Fetch always returns an object. If the data layer never invokes InitializeFrom, the
            // flag stays false, a warning is logged and null is returned instead.
            var unattendedAgent = DataPortal.Fetch<UnattendedAgent>(new Criteria(id));
            if (!unattendedAgent.IsInitializedFromReader)
            {
                _log.WarnFormat("UnattendedAgent with ID [{0}] not found.", id);
                return null;
            }

            return unattendedAgent;
        }
        #endregion

        #region FetchOperations
        private void InitializeFrom(SafeDataReader safeReader)
        {
            // Marking the object old makes a later Save run DataPortal_Update rather than
            // DataPortal_Insert.
            MarkOld();
            MarkClean();

            using (BypassPropertyChecks)
            {
                ID = safeReader.GetGuid("ID");
                ComputerName = safeReader.GetString("ComputerName");
                // The online flag comes from the in-memory set, not the row. An agent that has not
                // been saved as online since the process started reads as offline.
                IsOnline = GetAgentOnlineStatusById(ID);
                CertificateThumbprint = safeReader.GetString("CertificateThumbprint");
                MarkedAsDeleted = safeReader.GetBoolean("MarkedAsDeleted");

                // Nullable columns are checked with IsDBNull so a missing value leaves the
                // property null. A present certificate ID triggers a second lookup that loads the
                // certificate itself.
                if (!safeReader.IsDBNull("Certificate_ID"))
                {
                    Certificate = UnattendedCertificate.GeUnattendedCertificatetByID(safeReader.GetGuid("Certificate_ID"), true);
                }

                if (!safeReader.IsDBNull("MarkedAsDeletedDate"))
                {
                    MarkedAsDeletedDate = safeReader.GetDateTime("MarkedAsDeletedDate");
                }

                if (!safeReader.IsDBNull("LastSeenDate"))
                {
                    LastSeenDate = safeReader.GetDateTime("LastSeenDate");
                }



                // Status is stored as an integer. Any value outside the defined 0–2, such as 5,
                // throws InvalidEnumArgumentException and aborts the fetch, so no undefined enum
                // value is ever held.
                int agentStatus = safeReader.GetInt32("Status");
                if (!Enum.IsDefined(typeof(AgentStatus), agentStatus))
                    throw new InvalidEnumArgumentException(String.Format("Invalid AgentStatus value: {0}", agentStatus));

                Status = (AgentStatus)agentStatus;

                if (!safeReader.IsDBNull("LastInSessionDate"))
                {
                    LastInSessionDate = safeReader.GetDateTime("LastInSessionDate");
                }

                if (!safeReader.IsDBNull("LastInSessionTechName"))
                {
                    LastInSessionTechName = safeReader.GetString("LastInSessionTechName");
                }

                if (!safeReader.IsDBNull("LastInSessionUserName"))
                {
                    LastInSessionUserName = safeReader.GetString("LastInSessionUserName");
                }

                // Set last, so a throw on any earlier step leaves it false and the lookup treats
                // the agent as not found.
                IsInitializedFromReader = true;

                _log.DebugFormat("Central Server: InitializeFrom() UnattendedAgent ID: [{0}] ComputerName: [{1}] IsOnline: [{2}] Status: [{3}]", ID, ComputerName, IsOnline, Status);
            }
        }
        #endregion

        #region CreateNew

        /// <summary>
        /// Creates a new instance of <see cref="UnattendedAgent"/> with the given agent info.
        /// </summary>
        public static UnattendedAgent NewUnattendedAgent(string computerName, bool isOnline, AgentStatus status)
        {

            _log.DebugFormat("Central Server: NewUnattendedAgent () computerName: [{0}] isOnline: [{1}] status: [{2}]", computerName, isOnline, status);

            // Create runs DataPortal_Create locally, which assigns a new Guid. MarkNew ensures the
            // first Save calls DataPortal_Insert.
            var agentInfo = DataPortal.Create<UnattendedAgent>();
            agentInfo.MarkNew();

            using (agentInfo.BypassPropertyChecks)
            {
                agentInfo.ComputerName = computerName;
                agentInfo.IsOnline = isOnline;
                agentInfo.Status = status;
            }

            return agentInfo;
        }

        #endregion

        #region Update_Delete
        /// <summary>
        /// Adds the ID to or removes it from the shared set under the lock. Adding an ID already
        /// present, or removing one that is absent, has no further effect, so repeated saves keep
        /// the set consistent.
        /// </summary>
        private void ChangeAgentOnlineStatusTo(bool isOnline)
        {
            lock (locker)
            {
                if (isOnline)
                {
                    onlineAgents.Add(ID);
                }
                else
                {
                    onlineAgents.Remove(ID);
                }
            }
        }

        #endregion

        #region DataPortal

        /// <summary>
        /// RunLocal keeps creation on the calling side. It only generates the ID, with no database
        /// access.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            LoadProperty(IDProp, Guid.NewGuid());
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            _log.DebugFormat("Fetching UnattendedAgent with ID [{0}]", criteria.ID);
            var dataProvider = ServiceProvider.GetOrRegisterObject<IUnattendedAgentDAL, UnattendedAgentDAL>();
            // The data layer calls InitializeFrom with the reader positioned on the matching row,
            // which fills this instance.
            dataProvider.GetById(criteria.ID, InitializeFrom);
        }

        protected override void DataPortal_Insert()
        {
            _log.DebugFormat("Inserting UnattendedAgent with ID [{0}]", ID);

            var dataProvider = ServiceProvider.GetOrRegisterObject<IUnattendedAgentDAL, UnattendedAgentDAL>();
            // Insert stores only the ID, computer name and status as an integer. The certificate
            // and thumbprint reach the database through a later Update, as in ApproveCommand.
            bool success = dataProvider.Create(ID, ComputerName, (int)Status);

            // The online set is updated whatever the data layer returned. A failure is only
            // logged, not thrown.
            ChangeAgentOnlineStatusTo(IsOnline);

            LogDalResult("Inserting new", ID, success);
        }

        protected override void DataPortal_Update()
        {
            _log.DebugFormat("Updating UnattendedAgent with ID [{0}]", ID);
            var dataProvider = ServiceProvider.GetOrRegisterObject<IUnattendedAgentDAL, UnattendedAgentDAL>();
            // Passes the certificate's ID, or null when no certificate is attached.
            bool success = dataProvider.Update(ID, ComputerName, (int)Status, Certificate == null ? null : (Guid?)Certificate.ID, CertificateThumbprint);

            ChangeAgentOnlineStatusTo(IsOnline);

            LogDalResult("Updating", ID, success);
        }

        private void DataPortal_Delete(Criteria criteria)
        {
            _log.DebugFormat("Deleting UnattendedAgent with ID [{0}]", criteria.ID);
            var dataProvider = ServiceProvider.GetOrRegisterObject<IUnattendedAgentDAL, UnattendedAgentDAL>();
            bool success = dataProvider.Delete(criteria.ID);

            // The agent is always taken out of the online set, even when the delete fails.
            ChangeAgentOnlineStatusTo(false);

            LogDalResult("Deleting", criteria.ID, success);
        }
        #endregion

        /// <summary>
        /// Routes through DataPortal.Delete with a Criteria, which ends in DataPortal_Delete.
        /// </summary>
        public static void DeleteUnattendedAgentById(Guid id)
        {
            _log.DebugFormat("Deleting UnattendedAgent with ID [{0}]", id);
            DataPortal.Delete<UnattendedAgent>(new Criteria(id));
        }

        /// <summary>
        /// Answers from the in-memory set under the lock; used by InitializeFrom to fill IsOnline.
        /// </summary>
        internal static bool GetAgentOnlineStatusById(Guid agentId)
        {
            lock (locker)
            {
                return onlineAgents.Contains(agentId);
            }
        }

        /// <summary>
        /// On success, writes a debug line. On failure, writes a warning to both the log and the
        /// event log. It never throws, so the calling data-portal method completes either way.
        /// </summary>
        private void LogDalResult(string operationName, Guid id, bool operationSucceeded)
        {
            if (operationSucceeded)
            {
                string message = string.Format("{0} UnattendedAgent with ID [{1}] to database has been successfull.", operationName, id);
                _log.Debug(message);
                return;
            }

            string s = string.Format("Error {0} UnattendedAgent [{1}] to database.", operationName, id);
            _log.WarnFormat(s);
            EventLogger.Instance.LogWarning(s, EventLogger.EventId.FailedPerformingOperationInUnattendedAgentDataSource);
        }


        /// <summary>
        /// Logs the full exception, writes a shorter event-log warning that points to the logs, and
        /// passes the exception through Database.TransformException. It then always throws an
        /// ApplicationException carrying the message, so a catch block that calls it never
        /// continues.
        /// </summary>
        public static void WrapExceptionAndRethrow(Exception exception, string messageFail)
        {
            string logMessage = String.Format("{0} Exception: {1}", messageFail, exception.ToString());
            _log.Error(logMessage);
            EventLogger.Instance.LogWarning(messageFail + ". To get more information open TelneLor logs.", EventLogger.EventId.CentralServerGenericException);
            exception = Database.TransformException(exception);
            throw new ApplicationException(messageFail, exception);
        }

        /// <summary>
        /// Returns true whenever the command finishes. Failures surface as the ApplicationException
        /// thrown by the command, not as false.
        /// </summary>
        public static bool ApproveAgent(Guid agentId)
        {
            _log.DebugFormat("Central Server: ApproveAgent() agentId [{0}]", agentId);
            ApproveCommand.Approve(agentId);
            return true;
        }

        public static bool BlockAgent(Guid agentId)
        {
            _log.DebugFormat("Central Server: BlockAgent() agentId [{0}]", agentId);
            BlockCommand.Block(agentId);
            return true;
        }

        /// <summary>
        /// Clears only the in-memory online set; database rows are not touched.
        /// </summary>
        public static void TurnAllAgentsOffline()
        {
            _log.DebugFormat("Central Server: BlockAgent() TurnAllAgentsOffline");
            TurnAllAgentsOfflineCommand.TurnAllAgentsOffline();
        }

        /// <summary>
        /// Returns whatever the data layer reported for the mark-as-deleted update.
        /// </summary>
        public static bool MarkAsDeleted(Guid agentId)
        {
            _log.DebugFormat("Central Server: MarkAsDeleted() agentId [{0}]", agentId);
            bool succeded = MarkAsDeletedCommand.MarkAsDeleted(agentId);
            return succeded;
        }

        public static bool SetLastSeenDate(Guid agentId, DateTime dateTime)
        {
            return SetLastSeenDateCommand.SetLastSeenDate(agentId, dateTime);
        }

        /// <summary>
        /// Convenience overload that stamps the current UTC time.
        /// </summary>
        public static bool SetLastSeenDate(Guid agentId)
        {
            return SetLastSeenDate(agentId, DateTime.UtcNow);
        }

        /// <summary>
        /// Convenience overload that stamps the current UTC time for the session record.
        /// </summary>
        public static bool SetLastInSession(Guid agentId, string techName, string userName)
        {
            return SetLastInSession(agentId, DateTime.UtcNow, techName, userName);
        }

        public static bool SetLastInSession(Guid agentId, DateTime dateTime, string techName, string userName)
        {
            return SetLastInSessionCommand.SetLastInSession(agentId, dateTime, techName, userName);
        }

        #region CommonCommands

        /// <summary>
        /// Approves an agent by loading it, attaching a certificate when needed, saving the
        /// Approved status and notifying the proxy.
        /// </summary>
        [Serializable]
        sealed class ApproveCommand : SecuredCommandBase<ApproveCommand>
        {
            private readonly Guid agentId;

            public static void Approve(Guid agentId)
            {
                DataPortal.Execute(new ApproveCommand(agentId));
            }

            private ApproveCommand(Guid agentId)
            {
                this.agentId = agentId;
            }

            protected override void DataPortal_Execute()

            {
                _log.DebugFormat("Executing ApproveCommand for agent ID [{0}]", agentId);

                try
                {
                    // Set for an agent that is not Pending (so Blocked, since Approved returns
                    // early). A re-approve is sent to the proxy even when the agent is offline.
                    bool isReApprove = false;
                    UnattendedAgent agent = GetUnattendedAgentId(agentId);
                    if (agent == null)
                    {
                        string message = string.Format("Agent with ID={0} was not found.", agentId);
                        _log.Warn(message);
                        throw new Exception(message);
                    }
                    // An already approved agent causes no save and no proxy message.
                    if (agent.Status == AgentStatus.Approved)
                    {
                        _log.InfoFormat("Agent with ID={0} is already approved.", agentId);
                        return;
                    }

                    UnattendedCertificate certificate = null;

                    // A Pending agent always gets a newly generated certificate. Otherwise an
                    // existing thumbprint is reused and only a blank one causes a new certificate.
                    if (agent.Status == AgentStatus.Pending)
                    {
                        _log.Debug("Generating new certificate.");
                        certificate = UnattendedCertificateManager.CreateUniqueCertificate(agent.ComputerName);
                        agent.Certificate = certificate;
                        // The thumbprint is obtained by loading the generated certificate bytes
                        // into an X509Certificate2 and reading its Thumbprint property.
                        agent.CertificateThumbprint = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate.CertificateBytes).Thumbprint;
                    }
                    else
                    {
                        isReApprove = true;
                        _log.InfoFormat("Re approving agent.");
                        if (string.IsNullOrWhiteSpace(agent.CertificateThumbprint))
                        {
                            _log.Debug("Generating new certificate.");
                            certificate = UnattendedCertificateManager.CreateUniqueCertificate(agent.ComputerName);
                            agent.Certificate = certificate;
                            agent.CertificateThumbprint = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate.CertificateBytes).Thumbprint;
                        }
                        else
                        {
                            _log.InfoFormat("Agent will reuse his certificate: {0}", agent.CertificateThumbprint);
                            // Reuses whatever certificate was loaded. If the row had no
                            // Certificate_ID this is null, and the message then carries null
                            // certificate bytes.
                            certificate = agent.Certificate;
                        }
                    }

                    agent.Status = AgentStatus.Approved;
                    // Saved before notifying, so the proxy hears of the approval only after it is
                    // stored. The fetched agent is old, so Save runs DataPortal_Update and
                    // persists the certificate ID and thumbprint.
                    agent.Save();

                    // No message is sent while long poll is offline. The agent then stays approved
                    // in the database without the proxy being told.
                    if (!LongPoll.IsLongPollOffline)

                    {
                        if (agent.IsOnline || isReApprove)
                        {
                            _log.DebugFormat("Sending agent ID={0} unique certificate {1}.", agentId, agent.CertificateThumbprint);
                            var msg = new LongPoll.ApproveAgentServerMessage
                            {
                                AgentId = agentId.ToString("D"),
                                CertificateThumbprint = agent.CertificateThumbprint,
                                UniqueCertificate = certificate == null ? null : certificate.CertificateBytes
                            };
                            LongPoll.SendMessageToProxy(msg);
                        }
                    }

                    _log.InfoFormat("Agent with ID={0}, Computername={1} was approved with certificate {2}", agent.ID, agent.ComputerName, agent.CertificateThumbprint);
                }
                catch (Exception exception)
                {
                    string message = string.Format("Error calling ApproveCommand for agent with ID [{0}].", agentId);
                    WrapExceptionAndRethrow(exception, message);
                }
            }

        }

        /// <summary>
        /// Blocks an agent by saving the Blocked status and telling the proxy to disconnect it.
        /// </summary>
        [Serializable]
        sealed class BlockCommand : SecuredCommandBase<BlockCommand>
        {
            private readonly Guid agentId;

            public static void Block(Guid agentId)
            {
                DataPortal.Execute(new BlockCommand(agentId));
            }

            private BlockCommand(Guid agentId)
            {
                this.agentId = agentId;
            }

            protected override void DataPortal_Execute()

            {
                _log.DebugFormat("Executing BlockCommand for agent ID [{0}]", agentId);

                try
                {
                    UnattendedAgent agent = GetUnattendedAgentId(agentId);
                    if (agent == null)
                    {
                        string message = string.Format("Agent with ID={0} was not found.", agentId);
                        _log.Warn(message);
                        throw new Exception(message);
                    }
                    // An already blocked agent is left alone, with no save and no message.
                    if (agent.Status == AgentStatus.Blocked)
                    {
                        _log.InfoFormat("Agent with ID={0} is already blocked.", agentId);
                        return;
                    }

                    agent.Status = AgentStatus.Blocked;
                    // Persisted before the proxy is told. Unlike approval, the block message is
                    // sent whether or not the agent is online.
                    agent.Save();

                    if (!LongPoll.IsLongPollOffline)
                    {
                        _log.InfoFormat("Sending block agent ID={0} to proxy.", agentId);
                        var msg = new LongPoll.BlockAgentServerMessage
                        {
                            AgentId = agentId.ToString("D"),
                            Reason = LongPoll.BlockAgentServerMessage.DisconnectReason.AgentBlocked
                        };
                        LongPoll.SendMessageToProxy(msg);
                    }

                    _log.InfoFormat("Agent with ID={0}, Computername={1} was blocked.", agent.ID, agent.ComputerName);
                }
                catch (Exception exception)
                {
                    string message = string.Format("Error calling BlockCommand for agent with ID [{0}].", agentId);
                    WrapExceptionAndRethrow(exception, message);
                }
            }

        }

        /// <summary>
        /// Takes no parameters and carries no data; its only effect is emptying the online set in
        /// the process where it executes.
        /// </summary>
        [Serializable]
        sealed class TurnAllAgentsOfflineCommand : SecuredCommandBase<TurnAllAgentsOfflineCommand>
        {

            public static void TurnAllAgentsOffline()
            {
                DataPortal.Execute(new TurnAllAgentsOfflineCommand());
            }


            private TurnAllAgentsOfflineCommand()
            {
            }

            protected override void DataPortal_Execute()

            {
                _log.DebugFormat("Executing TurnAllAgentsOffline");

                // Takes the same lock as every other access so the clear cannot interleave with
                // adds or lookups.
                lock (locker)
                {
                    onlineAgents.Clear();
                }
            }

        }
        #endregion CommonCommands

        /// <summary>
        /// Marks an agent deleted directly in the data layer without loading it, and returns the
        /// data layer's result through the executed command.
        /// </summary>
        [Serializable]
        sealed class MarkAsDeletedCommand : SecuredCommandBase<MarkAsDeletedCommand>
        {
            private Guid agentID;
            private bool result;

            public static bool MarkAsDeleted(Guid agentId)
            {
                // DataPortal.Execute returns the executed command, so the result field set in
                // DataPortal_Execute is read from that returned instance.
                var deleteCommand = DataPortal.Execute(new MarkAsDeletedCommand(agentId));
                return deleteCommand.result;
            }

            private MarkAsDeletedCommand(Guid agentId)
            {
                agentID = agentId;

            }

            protected override void DataPortal_Execute()

            {
                _log.DebugFormat("Executing MarkAsDeletedCommand");
                try
                {
                    var dataProvider = ServiceProvider.GetOrRegisterObject<IUnattendedAgentDAL, UnattendedAgentDAL>();
                    result = dataProvider.MarkAsDeleted(agentID);

                    // The removal message is sent whenever long poll is online, whatever the data
                    // layer returned.
                    if (!LongPoll.IsLongPollOffline)
                    {
                        _log.InfoFormat("Sending block agent ID={0} to proxy.", agentID);
                        var msg = new LongPoll.BlockAgentServerMessage
                        {
                            AgentId = agentID.ToString("D"),
                            Reason = LongPoll.BlockAgentServerMessage.DisconnectReason.AgentRemoved
                        };
                        LongPoll.SendMessageToProxy(msg);
                    }
                }
                catch (Exception exception)
                {
                    string message = string.Format("Error calling MarkAsDeletedCommand for agent with ID [{0}].", agentID);
                    WrapExceptionAndRethrow(exception, message);
                }
            }

        }

        /// <summary>
        /// Writes an agent's last-seen time straight to the data layer and reports success through
        /// the returned command.
        /// </summary>
        [Serializable]
        sealed class SetLastSeenDateCommand : SecuredCommandBase<SetLastSeenDateCommand>
        {
            private Guid agentId;
            private DateTime dateTime;
            private bool success;

            private SetLastSeenDateCommand(Guid agentId, DateTime dateTime)
            {
                this.agentId = agentId;
                this.dateTime = dateTime;
            }

            public static bool SetLastSeenDate(Guid agentId, DateTime dateTime)
            {
                var deleteCommand = DataPortal.Execute(new SetLastSeenDateCommand(agentId, dateTime));
                return deleteCommand.success;
            }

            protected override void DataPortal_Execute()

            {
                _log.DebugFormat("Executing SetLastSeenDateCommand");
                try
                {
                    var dataProvider = ServiceProvider.GetOrRegisterObject<IUnattendedAgentDAL, UnattendedAgentDAL>();
                    // Goes straight to the data layer, so no agent is loaded or saved and the
                    // online set is unchanged.
                    success = dataProvider.SetLastSeenDate(agentId, dateTime);
                }
                catch (Exception exception)
                {
                    string message = string.Format("Error calling SetLastSeenDateCommand for agent with ID [{0}].", agentId);
                    WrapExceptionAndRethrow(exception, message);
                }
            }

        }

        /// <summary>
        /// Records the time and the tech and user names of an agent's latest session directly in
        /// the data layer.
        /// </summary>
        [Serializable]
        sealed class SetLastInSessionCommand : SecuredCommandBase<SetLastInSessionCommand>
        {
            private Guid agentId;
            private DateTime dateTime;
            private string techName;
            private string userName;
            private bool success;

            private SetLastInSessionCommand(Guid agentId, DateTime dateTime, string techName, string userName)
            {
                this.agentId = agentId;
                this.dateTime = dateTime;
                this.techName = techName;
                this.userName = userName;
            }

            public static bool SetLastInSession(Guid agentId, DateTime dateTime, string techName, string userName)
            {
                var deleteCommand = DataPortal.Execute(new SetLastInSessionCommand(agentId, dateTime, techName, userName));
                return deleteCommand.success;
            }

            protected override void DataPortal_Execute()

            {
                _log.DebugFormat("Executing SetLastInSessionCommand");
                try
                {
                    var dataProvider = ServiceProvider.GetOrRegisterObject<IUnattendedAgentDAL, UnattendedAgentDAL>();
                    // The names are passed to the data layer exactly as given, with no checks
                    // here.
                    success = dataProvider.SetLastInSession(agentId, dateTime, techName, userName);
                }
                catch (Exception exception)
                {
                    string message = string.Format("Error calling SetLastInSessionCommand for agent with ID [{0}].", agentId);
                    WrapExceptionAndRethrow(exception, message);
                }
            }

        }

        /// <summary>
        /// XmlEnum makes XML serialization write the numbers "0", "1" and "2" instead of the names.
        /// These match the integers stored in the Status column through the casts in Insert, Update
        /// and InitializeFrom.
        /// </summary>
        [Serializable]
        public enum AgentStatus
        {
            [XmlEnum("0")]
            Pending = 0,
            [XmlEnum("1")]
            Approved = 1,
            [XmlEnum("2")]
            Blocked = 2
        };
    }
}
