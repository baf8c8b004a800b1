/*
 * Reports the running state and connection counts of the OTI proxy role as a CSLA business object
 * whose six properties are read-only and are filled only during the data portal fetch.
 * GetServerInformation asks the data portal to fetch, which runs DataPortal_Fetch. When the local
 * role is disabled and OTI settings are forwarded, the fetch pulls a second ServerInformation
 * through the data portal and copies its values. Otherwise it asks the executive client whether
 * the role runs and, if it does, gathers session and host counts locally and from the central
 * server over the long poll channel. Any failure is logged and rethrown as an
 * ApplicationException.
 */
using System;
using System.Reflection;
using Csla;
using Csla.Data;
using System.ComponentModel.DataAnnotations;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using System.Linq;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using TelneLor.Server.RoleOTIProxy.Common;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects
{
    /// <summary>
    /// ServerInformation (object).<br/>
    /// This is a generated <see cref="ServerInformation"/> business object.
    /// </summary>
    [Serializable]
    [CslaOtiObject]
    public class ServerInformation : BusinessBase<ServerInformation>
    {
        #region Business Properties and Methods

        /// <summary>
        /// Shared logger used by the fetch for its debug messages and for logging failures before
        /// they are rethrown.
        /// </summary>
        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Maintains metadata about <see cref="IsRunning"/> property.
        /// </summary>
        private static readonly PropertyInfo<bool> IsRunningProp = RegisterProperty<bool>(c => c.IsRunning);
        public bool IsRunning
        {
            get { return GetProperty(IsRunningProp); }
        }
        
        /// <summary>
        /// Maintains metadata about <see cref="OtiSessionCount"/> property.
        /// </summary>
        private static readonly PropertyInfo<int> OtiSessionCountProp = RegisterProperty<int>(c => c.OtiSessionCount);
        public int OtiSessionCount
        {
            get { return GetProperty(OtiSessionCountProp); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="OnlineRemoteHosts"/> property.
        /// </summary>
        private static readonly PropertyInfo<int?> OnlineRemoteHostsProp = RegisterProperty<int?>(c => c.OnlineRemoteHosts);
        /// <summary>
        /// Null when the role is running but the long poll link to the central server is offline,
        /// and also null when the role is not running, since the fetch never loads it then.
        /// </summary>
        public int? OnlineRemoteHosts
        {
            get { return GetProperty(OnlineRemoteHostsProp); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="MaximumOnlineRemoteHosts"/> property.
        /// </summary>
        private static readonly PropertyInfo<int> MaximumOnlineRemoteHostsProp = RegisterProperty<int>(c => c.MaximumOnlineRemoteHosts);
        /// <summary>
        /// Parsed from the remote hosts max connections setting; stays 0 when the role is not
        /// running.
        /// </summary>
        public int MaximumOnlineRemoteHosts
        {
            get { return GetProperty(MaximumOnlineRemoteHostsProp); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="ApprovedRemoteHosts"/> property.
        /// </summary>
        private static readonly PropertyInfo<int?> ApprovedRemoteHostsProp = RegisterProperty<int?>(c => c.ApprovedRemoteHosts);
        public int? ApprovedRemoteHosts
        {
            get { return GetProperty(ApprovedRemoteHostsProp); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="PendingRemoteHosts"/> property.
        /// </summary>
        private static readonly PropertyInfo<int?> PendingRemoteHostsProp = RegisterProperty<int?>(c => c.PendingRemoteHosts);
        public int? PendingRemoteHosts
        {
            get { return GetProperty(PendingRemoteHostsProp); }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory method. Loads a <see cref="ServerInformation"/> object from the database.
        /// </summary>
        /// <returns>A reference to the fetched <see cref="ServerInformation"/> object.</returns>
        public static ServerInformation GetServerInformation()
        {
            // Takes no criteria, so every call runs DataPortal_Fetch anew and reflects the state
            // at that moment.
            return DataPortal.Fetch<ServerInformation>();
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Initialize parameterless constructor
        /// </summary>
        private ServerInformation()
        { /* Require use of factory methods */ }

        #endregion
        #region Data Access

        /// <summary>
        /// Loads a <see cref="ServerInformation"/> object from the database, based on given parameters.
        /// </summary>
        private void DataPortal_Fetch()
        {
            var role = Role.GetRole();

            // The forwarding branch is taken only when both conditions hold; for example, a
            // disabled role with forwarding switched off still takes the local branch and queries
            // the executive client.
            if (!role.Enabled && Setting.ForwardOtiSettings)
            {
                try
                {
                    _log.DebugFormat("Routing server info request to the OTI Proxy.");
                    // Fetches another instance through the data portal and copies all six values
                    // onto this one, so nulls from that instance carry over unchanged.
                    var serverInfo = DataPortal.Fetch<ServerInformation>();
                    LoadProperty(IsRunningProp, serverInfo.IsRunning);
                    LoadProperty(OtiSessionCountProp, serverInfo.OtiSessionCount);
                    LoadProperty(OnlineRemoteHostsProp, serverInfo.OnlineRemoteHosts);
                    LoadProperty(MaximumOnlineRemoteHostsProp, serverInfo.MaximumOnlineRemoteHosts);
                    LoadProperty(ApprovedRemoteHostsProp, serverInfo.ApprovedRemoteHosts);
                    LoadProperty(PendingRemoteHostsProp, serverInfo.PendingRemoteHosts);
                }
                catch (Exception ex)
                {
                    var message = "Failed to reach RoleOTIProxy on CentralServer.  Some data may not be current.";
                    _log.Error(message, ex);
                    // Wrapping keeps the caught exception as InnerException while giving callers a
                    // single message for a forwarding failure.
                    throw new ApplicationException(message, ex);
                }
            }
            else
            {
                _log.DebugFormat("Fetching server info for the OTI Proxy.");
                // IsRunning is held false while the other values load and is set to the real
                // result only at the end of the try block.
                LoadProperty(IsRunningProp, false);

                try
                {
                    var proxyClient = new ExecutiveClientProxy();
                    // When this returns false, none of the count properties are loaded, so the
                    // result reads IsRunning false, OtiSessionCount 0, MaximumOnlineRemoteHosts 0
                    // and the three nullable counts null.
                    var isRunning = proxyClient.IsRoleRunning();
                    if (isRunning)
                    {
                        LoadProperty(OtiSessionCountProp, SessionManagement.OtiSessionList.GetSessionList().Count);
                        // int.Parse throws on a null or non-numeric setting value; the catch below
                        // logs that and wraps it in the same ApplicationException as a failed
                        // running check.
                        LoadProperty(MaximumOnlineRemoteHostsProp, int.Parse(TelneLor.Server.BusinessObjects.Setting.GetSetting(TelneLor.Server.Common.CommonConstants.OTIProxy_RemoteHostsMaxConnections).Value));
                        if (!TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement.LongPoll.IsLongPollOffline)
                        {
                            _log.DebugFormat("Fetching additional information from CS.");

                            // Reading Result blocks this thread until the central server answers;
                            // a faulted task surfaces here as an exception that the catch below
                            // logs and wraps.
                            var serverInformation = TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement.LongPoll.SendMessageToCentralServer<TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement.LongPoll.ProxySummaryInformationResponse>(new TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement.LongPoll.GetProxySummaryInformationProxyMessage()).Result;
                            LoadProperty(OnlineRemoteHostsProp, serverInformation.OnlineRemoteHosts);
                            LoadProperty(ApprovedRemoteHostsProp, serverInformation.ApprovedRemoteHosts);
                            LoadProperty(PendingRemoteHostsProp, serverInformation.PendingRemoteHosts);
                        }
                        else
                        {
                            _log.DebugFormat("Additional information from CS is not available.");
                            // Explicit nulls mark the central server figures as unknown rather
                            // than zero, so callers can tell a missing answer from an empty count.
                            LoadProperty(OnlineRemoteHostsProp, (int?)null);
                            LoadProperty(ApprovedRemoteHostsProp, (int?)null);
                            LoadProperty(PendingRemoteHostsProp, (int?)null);
                        }
                    }
                    LoadProperty(IsRunningProp, isRunning);
                }
                catch (Exception ex)
                {
                    var message = "Error occured during getting running state of OTI Proxy.";
                    _log.Error(message, ex);
                    throw new ApplicationException(message, ex);
                }
            }

        }

        #endregion
    }
}
