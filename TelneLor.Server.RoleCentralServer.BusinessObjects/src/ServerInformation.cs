/*
 * Reports whether the Central Server role is running and whether IPv6 is installed, and can ask
 * the server to install IPv6. GetServerInformation goes through the CSLA data portal, which runs
 * DataPortal_Fetch to fill both read-only properties with LoadProperty. EnableIpv6 sends the
 * nested EnableIp6Command through the same portal, and its DataPortal_Execute calls IpV6Helper.
 * Both paths share the static logger. On failure they log the error and rethrow it wrapped in
 * ApplicationException.
 */
using System;
using Csla;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [Serializable()]
    public class ServerInformation : BusinessBase<ServerInformation>
    {
        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();

        #region Properties
        /// <summary>
        /// Has no setter; its value is set only by DataPortal_Fetch through LoadProperty.
        /// </summary>
        public bool IsRunning
        {
            get { return this.GetProperty<bool>(IsRunningProp); }
        }
        private static readonly PropertyInfo<bool> IsRunningProp =
                RegisterProperty<bool>(c => c.IsRunning);

        public bool IsIpv6Enabled
        {
            get { return GetProperty(IsIpv6EnabledProp); }
        }
        private static readonly PropertyInfo<bool> IsIpv6EnabledProp =
                RegisterProperty<bool>(c => c.IsIpv6Enabled);

        #endregion

        #region Factory Methods

        private ServerInformation()
        {
        }

        /// <summary>
        /// The private constructor makes this the public way to get an instance; the data portal
        /// builds the object and then calls DataPortal_Fetch.
        /// </summary>
        public static ServerInformation GetServerInformation()
        {
            return DataPortal.Fetch<ServerInformation>();
        }

        #endregion

        /// <summary>
        /// Returns whatever IpV6Helper.InstallIpV6 reported when run by the command, or throws
        /// ApplicationException if that call failed.
        /// </summary>
        public static bool EnableIpv6()
        {
            return EnableIp6Command.EnableIp6();
        }

        #region Data Access

        /// <summary>
        /// Nested so that callers can only reach it through EnableIpv6, and carries the same
        /// LicenseCheck attributes as Summary.
        /// </summary>
        [Serializable()]
        [LicenseCheck("DRSC")]
        [LicenseCheck("DMRCC")]
        private sealed class EnableIp6Command : SecuredCommandBase<EnableIp6Command>
        {
            private bool result;

            public static bool EnableIp6()
            {
                // The result is read from the instance that Execute returns rather than from the
                // one passed in, since with a remote portal the executed command comes back as a
                // new deserialized object.
                var cmd = DataPortal.Execute<EnableIp6Command>(new EnableIp6Command());
                return cmd.result;
            }

            protected override void DataPortal_Execute()
            {
                _log.DebugFormat("Executing enable Ip6 command.");
                try
                {
                    result = TelneLor.Server.Common.IpV6Helper.InstallIpV6(_log);
                }
                catch (Exception ex)
                {
                    // The same text starts the log entry, then exception details are appended; the
                    // thrown exception keeps only this text and carries the original as its inner
                    // exception.
                    var message = "Executing enable Ip6 command.";
                    var logMessage = new System.Text.StringBuilder(message);
                    logMessage.AppendFormat("Exception: {0}", ex.Message);
                    if (ex.InnerException != null)
                    {
                        logMessage.AppendFormat(" Inner Exception: {0}", ex.InnerException);
                    }
                    _log.Error(logMessage.ToString());
                    EventLogger.Instance.LogWarning(logMessage.ToString(), EventLogger.EventId.RCSDbNotAvailable);
                    throw new ApplicationException(message, ex);
                }
            }
        }

        private void DataPortal_Fetch()
        {
            _log.DebugFormat("Fetching server info for the Central Server.");
            LoadProperty(IsIpv6EnabledProp, TelneLor.Server.Common.IpV6Helper.IsIpV6Installed(_log));
            // IsRunning is set to false first, but if the proxy call below throws, the fetch
            // rethrows and no instance reaches the caller.
            LoadProperty(IsRunningProp, false);
            try
            {
                var execProxy = new ExecutiveClientProxy();
                LoadProperty(IsRunningProp, execProxy.IsRoleRunning());
            }
            catch (Exception ex)
            {
                string message = "Error occured during getting running state of Central Server.";
                _log.Error(message, ex);
                throw new ApplicationException(message, ex);
            }
        }

        
        #endregion
    }
}
