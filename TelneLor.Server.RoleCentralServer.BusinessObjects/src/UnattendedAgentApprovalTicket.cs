/*
 * Loads, creates and deletes approval tickets, each identified only by a Guid, through CSLA's data
 * portal. The static factory methods call DataPortal, which routes to the matching DataPortal_
 * method; those methods get the ticket data layer from the service provider and pass it the ID. A
 * fetched ticket is filled by a callback into InitializeFrom, and a flag set there tells a found
 * ticket from a missing one. Insert and delete results are logged but never thrown.
 */
using Csla;
using Csla.Data;
using Csla.Security;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using System;
using System.Runtime.CompilerServices;
using Action = System.Action;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [Serializable]
    public class UnattendedAgentApprovalTicket : BusinessBase<UnattendedAgentApprovalTicket>
    {
        /// <summary>
        /// Bypassing property checks lets ToString read ID even when the caller lacks read access,
        /// which would otherwise throw.
        /// </summary>
        public override string ToString()
        {
            using (BypassPropertyChecks)
            {
                return ID.ToString();
            }
        }

        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();

        private static readonly PropertyInfo<Guid> IDProp = RegisterProperty<Guid>(c => c.ID);
        /// <summary>
        /// Reads and writes throw when authorization denies access, rather than returning a default
        /// or ignoring the write.
        /// </summary>
        public Guid ID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(IDProp, NoAccessBehavior.ThrowException); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(IDProp, value, NoAccessBehavior.ThrowException); }
        }

        private UnattendedAgentApprovalTicket() { /* Require use of factory method */ }

        /// <summary>
        /// Builds a ticket from the current reader row, already marked as existing and unchanged.
        /// </summary>
        internal UnattendedAgentApprovalTicket(SafeDataReader dataReader)
        {
            InitializeFrom(dataReader);
        }

        /// <summary>
        /// Returns null rather than an empty ticket when no row matched the ID.
        /// </summary>
        public static UnattendedAgentApprovalTicket GetUnattendedAgentApprovalTickedById(Guid id)
        {
            var result = DataPortal.Fetch<UnattendedAgentApprovalTicket>(new Criteria(id));
            // Only InitializeFrom sets this flag, so it stays false if the data layer never ran
            // the callback for this ID.
            if (!result.IsInitializedFromReader)
            {
                _log.WarnFormat("UnattendedAgentApprovalTicked with ID [{0}] not found.", id);
                return null;
            }
            return result;
        }

        private bool IsInitializedFromReader { get; set; }

        /// <summary>
        /// Serves both the reader constructor and the fetch callback. Marking the ticket old and
        /// clean means a later Save is not treated as an insert of a new ticket.
        /// </summary>
        private void InitializeFrom(SafeDataReader safeReader)
        {
            MarkOld();
            MarkClean();
            // Writes the ID without authorization checks, which could otherwise throw while
            // loading.
            using (BypassPropertyChecks)
            {
                ID = safeReader.GetGuid("ID");
                IsInitializedFromReader = true;
                _log.DebugFormat("Central Server: InitializeFrom() UnattendedAgentApprovalTicked ID: [{0}]", ID);
            }
        }

        /// <summary>
        /// Create runs DataPortal_Create locally to assign a fresh Guid; MarkNew then makes a later
        /// Save go to DataPortal_Insert.
        /// </summary>
        public static UnattendedAgentApprovalTicket NewUnattendedAgentApprovalTicket()
        {
            _log.Trace("Central Server: UnattendedAgentApprovalTicked()");
            var ret = DataPortal.Create<UnattendedAgentApprovalTicket>();
            ret.MarkNew();
            return ret;
        }

        public static void DeleteUnattendedAgentApprovalTicketById(Guid id)
        {
            _log.DebugFormat("Deleting UnattendedAgentApprovalTicked with ID [{0}]", id);
            DataPortal.Delete<UnattendedAgentApprovalTicket>(new Criteria(id));
        }

        [RunLocal]
        protected override void DataPortal_Create()
        {
            // LoadProperty stores the new ID without running the authorization checks that the ID
            // setter would apply.
            LoadProperty(IDProp, System.Guid.NewGuid());
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            _log.DebugFormat("Fetching UnattendedAgentApprovalTicked with ID [{0}]", criteria.ID);
            var dataAccess = TelneLor.Server.Common.ServiceProvider.ServiceProvider.GetOrRegisterObject<RoleCentralServer.DataAccessLayer.IUnattendedAgentApprovalTicketDAL, RoleCentralServer.DataAccessLayer.UnattendedAgentApprovalTicketDAL>();
            // The data layer receives InitializeFrom as a callback, so the ticket is filled in
            // place rather than from a returned value.
            dataAccess.GetById(criteria.ID, InitializeFrom);
        }

        protected override void DataPortal_Insert()
        {
            _log.DebugFormat("Inserting UnattendedAgentApprovalTicked with ID [{0}]", ID);

            var dataAccess = TelneLor.Server.Common.ServiceProvider.ServiceProvider.GetOrRegisterObject<RoleCentralServer.DataAccessLayer.IUnattendedAgentApprovalTicketDAL, RoleCentralServer.DataAccessLayer.UnattendedAgentApprovalTicketDAL>();
            // A false result is only logged below, so Save still completes for the caller.
            var operationSuccessful = dataAccess.Create(ID);
            LogDalResult("Inserting new", ID, operationSuccessful);
        }

        private void DataPortal_Delete(Criteria criteria)
        {
            _log.DebugFormat("Deleting UnattendedAgentApprovalTicked with ID [{0}]", criteria.ID);

            var dataAccess = TelneLor.Server.Common.ServiceProvider.ServiceProvider.GetOrRegisterObject<RoleCentralServer.DataAccessLayer.IUnattendedAgentApprovalTicketDAL, RoleCentralServer.DataAccessLayer.UnattendedAgentApprovalTicketDAL>();
            var operationSucceeded = dataAccess.Delete(criteria.ID);
            LogDalResult("Deleting", criteria.ID, operationSucceeded);
        }

        /// <summary>
        /// The operation name starts the message, so "Inserting new" gives "Inserting new
        /// UnattendedAgentApprovalTicked with ID [...] to database has been successfull." A failure
        /// also goes to the event log under the ticket save-error ID, for both inserts and deletes.
        /// </summary>
        private void LogDalResult(string operationName, Guid id, bool operationSucceeded)
        {
            if (operationSucceeded)
            {
                var message = string.Format("{0} UnattendedAgentApprovalTicked with ID [{1}] to database has been successfull.", operationName, id);
                _log.Debug(message);
            }
            else
            {
                var error = string.Format("Error {0} UnattendedAgentApprovalTicked [{1}] to database.", operationName, id);
                _log.WarnFormat(error);

                TelneLor.Server.Common.EventLogger.EventLogger.Instance.LogWarning(error, TelneLor.Server.Common.EventLogger.EventLogger.EventId.UnattendedAgentApprovalTicketSaveError);
            }
        }

        #region Criteria

        /// <summary>
        /// Serializable so it can travel through the data portal to the Fetch and Delete methods.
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

        #endregion//Criteria
    }
}
