/*
 * Reports whether the central server role is enabled, as a single read-only Enabled flag fetched
 * through the CSLA data portal. GetRole triggers DataPortal_Fetch, which asks ExecutiveClientProxy
 * and stores its answer. Any failure is logged and rethrown with a fixed message.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Csla;
using Csla.Data;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [Serializable()]
    [TelneLor.Server.Interfaces.LicenseCheck("DRSC", true, false, false, false, false)]
    [TelneLor.Server.Interfaces.LicenseCheck("DMRCC", true, false, false, false, false)]
    public sealed class Role : BusinessBase<Role>
    {
        #region Enums

        #endregion

        #region Members

        // holds operation server side logger instance
        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();
        /// <summary>
        /// A new Guid per instance, set in the constructor and never loaded from data, so ToString
        /// gives a different value for each fetched Role.
        /// </summary>
        private Guid _id = Guid.Empty;

        #endregion

        #region Properties

        
        private static readonly PropertyInfo<bool> EnabledProp = RegisterProperty<bool>(c => c.Enabled);
        /// <summary>
        /// Read-only: the value is only loaded by DataPortal_Fetch. Reading it without read
        /// permission throws instead of returning a default.
        /// </summary>
        public bool Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty<bool>(EnabledProp, Csla.Security.NoAccessBehavior.ThrowException); }
        }

        #endregion

        #region Business Methods

        public override string ToString()
        {
            return _id.ToString();
        }

        #endregion

        #region Constructors
        private Role()
        {
            _id = Guid.NewGuid();
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Returns a Role object without callback.
        /// </summary>
        public static Role GetRole()
        {
            Role retVal = DataPortal.Fetch<Role>();
            return retVal;
        }
        #endregion

        #region Data Access

        private void DataPortal_Fetch()
        {
            _log.DebugFormat("Fetching availability of Central Server.");

            // Starts as false so the flag has a defined value before the proxy call; if the call
            // fails, the fetch throws and no Role is returned.
            LoadProperty<bool>(EnabledProp, false);

            try
            {
                // first, verify that the role is enabled in Client Executive. This will determine the central server role's availability.
                // We need that data so we can display it in the UI.
                var clientProxy = new ExecutiveClientProxy();
                LoadProperty<bool>(EnabledProp, clientProxy.IsRoleEnabled());
                
            }
            catch (Exception ex)
            {
                string message = "Error fetching availability of Central Server.";
                string logMessage = string.Empty;

                // The inner exception is appended through its ToString, which includes its type
                // and stack trace.
                if (ex.InnerException != null)
                {
                    logMessage = string.Format("{0}. Exception: {1}. Inner Exception: {2}", message, ex.Message, ex.InnerException);
                }
                else
                {
                    logMessage = string.Format("{0}. Exception: {1}.", message, ex.Message);
                }

                _log.Error(logMessage);
                EventLogger.Instance.LogWarning(logMessage, EventLogger.EventId.AuthSuccessful);

                // The original exception is kept as the inner exception; at the top level, callers
                // see only the fixed message.
                throw new Exception(message, ex);
            }
        }
        #endregion

    }
}
