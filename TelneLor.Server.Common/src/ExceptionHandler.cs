/*
 * Installs process-wide last-chance handlers: the constructor subscribes to the Windows Forms
 * UI-thread exception event and to the app domain's unhandled-exception event. Either handler logs
 * the exception to the logger and the event log, passes it to the displayer if one was given, and
 * then kills the current process whatever happened before.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common
{
    public class ExceptionHandler
    {
        #region PostExceptionAction enum

        public enum PostExceptionAction
        {
            Terminate,
            Continue
        }

        #endregion

        private static readonly ISWLogger _log = new SWLogger();
        
        readonly Action<Exception, PostExceptionAction> _dialogDisplayer;

        public ExceptionHandler()
        {
            // CatchException sends UI-thread exceptions to ThreadException instead of the app
            // domain event; Windows Forms throws if this mode is set after a window exists, so the
            // handler has to be built first.
            Application.ThreadException += MainThreadException;
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += NonMainThreadException;
        }

        /// <summary>
        /// The displayer is called on both paths, always with Terminate, because the process is
        /// killed as soon as it returns.
        /// </summary>
        public ExceptionHandler(Action<Exception, PostExceptionAction> dialogDisplayer) : this()
        {
            _dialogDisplayer = dialogDisplayer;
        }

        private void MainThreadException(object sender, ThreadExceptionEventArgs t)
        {
            try
            {
                Exception ex = t.Exception;
                _log.Error("Unhandled exception in the main thread.", ex);
                EventLogger.EventLogger.Instance.LogException("Unhandled exception in the main thread.", EventLogger.EventLogger.EventId.TopLevelServiceEvent, ex);

                if (_dialogDisplayer != null)
                {
                    _dialogDisplayer(ex, PostExceptionAction.Terminate);
                }
            }
            catch (Exception ex2)
            {
                _log.ErrorFormat("Handling unhandled exception failed. Error: {0}, StackTrace: {1}", ex2.Message, ex2.StackTrace);
            }
            finally
            {
                // Kill sits in finally so that the process ends even when logging or the displayer
                // throws.
                Process.GetCurrentProcess().Kill();
            }
        }

        private void NonMainThreadException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // If the thrown object is not an Exception, this cast fails, the catch logs that,
                // and the process is still killed.
                Exception ex = (Exception) e.ExceptionObject;
                _log.Error("Unhandled exception.", ex);
                EventLogger.EventLogger.Instance.LogException("Unhandled exception.", EventLogger.EventLogger.EventId.TopLevelServiceEvent, ex);

                if (_dialogDisplayer != null)
                {
                    _dialogDisplayer(ex, PostExceptionAction.Terminate);
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Handling unhandled exception failed. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
            }
            finally
            {
                Process.GetCurrentProcess().Kill();
            }
        }
    }
}
