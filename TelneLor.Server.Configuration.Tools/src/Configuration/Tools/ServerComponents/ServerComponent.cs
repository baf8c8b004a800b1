namespace TelneLor.Server.Configuration.Tools.ServerComponents
{
    /// <summary>
    /// All TelneLor server components.
    /// </summary>
    public enum ServerComponent
    {
        /// <summary>
        /// Central Server.
        /// </summary>
        CentralServer,

        /// <summary>
        /// OTI Proxy.
        /// </summary>
        OtiProxy,

        /// <summary>
        /// Mobile Gateway.
        /// </summary>
        MobileGateway
    }
}
