// Stand-in for part of BrideTra's native half (not in the source tree): the native functions the
// visible C# calls through Module1, written from those calls. Memory comes from the process heap
// (Marshal.AllocHGlobal); sockets are the CkSocket stand-in of stubs/Chilkat.
using System;
using System.Runtime.InteropServices;
using GatewayMessages;
using MrcMessages;
using ValteMex.Logging;

namespace BrideTra
{
    internal static unsafe class Module1
    {
        /// <summary>The logger the native code writes through (set by SetLogging); null for none.</summary>
        private static ILogging* s_logging;

        internal static ILogging* Logging
        {
            get { return s_logging; }
        }

        /// <summary>operator new: size bytes, zeroed; null when none are left.</summary>
        internal static void* @new(uint size)
        {
            try
            {
                IntPtr memory = Marshal.AllocHGlobal((int)size);
                byte* bytes = (byte*)memory;
                for (uint i = 0; i < size; i++)
                {
                    bytes[i] = 0;
                }
                return (void*)memory;
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
        }

        /// <summary>operator delete.</summary>
        internal static void delete(void* memory)
        {
            if (memory != null)
            {
                Marshal.FreeHGlobal((IntPtr)memory);
            }
        }

        /// <summary>Logger::Logger(Log): the logger writes to the managed log.</summary>
        internal static Logger* LoggerConstruct(Logger* logger, Log log)
        {
            logger->m_logging.m_log = GCHandle.ToIntPtr(GCHandle.Alloc(log));
            return logger;
        }

        /// <summary>Logger::~Logger.</summary>
        internal static void LoggerDestroy(Logger* logger)
        {
            if (logger->m_logging.m_log != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(logger->m_logging.m_log).Free();
                logger->m_logging.m_log = IntPtr.Zero;
            }
        }

        /// <summary>Installs the logger the native code writes through.</summary>
        internal static void SetLogging(ILogging* logging)
        {
            s_logging = logging;
        }

        /// <summary>CkSocket::Close(maxWaitMs); false for no socket.</summary>
        internal static bool SocketClose(CkSocket* socket, int maxWaitMs)
        {
            if (socket == null)
            {
                return false;
            }
            return socket->Close(maxWaitMs);
        }

        /// <summary>CkSocketAborter::CkSocketAborter.</summary>
        internal static CkSocketAborter* SocketAborterConstruct(CkSocketAborter* aborter)
        {
            aborter->m_progress.Initialize();
            return aborter;
        }

        /// <summary>CkSocketAborter::Abort: stops the socket the aborter was given to.</summary>
        internal static void SocketAborterAbort(CkSocketAborter* aborter)
        {
            aborter->m_progress.RequestAbort();
        }

        /// <summary>CkSocket::put_HeartbeatMs: how often the socket consults its progress object while it waits.</summary>
        internal static void SocketSetHeartbeatMs(CkSocket* socket, int heartbeatMs)
        {
            socket->HeartbeatMs = heartbeatMs;
        }

        /// <summary>CkSocket::put_EventCallbackObject.</summary>
        internal static void SocketSetEventCallbackObject(CkSocket* socket, CkBaseProgress* progress)
        {
            socket->EventCallbackObject = progress;
        }

        /// <summary>CkSocket::get_IsConnected; false for no socket.</summary>
        internal static bool SocketIsConnected(CkSocket* socket)
        {
            return socket != null && socket->IsConnected;
        }

        /// <summary>
        /// Sends the refused sign-in message. The last argument is 0 at every call shown.
        /// </summary>
        internal static bool SendAuthInfoFailed(CkSocket* socket, _AUTH_INFO_FAILED* message, int reserved)
        {
            if (socket == null || message == null)
            {
                return false;
            }
            return socket->SendString(ClientToAgentProtocolEngine.FormatLine(ClientToAgentProtocolEngine.AuthFailedReply, message->GetReason()));
        }

        /// <summary>
        /// Sends the failed session request message. The last argument is 0 at every call shown.
        /// </summary>
        internal static bool SendSessionFailed(CkSocket* socket, _MSG_GW_SESSION_FAILED* message, int reserved)
        {
            if (socket == null || message == null)
            {
                return false;
            }
            return socket->SendString(ClientToAgentProtocolEngine.FormatLine(ClientToAgentProtocolEngine.SessionFailedReply, message->ErrorCode.ToString(), message->GetMessage()));
        }

        internal static void LogInfo(string message)
        {
            if (s_logging != null)
            {
                s_logging->Info(message);
            }
        }

        internal static void LogError(string message)
        {
            if (s_logging != null)
            {
                s_logging->Error(message);
            }
        }
    }
}
