using System;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// SyncGroupList (read only list).
    /// </summary>
    [Serializable]
    [LicenseCheck("DMRCC", false, false, false, false, false)]
    [LicenseCheck("DRSC", false, false, false, false, false)]
    public sealed class SyncGroupList : Csla.ReadOnlyListBase<SyncGroupList, SyncGroup>
    {
        #region Static methods

        [NonSerialized]
        private static readonly ISWLogger Log = new TelneLor.Server.Common.SWLogger();

        /// <summary>
        /// Returns collection of sync groups that belong to a source with specified Id (syncSourceId).
        /// </summary>
        /// <returns>
        /// A reference to the fetched <see cref="SyncGroupList"/> collection of sync groups.
        /// </returns>
        public static SyncGroupList GetSyncGroupsBySourceId(Guid sourceId)
        {              
            // A source with no groups gives an empty list, not null.
            var result = Csla.DataPortal.Fetch<SyncGroupList>(new Criteria(sourceId));
            return result;
        }

        #endregion

        #region Factory methods

        /// <summary>
        /// Required to prevent this class from being instantiated without the factory method.
        /// </summary>
        private SyncGroupList()
        { /* require use of factory method */ }

        #endregion

        #region Data Access

        /// <summary>
        /// Loads a <see cref="SyncGroupList"/> collection from the database.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
          Log.DebugFormat("Fetching list of sync groups for SyncSource ID {0} from the Central Server.", criteria.ID);         
            try
            {
                // A read-only list rejects Add, so it is unlocked only while rows are loaded.
                IsReadOnly = false;
                var dal = ServiceProvider.GetOrRegisterObject<ISyncGroupDAL, SyncGroupDAL>();
                // Each row becomes a SyncGroup through its reader constructor; a row with an
                // undefined LicenseType throws and stops the fetch.
                dal.GetSyncGroupsBySourceId(criteria.ID, reader => Add(new SyncGroup(reader)));
            }
            finally
            {
                // Runs in finally so the list is locked again even if reading a row throws.
                IsReadOnly = true;
            }
        }

        #endregion

        [Serializable]
        public class Criteria
        {
            public Guid ID { get; private set; }
            public Criteria(Guid id)
            {
                this.ID = id;
            }
        }
    }
}
