using System;
using System.ComponentModel;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.Tools.Services
{
    /// <summary>
    /// Possible connection results.
    /// </summary>
    [Flags]
    public enum ConnectionResult
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0, 

        /// <summary>
        /// Success.
        /// </summary>
        [Description("SuccessConnectResult")]
        Success = 1, 

        /// <summary>
        /// Connection failed.
        /// </summary>
        [Description("FailedConnectResult")]
        Fail = 2,

        /// <summary>
        /// Invalid or not available IP address specified, target is unreachable. 
        /// </summary>
        [Description("InvalidIpResult")]
        IpInvalidOrNotAvailable = 4,

        /// <summary>
        /// Invalid or not available port specified, target is unreachable.
        /// </summary>
        [Description("InvalidPortResult")]
        PortInvalidOrNotAvailable = 8,

        /// <summary>
        /// Pairing password invalid.
        /// </summary>
        [Description("PairingPasswordInvalid")]
        PairingPasswordInvalid = 16,

        /// <summary>
        /// URL is invalid.
        /// </summary>
        [Description("InvalidUrlResult")]
        UrlInvalid = 32,
    }
}
