/*
 * Loads a read-only list of licensed users through the CSLA data portal. Both factory methods wrap
 * their argument in a SearchCriteria, and DataPortal_Fetch picks the data-access call by which
 * criteria field is set. A source ID fetches users by sync source; otherwise the
 * SearchCriteriaEnum value filters by deletion state. Each returned record becomes a LicensedUser
 * added to the list.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Permissions;
using Csla;
using Csla.Data;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [Serializable()]
    [TelneLor.Server.Interfaces.LicenseCheck("DMRCC", false, false, false, false, false)]
    [TelneLor.Server.Interfaces.LicenseCheck("DRSC", false, false, false, false, false)]
    public sealed class LicensedUserList : ReadOnlyListBase<LicensedUserList, LicensedUser>
    {
        #region Nested Types

        /// <summary>
        /// Only one field is meaningful per instance. The Guid constructor sets SourceID and leaves
        /// IncludeDeleted at Active; the enum constructor leaves SourceID null. DataPortal_Fetch
        /// tests SourceID first.
        /// </summary>
        [Serializable()]
        public class SearchCriteria
        {
            #region Properites

            public SearchCriteriaEnum IncludeDeleted { get; private set; }
            public Guid? SourceID { get; private set; }

            #endregion

            public SearchCriteria(SearchCriteriaEnum includeDeleted)
            {
                IncludeDeleted = includeDeleted;
            }

            public SearchCriteria(Guid sourceId)
            {
                SourceID = sourceId;
            }
        }

        #endregion

        #region Members

        // holds operation server side logger instance
        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();

        #endregion

        #region Factory Methods
        
        /// <summary>
        /// Returns a licenses user list without callback.
        /// </summary>
        /// <param name="includeDeleted">If true, include both deleted and active users</param>
        public static LicensedUserList GetLicensedUsers(SearchCriteriaEnum includeDeleted = SearchCriteriaEnum.Active)
        {
            _log.DebugFormat("Calling GetLicensedUsers({0})", includeDeleted);
            LicensedUserList retVal = DataPortal.Fetch<LicensedUserList>(new SearchCriteria(includeDeleted));
            return retVal;
        }

        public static LicensedUserList GetLicensedUsersBySourceID(Guid sourceId)
        {
            _log.DebugFormat("Calling GetLicensedUsers({0})", sourceId);
            LicensedUserList retVal = DataPortal.Fetch<LicensedUserList>(new SearchCriteria(sourceId));
            return retVal;
        }

        #endregion
        
        /// <summary>
        /// Passed to the data layer as its integer value (Active 0, MarkedAsDeleted 1, All 2), so
        /// reordering the members changes the filter that is sent.
        /// </summary>
        public enum SearchCriteriaEnum
        {
            Active,
            MarkedAsDeleted,
            All
        }

        #region Constructors
        private LicensedUserList() { }
        #endregion

        #region Data Access
        private void DataPortal_Fetch(SearchCriteria criteria)
        {
            _log.DebugFormat("Fetching list of all users from the {0} table", "CentralServer_LicensedUsers");

            try
            {
                // The list is unlocked only while records are added and is locked again in
                // finally, so it is read-only again even when the fetch throws.
                IsReadOnly = false;

                // Resolves the data-access object by its interface, with LicensedUserDAL named as
                // the implementation type.
                var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();

                if (criteria.SourceID != null)
                {
                    // Each record passed to the callback becomes one LicensedUser added to this
                    // list.
                    dal.FetchBySyncSourceID(criteria.SourceID.Value, (r) => this.Add(new LicensedUser(r)));
                }
                else
                {
                    dal.FetchByFilter((int)criteria.IncludeDeleted, (r) => this.Add(new LicensedUser(r)));
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Error fetching users list from the {0} table.", "CentralServer_LicensedUsers");
                string logMessage = message + " Exception: " + ex.Message;
                if (ex.InnerException != null)
                {
                    logMessage = logMessage + " Inner Exception: " + ex.InnerException;
                }

                _log.Error(logMessage);
                EventLogger.Instance.LogWarning(logMessage, EventLogger.EventId.UnhandledException);

                // The full detail goes only to the logs; callers get a fixed message with the
                // transformed exception as its inner exception.
                throw new ApplicationException(message, Database.TransformException(ex));
            }
            finally
            {
                IsReadOnly = true;
            }
        }
        #endregion
    }
}
