/*
 * TCP connection contract built on the shared base. It adds a session id, connection state, a
 * try-pattern read and a flush that logs traffic.
 */
using System;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.Bases;

namespace TelneLor.Server.RoleOTIProxy.Common.TcpServer.Interfaces
{
    public interface ITcpServerConnectionInfo : IBaseConnectionInfo
    {
        string SessionId { get; set; }

        bool IsConnected { get; }

        bool TryRead(ISWLogger logger, out int bytesRead, out byte[] bytesData);

        void Flush(Action<byte[]> logTraffic);
    }
}
