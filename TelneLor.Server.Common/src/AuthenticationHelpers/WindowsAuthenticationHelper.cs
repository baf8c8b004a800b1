/*
 * Recognises the placeholder login/password pair that selects Windows authentication, and passes
 * SID lookup to a helper that can be replaced.
 */
using System;

namespace TelneLor.Server.Common.AuthenticationHelpers
{
    public static class WindowsAuthenticationHelper
    {
        static WindowsAuthenticationHelper()
        {
            WindowsIdentityHelper = new WindowsIdentityHelper();
        }

        public static bool IsCredentialsForWindowsAuthType(string loginName, string password)
        {
            // Both the login and the password must equal the same constant, compared ordinally and
            // ignoring case.
            var stringComparer = StringComparer.OrdinalIgnoreCase;
            var isLoginNameEqualsDefault = stringComparer.Compare(loginName, CommonConstants.WindowsAuthDefaultCredentials) == 0;
            var isPasswordEqualsDefault = stringComparer.Compare(password, CommonConstants.WindowsAuthDefaultCredentials) == 0;
            return isLoginNameEqualsDefault && isPasswordEqualsDefault;
        }

        public static string GetSid()
        {
            return WindowsIdentityHelper.GetSid();
        }

        /// <summary>
        /// The static constructor sets this first; replacing it changes what GetSid returns.
        /// </summary>
        public static IWindowsIdentityHelper WindowsIdentityHelper { get; set; }
    }
}
