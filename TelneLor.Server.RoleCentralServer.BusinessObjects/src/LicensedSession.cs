using System;
using System.Data;
using Csla;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.DataAccessLayer.LicensedSession;
using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
	[Serializable]
    [LicenseCheck("DRSC", false, false, false, needsDatabaseAccess: false)]
    [LicenseCheck("DMRCC", false, false, false, false)]
    public sealed partial class LicensedSession : BusinessBase<LicensedSession>, ILicensedSession
    {
        #region Factory methods

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensedSession"/> class with a new ticket.
        /// </summary>
        private LicensedSession()
        {
            // A fresh session gets a new random ticket; fetched sessions take their ticket from
            // the record instead.
            LoadProperty(TicketProp, Guid.NewGuid());
            LoadProperty(CreationTimeProp, DateTime.UtcNow);
            // Creation and refresh start equal, both in UTC, so a new session counts as just
            // refreshed.
            LoadProperty(LastRefreshProp, DateTime.UtcNow);

            // Reading through the public getters runs CSLA property checks; the bypass scope lets
            // the log read them without those restrictions.
            using (BypassPropertyChecks)
            {
                log.DebugFormat("Session() Ticket: [{0}] CreationTime: [{1}] LastRefresh: [{2}]",
                                Ticket,
                                CreationTime,
                                LastRefresh);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensedSession"/> class from a data record.
        /// </summary>
        /// <param name="safeReader">
        /// Reference to the Datareader object that should point to single record.
        /// </param>
        internal LicensedSession(IDataReader safeReader)
        {
            // The reader must already sit on one record; this constructor does not advance it.
            InitializeFrom(safeReader);

            using (BypassPropertyChecks)
            {
                log.DebugFormat("Session() Ticket: [{0}] "
                                + "User: [{1}] "
                                + "ComputerName: [{2}] "
                                + "CreationTime: [{3}] "
                                + "LastRefresh: [{4}] "
                                + "ConsoleType: [{5}]",
                                Ticket,
                                UserId,
                                ComputerName,
                                CreationTime,
                                LastRefresh,
                                ConsoleType);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensedSession"/> class for the given console.
        /// </summary>
        private LicensedSession(EConsoleType consoleType, Guid userId, string computerName, byte[] computerId)
            : this()
        {
            // LoadProperty sets values without marking the object dirty or running rules, so the
            // caller's data is taken as is.
            LoadProperty(UserIdProp, userId);
            LoadProperty(ComputerNameProp, computerName);
            LoadProperty(ComputerIdProp, computerId);
            LoadProperty(ConsoleTypeProp, consoleType);

            using (BypassPropertyChecks)
            {
                log.DebugFormat("Session() Ticket: [{0}] "
                                + "User: [{1}] "
                                + "ComputerName: [{2}] "
                                + "CreationTime: [{3}] "
                                + "LastRefresh: [{4}] "
                                + "ConsoleType: [{5}]",
                                Ticket,
                                UserId,
                                ComputerName,
                                CreationTime,
                                LastRefresh,
                                ConsoleType);
            }
        }

        /// <summary>
        /// Creates a new <see cref="LicensedSession"/>.
        /// </summary>
        public static LicensedSession CreateLicensedSession(EConsoleType consoleType, Guid userId, string computerName, byte[] computerId)
        {
            // The session exists only in memory until Save inserts it through DataPortal_Insert.
            return new LicensedSession(consoleType, userId, computerName, computerId);
        }

        /// <summary>
        /// Gets the <see cref="LicensedSession"/> with the given ticket.
        /// </summary>
        /// <returns>The session, or null when no session has the ticket.</returns>
        public static LicensedSession GetLicensedSession(Guid ticket)
        {
            // Fetch always yields an object; a ticket with no record leaves Ticket at Guid.Empty,
            // set in DataPortal_Fetch.
            LicensedSession session = DataPortal.Fetch<LicensedSession>(new Criteria(ticket));
            // Guid.Empty marks "not found", so a stored row whose ticket is Guid.Empty would also
            // come back as null.
            if (session.Ticket != Guid.Empty)
            {
                return session;
            }

            return null;
        }

        /// <summary>
        /// Removes this session from the Central Server.
        /// </summary>
        public void ReleaseLicensedSession()
        {
            // Deletes by ticket only; this instance keeps its values and is not marked deleted.
            DataPortal.Delete<LicensedSession>(new Criteria(Ticket));
        }

        /// <summary>
        /// Updates the last refresh time of this session and saves it.
        /// </summary>
        public LicensedSession RefreshLicensedSession()
        {
            // Forcing the dirty flag makes Save run an update even though LoadProperty below does
            // not mark the object dirty.
            MarkDirty(true);
            // Only LastRefresh changes; every other column is written back with its loaded value.
            LoadProperty(LastRefreshProp, DateTime.UtcNow);
            // CSLA Save returns a new instance; callers must use the returned object, not this
            // one.
            return Save();
        }
        #endregion

        #region DAL adapters

        /// <summary>
        /// Initializes the properties of the <see cref="LicensedSession"/> from a data record.
        /// </summary>         
        /// <param name="reader">
        /// Reference to the Datareader object that should point to single record.
        /// Used to initialize only properties of the <see cref="LicensedSession"/>.
        /// </param>
        private void InitializeFrom(IDataReader reader)
        {
            // Each column is read by name, so the result set must contain all of these columns and
            // none may be null except ComputerId.
            LoadProperty(TicketProp, reader.GetGuid(reader.GetOrdinal("Ticket")));
            LoadProperty(ComputerNameProp, reader.GetString(reader.GetOrdinal("ComputerName")));
            LoadProperty(UserIdProp, reader.GetGuid(reader.GetOrdinal("UserId")));
            LoadProperty(CreationTimeProp, reader.GetDateTime(reader.GetOrdinal("CreationTime")));
            LoadProperty(LastRefreshProp, reader.GetDateTime(reader.GetOrdinal("LastRefresh")));
            // The stored integer maps to EConsoleType by position: 0 MRC, 1 DRS, 2 MobileGateway.
            LoadProperty(ConsoleTypeProp, (EConsoleType)reader.GetInt32(reader.GetOrdinal("ConsoleType")));
            // ComputerId may be missing; DBNull becomes a null array rather than failing the cast.
            object computerId = reader["ComputerId"];
            LoadProperty(ComputerIdProp, (computerId == DBNull.Value) ? null : (byte[])computerId);

            using (BypassPropertyChecks)
            // we have set robust scope here intentionaly because we should bypass any restrictions on property accessors.
            {
                log.DebugFormat("InitializeFrom() Ticket: [{0}] "
                                + "ComputerName: [{1}] "
                                + "UserId: [{2}] "
                                + "CreationTime: [{3}] "
                                + "LastRefresh: [{4}] "
                                + "ConsoleType: [{5}]",
                                Ticket,
                                ComputerName,
                                UserId,
                                CreationTime,
                                LastRefresh,
                                ConsoleType);
            }
        }

        /// <summary>
        /// Insert  new session to DB
        /// </summary>
        protected override void DataPortal_Insert()
        {
            using (BypassPropertyChecks)
            {
                log.DebugFormat("Inserting session with Ticket [{0}] to the Central Server.", this.Ticket);

                ILicensedSessionDAL dal = ServiceProvider.GetOrRegisterObject<ILicensedSessionDAL, LicensedSessionDAL>();
                // Console type is stored as its integer value, matching the cast used when reading
                // it back.
                dal.Insert(this.Ticket, (int)this.ConsoleType, this.UserId, this.ComputerName, this.ComputerId, this.CreationTime, this.LastRefresh);
            }
        }

        /// <summary>
        /// update session on DB
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (BypassPropertyChecks)
            {
                log.DebugFormat("Updating session with Ticket [{0}] to the Central Server.", this.Ticket);

                ILicensedSessionDAL dal = ServiceProvider.GetOrRegisterObject<ILicensedSessionDAL, LicensedSessionDAL>();
                // The update writes every field, including CreationTime, from this instance keyed
                // by Ticket.
                dal.Update(this.Ticket, (int)this.ConsoleType, this.UserId, this.ComputerName, this.ComputerId, this.CreationTime, this.LastRefresh);
            }
        }

        /// <summary>
        /// Fetch session from DB
        /// </summary>
        /// <param name="criteria">
        /// Specifies <see cref="LicensedSession"/> as reflection item
        /// </param>
        private void DataPortal_Fetch(Criteria criteria)
        {
            log.DebugFormat("Fetching session with Ticket [{0}] from the Central Server.", criteria.Ticket);

            // Cleared first so the ticket stays Guid.Empty when the DAL calls back with no record;
            // GetLicensedSession relies on this.
            LoadProperty(TicketProp, Guid.Empty);

            ILicensedSessionDAL dal = ServiceProvider.GetOrRegisterObject<ILicensedSessionDAL, LicensedSessionDAL>();
            // The DAL calls InitializeFrom for the matching record; with several records the last
            // one wins.
            dal.FetchByTicket(criteria.Ticket, InitializeFrom);
        }

        /// <summary>
        /// remove session from DB
        /// </summary>
        /// <param name="criteria">
        /// Specifies <see cref="LicensedSession"/> as reflection item
        /// </param>
        private void DataPortal_Delete(Criteria criteria)
        {
            log.DebugFormat("Deleting session with Ticket [{0}] from the Central Server.", criteria.Ticket);

            ILicensedSessionDAL dal = ServiceProvider.GetOrRegisterObject<ILicensedSessionDAL, LicensedSessionDAL>();
            dal.Delete(criteria.Ticket);
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Gets the <see cref="LicensedSession"/> unique ticket.
        /// </summary>
        public Guid Ticket
        {
            get { return GetProperty(TicketProp); }
        }

        /// <summary>
        /// Gets the <see cref="LicensedSession"/> console type.
        /// </summary>
        public EConsoleType ConsoleType
        {
            get { return GetProperty(ConsoleTypeProp); }
        }

        /// <summary>
        /// Gets the <see cref="LicensedSession"/> user primary key.
        /// </summary>
        public Guid UserId
        {
            get { return GetProperty(UserIdProp); }
        }

        /// <summary>
        /// Gets the <see cref="LicensedSession"/> console computer name.
        /// </summary>
        public string ComputerName
        {
            get { return GetProperty(ComputerNameProp); }
        }

        /// <summary>
        /// Gets the <see cref="LicensedSession"/> console computer identifier.
        /// </summary>
        public byte[] ComputerId
        {
            get { return GetProperty(ComputerIdProp); }
        }

        /// <summary>
        /// Gets the <see cref="LicensedSession"/> creation time.
        /// </summary>
        public DateTime CreationTime
        {
            get { return GetProperty(CreationTimeProp); }
        }

        /// <summary>
        /// Gets the <see cref="LicensedSession"/> last refresh time.
        /// </summary>
        public DateTime LastRefresh
        {
            get { return GetProperty(LastRefreshProp); }
        }
        #endregion

        /// <summary>
        /// A string containing the ticket for this session.  This is necessary for callbacks and drilling on this object.
        /// </summary>
        /// <returns>Returns a string containing the ticket guid.</returns>
        public override string ToString()
        {
            // Only the ticket is returned, so two objects with the same ticket print the same
            // text.
            return this.ReadProperty(TicketProp).ToString();
        }
    }

    /// <summary>
    /// Represents a single active session on the Central Server.
    /// </summary>
    public sealed partial class LicensedSession
    {
        #region Static Members
        /// <summary>
        /// Logger instance for <see cref="LicensedSession"/> type.
        /// </summary>
        [NonSerialized]
        static readonly ISWLogger log = new SWLogger();

        #region PROPERTY registration
        static readonly PropertyInfo<Guid> TicketProp = RegisterProperty<Guid>(c => c.Ticket);

        static readonly PropertyInfo<EConsoleType> ConsoleTypeProp = RegisterProperty<EConsoleType>(c => c.ConsoleType);

        static readonly PropertyInfo<Guid> UserIdProp = RegisterProperty<Guid>(c => c.UserId);

        static readonly PropertyInfo<string> ComputerNameProp = RegisterProperty<string>(c => c.ComputerName);

        static readonly PropertyInfo<byte[]> ComputerIdProp = RegisterProperty<byte[]>(c => c.ComputerId);

        /// <summary>
        /// Creation and refresh times default to DateTime.MinValue until loaded.
        /// </summary>
        static readonly PropertyInfo<DateTime> CreationTimeProp = RegisterProperty<DateTime>(c => c.CreationTime, "Creation Time", DateTime.MinValue);

        static readonly PropertyInfo<DateTime> LastRefreshProp = RegisterProperty<DateTime>(c => c.LastRefresh, "Last Refresh", DateTime.MinValue);
        #endregion

        #endregion

        #region TYPES

        /// <summary>
        /// Represents type of the console that is associated with the <see cref="LicensedSession"/>.
        /// </summary>
        public enum EConsoleType
        {
            /// <summary>
            /// Indicates the <see cref="LicensedSession"/> is issued to MRC Web console.
            /// </summary>
            MRC,

            /// <summary>
            /// Indicates the <see cref="LicensedSession"/> is issued to DRS console.
            /// </summary>
            DRS,

            /// <summary>
            /// Indicates the <see cref="LicensedSession"/> is issued to the Gateway.
            /// </summary>
            MobileGateway
        }

        /// <summary>
        /// Contains criteria object for selecting <see cref="LicensedSession"/> as reflection item
        /// </summary>
        [Serializable]
        private class Criteria
        {
            /// <summary>
            /// Gets the ticket
            /// </summary>
            public Guid Ticket { get; private set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Criteria"/> class.
            /// </summary>
            /// <param name="ticket">
            /// The ticket.
            /// </param>
            public Criteria(Guid ticket)
            {
                this.Ticket = ticket;
            }
        }

        #endregion
    }
}
