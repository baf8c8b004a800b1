/*
 * Reports through the CSLA data portal whether this server role is enabled. GetRole asks the
 * portal for an instance, the portal runs DataPortal_Fetch, and that method loads one remote
 * answer into Enabled. Any failure is written to two logs and rethrown.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Csla;
using System.Security.Principal;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects
{
    /// <summary>
    /// Read-only CSLA object reporting whether this role is enabled; the property has no setter and
    /// is filled only by fetch.
    /// </summary>
    [Serializable]
    public sealed class Role : BusinessBase<Role>
    {
        [NonSerialized] 
        private static readonly ISWLogger _log = new SWLogger();
        private static readonly PropertyInfo<bool> EnabledProp = RegisterProperty<bool>(c => c.Enabled);
        public bool Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(EnabledProp); }
        }

        #region DataAccess

        /// <summary>
        /// Private, so instances come only from the data portal.
        /// </summary>
        private Role() { }

        public static Role GetRole()
        {
            return DataPortal.Fetch<Role>();
        }

        private void DataPortal_Fetch()
        {
            _log.Debug("Fetching availability of OTI Server.");
            // Starts from false so the property is defined before the remote call is attempted.
            LoadProperty(EnabledProp, false);

            try
            {
                ExecutiveClientProxy proxy = new ExecutiveClientProxy();
                // Replaces the false default only when the remote call returns.
                LoadProperty(EnabledProp, proxy.IsRoleEnabled());
            }
            catch (Exception ex)
            {
                const string errMsg = "Error fetching availability of Central Server.";
                string errLogMsg = errMsg + " Exception: " + ex.Message;
                if (ex.InnerException != null)
                {
                    // Concatenation uses the inner exception's full text, including its type and
                    // stack trace, not just its message.
                    errLogMsg += " Inner Exception: " + ex.InnerException;
                }
                _log.Error(errLogMsg);
                TelneLor.Server.Common.EventLogger.EventLogger.Instance.LogWarning(errLogMsg, TelneLor.Server.Common.EventLogger.EventLogger.EventId.UnknownWarning);
                // Callers get the short message, with the original failure kept as the inner
                // exception.
                throw new ApplicationException(errMsg, ex);
            }
        }

        #endregion
    }
}
