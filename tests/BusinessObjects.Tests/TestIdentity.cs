using System;

using Csla;
using Csla.Security;

namespace TelneLor.Server.BusinessObjects.Tests
{
    /// <summary>
    /// An identity whose sign-in has already succeeded, made in place of one fetched from a
    /// server, to sign a user in as an administrator or not.
    /// </summary>
    [Serializable]
    [AuthenticationSecurity]
    public class TestIdentity : IdentityBase
    {
        public TestIdentity(string loginName, bool isAdministrator)
        {
            using (BypassPropertyChecks)
            {
                LoadProperty(ResultCodeProp, AuthenticationResultCode.AccessGranted);
                LoginName = loginName;
                IsAdministrator = isAdministrator;
            }
        }

        protected override void DataPortal_Fetch(UsernameCriteria criteria)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Makes the given user the data portal's current user.
        /// </summary>
        public static void SignIn(string loginName, bool isAdministrator)
        {
            ApplicationContext.User = new ServerPrincipal(new ServerIdentity(new TestIdentity(loginName, isAdministrator)));
        }
    }
}
