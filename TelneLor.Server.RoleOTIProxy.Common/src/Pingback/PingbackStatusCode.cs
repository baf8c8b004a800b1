namespace TelneLor.Server.RoleOTIProxy.Common.Pingback
{
    /// <summary>
    /// Stored as short; the explicit zero keeps Unknown as the default value.
    /// </summary>
    public enum PingbackStatusCode : short
    {
        /// <summary>
        /// Intentional Default enum value instead of Ok, in case an invalid status code is returned/returned to PC.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Indicates will be used by PC to quickly validate the OTI Proxy is up and working.
        /// </summary>
        Ok,

        /// <summary>
        /// Specific error codes ...
        /// </summary>
        SessionNotExists,
        /// <summary>
        /// Values follow declaration order, so appending new codes keeps existing numbers
        /// unchanged.
        /// </summary>
        ProxyUnreachable,
        EchoServiceUnreachable,
        ErrorAuthenticating,
        InvalidUrl
    }
}
