/*
 * Keeps one process-wide gateway object that owns a native logger and a listening socket, and
 * publishes connection, disconnection and fatal-error events to subscribers. The static
 * constructor builds the log, the single instance and the shutdown event. Callers must then call
 * Initialize before Instance will hand out that object. Shutdown signals the shared event, waits a
 * bounded time for the listening thread, and then closes the native listening socket whatever
 * happened. Subscribers attach through synchronized accessors, and each raise method invokes a
 * snapshot of the handler list.
 */
using System;
using TelneLor.Server.RoleMobileGateway.Common;
using System.Threading;
using System.Collections.Generic;
using ValteMex.Logging;
using MrcMessages;
using System.Linq;
using TelneLor.Server.Common;
using GatewayMessages;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;

namespace BrideTra
{
    public sealed partial class GatewayLibrary : IDisposable
    {
        /// <summary>
        /// Used in milliseconds by the shutdown join, which waits 1500 + 100 = 1600 ms for the
        /// listening thread.
        /// </summary>
        private static int m_acceptConnectionTimeout;
        private static GatewayLibrary m_instance;
        private static IExecutive m_ExecutiveServices;
        private static ManualResetEvent m_pShutdown;
        private static Thread m_listeningSocketThread;
        private static Log _log;
        private unsafe Logger* m_pLogger;
        private unsafe CkSocket* m_pListeningSocket;
        /// <summary>
        /// Backing delegates for the three events, each null while no handler is attached.
        /// </summary>
        private EventHandler<ErrorInfo> OnFatalError_field;
        private EventHandler<ManagedSocketWrapper> OnClientSocketConnected_field;
        private EventHandler<SessionInfo> OnClientSocketDisconnected_field;

        /// <summary>
        /// Same guarded allocation as the socket wrapper: the 8-byte block is deleted only if
        /// building the Logger throws. A null result is still passed to SetLogging.
        /// </summary>
        private unsafe GatewayLibrary()
        {
            {
                Logger* logger;
                Logger* memory = (Logger*)Module1.@new(8u);
                bool constructed = false;
                try
                {
                    if (memory != null)
                    {
                        logger = Module1.LoggerConstruct(memory, _log);
                        constructed = true;
                    }
                    else
                    {
                        logger = null;
                        constructed = true;
                    }
                }
                finally
                {
                    if (!constructed)
                    {
                        Module1.delete(memory);
                    }
                }
                m_pLogger = logger;
                Module1.SetLogging((ILogging*)logger);
            }
        }

        static GatewayLibrary()
        {
            m_acceptConnectionTimeout = 1500;
            // _log must exist before the instance is built, because the private constructor passes
            // it to LoggerConstruct; swapping these two lines would hand that call a null log.
            _log = new Log();
            GatewayLibrary.m_instance = new GatewayLibrary();
            m_pShutdown = new ManualResetEvent(false);
        }

        /// <summary>
        /// Only stores the reference, so passing null leaves Instance still throwing.
        /// </summary>
        public static void Initialize(IExecutive executiveServices)
        {
            m_ExecutiveServices = executiveServices;
        }

        public static GatewayLibrary Instance
        {
            get
            {
                // The instance already exists from the static constructor; this check only
                // enforces that Initialize ran first.
                if (m_ExecutiveServices == null)
                {
                    throw new InvalidOperationException("GatewayLibrary::Initialize() must be called before calling the Instance property.");
                }
                return m_instance;
            }
        }

        public unsafe void ShutdownListeningSocket()
        {
            try
            {
                // The event is set before the join, and Join gives up after 1600 ms. Its false
                // result is ignored, so shutdown continues even if the thread is still running.
                m_pShutdown.Set();
                m_listeningSocketThread.Join(m_acceptConnectionTimeout + 100);
            }
            catch (Exception ex)
            {
                // A null thread or any other failure in the block above is logged here and not
                // rethrown.
                _log.ErrorFormat("GatewayLibrary::ShutdownListeningSocket() errror occured. Error Message:{0}, Stack Trace: {1}.", ex.Message, ex.StackTrace);
            }
            finally
            {
                // Runs on every path, including after a logged exception, so the listening socket
                // is closed even when the wait failed.
                Module1.SocketClose(m_pListeningSocket, 0);
            }
        }

        public event EventHandler<ErrorInfo> OnFatalError
        {
            // Synchronized on an instance accessor locks this object, so concurrent subscribe and
            // unsubscribe calls cannot lose a combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                OnFatalError_field = (EventHandler<ErrorInfo>)Delegate.Combine(OnFatalError_field, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                OnFatalError_field = (EventHandler<ErrorInfo>)Delegate.Remove(OnFatalError_field, value);
            }
        }

        [SpecialName]
        protected void raise_OnFatalError(object sender, ErrorInfo e)
        {
            // Copied to a local first, so a handler removed on another thread between the null
            // check and the call cannot leave a null delegate being invoked.
            EventHandler<ErrorInfo> oEvent = OnFatalError_field;
            if (oEvent != null)
            {
                oEvent(sender, e);
            }
        }

        public event EventHandler<ManagedSocketWrapper> OnClientSocketConnected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                OnClientSocketConnected_field = (EventHandler<ManagedSocketWrapper>)Delegate.Combine(OnClientSocketConnected_field, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                OnClientSocketConnected_field = (EventHandler<ManagedSocketWrapper>)Delegate.Remove(OnClientSocketConnected_field, value);
            }
        }

        [SpecialName]
        protected void raise_OnClientSocketConnected(object sender, ManagedSocketWrapper e)
        {
            // Same snapshot-then-check pattern as raise_OnFatalError.
            EventHandler<ManagedSocketWrapper> oEvent = OnClientSocketConnected_field;
            if (oEvent != null)
            {
                oEvent(sender, e);
            }
        }

        public event EventHandler<SessionInfo> OnClientSocketDisconnected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                OnClientSocketDisconnected_field = (EventHandler<SessionInfo>)Delegate.Combine(OnClientSocketDisconnected_field, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                OnClientSocketDisconnected_field = (EventHandler<SessionInfo>)Delegate.Remove(OnClientSocketDisconnected_field, value);
            }
        }

        [SpecialName]
        protected void raise_OnClientSocketDisconnected(object sender, SessionInfo e)
        {
            EventHandler<SessionInfo> oEvent = OnClientSocketDisconnected_field;
            if (oEvent != null)
            {
                oEvent(sender, e);
            }
        }

        /// <summary>
        /// ReleaseNative() runs only on the explicit Dispose path.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the GC not to finalize this object once the native side has been released.
            GC.SuppressFinalize(this);
        }
    }
}
