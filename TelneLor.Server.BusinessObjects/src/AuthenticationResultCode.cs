using System;
using System.ComponentModel;

namespace TelneLor.Server.BusinessObjects
{
    /// <summary>
    /// Result codes returned by the authentication checks
    /// </summary>
    [Serializable]
    public enum AuthenticationResultCode
    {
        /// <summary>
        /// Login name and password are valid and account is enabled.
        /// </summary>
        [Description("Login name and password are valid and account is enabled.")]
        AccessGranted = 0,

        /// <summary>
        /// Login name and password are valid but account is disabled.
        /// </summary>
        [Description("Login name and password are valid but account is disabled.")]
        AccountDisabled = 1,

        /// <summary>
        /// Unknown login name or bad password.
        /// User with such SID might be not in DB or marked as deleted
        /// </summary>
        [Description("Unknown login name or bad password. User with such SID might be not in DB or marked as deleted")]
        InvalidCredentials = 2,

        /// <summary>
        /// Account does not have administrator rights.
        /// </summary>
        [Description("Account does not have administrator rights.")]
        AccountIsNotAdministrator = 3,

        /// <summary>
        /// Central server is not enabled
        /// </summary>
        [Description("Central server is not enabled")]
        CentralServerIsNotEnabled = 4,
    }
}
