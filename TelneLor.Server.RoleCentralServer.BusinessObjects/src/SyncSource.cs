/*
 * Holds one synchronization source for the central server as a CSLA business object: connection
 * settings, encrypted credentials, schedule settings and sync state. Objects come from
 * NewSyncSource, which are inserted on Save, or from GetSourceByID, which loads them through the
 * data portal into InitializeFrom and updates them on Save. Both paths reach the database through
 * the ISyncSourceDAL resolved from ServiceProvider. Action flags, the next sync time and the last
 * status are changed by static methods that run private command objects, without loading the whole
 * object. Deleting a source first detaches it from licensed users and deletes its sync groups, and
 * only then removes its row. PlanNextSyncDateTime works out the next run time from a source's
 * schedule settings.
 */
using System;
using Csla;
using Csla.Data;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using System.Linq;
using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.BusinessObjects;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// SyncSource class.
    /// </summary>
    [Serializable]
    [LicenseCheck("DMRCC", true, false, false, false, false)]
    [LicenseCheck("DRSC", true, false, false, false, false)]
    public sealed class SyncSource : BusinessBase<SyncSource>, ISyncSource
    {
        #region private consts
        /// <summary>
        /// In this file it appears only in the commands' debug messages; the commands reach the
        /// table through the DAL.
        /// </summary>
        [NonSerialized] internal const string TableName = "CentralServer_SyncSources"; // table name
        /// <summary>
        /// Fixed buffer length in bytes for reading the encrypted Username column. The buffer is
        /// freshly allocated, so any bytes past the stored value stay zero, and the whole buffer
        /// goes to the decrypt helper.
        /// </summary>
        [NonSerialized] private const int UsernameSize = 1024;
        /// <summary>
        /// Same buffer length for the encrypted Password column, which is read only when
        /// InitializeFrom is asked to include it.
        /// </summary>
        [NonSerialized] private const int PasswordSize = 1024;
        #endregion

        #region private vars
        /// <summary>
        /// Static, so it is shared by all instances and by the nested command classes.
        /// </summary>
        [NonSerialized] private static readonly ISWLogger _log = new SWLogger();
        #endregion

        #region enum types

        /// <summary>
        /// Selects the branch PlanNextSyncDateTime takes. It is stored as an int in the
        /// SyncScheduleType column, so the member order fixes the stored values 0, 1 and 2.
        /// </summary>
        public enum SyncScheduleType
        {
            NotSynchronize,
            DaysOfWeek,
            Relative,
        }

        /// <summary>
        /// One bit per day, from Sunday in bit 0 to Saturday in bit 6, which matches the order of
        /// System.DayOfWeek (Sunday = 0). Days combine, e.g. Monday | Thursday = 2 + 16 = 18.
        /// </summary>
        [Flags]
        public enum SyncDaysOfWeekType
        {
            None = 0,
            Sunday = 1 << 0,
            Monday = 1 << 1,
            Tuesday = 1 << 2,
            Wednesday = 1 << 3,
            Thursday = 1 << 4,
            Friday = 1 << 5,
            Saturday = 1 << 6,
        }

        /// <summary>
        /// Flags for pending work on a source. AddAction and RemoveAction send the value as an int,
        /// so several flags can go in one call, as StopSynchronization does with MarkForManualSync
        /// | MarkForDelete = 5.
        /// </summary>
        [Flags]
        public enum SourceActions
        {
            None = 0,
            MarkForManualSync = 1 << 0,		// 0x00000001
            Synchronizing = 1 << 1,		    // 0x00000002
            MarkForDelete = 1 << 2          // 0x00000004
        }

        /// <summary>
        /// Stored as its int value and written through SetLastSyncStatus.
        /// </summary>
        public enum LastSyncStatusCode
        {
            None = 0,
            Success = 1,
            Warning = 2,
            Error = 3,
        }

        /// <summary>
        /// Stored as an int in the SecureLayer column: None is 0, StartTLS is 1 and LDAPS is 2.
        /// </summary>
        public enum SecureLayerType
        {
            None = 0,
            StartTLS,
            LDAPS
        }
        #endregion

        #region Property Definitions

        /// <summary>
        /// Given a fresh Guid in DataPortal_Create and read from the ID column on fetch; every DAL
        /// call and command uses it as the key.
        /// </summary>
        private static readonly PropertyInfo<Guid> IDProp = RegisterProperty<Guid>(c => c.ID);
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID.</value>
        public Guid ID
        {
            get { return GetProperty(IDProp); }
            set { SetProperty(IDProp, value); }
        }

        private static readonly PropertyInfo<string> NameProp = RegisterProperty<string>(c => c.Name);
        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        /// <value>The Name.</value>
        public string Name
        {
            get { return GetProperty(NameProp); }
            set { SetProperty(NameProp, value); }
        }

        private static readonly PropertyInfo<string> HostnameProp = RegisterProperty<string>(c => c.Hostname);
        /// <summary>
        /// Gets or sets the Hostname.
        /// </summary>
        /// <value>The Hostname.</value>
        public string Hostname
        {
            get { return GetProperty(HostnameProp); }
            set { SetProperty(HostnameProp, value); }
        }

        private static readonly PropertyInfo<int> PortProp = RegisterProperty<int>(c => c.Port);
        /// <summary>
        /// Gets or sets the Port.
        /// </summary>
        /// <value>The Port.</value>
        public int Port
        {
            get { return GetProperty(PortProp); }
            set { SetProperty(PortProp, value); }
        }

        private static readonly PropertyInfo<SecureLayerType> SecureLayerProp = RegisterProperty<SecureLayerType>(c => c.SecureLayer);
        public SecureLayerType SecureLayer
        {
            get { return GetProperty(SecureLayerProp); }
            set { SetProperty(SecureLayerProp, value); }
        }

        private static readonly PropertyInfo<string> UserNameProp = RegisterProperty<string>(c => c.UserName);
        /// <summary>
        /// Gets or sets the UserName.
        /// </summary>
        /// <value>The UserName.</value>
        public string UserName
        {
            get { return GetProperty(UserNameProp); }
            set { SetProperty(UserNameProp, value); }
        }

        /// <summary>
        /// Set by the Password setter. DataPortal_Update reads it to decide whether to send an
        /// encrypted password or null.
        /// </summary>
        private static readonly PropertyInfo<bool> IsPasswordChangedProp = RegisterProperty<bool>(c => c.IsPasswordChanged);
        private bool IsPasswordChanged
        {
            get { return GetProperty(IsPasswordChangedProp); }
            set { SetProperty(IsPasswordChangedProp, value); }
        }

        private static readonly PropertyInfo<string> PasswordProp = RegisterProperty<string>(c => c.Password);
        /// <summary>
        /// Gets or sets the Password.
        /// </summary>
        /// <value>The Password.</value>
        public string Password
        {
            get { return GetProperty(PasswordProp); }
            // Any assignment marks the password as changed, even one with the same value or one
            // made under BypassPropertyChecks. A normal fetch never runs this setter, so a loaded
            // object starts with the flag false.
            set
            {
                SetProperty(PasswordProp, value);
                IsPasswordChanged = true;
            }
        }

        private static readonly PropertyInfo<int> TimeOutProp = RegisterProperty<int>(c => c.TimeOut);
        public int TimeOut
        {
            get { return GetProperty(TimeOutProp); }
            set { SetProperty(TimeOutProp, value); }
        }

        private static readonly PropertyInfo<string> BaseDNProp = RegisterProperty<string>(c => c.BaseDN);
        /// <summary>
        /// Gets or sets the BaseDN.
        /// </summary>
        /// <value>The BaseDN.</value>
        public string BaseDN
        {
            get { return GetProperty(BaseDNProp); }
            set { SetProperty(BaseDNProp, value); }
        }

        private static readonly PropertyInfo<bool> EnabledProp = RegisterProperty<bool>(c => c.Enabled);
        /// <summary>
        /// Gets or sets the Enabled.
        /// </summary>
        /// <value>The Enabled.</value>
        public bool Enabled
        {
            get { return GetProperty(EnabledProp); }
            set { SetProperty(EnabledProp, value); }
        }

        /// <summary>
        /// Not nullable, unlike LastSync; the caller of NewSyncSource supplies it, and SetNextSync
        /// changes it in the database.
        /// </summary>
        private static readonly PropertyInfo<DateTime> NextSyncProp = RegisterProperty<DateTime>(c => c.NextSync);
        /// <summary>
        /// Gets or sets the NextSync.
        /// </summary>
        /// <value>The NextSync.</value>
        public DateTime NextSync
        {
            get { return GetProperty(NextSyncProp); }
            set { SetProperty(NextSyncProp, value); }
        }

        /// <summary>
        /// Nullable because the column may be DBNull; a new source starts with null.
        /// </summary>
        private static readonly PropertyInfo<DateTime?> LastSyncProp = RegisterProperty<DateTime?>(c => c.LastSync);
        /// <summary>
        /// Gets or sets the LastSync.
        /// </summary>
        /// <value>The LastSync.</value>
        public DateTime? LastSync
        {
            get { return GetProperty(LastSyncProp); }
            set { SetProperty(LastSyncProp, value); }
        }

        private static readonly PropertyInfo<SyncScheduleType> ScheduledSyncTypeProp = RegisterProperty<SyncScheduleType>(c => c.ScheduledSyncType);
        public SyncScheduleType ScheduledSyncType
        {
            get { return GetProperty(ScheduledSyncTypeProp); }
            set { SetProperty(ScheduledSyncTypeProp, value); }
        }

        private static readonly PropertyInfo<SyncDaysOfWeekType> SyncDaysOfWeekProp = RegisterProperty<SyncDaysOfWeekType>(c => c.SyncDaysOfWeek);
        public SyncDaysOfWeekType SyncDaysOfWeek
        {
            get { return GetProperty(SyncDaysOfWeekProp); }
            set { SetProperty(SyncDaysOfWeekProp, value); }
        }

        /// <summary>
        /// Minutes after midnight at which a days-of-week schedule runs. PlanNextSyncDateTime adds
        /// it to the chosen date, so 90 means 01:30.
        /// </summary>
        private static readonly PropertyInfo<int> SyncTimeProp = RegisterProperty<int>(c => c.SyncTime);
        public int SyncTime
        {
            get { return GetProperty(SyncTimeProp); }
            set { SetProperty(SyncTimeProp, value); }
        }

        /// <summary>
        /// Interval in hours for a Relative schedule; zero or less means no next run is planned.
        /// </summary>
        private static readonly PropertyInfo<int> SyncPeriodProp = RegisterProperty<int>(c => c.SyncPeriod);
        public int SyncPeriod
        {
            get { return GetProperty(SyncPeriodProp); }
            set { SetProperty(SyncPeriodProp, value); }
        }

        private static readonly PropertyInfo<string> LastSyncStateMessageProp = RegisterProperty<string>(c => c.LastSyncStateMessage);
        /// <summary>
        /// Gets or sets the LastSyncStateMessage.
        /// </summary>
        /// <value>The LastSyncStateMessage.</value>
        public string LastSyncStateMessage
        {
            get { return GetProperty(LastSyncStateMessageProp); }
            set { SetProperty(LastSyncStateMessageProp, value); }
        }

        private static readonly PropertyInfo<LastSyncStatusCode> LastSyncStatusProp = RegisterProperty<LastSyncStatusCode>(c => c.LastSyncStatus);
        /// <summary>
        /// Gets or sets the LastSyncStatus.
        /// </summary>
        /// <value>The LastSyncStatus.</value>
        public LastSyncStatusCode LastSyncStatus
        {
            get { return GetProperty(LastSyncStatusProp); }
            set { SetProperty(LastSyncStatusProp, value); }
        }

        /// <summary>
        /// Flags as they were when the object was loaded. The commands change the stored value
        /// without touching an object that is already loaded.
        /// </summary>
        private static readonly PropertyInfo<SourceActions> ActionProp = RegisterProperty<SourceActions>(c => c.Action);
        /// <summary>
        /// Gets or sets the Action.
        /// </summary>
        /// <value>The Action.</value>
        public SourceActions Action
        {
            get { return GetProperty(ActionProp); }
            set { SetProperty(ActionProp, value); }
        }

        /// <summary>
        /// Plain auto-property outside CSLA's registered fields. It is set only at the end of
        /// InitializeFrom, and GetSourceByID reads it to tell a loaded object from one the fetch
        /// left untouched.
        /// </summary>
        private bool IsInitializedFromReader { get; set; }
        #endregion

        /// <summary>
        /// To string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Lets the getters run without CSLA authorization checks; the result is every value
            // joined with no separators.
            using (BypassPropertyChecks)
            {
                return (ID.ToString() + Name + Hostname + Port + SecureLayer + UserName + Password + TimeOut + BaseDN + Enabled + NextSync +
                        LastSync + ScheduledSyncType + SyncDaysOfWeek + SyncTime + SyncPeriod + LastSyncStateMessage + LastSyncStatus + Action);
            }
        }


        #region Constructors
        /// <summary>
        /// Private, so outside code goes through NewSyncSource or GetSourceByID; the data portal
        /// and GetPasswordByID still create objects with it.
        /// </summary>
        private SyncSource() { /* require use of factory method */}
        /// <summary>
        /// Builds an already-persisted object straight from a reader row, without loading the
        /// password.
        /// </summary>
        internal SyncSource(SafeDataReader dataReader)
        {
            InitializeFrom(dataReader);
        }

        #endregion

        #region Factory Methods
        /// <summary>
        /// Runs DataPortal_Fetch, which asks the DAL for the row and passes the reader to
        /// InitializeFrom. When no row was loaded it returns null instead of throwing.
        /// </summary>
        public static SyncSource GetSourceByID(Guid id)
        {
            // The data portal hands back an object even when nothing was read, so the flag checked
            // below is the only sign that the row is missing.
            SyncSource source = DataPortal.Fetch<SyncSource>(new Criteria(id));
            // if the class was not initialized then return null
            if (!source.IsInitializedFromReader)
            {
                _log.ErrorFormat("SyncSource with ID [{0}] not found.", id);
                // an error has occurred - return null
                return null;
            }
            return source;
        }
        
        /// <summary>
        /// The overload used as the DAL callback in DataPortal_Fetch and by the reader constructor;
        /// it never decrypts the password.
        /// </summary>
        private void InitializeFrom(SafeDataReader safeReader)
        {
            InitializeFrom(safeReader, includePassword: false);
        }

        private void InitializeFrom(SafeDataReader safeReader, bool includePassword)
        {
            // MarkOld and MarkClean make the object count as existing and unchanged, so a later
            // Save runs DataPortal_Update rather than DataPortal_Insert.
            MarkOld();
            MarkClean();

            // Skips CSLA authorization and rule checks while the properties are filled from the
            // row.
            using (BypassPropertyChecks)
            {
                ID = safeReader.GetGuid("ID");
                Name = safeReader.GetString("Name");
                Hostname = safeReader.GetString("Hostname");
                Port = safeReader.GetInt32("Port");
                SecureLayer = (SecureLayerType)safeReader.GetInt32("SecureLayer");

                TimeOut = safeReader.GetInt32("TimeOut");
                BaseDN = safeReader.GetString("BaseDN");
                Enabled = safeReader.GetBoolean("Enabled");

                NextSync = safeReader.GetDateTime("NextSync");
                // DBNull becomes null, so a source that has never synced keeps LastSync empty.
                LastSync = !safeReader.IsDBNull("LastSync") ? safeReader.GetDateTime("LastSync") : (DateTime?)null;
                ScheduledSyncType = (SyncScheduleType)safeReader.GetInt32("SyncScheduleType");
                // A DBNull day mask reads as None, which PlanNextSyncDateTime treats as no planned
                // days.
                SyncDaysOfWeek = safeReader.IsDBNull("SyncDaysOfWeek") ? SyncDaysOfWeekType.None : (SyncDaysOfWeekType)safeReader.GetInt32("SyncDaysOfWeek");
                SyncTime = safeReader.GetInt32("SyncTime");
                SyncPeriod = safeReader.GetInt32("SyncPeriod");
                LastSyncStateMessage = safeReader.GetString("LastSyncStateMessage");
                LastSyncStatus = (LastSyncStatusCode)safeReader.GetInt32("LastSyncStatus");
                Action = (SourceActions)safeReader.GetInt32("Action");

                // Reads at most UsernameSize bytes of the encrypted username into the zero-filled
                // buffer.
                byte[] bytes = new byte[UsernameSize];
                safeReader.GetBytes("Username", 0, bytes, 0, UsernameSize);


                // A decryption failure is logged as a warning and swallowed. The object still
                // loads and counts as initialized, and the credential that failed is left unset.
                try
                {
                    UserName = StringHelpers.DecryptFromBytes(bytes);
                    // Only GetPasswordByID asks for the password; a normal fetch leaves it unset,
                    // which keeps IsPasswordChanged false.
                    if (includePassword)
                    {
                        byte[] pbytes = new byte[PasswordSize];
                        safeReader.GetBytes("Password", 0, pbytes, 0, PasswordSize);
                        Password = StringHelpers.DecryptFromBytes(pbytes);
                    }
                }
                catch (Exception)
                {
                    string message = String.Format("Error during decrypting username or password on SyncSource ID:{0}, Name: {1}", ID, Name);
                    _log.WarnFormat(message);
                    EventLogger.Instance.LogWarning(message, EventLogger.EventId.DalMessage);
                }

                
                // Signals success to GetSourceByID; it is set even when decryption failed above.
                IsInitializedFromReader = true;
                _log.DebugFormat("Central Server: InitializeFrom() SyncSource ID: [{0}] Name: [{1}] Hostname: [{2}] Port: [{3}] TimeOut: [{4}] BaseDN: [{5}] " +
                                 "Enabled: [{6}] NextSync: [{7}] LastSync: [{8}] ScheduledSyncType: [{9}] SyncDaysOfWeek: [{10}] SyncTime: [{11}] SyncPeriod: [{12}] " +
                                 "LastSyncStateMessage: [{13}] LastSyncStatus: [{14}] Action: [{15}] SecureLayer: [{16}]",
                                 ID, Name, Hostname, Port, TimeOut, BaseDN, Enabled, NextSync, LastSync, ScheduledSyncType, SyncDaysOfWeek, SyncTime, SyncPeriod,
                                 LastSyncStateMessage, LastSyncStatus, Action, SecureLayer);
            }
        }
		
        /// <summary>
        /// Creates an unsaved source through DataPortal_Create, which supplies the new ID, then
        /// fills it from the arguments. Enabled starts true, LastSync null and the status None.
        /// Nothing reaches the database until Save runs DataPortal_Insert.
        /// </summary>
        public static SyncSource NewSyncSource(
                                                string name,
                                                string hostname,
                                                int port,
                                                SecureLayerType secureLayer,
                                                string username,
                                                string password,
                                                int timeout,
                                                string baseDN,
                                                DateTime nextsync,
                                                SyncScheduleType scheduledSyncType,
                                                SyncDaysOfWeekType syncDaysOfWeek,
                                                int syncTime,
                                                int syncPeriod,
                                                SourceActions action
                                                )
        {
            _log.DebugFormat("Central Server: NewSyncSource () Name: [{0}] Hostname: [{1}] Port: [{2}] TimeOut: [{3}] BaseDN: [{4}] " +
                             "NextSync: [{5}] ScheduledSyncType: [{6}] SyncDaysOfWeek: [{7}] SyncTime: [{8}] SyncPeriod: [{9}] Action: [{10}] SecureLayer: [{11}]",
                             name, hostname, port, timeout, baseDN, nextsync, scheduledSyncType, syncDaysOfWeek, syncTime, syncPeriod, action, secureLayer);

            // now create an object with our default values
            var source = DataPortal.Create<SyncSource>();
            // Makes Save choose DataPortal_Insert for this object.
            source.MarkNew();
            using (source.BypassPropertyChecks)
            {
                source.Name = name;
                source.Hostname = hostname;
                source.Port = port;
                source.SecureLayer = secureLayer;


                source.UserName = username;
                // Goes through the Password setter, so IsPasswordChanged becomes true.
                source.Password = password;
                source.TimeOut = timeout;
                source.BaseDN = baseDN;
                source.Enabled = true;

                source.NextSync = nextsync;
                source.LastSync = null;
                source.ScheduledSyncType = scheduledSyncType;
                source.SyncDaysOfWeek = syncDaysOfWeek;
                source.SyncTime = syncTime;
                source.SyncPeriod = syncPeriod;
                source.LastSyncStateMessage = null;
                source.LastSyncStatus = LastSyncStatusCode.None;
                source.Action = action;

            }
            return source;
        }

        #region Password
        [RunLocal]
        public static System.Security.SecureString GetPasswordByID(Guid id)
        {
            // Reads and decrypts the stored password for one source and returns it as a
            // SecureString. It builds a temporary object with the private constructor and calls
            // the DAL directly instead of going through the data portal; the object is neither
            // returned nor saved.
            _log.DebugFormat("Getting password for SyncSource ID [{0}] from the Central Server.", id);

            var dal = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();
            var synSource = new SyncSource();

            dal.GetByID(id,
                r =>
                {
                    synSource.InitializeFrom(r, includePassword: true);
                });

            // If no row was read or decryption failed, Password is still unset when it is
            // converted here.
            return StringHelpers.ConvertToSecureString(synSource.Password);
        }
        #endregion

        #endregion

        #region DataPortal methods

        [RunLocal]
        protected override void DataPortal_Create()
        {
            // RunLocal keeps creation in the caller's process. LoadProperty sets the ID without
            // rule checks or marking a change.
            LoadProperty(IDProp, Guid.NewGuid());	// always must create new ID
        }

        // called when object is retrieved from database
        private void DataPortal_Fetch(Criteria criteria)
        {
            // Reached from GetSourceByID. The DAL receives InitializeFrom as the callback for the
            // row; if it never calls it, the object stays uninitialized and GetSourceByID returns
            // null.
            _log.DebugFormat("Fetching SynSource with ID [{0}] from the Central Server.", criteria.ID);

            var dal = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();
            dal.GetByID(criteria.ID, InitializeFrom);
        }
		
        // called when you call Save() for a new object; adds it in database
        protected override void DataPortal_Insert()
        {
            // Both credentials are encrypted to bytes before they reach the DAL. Enums are sent as
            // their int values.
            _log.DebugFormat("Inserting SynSource with ID [{0}] to the Central Server.", ID);

            var dal = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();

            var operationSucceeded = dal.Create(
                        ID,
                        Name,
                        Hostname,
                        Port,
                        (int)SecureLayer,
                        StringHelpers.EncryptToBytes(UserName),
                        StringHelpers.EncryptToBytes(Password),
                        TimeOut,
                        BaseDN,
                        NextSync,
                        (int)ScheduledSyncType,
                        (int)SyncDaysOfWeek,
                        SyncTime,
                        SyncPeriod,
                        (int)Action);

            LogDalResult("Inserting new", ID, operationSucceeded);
        }

        // called when you call Save() for an existing object; update it in database
        protected override void DataPortal_Update()
        {
            // Sends the editable settings. NextSync, Action and the last-sync status are not part
            // of this call; they change only through the commands below.
            _log.DebugFormat("Updating SynSource with ID [{0}] to the Central Server.", ID);

            var dal = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();

            // The password is re-encrypted only if its setter ran after loading. Otherwise null is
            // sent, because a normal fetch never read the password and the in-memory value is
            // unset. Success means at least one row was updated.
            var updatedRows = dal.Update(
                        ID,
                        Name,
                        Hostname,
                        Port,
                        (int)SecureLayer,
                        StringHelpers.EncryptToBytes(UserName),
                        IsPasswordChanged ? StringHelpers.EncryptToBytes(Password) : null,
                        TimeOut,
                        BaseDN,
                        Enabled,
                        SyncPeriod,
                        (int)ScheduledSyncType,
                        (int)SyncDaysOfWeek,
                        SyncTime);

            LogDalResult("Updating", ID, updatedRows > 0);
        }

        // called when you call Delete() for an existing object; removes it in database
        private void DataPortal_Delete(Criteria criteria)
        {
            // Runs for DeleteSyncSourceByID and removes dependents first. Each licensed user of
            // the source loses it, then every sync group of the source is deleted, and the source
            // row goes last. A failure for one user or group is logged and the loop goes on, so
            // the row is deleted even if some cleanup failed.
            _log.DebugFormat("Deleting SynSource with ID [{0}] to the Central Server.", criteria.ID);

            // remove sync source from users
            var dalSyncSource = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();
            var users = LicensedUserList.GetLicensedUsersBySourceID(criteria.ID);
#region remove sync source and related data from licensed users
            foreach (var user in users)
            {
                try
                {
                    // The user is marked as deleted only when the removal reports
                    // AllSourcesDeleted.
                    if (LicensedUser.RemoveSyncSource(user.UserId, criteria.ID) == LicensedUser.RemoveSyncSourceStatus.AllSourcesDeleted)
                    {
                        LicensedUser.MarkAsDeleted(user.UserId, user.LoginName);
                    }
                }
                catch (Exception ex)
                {
                    string message = String.Format("Error while removing syncSource from user ID {0} during deleting SyncSource ID {1}, Exception:{2}",
                        user.UserId, criteria.ID, ex.Message);
                    _log.WarnFormat(message);
                    EventLogger.Instance.LogWarning(message, EventLogger.EventId.DalMessage);
                }
            }
#endregion

#region remove sync source and related data from sync computer groups
            // Each group found for the source is deleted outright through
            // SyncGroup.DeleteSyncGroupById.
            var groups = SyncGroupList.GetSyncGroupsBySourceId(criteria.ID);
            foreach (var group in groups)
            {
                try
                {
                    SyncGroup.DeleteSyncGroupById(group.ID);
                }
                catch (Exception ex)
                {
                    // A group failure goes only to the local log, not to the event log as user
                    // failures do.
                    string message = String.Format("Error while removing syncSource ID {0} during deleting SyncSource, Exception:{1}",
                        group.ID, ex.Message);
                    _log.WarnFormat(message);
                }
            }
#endregion


            // Zero affected rows counts as failure and is logged, but it does not throw.
            var operationSucceeded = dalSyncSource.Delete(criteria.ID) > 0;
            LogDalResult("Deleting", criteria.ID, operationSucceeded);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Sends the ID through the data portal to DataPortal_Delete without loading the object
        /// first.
        /// </summary>
        public static void DeleteSyncSourceByID(Guid id)
        {
            _log.DebugFormat("Deleting SynSource with ID [{0}] to the Central Server.", id);

            DataPortal.Delete<SyncSource>(new Criteria(id));
        }
        #endregion

        /// <summary>
        /// Success is written to the info log only. Failure goes to the warning log and the event
        /// log. Neither case throws, so Save and Delete callers are not told about a zero-row
        /// result.
        /// </summary>
        private void LogDalResult(string operationName, Guid id, bool operationSucceeded)
        {
            if (operationSucceeded)
            {
                var message = string.Format("{0} SyncSource with ID [{1}] to database has been successfull.", operationName, id);
                _log.Info(message);
            }
            else
            {
                var message = string.Format("Error {0} SyncSource [{1}] to database.", operationName, id);
                _log.WarnFormat(message);
                EventLogger.Instance.LogWarning(message, EventLogger.EventId.DalMessage);
            }
        }

        #region Commands
        /// <summary>
        /// Runs the DAL's AddAction for one source inside a data-portal command. _rowsUpdated is
        /// filled where the command executes and comes back inside the returned command object,
        /// which is how the static AddAction reads the result.
        /// </summary>
        [Serializable]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        private sealed class AddActionCommand : SecuredCommandBase<AddActionCommand>
        {
            private readonly Guid _sourceId;
            private readonly SourceActions _action;
            private int _rowsUpdated;

            public static bool AddAction(Guid sourceId, SourceActions action)
            {
                AddActionCommand response = DataPortal.Execute(new AddActionCommand(sourceId, action));
                // Zero rows means no source matched the ID.
                return response._rowsUpdated != 0;
            }

            private AddActionCommand(Guid sourceId, SourceActions action)
            {
                _sourceId = sourceId;
                _action = action;
            }

            protected override void DataPortal_Execute()
            {
                _log.DebugFormat("Executing AddActionCommand for source ID [{0}] adding flag [{1}] in table: [{2}]", _sourceId, _action, TableName);
                try
                {
                    var dal = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();

                    // Convert.ToInt32 gives the numeric flag value, e.g. MarkForDelete gives 4.
                    _rowsUpdated = dal.AddAction(_sourceId, System.Convert.ToInt32(_action));
                    if (_rowsUpdated != 0)
                    {
                        // The scheduler is told only when a row changed; a failed notification is
                        // only logged inside SetSyncSchedulerEvent.
                        SyncSourceCommandsHelpers.SetSyncSchedulerEvent();
                        var message = String.Format("Action [{0}] for source ID [{1}] was added.", _action, _sourceId);
                        _log.Debug(message);
                    }
                    else
                    {
                        string message = String.Format("Adding action [{0}] for SyncSource with ID [{1}] failed - source not found.", _action, _sourceId);
                        _log.ErrorFormat(message);
                        EventLogger.Instance.LogWarning(message, EventLogger.EventId.DalMessage);

                    }
                }
                catch (Exception ex)
                {
                    var message = string.Format("Error setting action [{0}] for source with ID [{1}].", _action, _sourceId);
                    // WrapException always throws, so the caller of AddAction gets an
                    // ApplicationException here rather than false.
                    SyncSourceCommandsHelpers.WrapException(ex, message);
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Asks the executive service, through ExecutiveClientProxy, to stop synchronizing one
        /// source. It returns nothing, and any error reaches the caller as an ApplicationException
        /// from WrapException.
        /// </summary>
        [Serializable]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        private sealed class StopSynchronizationCommand : SecuredCommandBase<StopSynchronizationCommand>
        {
            private readonly Guid _sourceId;

            public static void StopSynchronization(Guid sourceId)
            {
                DataPortal.Execute(new StopSynchronizationCommand(sourceId));
            }

            private StopSynchronizationCommand(Guid sourceId)
            {
                _sourceId = sourceId;
            }

            protected override void DataPortal_Execute()
            {
                _log.DebugFormat("Executing StopSynchronizationCommand for source ID [{0}]", _sourceId);
                try
                {
                    ExecutiveClientProxy client = new ExecutiveClientProxy();
                    client.StopSynchronization(_sourceId);
                }
                catch (Exception ex)
                {
                    var message = string.Format("Error calling StopSynchronization for source with ID [{0}].", _sourceId);
                    SyncSourceCommandsHelpers.WrapException(ex, message);
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Works like AddActionCommand but calls the DAL's RemoveAction, and it does not notify the
        /// scheduler on success.
        /// </summary>
        [Serializable]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        private sealed class RemoveActionCommand : SecuredCommandBase<RemoveActionCommand>
        {
            private readonly Guid _sourceId;
            private readonly SourceActions _action;
            private int _rowsUpdated;

            public static bool RemoveAction(Guid sourceId, SourceActions action)
            {
                RemoveActionCommand response = DataPortal.Execute(new RemoveActionCommand(sourceId, action));
                return response._rowsUpdated != 0;
            }

            private RemoveActionCommand(Guid sourceId, SourceActions action)
            {
                _sourceId = sourceId;
                _action = action;
            }

            protected override void DataPortal_Execute()
            {
                _log.DebugFormat("Executing RemoveActionCommand for source ID [{0}] removing flag [{1}] in table: [{2}]", _sourceId, _action, TableName);
                try
                {
                    var dal = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();

                    _rowsUpdated = dal.RemoveAction(_sourceId, System.Convert.ToInt32(_action));
                    if (_rowsUpdated != 0)
                    {
                        var message = String.Format("Action [{0}] for source ID [{1}] was removed.", _action, _sourceId);
                        _log.Debug(message);
                    }
                    else
                    {
                        var message = String.Format("Removing action [{0}] for SyncSource with ID [{1}] failed - source not found.", _action, _sourceId);
                        _log.ErrorFormat(message);
                        EventLogger.Instance.LogWarning(message, EventLogger.EventId.DalMessage);
                    }
                }
                catch (Exception ex)
                {
                    var message = string.Format("Error removing action [{0}] for source with ID [{1}].", _action, _sourceId);
                    SyncSourceCommandsHelpers.WrapException(ex, message);
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Stores a new NextSync for one source and, as AddActionCommand does, notifies the
        /// scheduler when a row changed.
        /// </summary>
        [Serializable]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        private sealed class SetNextSyncCommand : SecuredCommandBase<SetNextSyncCommand>
        {
            private readonly Guid _sourceId;
            private readonly DateTime _nextSync;
            private int _rowsUpdated;

            public static bool SetNextSync(Guid sourceId, DateTime nextSync)
            {
                SetNextSyncCommand response = DataPortal.Execute(new SetNextSyncCommand(sourceId, nextSync));
                return response._rowsUpdated != 0;
            }

            private SetNextSyncCommand(Guid sourceId, DateTime nextSync)
            {
                _sourceId = sourceId;
                _nextSync = nextSync;
            }

            protected override void DataPortal_Execute()
            {
                _log.DebugFormat("Executing SetNextSyncCommand for source ID [{0}] setting time [{1}] in table: [{2}]", _sourceId, _nextSync, TableName);
                try
                {
                    var dal = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();

                    _rowsUpdated = dal.SetNextSync(_sourceId, _nextSync);
                    if (_rowsUpdated != 0)
                    {
                        SyncSourceCommandsHelpers.SetSyncSchedulerEvent();
                        var message = String.Format("NextSync for source ID [{0}] was set to [{1}].", _sourceId, _nextSync);
                        _log.Debug(message);
                    }
                    else
                    {
                        var message = String.Format("Setting NextSync to [{0}] for SyncSource with ID [{1}] failed - source not found.", _nextSync, _sourceId);
                        _log.ErrorFormat(message);
                        EventLogger.Instance.LogWarning(message, EventLogger.EventId.DalMessage);

                    }
                }
                catch (Exception ex)
                {
                    var message = string.Format("Error setting next synchronization time [{0}] for source with ID [{1}].", _nextSync, _sourceId);
                    SyncSourceCommandsHelpers.WrapException(ex, message);
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Writes the status code as an int together with its message; it sends no scheduler
        /// notification.
        /// </summary>
        [Serializable]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        private sealed class SetLastSyncStatusCommand : SecuredCommandBase<SetLastSyncStatusCommand>
        {
            private readonly Guid _sourceId;
            private readonly LastSyncStatusCode _lastSyncStatusCode;
            private readonly string _lastSyncStatusMessage;
            private int _rowsUpdated;

            public static bool SetLastSyncStatus(Guid sourceId, LastSyncStatusCode lastSyncStatusCode, string lastSyncStatusMessage)
            {
                SetLastSyncStatusCommand response = DataPortal.Execute(new SetLastSyncStatusCommand(sourceId, lastSyncStatusCode, lastSyncStatusMessage));
                return response._rowsUpdated != 0;
            }

            private SetLastSyncStatusCommand(Guid sourceId, LastSyncStatusCode lastSyncStatusCode, string lastSyncStatusMessage)
            {
                _sourceId = sourceId;
                _lastSyncStatusCode = lastSyncStatusCode;
                _lastSyncStatusMessage = lastSyncStatusMessage;
            }

            protected override void DataPortal_Execute()
            {
                _log.DebugFormat("Executing SetLastSyncStatusCommand for source ID [{0}] setting last sync status code [{1}] and last status message [{2}] in table: [{3}]",
                    _sourceId, _lastSyncStatusCode, _lastSyncStatusMessage, TableName);
                try
                {
                    var dal = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();

                    _rowsUpdated = dal.SetLastSyncStatus(_sourceId, System.Convert.ToInt32(_lastSyncStatusCode), _lastSyncStatusMessage);
                    if (_rowsUpdated != 0)
                    {
                        var message = String.Format("Last sync status code [{0}] and message [{1}] was set for source ID [{2}].", _lastSyncStatusCode, _lastSyncStatusMessage, _sourceId);
                        _log.Debug(message);
                    }
                    else
                    {
                        var message = String.Format("Setting last sync status code [{0}] and message [{1}] for SyncSource with ID [{2}] failed - source not found.",
                            _lastSyncStatusCode, _lastSyncStatusMessage, _sourceId);
                        _log.ErrorFormat(message);
                        EventLogger.Instance.LogWarning(message, EventLogger.EventId.DalMessage);

                    }
                }
                catch (Exception ex)
                {
                    var message = string.Format("Error setting last sync status code [{0}] and message [{1}] for source with ID [{2}].",
                        _lastSyncStatusCode, _lastSyncStatusMessage, _sourceId);
                    SyncSourceCommandsHelpers.WrapException(ex, message);
                }
            }
        }
        #endregion

        #region Helpers methods
        /// <summary>
        /// Shared by the nested command classes.
        /// </summary>
        private static class SyncSourceCommandsHelpers
        {
            /// <summary>
            /// Adds the exception's message, and its inner exception's message if any, to
            /// messageFail and writes the result to the error log and the event log. It then throws
            /// an ApplicationException whose text is messageFail and whose inner exception is the
            /// result of Database.TransformException, so it never returns normally.
            /// </summary>
            public static void WrapException(Exception exception, string messageFail)
            {
                var exceptionMessage = $"{messageFail} Exception: {exception.Message}";
                if (exception.InnerException != null)
                {
                    exceptionMessage += $" Inner Exception: {exception.InnerException.Message}";
                }

                _log.Error(exceptionMessage);
                EventLogger.Instance.LogWarning(exceptionMessage, EventLogger.EventId.DalMessage);

                exception = Database.TransformException(exception);
                throw new ApplicationException(messageFail, exception);
            }

            /// <summary>
            /// Notifies the scheduler through ExecutiveClientProxy. Failures are only logged as
            /// warnings, so a database change that already succeeded is still reported as a
            /// success.
            /// </summary>
            public static void SetSyncSchedulerEvent()
            {
                try
                {
                    ExecutiveClientProxy client = new ExecutiveClientProxy();
                    client.SetSyncSchedulerEvent();
                }
                catch (Exception ex)
                {
                    _log.WarnFormat("Error while setting notification event in SyncScheduler. Exception: " + ex.Message);
                }
            }
        }
        #endregion

        #region Criteria
        /// <summary>
        /// Criteria class.
        /// </summary>
        [Serializable]
        public class Criteria
        {
            #region Properties and Enums

            /// <summary>
            /// Gets the ID.
            /// </summary>
            /// <value>The ID.</value>
            public Guid ID { get; private set; }
            #endregion
            #region Constructors
            /// <summary>
            /// Initializes a new instance of the <see cref="Criteria"/> class.
            /// </summary>
            /// <param name="id">The id.</param>
            public Criteria(Guid id)
            {
                ID = id;
            }
            #endregion
        }
        #endregion

        #region FACTORY METHODS
        /// <summary>
        /// Public entry to AddActionCommand; it returns true when a source row was updated.
        /// </summary>
        public static bool AddAction(Guid sourceId, SourceActions sourceAction)
        {
            _log.DebugFormat("Central Server: AddAction() sourceId [{0}], action [{1}]", sourceId, sourceAction);
            return AddActionCommand.AddAction(sourceId, sourceAction);
        }

        /// <summary>
        /// Clears both pending flags first, then asks the executive service to stop. An error while
        /// clearing is logged and does not block the stop request. An error from the stop request
        /// propagates as an ApplicationException.
        /// </summary>
        public static void StopSynchronization(Guid sourceId)
        {
            _log.DebugFormat("Central Server: StopSynchronization() sourceId [{0}]", sourceId);
            try
            {
                // Both flags, together value 5, are removed in one call. A false result, meaning
                // no such source, is ignored.
                RemoveAction(sourceId, SourceActions.MarkForManualSync | SourceActions.MarkForDelete);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Central Server: StopSynchronization() - Exception happened while trying execute " +
                                 "RemoveAction({0},SourceActions.MarkForDelete). {1}, stack trace: {2}", sourceId, ex.Message, ex.StackTrace);
            }
            StopSynchronizationCommand.StopSynchronization(sourceId);
        }

        /// <summary>
        /// Public entry to RemoveActionCommand; it returns true when a row was updated.
        /// </summary>
        public static bool RemoveAction(Guid sourceId, SourceActions sourceAction)
        {
            _log.DebugFormat("Central Server: RemoveAction() sourceId [{0}], action [{1}]", sourceId, sourceAction);
            var result = RemoveActionCommand.RemoveAction(sourceId, sourceAction);
            return result;
        }

        /// <summary>
        /// Public entry to SetNextSyncCommand; it returns true when a row was updated.
        /// </summary>
        public static bool SetNextSync(Guid sourceId, DateTime nextSync)
        {
            _log.DebugFormat("Central Server: SetNextSync() sourceId [{0}], nextSync [{1}]", sourceId, nextSync);
            return SetNextSyncCommand.SetNextSync(sourceId, nextSync);
        }

        /// <summary>
        /// Public entry to SetLastSyncStatusCommand; it returns true when a row was updated.
        /// </summary>
        public static bool SetLastSyncStatus(Guid sourceId, LastSyncStatusCode lastSyncStatusCode, string lastSyncStatusMessage)
        {
            _log.DebugFormat("Central Server: SetLastSyncStatus() sourceId [{0}], lastSyncStatusCode [{1}], lastSyncStatusMessage [{2}]",
                             sourceId, lastSyncStatusCode, lastSyncStatusMessage);
            var result = SetLastSyncStatusCommand.SetLastSyncStatus(sourceId, lastSyncStatusCode, lastSyncStatusMessage);
            return result;
        }
        #endregion

        /// <summary>
        /// Counts days from current to the next planned day, from 1 to 7 and never 0. 7 - current +
        /// planned lies between 1 and 13, and values above 7 are reduced by % 7. Wednesday (3) to
        /// Friday (5) gives 9, reduced to 2. Friday (5) to Monday (1) gives 3. The same day gives
        /// 7, a week later.
        /// </summary>
        private static int DaysToAdd(DayOfWeek current, DayOfWeek planned)
        {
            int res = 7 - (int)current + (int)planned;
            return res <= 7 ? res : ((res % 7));
        }

        /// <summary>
        /// With a midnight date the result is midnight of the planned day.
        /// </summary>
        private static DateTime GetNextDateForDay(DateTime date, DayOfWeek plannedDay)
        {
            return date.AddDays(DaysToAdd(date.DayOfWeek, plannedDay));
        }

        /// <summary>
        /// Maps a single-day flag to DayOfWeek. A combined mask or None matches no case and falls
        /// back to Sunday; PlanNextSyncDateTime passes only single flags.
        /// </summary>
        private static System.DayOfWeek GetDayOfWeek(SyncDaysOfWeekType day)
        {
            switch (day)
            {
                case SyncDaysOfWeekType.Sunday: return DayOfWeek.Sunday;
                case SyncDaysOfWeekType.Monday: return DayOfWeek.Monday;
                case SyncDaysOfWeekType.Tuesday: return DayOfWeek.Tuesday;
                case SyncDaysOfWeekType.Wednesday: return DayOfWeek.Wednesday;
                case SyncDaysOfWeekType.Thursday: return DayOfWeek.Thursday;
                case SyncDaysOfWeekType.Friday: return DayOfWeek.Friday;
                case SyncDaysOfWeekType.Saturday: return DayOfWeek.Saturday;
                default: return DayOfWeek.Sunday;
            }
        }

        /// <summary>
        /// Returns the next run time for a source, or CommonConstants.SqlCe_DateTimeMax when
        /// nothing is to be planned. NotSynchronize, and a Relative schedule with no positive
        /// period, give the max value. A Relative schedule otherwise gives now plus SyncPeriod
        /// hours. A days-of-week schedule gives the next selected day at SyncTime minutes past
        /// midnight.
        /// </summary>
        public static DateTime PlanNextSyncDateTime(ISyncSource source, DateTime currentDateTimeUtc)
        {
            _log.InfoFormat("PlanNextSyncDateTime - started for source id [{0}].", source.ID);
            if (source.ScheduledSyncType == SyncScheduleType.NotSynchronize)
            {
                _log.Debug("ScheduledSyncType is set to NotSynchronize. Returning DateTime.MaxValue");
                return CommonConstants.SqlCe_DateTimeMax;
            }

            if (source.ScheduledSyncType == SyncScheduleType.Relative)
            {
                if (source.SyncPeriod <= 0)
                {
                    _log.Debug("SyncPeriod is less or equal 0. Returning DateTime.MaxValue");
                    return CommonConstants.SqlCe_DateTimeMax;
                }
                // Guards the addition below: if the period in hours would reach SqlCe_DateTimeMax
                // from the current time, the max value is returned instead.
                if (source.SyncPeriod >= (int)TimeSpan.MaxValue.TotalHours || source.SyncPeriod >= (int)(CommonConstants.SqlCe_DateTimeMax - currentDateTimeUtc).TotalHours)
                {
                    _log.Debug("SyncPeriod is greater than difference between current date and DateTime.MaxValue. Returning DateTime.MaxValue");
                    return CommonConstants.SqlCe_DateTimeMax;
                }
                // E.g. SyncPeriod 6 at 10:00 gives 16:00 the same day.
                return currentDateTimeUtc + TimeSpan.FromHours(source.SyncPeriod);
            }

            // Enum.GetValues lists the values in increasing order, so days come Sunday to
            // Saturday. HasFlag keeps those set in the mask, and None is dropped because
            // HasFlag(None) is true for any mask.
            var days = from Enum value in Enum.GetValues(source.SyncDaysOfWeek.GetType())
                       where source.SyncDaysOfWeek.HasFlag(value) && (SyncDaysOfWeekType)value != SyncDaysOfWeekType.None
                       select value;

            // An empty mask, for instance None read from a DBNull column, leaves nothing to plan.
            if (days.Count() == 0)
            {
                _log.Debug("There are no days as planned for synchronization. Returning DateTime.MaxValue");
                return CommonConstants.SqlCe_DateTimeMax;
            }

            // The first selected day later in the week than today wins. For Monday | Thursday on a
            // Tuesday with SyncTime 90: Monday (1) is not after Tuesday (2), Thursday (4) is, and
            // DaysToAdd gives 9 reduced to 2, so the result is Thursday 01:30.
            foreach (SyncDaysOfWeekType day in days)
            {

                // Compares DayOfWeek numbers, so a selected day equal to today does not match
                // here.
                if (GetDayOfWeek(day) > currentDateTimeUtc.DayOfWeek)
                {
                    var res = GetNextDateForDay(currentDateTimeUtc.Date, GetDayOfWeek(day)) + TimeSpan.FromMinutes(source.SyncTime);
                    return res;
                }
            }
            // No selected day falls later this week, so the earliest selected day is used next
            // week. With the same mask on a Friday, Monday gives DaysToAdd(5, 1) = 3, so Monday
            // 01:30. If today is the only selected day, DaysToAdd gives 7 and the run lands a week
            // later.
            return GetNextDateForDay(currentDateTimeUtc.Date, GetDayOfWeek((SyncDaysOfWeekType)days.First())) + TimeSpan.FromMinutes(source.SyncTime);
        }


    }
}
