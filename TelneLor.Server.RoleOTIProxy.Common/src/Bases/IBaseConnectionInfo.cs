/*
 * Shared connection contract: shut down, or receive a session's bytes with a traffic-logging
 * callback.
 */
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.Common.Bases
{
    public interface IBaseConnectionInfo
    {
        void Shutdown(ISWLogger logger);

        void Receive(string sessionId, byte[] buffer, System.Action<byte[]> logTraffic, ISWLogger logger);

    }
}
