/*
 * Reads the SID of the Windows identity attached to the current WCF service call and returns it as
 * a string, logging before and after the read.
 */
using System;
using System.Security.Principal;
using System.ServiceModel;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;

namespace TelneLor.Server.Common
{
    public class WindowsIdentityHelper : IWindowsIdentityHelper
    {
        private static readonly ISWLogger _log = new SWLogger();

        #region IWindowsIdentityHelper Members

        public string GetSid()
        {
            _log.Debug("Trying to get the SID from the WindowsIdentity");
            // Sets the principal policy for the whole app domain, not just this call, before the
            // identity is read.
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            // ServiceSecurityContext.Current is null outside a WCF operation context, so this line
            // throws NullReferenceException there.
            string result = ServiceSecurityContext.Current.WindowsIdentity.User.ToString();
            _log.DebugFormat("Successfully received SID [{0}] from the WindowsIdentity", result);
            return result;
        }

        #endregion
    }
}
