/*
 * SignalR connection contracts: one extends the shared base connection and sends text, while the
 * other stands alone and sends raw bytes.
 */
using TelneLor.Server.RoleOTIProxy.Common.Bases;

namespace TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces
{
    public interface ISignalRConnectionInfo : IBaseConnectionInfo
    {
        string ConnectionId { get; set; }

        void Send(string message);
    }
    public interface ISignalROtiUConnectionInfo
    {
        string ConnectionId { get; set; }
        void Send(byte[] data);
    }
}
