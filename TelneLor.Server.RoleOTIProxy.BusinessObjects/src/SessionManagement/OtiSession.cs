/*
 * Holds one OTI session record (id, client IP, user, state, traffic, connection URL) as a CSLA
 * business object, and offers static operations to create, fetch, update, stop, restart and
 * bulk-maintain sessions. Each static operation wraps a private serializable command run through
 * DataPortal. Every DataPortal method first checks Role.GetRole().Enabled; if the role is off it
 * throws OtiNotAvailableException, or, when Setting.ForwardOtiSettings is on, re-issues the same
 * DataPortal call. With the role on, work goes to the IOtiSessionDAL or the ISessionEngine.
 * Create, stop, update and restart serialize on one static write lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Csla;
using System.Security.Principal;
using System.Diagnostics.CodeAnalysis;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.DataAccess.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionGeneration;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionGeneration.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.MrcAgent.Interfaces;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Common.WebConnectionHelpers;
using TelneLor.Server.BusinessObjects.OTIProxy.DataAccess;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using TelneLor.Server.Common;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.Strings;
using System.Net.NetworkInformation;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement
{
    /// <summary>
    /// CSLA editable object whose persistence runs through the DataPortal_Create, DataPortal_Fetch,
    /// DataPortal_Insert, DataPortal_Update and DataPortal_Delete methods below. The nested command
    /// classes reach those methods with DataPortal.Create, Fetch, Update and Delete calls, so a
    /// session is normally changed through the static methods rather than by saving an instance
    /// directly.
    /// </summary>
    [Serializable]
    [CslaOtiObject]
    public class OtiSession : BusinessBase<OtiSession>
    {
        #region private members

        [NonSerialized]
        private static readonly ISWLogger _logger = new SWLogger();
        /// <summary>
        /// Static, so one lock is shared by every OtiSession and every command in the process. Only
        /// the write side is taken in this class: by StopSessionCommand, CreateOtiSessionCommand,
        /// UpdateOtiSessionCommand and RestartOtiSessionCommand. Each releases it in a finally
        /// block.
        /// </summary>
        private static readonly ReaderWriterLockSlim _dataSyncLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Marked NonSerialized, so a copy that crosses the data portal arrives with this field
        /// null; the property below then creates a fresh, unsignalled event on first use.
        /// </summary>
        [NonSerialized]
        private ManualResetEvent _sessionStateChangedToMrcConnected;
        
        /// <summary>
        /// Lazily creates the event in the unsignalled state. OnPropertyChanged sets it when
        /// SessionState becomes MrcConsoleConnected. RestartOtiSessionCommand resets it and then
        /// waits on it.
        /// </summary>
        private ManualResetEvent SessionStateChangedToMrcConnected
        {
            get { return _sessionStateChangedToMrcConnected ?? (_sessionStateChangedToMrcConnected = new ManualResetEvent(false)); }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Connection URL for the agent. DataPortal_Insert fills it with LoadProperty from the
        /// IAgentConnectionUrlBuilder once the row is inserted, and DataPortal_Fetch copies it from
        /// a forwarded result.
        /// </summary>
        public string WebConnectionUrl
        {
            get
            {
                return GetProperty(WebConnectionUrlProp);
            }
            set
            {
                SetProperty(WebConnectionUrlProp, value);
            }
        }
        /// <summary>
        /// CSLA managed-property metadata. GetProperty and SetProperty use this key to store the
        /// value, run property checks and raise change notification. The other PropertyInfo fields
        /// below follow the same pattern.
        /// </summary>
        private static readonly PropertyInfo<string> WebConnectionUrlProp = RegisterProperty<string>(c => c.WebConnectionUrl);

        public string SessionId
        {
            get
            {
                return GetProperty(SessionIdProp);
            }
            set
            {
                SetProperty(SessionIdProp, value);
            }
        }
        private static readonly PropertyInfo<string> SessionIdProp = RegisterProperty<string>(c => c.SessionId);

        public DateTime CreationDate
        {
            get
            {
                return GetProperty(CreationDateProp);
            }
            set
            {
                SetProperty(CreationDateProp, value);
            }
        }
        private static readonly PropertyInfo<DateTime> CreationDateProp = RegisterProperty<DateTime>(c => c.CreationDate);

        public DateTime LastModified
        {
            get
            {
                return GetProperty(LastModifiedProp);
            }
            set
            {
                SetProperty(LastModifiedProp, value);
            }
        }
        private static readonly PropertyInfo<DateTime> LastModifiedProp = RegisterProperty<DateTime>(c => c.LastModified);

        public string IpAddress
        {
            get
            {
                return GetProperty(IpAddressProp);
            }
            set
            {
                SetProperty(IpAddressProp, value);
            }
        }
        private static readonly PropertyInfo<string> IpAddressProp = RegisterProperty<string>(c => c.IpAddress);

        /// <summary>
        /// Lifecycle state of the session. Setting it to MrcConsoleConnected signals
        /// SessionStateChangedToMrcConnected through OnPropertyChanged, which is what a pending
        /// restart waits for.
        /// </summary>
        public OtiSessionState SessionState
        {
            get
            {
                return GetProperty(SessionStateProp);
            }
            set
            {
                SetProperty(SessionStateProp, value);
            }
        }
        private static readonly PropertyInfo<OtiSessionState> SessionStateProp = RegisterProperty<OtiSessionState>(c => c.SessionState);

        public Guid UserId
        {
            get
            {
                return GetProperty(UserIdProp);
            }
            set
            {
                SetProperty(UserIdProp, value);
            }
        }
        private static readonly PropertyInfo<Guid> UserIdProp = RegisterProperty<Guid>(c => c.UserId);

        /// <summary>
        /// Traffic counter stored as Int64. DataPortal_Create starts it at 0, and the bulk traffic
        /// command persists it through the DAL.
        /// </summary>
        public long Traffic
        {
            get
            {
                return GetProperty(TrafficProp);
            }
            set
            {
                SetProperty(TrafficProp, value);
            }
        }
        private static readonly PropertyInfo<Int64> TrafficProp = RegisterProperty<Int64>(c => c.Traffic);

        #endregion

        #region business logic operations

        /// <summary>
        /// Internal, so outside code obtains instances only through Create and Fetch, which go
        /// through the data portal.
        /// </summary>
        internal OtiSession() { }

        #endregion

        #region public methods

        /// <summary>
        /// Despite the name, this deletes the given session records in bulk through
        /// DeleteOtiSessionsBulkedCommand. It returns the DAL's success flag, and a DAL exception
        /// is logged and rethrown.
        /// </summary>
        public static bool DeleteTrafficBulked(IEnumerable<OtiSession> sessions)
        {
            var success = DeleteOtiSessionsBulkedCommand.DeleteOtiSessionsBulked(sessions);
            return success;
        }

        /// <summary>
        /// Persists the traffic values of all the given sessions in one bulk call. The call is
        /// retried up to three times; see UpdateTrafficCommandBulked for when it returns false and
        /// when it throws.
        /// </summary>
        public static bool UpdateTraffic(IEnumerable<OtiSession> sessions)
        {
            var success = UpdateTrafficCommandBulked.UpdateTrafficBulked(sessions);
            return success;
        }

        /// <summary>
        /// Saves the session under the shared write lock through UpdateOtiSessionCommand. The DAL
        /// writes only if the object is dirty.
        /// </summary>
        public static void Update(OtiSession session)
        {
            UpdateOtiSessionCommand.UpdateOtiSession(session);
        }

        /// <summary>
        /// Creates and saves a new session with a unique id, optionally allows the MRC connection,
        /// and returns the agent download URL and the connectivity setting. If the data portal
        /// wraps a SessionGenerationException or an OtiNotAvailableException, that inner exception
        /// reaches the caller directly.
        /// </summary>
        public static void Create(string ipAddress, Guid user, bool allowSession, out OtiSession otiSession,
            out string mrcAgentDownloadUrl, out int agentConnectivityStatus)
        {
            CreateOtiSessionCommand.CreateOtiSession(ipAddress, user, allowSession, out otiSession, out mrcAgentDownloadUrl, out agentConnectivityStatus);
        }

        /// <summary>
        /// Deletes the session record under the write lock and, when dropConnection is true, also
        /// stops its MRC connection through the session engine.
        /// </summary>
        public static void StopSession(string sessionId, bool dropConnection)
        {
            StopSessionCommand.StopOtiSession(sessionId, dropConnection);
        }

        /// <summary>
        /// The bool result of RestartOtiSession is not passed on. A restart failure inside the
        /// command is logged, not thrown, so this call returns normally even when the restart did
        /// not happen.
        /// </summary>
        public static void RestartSession(string sessionId)
        {
            RestartOtiSessionCommand.RestartOtiSession(sessionId);
        }

        /// <summary>
        /// Goes through DataPortal_Fetch, which loads the record from the DAL or, when the role is
        /// disabled, fetches it through another data portal call and copies the fields.
        /// </summary>
        public static OtiSession Fetch(string sessionId)
        {
            var criteria = new SingleSelectCriteria(sessionId);
            var comm = DataPortal.Fetch<OtiSession>(criteria);
            return comm;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns true whenever the engine accepts the session. An engine failure surfaces as an
        /// exception rather than a false result.
        /// </summary>
        private static bool AllowConnectionForSession(OtiSession session)
        {
            var allowed = AllowMrcConnectionCommand.AllowMrcConnection(session);
            return allowed;
        }

        /// <summary>
        /// Like AllowConnectionForSession, this yields true on success and throws on failure.
        /// StopSessionCommand ignores the returned value.
        /// </summary>
        private static bool DropConnectionForSession(string sessionId)
        {
            var dropped = StopMrcConnectionCommand.StopMrcConnection(sessionId);
            return dropped;
        }

        /// <summary>
        /// Builds one log line. For example, message "Reset failed" with an exception whose Message
        /// is "boom" gives "Reset failed. Exception message: boom, Stack trace: ...", followed by
        /// "Inner exception: ..." with no separator when an inner exception exists. A null
        /// exception yields the message alone.
        /// </summary>
        private static string FormatExceptionMessage(string message, Exception ex)
        {
            var sb = new StringBuilder();
            sb.Append(message);
            if (ex != null)
            {
                sb.AppendFormat(". Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
                if (ex.InnerException != null)
                {
                    sb.AppendFormat("Inner exception: {0}", ex.InnerException);
                }
            }

            var messageText = sb.ToString();
            return messageText;
        }

        #endregion

        #region overriden methods

        /// <summary>
        /// ReadProperty returns the stored id without CSLA authorization checks, so logging a
        /// session never triggers a read-permission failure.
        /// </summary>
        public override string ToString()
        {
            return ReadProperty(SessionIdProp);
        }

        /// <summary>
        /// Runs when CreateOtiSessionCommand calls DataPortal.Create with a CreateCriteria. It only
        /// fills the object in memory; nothing is stored until Save reaches DataPortal_Insert.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        protected void DataPortal_Create(CreateCriteria createCriteria)
        {
            // Reads the clock once so CreationDate and LastModified start out exactly equal.
            var now = DateTime.UtcNow;
            SessionId = createCriteria.SessionId;
            CreationDate = now;
            LastModified = now;
            IpAddress = createCriteria.IpAddress;
            SessionState = OtiSessionState.SessionCreated;
            Traffic = 0;
            UserId = createCriteria.UserId;
            // MarkNew makes the following Save route to DataPortal_Insert rather than
            // DataPortal_Update.
            MarkNew();
        }

        private void DataPortal_Fetch(SingleSelectCriteria criteria)
        {
            // When this server's role is disabled, the fetch cannot be served from the local DAL.
            if (!Role.GetRole().Enabled)
            {
                if (!Setting.ForwardOtiSettings)
                {
                    throw new OtiNotAvailableException();
                }
                _logger.Debug("Forwarding DataPortal operation for OtiSession object to remote OTI Server");
                // Re-issues the fetch through the data portal, then copies every managed property
                // from the returned object into this instance, because a fetch must fill the
                // instance the portal created.
                var session = DataPortal.Fetch<OtiSession>(criteria);
                // BypassPropertyChecks lets the setters store values without running rules or
                // authorization on each assignment.
                using (BypassPropertyChecks)
                {
                    WebConnectionUrl = session.WebConnectionUrl;
                    SessionId = session.SessionId;
                    CreationDate = session.CreationDate;
                    LastModified = session.LastModified;
                    IpAddress = session.IpAddress;
                    SessionState = session.SessionState;
                    UserId = session.UserId;
                    Traffic = session.Traffic;    
                }
                
                // Marks the copied object as existing and clean, so a later Save becomes an update
                // rather than an insert.
                MarkOld();
                return;
            }

            // On an enabled role the DAL fills this instance directly from the record with the
            // given id.
            var dal = ServiceProvider.GetOrRegisterObject<IOtiSessionDAL, OtiSessionDAL>();
            dal.SelectBySessionId(criteria.SessionId, this);
        }

        /// <summary>
        /// Called when Save runs on a new object. Unlike the other operations, an insert is never
        /// forwarded: a disabled role always throws.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        protected override void DataPortal_Insert()
        {
            if (!Role.GetRole().Enabled)
            {
                throw new InvalidOperationException("New OtiSession objects can only be created at the Internet Session server");
            }

            var dal = ServiceProvider.GetOrRegisterObject<IOtiSessionDAL, OtiSessionDAL>();
            // If TryInsert returns false, the object is left new and dirty.
            // CreateOtiSessionCommand checks IsNew after Save and retries with another id in that
            // case.
            if (dal.TryInsert(this))
            {
                var urlHelper = ServiceProvider.Instance.GetService<IAgentConnectionUrlBuilder>();
                // LoadProperty stores the URL built from the session id without raising change
                // events or marking the object dirty. MarkClean then clears the dirty state left
                // from creation.
                LoadProperty(WebConnectionUrlProp, urlHelper.BuildUrl(SessionId));
                MarkClean();
            }
        }

        /// <summary>
        /// Reached through Save on an existing object, as UpdateOtiSessionCommand does with
        /// DataPortal.Update.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        protected override void DataPortal_Update()
        {
            if (!Role.GetRole().Enabled)
            {
                if (!Setting.ForwardOtiSettings)
                {
                    throw new OtiNotAvailableException();
                }
                _logger.Debug("Forwarding CreateOtiSessionCommand to remote OTI Server");
                // Hands the whole object to another data portal update. The object it returns is
                // not kept, so this instance is not refreshed with the result.
                DataPortal.Update(this);
                return;
            }
            
            var dal = ServiceProvider.GetOrRegisterObject<IOtiSessionDAL, OtiSessionDAL>();
            // Skips the DAL call when nothing has changed since the last load or save.
            if (IsDirty)
            {
                dal.Update(this);
                MarkClean();
            }
        }

        /// <summary>
        /// Reached from StopSessionCommand through DataPortal.Delete with a DeleteCriteria.
        /// </summary>
        private void DataPortal_Delete(DeleteCriteria deleteCriteria)
        {
            if (!Role.GetRole().Enabled)
            {
                if (!Setting.ForwardOtiSettings)
                {
                    throw new OtiNotAvailableException();
                }
                _logger.Debug("Forwarding CreateOtiSessionCommand to remote OTI Server");
                // Forwards the delete with the same criteria and returns without touching the
                // local DAL.
                DataPortal.Delete<OtiSession>(deleteCriteria);
                return;
            }

            var dal = ServiceProvider.GetOrRegisterObject<IOtiSessionDAL, OtiSessionDAL>();
            // Removes the record by id, then flags this instance as deleted.
            dal.Delete(deleteCriteria.SessionId);
            MarkDeleted();
        }

        /// <summary>
        /// Runs for every managed property change. It signals only when the changed property is
        /// SessionState and its new value is MrcConsoleConnected.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            // The event is set but not reset here; resetting it is left to
            // RestartOtiSessionCommand before it waits.
            if (SessionStateProp.Name.Equals(propertyName) && SessionState == OtiSessionState.MrcConsoleConnected)
            {
                SessionStateChangedToMrcConnected.Set();
            }
            base.OnPropertyChanged(propertyName);
        }
        
        #endregion

        #region inner classes (commands and criterias)

        // criteria for DataPortal_Create method
        [Serializable]
        public class CreateCriteria : CriteriaBase<CreateCriteria>
        {
            private readonly string _sessionId;
            private readonly string _ipAdddress;
            private readonly Guid _userId;

            /// <summary>
            /// Carries the generated id, client IP and user into DataPortal_Create; the criteria
            /// object crosses the data portal together with these values.
            /// </summary>
            public CreateCriteria(string sessionId, string ipAddress, Guid userId)
            {
                _sessionId = sessionId;
                _ipAdddress = ipAddress;
                _userId = userId;
            }

            public string SessionId
            {
                get { return _sessionId; }
            }

            public string IpAddress
            {
                get { return _ipAdddress; }
            }

            public Guid UserId
            {
                get { return _userId; }
            }
        }

        // criteria for DataPortal_Delete method
        [Serializable]
        public class DeleteCriteria : CriteriaBase<DeleteCriteria>
        {
            // empty ctor for ProtoBufSerializer
            public DeleteCriteria() { }
            
            /// <summary>
            /// Readonly, so an instance made with the parameterless constructor keeps a null
            /// session id.
            /// </summary>
            private readonly string _sessionId;

            public DeleteCriteria(string sessionId)
            {
                _sessionId = sessionId;
            }

            public string SessionId
            {
                get { return _sessionId; }
            }
        }

        // criteria for DataPortal_Fetch method
        [Serializable]
        public class SingleSelectCriteria : CriteriaBase<SingleSelectCriteria>
        {
            // empty ctor for ProtoBufSerializer
            public SingleSelectCriteria() { }

            /// <summary>
            /// As with DeleteCriteria, the parameterless constructor leaves this null.
            /// </summary>
            private readonly string _sessionId;

            public SingleSelectCriteria(string sessionId)
            {
                _sessionId = sessionId;
            }

            public string SessionId
            {
                get { return _sessionId; }
            }
        }

        /// <summary>
        /// Command behind StopSession. Its private auto-properties are serialized with the command,
        /// so the values set by StopOtiSession reach DataPortal_Execute wherever it runs.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class StopSessionCommand : SecuredCommandBase<StopSessionCommand>
        {
            private string SessionId { get; set; }
            private bool DropConnection { get; set; }

            public static void StopOtiSession(string sessionId, bool dropConnection)
            {
                // This debug line is written on every stop call, including the first call made
                // before any role check.
                _logger.Debug("Forwarding StopSessionCommand to remote OTI Server");
                DataPortal.Execute(new StopSessionCommand { SessionId = sessionId, DropConnection = dropConnection });
            }

            /// <summary>
            /// A disabled role re-enters StopOtiSession, which sends a new command through the data
            /// portal; an enabled role performs the delete locally.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    StopOtiSession(SessionId, DropConnection);
                    return;
                }

                // The delete and the connection drop happen under the write lock, so a create,
                // update or restart on another thread cannot interleave between them.
                _dataSyncLock.EnterWriteLock();
                try
                {
                    var criteria = new DeleteCriteria(SessionId);
                    // Goes through DataPortal_Delete, which removes the record and marks the
                    // object deleted.
                    DataPortal.Delete<OtiSession>(criteria);

                    // The connection is dropped only after the record is deleted, and only on
                    // request.
                    if (DropConnection)
                    {
                        DropConnectionForSession(SessionId);
                    }
                }
                finally
                {
                    _dataSyncLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Command behind Create. Its result properties (Session, MrcAgentDownloadUrl,
        /// AgentConnectivityStatus) are filled in DataPortal_Execute and read back from the command
        /// instance that DataPortal.Execute returns.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class CreateOtiSessionCommand : SecuredCommandBase<CreateOtiSessionCommand>
        {
            private string IpAddress { get; set; }
            private Guid UserId { get; set; }
            private bool AllowSession { get; set; }
            private OtiSession Session { get; set; }
            private string MrcAgentDownloadUrl { get; set; }
            private int AgentConnectivityStatus { get; set; }

            /// <summary>
            /// Static entry point, also re-entered by the disabled-role branch. Results are read
            /// from the command that DataPortal.Execute returns, not from the one built here, since
            /// execution can yield a different instance.
            /// </summary>
            public static void CreateOtiSession(string ipAddress, Guid userId, bool allowSession, out OtiSession otiSession, out string mrcAgentDownloadUrl, out int agentConnectivityStatus)
            {
                // Defaults are assigned first, so every normal exit has defined output values.
                otiSession = null;
                mrcAgentDownloadUrl = string.Empty;
                agentConnectivityStatus = 0;

                try
                {
                    var command = DataPortal.Execute(new CreateOtiSessionCommand { IpAddress = ipAddress, UserId = userId, AllowSession = allowSession });
                    otiSession = command.Session;
                    mrcAgentDownloadUrl = command.MrcAgentDownloadUrl;
                    agentConnectivityStatus = command.AgentConnectivityStatus;
                }
                catch (DataPortalException ex)
                {
                    // Only these two business exceptions are unwrapped from the
                    // DataPortalException; any other failure is rethrown still wrapped.
                    if (ex.BusinessException is SessionGenerationException || ex.BusinessException is OtiNotAvailableException)
                    {
                        throw ex.BusinessException;
                    }

                    throw;
                }
            }

            /// <summary>
            /// On an enabled role this checks capacity, creates and saves a session with a unique
            /// id, optionally allows the MRC connection, and then fills the download URL and
            /// connectivity status.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    _logger.Debug("Forwarding CreateOtiSessionCommand to remote OTI Server");
                    OtiSession session = null;
                    string mrcAgentDownloadUrl = string.Empty;
                    int agentConnectivityStatus = 0;
                    
                    // The forwarded call fills local variables, which are then copied into this
                    // command's properties so the caller reads them from the returned command.
                    CreateOtiSession(IpAddress, UserId, AllowSession, out session, out mrcAgentDownloadUrl, out agentConnectivityStatus);
                    Session = session;
                    MrcAgentDownloadUrl = mrcAgentDownloadUrl;
                    AgentConnectivityStatus = agentConnectivityStatus;
                    return;
                }
                // The id generator is resolved before the lock is taken; only the capacity check
                // and the create loop run under the lock.
                var sessionIdGeneratingStrategy = ServiceProvider.Instance.GetService<ISessionIdGeneratingStrategy>();

                // Holding the write lock across the capacity check and the insert keeps two
                // concurrent creates from both passing the check before either session is saved.
                _dataSyncLock.EnterWriteLock();
                try
                {
                    // Runs as a separate data portal command that compares the engine's
                    // SessionCount with AllowedSessionCount. For example, with 5 sessions and 5
                    // allowed it yields false and the create fails.
                    var canCreate = CheckCanCreateSessionCommand.CheckIfCanCreate();
                    if (!canCreate)
                    {
                        // The message comes from the string resources and reaches the caller of
                        // Create as a SessionGenerationException.
                        throw new SessionGenerationException(Resources.DWLIBCODE_AS0_14);
                    }

                    // try to guarantee the uniqueness of the session id
                    do
                    {
                        // Each pass draws a new id. If an insert does not take, the next pass
                        // tries a different id instead of repeating the same one.
                        var sessionId = sessionIdGeneratingStrategy.Generate();
                        var criteria = new CreateCriteria(sessionId, IpAddress, UserId);
                        // DataPortal_Create fills the new object in memory and marks it new.
                        Session = DataPortal.Create<OtiSession>(criteria);
                        // Save returns the saved object, which is assigned back. The loop ends
                        // only when that result is not null and no longer reports IsNew, that is,
                        // once the insert has taken.
                        Session = Session.Save();
                    } while (Session == null || Session.IsNew);
                }
                finally
                {
                    _dataSyncLock.ExitWriteLock();
                }

                // Done after the lock is released, so the engine call does not hold up other
                // session operations. Its bool result is not checked.
                if (AllowSession)
                {
                    AllowConnectionForSession(Session);
                }

                var sessionEngine = ServiceProvider.Instance.GetService<ISessionEngine>();
#pragma warning disable 612,618
                var settingsCache = sessionEngine.SettingsCache;
#pragma warning restore 612,618
                // The base URL and the connectivity setting both come from the same settings
                // cache.
                var baseUrl = WebConnectionUrlHelper.GetWebConnectionBaseUrl(settingsCache);
                var connectivitySetting = settingsCache.GetSetting(CommonConstants.OTIProxy_AgentConnectionConnectivityState);

                var downloadUrl = String.Empty;
                // MrcAgentDownloadUrl is assigned only when the helper succeeds. Otherwise it
                // stays null on this command, and the caller receives null rather than the empty
                // default.
                if (WebConnectionUrlHelper.TryGetHttpDownloadUrl(baseUrl, out downloadUrl, Session.SessionId))
                {
                    MrcAgentDownloadUrl = downloadUrl;
                }

                // The connectivity status is returned as the setting's integer value, whatever the
                // download URL result was.
                AgentConnectivityStatus = connectivitySetting.GetInt32Value();
            }
        }

        /// <summary>
        /// Command behind Update. The session travels with the command, so the DAL update runs in
        /// the process where DataPortal_Execute runs.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class UpdateOtiSessionCommand : SecuredCommandBase<UpdateOtiSessionCommand>
        {
            private OtiSession Session { get; set; }

            /// <summary>
            /// Like StopOtiSession, this logs the forwarding message on every call, including the
            /// first one.
            /// </summary>
            public static void UpdateOtiSession(OtiSession session)
            {
                _logger.Debug("Forwarding UpdateOtiSessionCommand to remote OTI Server");
                DataPortal.Execute(new UpdateOtiSessionCommand { Session = session });
            }

            /// <summary>
            /// A disabled role re-enters UpdateOtiSession; an enabled role saves the session under
            /// the write lock.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    UpdateOtiSession(Session);
                    return;
                }

                _dataSyncLock.EnterWriteLock();
                try
                {
                    // Reaches DataPortal_Update, which writes only a dirty object. The object
                    // returned by this call is not kept, so the caller's instance is not
                    // refreshed.
                    DataPortal.Update(Session);
                }
                finally
                {
                    _dataSyncLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Command behind UpdateTraffic. It persists the traffic of many sessions in one DAL call
        /// and retries a limited number of times.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class UpdateTrafficCommandBulked : SecuredCommandBase<UpdateTrafficCommandBulked>
        {
            /// <summary>
            /// Upper bound on DAL attempts in one execution.
            /// </summary>
            private static readonly int MaxRetryCount = 3;
            
            /// <summary>
            /// The session collection is serialized with the command, so a lazily evaluated
            /// sequence is enumerated by the serializer before it crosses the data portal.
            /// </summary>
            private IEnumerable<OtiSession> _sessions;
            private bool _success = false;

            /// <summary>
            /// Returns the Success value of the executed command. That is true if an attempt
            /// succeeded, and false if every attempt returned false without throwing.
            /// </summary>
            public static bool UpdateTrafficBulked(IEnumerable<OtiSession> sessions)
            {
                var command = DataPortal.Execute(new UpdateTrafficCommandBulked(sessions));
                return command.Success;
            }

            private UpdateTrafficCommandBulked(IEnumerable<OtiSession> sessions)
            {
                _sessions = sessions;
            }

            /// <summary>
            /// A disabled role re-sends the same collection through the data portal and copies back
            /// its success flag.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    _logger.Debug("Forwarding UpdateTrafficCommandBulked to remote OTI Server");
                    _success = UpdateTrafficCommandBulked.UpdateTrafficBulked(_sessions);
                    return;
                }

                // Example with three attempts: attempt 0 throws and is logged; attempt 1 returns
                // true and ends the loop with Success true. If attempt 2 throws, the exception
                // leaves the command. If all three attempts return false, the loop ends normally
                // with Success false.
                for (var i = 0; i < MaxRetryCount; i++)
                {
                    try
                    {
                        var dal = ServiceProvider.GetOrRegisterObject<IOtiSessionDAL, OtiSessionDAL>();
                        // The DAL is resolved inside the loop, so each attempt gets it from
                        // ServiceProvider again.
                        _success = dal.TryUpdateTrafficBulked(_sessions);
                        if (Success)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _success = false;
                        var sb = new StringBuilder();
                        sb.AppendFormat(
                            "Exception caught during bulk updating traffic. Exception message: {0}, Stack trace: {1}.",
                            ex.Message, ex.StackTrace);
                        if (ex.InnerException != null)
                        {
                            sb.AppendFormat("Inner exception: {0}", ex.InnerException);
                        }
                        _logger.Error(sb.ToString());
                        // Only the last attempt rethrows; earlier exceptions are logged and the
                        // loop moves on to the next attempt.
                        if (i == MaxRetryCount - 1)
                        {
                            throw;
                        }
                    }
                }
            }

            public bool Success
            {
                get
                {
                    return _success;
                }
            }
        }

        /// <summary>
        /// Single-session form of the traffic update. It makes one DAL attempt with no retry.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class UpdateTrafficCommand : SecuredCommandBase<UpdateTrafficCommand>
        {
            private OtiSession _session;
            private bool _success;

            /// <summary>
            /// Executes the command through the data portal and returns the DAL's result read from
            /// the returned instance.
            /// </summary>
            public static bool UpdateTraffic(OtiSession session)
            {
                var command = DataPortal.Execute(new UpdateTrafficCommand(session));
                return command.Success;
            }

            private UpdateTrafficCommand(OtiSession session)
            {
                _session = session;
            }

            /// <summary>
            /// A disabled role re-enters UpdateTraffic; an enabled role calls TryUpdateTraffic
            /// once.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    _logger.Debug("Forwarding UpdateTrafficCommand to remote OTI Server");
                    _success = UpdateTraffic(_session);
                    return;
                }

                // A DAL exception is logged with the session id and rethrown, so a caller sees
                // either the DAL's bool or an exception.
                try
                {
                    var dal = ServiceProvider.GetOrRegisterObject<IOtiSessionDAL, OtiSessionDAL>();
                    _success = dal.TryUpdateTraffic(_session);
                }
                catch (Exception ex)
                {
                    _success = false;
                    var sb = new StringBuilder();
                    sb.AppendFormat("Exception caught during updating traffic for session id:{0}. Exception message: {1}, Stack trace: {2}.", _session.SessionId, ex.Message, ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        sb.AppendFormat("Inner exception: {0}", ex.InnerException);
                    }
                    _logger.Error(sb.ToString());
                    throw;
                }
            }

            public bool Success
            {
                get
                {
                    return _success;
                }
            }
        }

        /// <summary>
        /// Command behind DeleteTrafficBulked. It removes many session records in one DAL call and
        /// takes no lock.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class DeleteOtiSessionsBulkedCommand : SecuredCommandBase<DeleteOtiSessionsBulkedCommand>
        {
            private IEnumerable<OtiSession> _sessions;
            private bool _success;

            /// <summary>
            /// Returns the success flag read from the command instance that DataPortal.Execute
            /// returns.
            /// </summary>
            public static bool DeleteOtiSessionsBulked(IEnumerable<OtiSession> sessions)
            {
                var command = DataPortal.Execute(new DeleteOtiSessionsBulkedCommand(sessions));
                return command.Success;
            }

            private DeleteOtiSessionsBulkedCommand(IEnumerable<OtiSession> sessions)
            {
                _sessions = sessions;
            }

            /// <summary>
            /// A disabled role re-sends the same collection through the data portal; an enabled
            /// role makes one DAL attempt.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    _logger.Debug("Forwarding DeleteOtiSessionsBulkedCommand to remote OTI Server");
                    _success = DeleteOtiSessionsBulkedCommand.DeleteOtiSessionsBulked(_sessions);
                    return;
                }
                try
                {
                    var dal = ServiceProvider.GetOrRegisterObject<IOtiSessionDAL, OtiSessionDAL>();
                    // The DAL's bool is returned unchanged. An exception is logged and rethrown
                    // rather than turned into false.
                    _success = dal.TryDeleteSessionsBulked(_sessions);
                }
                catch (Exception ex)
                {
                    _success = false;
                    var sb = new StringBuilder();
                    sb.AppendFormat("DeleteOtiSessionsBulkedCommand: Exception caught during bulk delete of oti sessions. Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        sb.AppendFormat("Inner exception: {0}", ex.InnerException);
                    }
                    _logger.Error(sb.ToString());
                    throw;
                }
            }

            public bool Success
            {
                get { return _success; }
            }
        }

        /// <summary>
        /// Wraps ISessionEngine.AllowConnectionForSessionId so it can run wherever the data portal
        /// executes commands.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class AllowMrcConnectionCommand : SecuredCommandBase<AllowMrcConnectionCommand>
        {
            private OtiSession _session;
            private bool _success = false;

            /// <summary>
            /// Called from AllowConnectionForSession after a session has been created with
            /// allowSession set.
            /// </summary>
            public static bool AllowMrcConnection(OtiSession session)
            {
                var command = DataPortal.Execute(new AllowMrcConnectionCommand(session));
                return command.Success;
            }

            private AllowMrcConnectionCommand(OtiSession session)
            {
                _session = session;
            }

            /// <summary>
            /// Success becomes true only after the engine call returns. An engine exception is
            /// logged with the session id and rethrown.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    _logger.Debug("Forwarding AllowMrcConnectionCommand to remote OTI Server");
                    _success = AllowMrcConnection(_session);
                    return;
                }
                try
                {
                    // The engine receives the whole session object, not just its id.
                    var sessionEngine = ServiceProvider.Instance.GetService<ISessionEngine>();
                    sessionEngine.AllowConnectionForSessionId(_session);
                    _success = true;
                }
                catch (Exception ex)
                {
                    _success = false;
                    var sb = new StringBuilder();
                    sb.AppendFormat("Exception caught during allowing mrc connection for session id:{0}. Exception message: {1}, Stack trace: {2}.", _session.SessionId, ex.Message, ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        sb.AppendFormat("Inner exception: {0}", ex.InnerException);
                    }
                    _logger.Error(sb.ToString());
                    throw;
                }
            }

            public bool Success
            {
                get { return _success; }
            }
        }

        /// <summary>
        /// Wraps ISessionEngine.StopConnection for a session id.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class StopMrcConnectionCommand : SecuredCommandBase<StopMrcConnectionCommand>
        {
            private string _sessionId = string.Empty;
            private bool _success = false;

            /// <summary>
            /// Used by StopSessionCommand when dropConnection is true.
            /// </summary>
            public static bool StopMrcConnection(string sessionId)
            {
                var command = DataPortal.Execute(new StopMrcConnectionCommand(sessionId));
                return command.Success;
            }

            private StopMrcConnectionCommand(string sessionId)
            {
                _sessionId = sessionId;
            }

            /// <summary>
            /// A disabled role re-enters StopMrcConnection; an enabled role calls the engine, sets
            /// Success to true on return, and logs and rethrows on failure.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    _logger.Debug("Forwarding StopMrcConnectionCommand to remote OTI Server");
                    _success = StopMrcConnection(_sessionId);
                    return;
                }
                
                try
                {
                    var sessionEngine = ServiceProvider.Instance.GetService<ISessionEngine>();
                    sessionEngine.StopConnection(_sessionId);
                    _success = true;
                }
                catch (System.Exception ex)
                {
                    _success = false;
                    var sb = new StringBuilder();
                    sb.AppendFormat("Exception caught during stopping mrc connection for session id:{0}. Exception message: {1}, Stack trace: {2}.", _sessionId, ex.Message, ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        sb.AppendFormat("Inner exception: {0}", ex.InnerException);
                    }
                    _logger.Error(sb.ToString());
                    throw;
                }
            }

            public bool Success
            {
                get { return _success; }
            }
        }

        /// <summary>
        /// Capacity check used by CreateOtiSessionCommand while it holds the write lock. This
        /// command does not take the lock itself.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class CheckCanCreateSessionCommand : SecuredCommandBase<CheckCanCreateSessionCommand>
        {
            private bool _canCreate = false;

            /// <summary>
            /// Returns CanCreate from the executed command; an engine exception propagates to the
            /// caller.
            /// </summary>
            public static bool CheckIfCanCreate()
            {
                var command = DataPortal.Execute(new CheckCanCreateSessionCommand());
                return command.CanCreate;
            }

            /// <summary>
            /// A disabled role re-enters CheckIfCanCreate through the data portal; an enabled role
            /// compares the engine's counts.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    _logger.Debug("Forwarding StopMrcConnectionCommand to remote OTI Server");
                    _canCreate = CheckIfCanCreate();
                    return;
                }

                try
                {
                    var sessionEngine = ServiceProvider.Instance.GetService<ISessionEngine>();
                    var sessionCount = sessionEngine.SessionCount;
                    var allowedSessionsCount = sessionEngine.AllowedSessionCount;
                    // Strictly less than: creation is allowed only while a free slot remains. With
                    // AllowedSessionCount 0, no session can ever be created.
                    _canCreate = sessionCount < allowedSessionsCount;
                }
                catch (Exception ex)
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat("Exception caught during check can create of mrc session. Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        sb.AppendFormat("Inner exception: {0}", ex.InnerException);
                    }
                    _logger.Error(sb.ToString());
                    throw;
                }
            }

            public bool CanCreate
            {
                get { return _canCreate; }
            }
        }

        /// <summary>
        /// Command behind RestartSession. It resets a live session to SessionCreated, re-admits its
        /// MRC connection, and stops the session if the MRC does not reconnect in time.
        /// </summary>
        [Serializable]
        [CslaOtiObject]
        private sealed class RestartOtiSessionCommand : SecuredCommandBase<RestartOtiSessionCommand>
        {
            /// <summary>
            /// How long the background check waits for the session to reach MrcConsoleConnected
            /// before stopping it.
            /// </summary>
            private static readonly TimeSpan TimeoutForMrcConnection = TimeSpan.FromSeconds(10);

            private string SessionId { get; set; }
            /// <summary>
            /// True once all restart steps were issued without an exception. It does not mean the
            /// MRC has reconnected, because that is checked later on a background task.
            /// </summary>
            public bool Success { get; private set; }

            /// <summary>
            /// Like CreateOtiSession, this unwraps SessionGenerationException and
            /// OtiNotAvailableException from a DataPortalException and rethrows any other failure
            /// unchanged.
            /// </summary>
            public static bool RestartOtiSession(string sessionId)
            {
                try
                {
                    var command = DataPortal.Execute(new RestartOtiSessionCommand { SessionId = sessionId });
                    return command.Success;
                }
                catch (DataPortalException ex)
                {
                    if (ex.BusinessException is SessionGenerationException || ex.BusinessException is OtiNotAvailableException)
                    {
                        throw ex.BusinessException;
                    }

                    throw;
                }
            }

            /// <summary>
            /// A disabled role re-enters RestartOtiSession; an enabled role runs the restart under
            /// the write lock.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                if (!Role.GetRole().Enabled)
                {
                    if (!Setting.ForwardOtiSettings)
                    {
                        throw new OtiNotAvailableException();
                    }
                    _logger.Debug("Forwarding RestartOtiSessionCommand to remote OTI Server");
                    Success = RestartOtiSession(SessionId);
                    return;
                }

                // Success is reset after taking the lock, so every path that leaves early, such as
                // the missing-session return, reports false. The finally block releases the lock
                // on those paths too.
                _dataSyncLock.EnterWriteLock();
                Success = false;

                try
                {
                    _logger.InfoFormat("RestartOtiSessionCommand: Restarting session '{0}'", SessionId);

                    var sessionEngine = ServiceProvider.Instance.GetService<ISessionEngine>();

                    // The session object is taken from the engine's connection info, not from the
                    // DAL, so the restart acts on the instance the engine holds.
                    var sessionInfo = sessionEngine.GetSessionConnectionInfo(SessionId);
                    // With no connection info, the restart is logged as an error and ends with
                    // Success false; nothing is thrown.
                    if (sessionInfo == null)
                    {
                        _logger.ErrorFormat("RestartOtiSessionCommand: Unable to restart session '{0}'. No session connection info found.", SessionId);
                        return;
                    }

                    // This same instance owns the event that the background task waits on, and its
                    // SessionState changes are what set that event.
                    var session = sessionInfo.Session;
                    session.LastModified = DateTime.UtcNow;
                    session.SessionState = OtiSessionState.SessionCreated;
                    // Persists the reset state and timestamp before the connection is stopped. The
                    // returned object is not kept, so the wait below uses the engine's instance.
                    session.Save();

                    // The old connection is stopped first, so the following allow admits a new
                    // connection for the same session.
                    sessionEngine.StopConnection(SessionId);

                    // The engine is handed the same instance, so a later MrcConsoleConnected state
                    // change on it is what wakes the wait below.
                    sessionEngine.AllowConnectionForSessionId(session);
                    // Clears any signal left from an earlier MrcConsoleConnected state, so the
                    // wait only succeeds on a new set of the event.
                    session.SessionStateChangedToMrcConnected.Reset();

                    // The wait runs on a task that is not awaited, so the command returns and
                    // releases the write lock without waiting for the reconnect.
                    Task.Factory.StartNew(
                        () =>
                        {
                            _logger.InfoFormat("RestartOtiSessionCommand: Waiting for MRC reconnection to session '{0}'", SessionId);
                            // WaitOne returns false if the event is not set within 10 seconds; a
                            // signal within that time ends the task without further action.
                            if (!session.SessionStateChangedToMrcConnected.WaitOne(TimeoutForMrcConnection))
                            {
                                _logger.InfoFormat("RestartOtiSessionCommand: Terminating session '{0}' because MRC did not connected within interval {1} s", session.SessionId, TimeoutForMrcConnection.TotalSeconds);
                                // Goes through StopSession, so it deletes the record and drops the
                                // connection under the write lock, taken once this command has
                                // released it.
                                StopSession(session.SessionId, dropConnection: true);
                            }
                        }
                        );

                    // Set as soon as the task is scheduled, before its timeout has passed.
                    Success = true;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged, not rethrown, so a failed restart leaves Success
                    // false and the caller gets no exception.
                    _logger.Error(FormatExceptionMessage("RestartOtiSessionCommand: Exception caught during oti session reset", ex));
                }
                finally
                {
                    // Always releases the write lock taken above, including after the early return
                    // and after a caught exception.
                    _dataSyncLock.ExitWriteLock();
                }
            }
        }

        #endregion
    }
}
