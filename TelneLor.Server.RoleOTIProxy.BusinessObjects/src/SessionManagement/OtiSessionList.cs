/*
 * Read-only CSLA list of active OTI sessions, built through the data portal. GetSessionList runs
 * DataPortal_Fetch, which takes one of two paths. When forwarding is enabled, it copies in items
 * fetched through the portal again; otherwise the local data access layer fills the list directly.
 * Both paths open the list for writing only while it is being filled.
 */
using System;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.BusinessObjects;
using Csla;
using Csla.Serialization;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.OtiUSessionManagement.SessionEngine;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.DataAccess.Interfaces;


namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement
{
    [Serializable]
    [CslaOtiObject]
    public class OtiSessionList : ReadOnlyListBase<OtiSessionList, OtiSession>
    {
        static readonly ISWLogger _logger = new SWLogger();

        #region Factory Methods

        public static OtiSessionList GetSessionList()
        {
            OtiSessionList returnValue = DataPortal.Fetch<OtiSessionList>(new SelectCriteria());
            return returnValue;
        }

        #endregion

        #region Data Access

        [Serializable]
        public class SelectCriteria
        {
        }

        /// <summary>
        /// Called by the CSLA data portal; SelectCriteria has no fields, so it carries no filter
        /// values.
        /// </summary>
        private void DataPortal_Fetch(SelectCriteria criteria)
        {
            if (Setting.ForwardOtiSettings)
            {
                _logger.Debug("Fetching list of all active oti sessions list from remote OTI proxy.");

                OtiSessionList forwardedList = DataPortal.Fetch<OtiSessionList>(criteria);

                _logger.DebugFormat("Retrieved [{0}] OtiSession objects from remote OTI Server",
                                    forwardedList.Count);

                try
                {
                    // ReadOnlyListBase rejects Add while IsReadOnly is true, so it is lowered here
                    // and restored in finally even if copying throws.
                    IsReadOnly = false;
                    foreach (var data in forwardedList)
                    {
                        Add(data);
                    }
                }
                finally
                {
                    IsReadOnly = true;
                }

                return;
            }

            _logger.Debug("Fetching list of all active oti sessions list from local OTI proxy.");

            try
            {
                IsReadOnly = false;
                // Resolves the data access object from the service provider, registering
                // OtiSessionDAL as the implementation on first use; Select then adds rows to this
                // list.
                var def = TelneLor.Server.Common.ServiceProvider.ServiceProvider.GetOrRegisterObject<IOtiSessionDAL, TelneLor.Server.BusinessObjects.OTIProxy.DataAccess.OtiSessionDAL>();
                def.Select(criteria, this);
            }
            finally
            {
                IsReadOnly = true;
            }
        }

        #endregion
    }
}
