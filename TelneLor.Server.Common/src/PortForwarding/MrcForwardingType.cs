/*
 * Forwarding routes for MRC: central server, proxy or router, numbered from zero.
 */
namespace TelneLor.Server.Common.PortForwarding
{
    public enum MrcForwardingType
    {
        CentralServer = 0,
        OTIProxy = 1,
        Router = 2
    }
}
