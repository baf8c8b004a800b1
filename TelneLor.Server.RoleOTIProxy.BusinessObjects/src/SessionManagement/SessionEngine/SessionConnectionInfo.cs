/*
 * Holds one admitted OtiSession together with the SignalR and TCP connections attached to it later
 * through the settable properties. SessionEngine creates one per admitted session and calls
 * Shutdown when stopping it. Shutdown closes whichever connections are set, SignalR first, and
 * logs rather than rethrows any failure.
 */
using System;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.Bases;
using TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common.TcpServer.Interfaces;
using SWLogger = TelneLor.Server.Common.SWLogger;
using ISWLogger = TelneLor.Server.Interfaces.ISWLogger;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine
{
    public sealed class SessionConnectionInfo : ISessionConnectionInfo
    {

        #region Variables/Properties

        /// <summary>
        /// Fixed at construction; the two connections may be assigned or replaced at any time.
        /// </summary>
        private readonly OtiSession _session;
        private ISignalRConnectionInfo _signalRConnection;
        private ITcpServerConnectionInfo _tcpServerConnection;

        #endregion

        #region Constructor

        public SessionConnectionInfo(OtiSession session)
        {
            _session = session;
        }

        #endregion

        #region ISessionConnectionInfo members

        public void Shutdown(ISWLogger logger)
        {
            logger.Info(string.Format("SessionConnectionInfo - Shutting down client tcp and signalR connections. Session id: {0}.", _session.SessionId));

            try
            {
                // Either connection may be unset, so each is checked before closing.
                if (_signalRConnection != null)
                {
                    _signalRConnection.Shutdown(logger);
                }

                if (_tcpServerConnection != null)
                {
                    _tcpServerConnection.Shutdown(logger);
                }
               
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("SessionConnectionInfo - Exception caught during signalR and tcp server connection shutdown. Session id: {0}, Exception message: {1}, Stack trace: {2}.",
                   _session.SessionId, ex.Message, ex.StackTrace));
            }

            logger.Info(string.Format("SessionConnectionInfo - Client tcp and signalR connections are shutdown. Session id: {0}.", _session.SessionId));
        }

        public ISignalRConnectionInfo SignalRConnectionInfo
        {
            get { return _signalRConnection; }
            set { _signalRConnection = value; }
        }

        public ITcpServerConnectionInfo TcpServerConnectionInfo
        {
            get { return _tcpServerConnection; }
            set { _tcpServerConnection = value; }
        }

        public OtiSession Session
        {
            get { return _session; }
        }
        #endregion
    }
}
