using System;
using System.ComponentModel;

namespace TelneLor.Server.RoleOTIProxy.Common.Pingback
{
    /// <summary>
    /// Enum is used by the OTI Proxy to translate ID's to User friendly messages.
    /// </summary>
    public enum PingbackStatusCode : short
    {
        /// <summary>
        /// Constant for unknown (invalid) state. You cannot refer to this.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Session exists, services are reachable
        /// </summary>
        [Description("PingBack_OK")]
        Ok,

        /// <summary>
        /// Session not found
        /// </summary>
        [Description("PingBack_SessionNotExists")]
        SessionNotExists,

        /// <summary>
        /// OTI Proxy service is unresponsive, but session exists.
        /// </summary>
        [Description("PingBack_ProxyUnreachable")]
        ProxyUnreachable,

        /// <summary>
        /// Echo service is unresponsive, but the session exists.
        /// </summary>
        [Description("PingBack_EchoServiceUnreachable")]
        EchoServiceUnreachable,

        /// <summary>
        /// Error ocurred while authenticating.
        /// </summary>
        [Description("PingBack_ErrorAuthenticating")]
        ErrorAuthenticating,

        /// <summary>
        /// Translates to invalid URL provided
        /// </summary>
        [Description("PingBack_InvalidUrl")]
        InvalidUrl
    }
}
