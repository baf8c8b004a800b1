/*
 * Contract for one session's connection record: its session, its optional SignalR and TCP
 * connections, and a Shutdown that closes them with logging.
 */
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.TcpServer.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces
{
    public interface ISessionConnectionInfo
    {
        OtiSession Session { get; }

        void Shutdown(ISWLogger logger);

        ISignalRConnectionInfo SignalRConnectionInfo { get; set; }

        ITcpServerConnectionInfo TcpServerConnectionInfo { get; set; }
    }
}
