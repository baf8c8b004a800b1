/*
 * Sends exceptions from the admin console UI through a fixed chain of type checks. Each check
 * either handles one kind of failure and stops the chain, or returns false so the next check runs.
 * Connection failures open a reconnecting dialog. License failures raise an event or show a
 * message. Anything no check claims falls through to a general exception dialog. The
 * post-exception action decides whether an Abort or a license error kills the process.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;

namespace TelneLor.Server.AdminConsole.AppManagement
{
    /// <summary>
    /// Handles app exceptions when the configured behavior is <see cref="UnhandledExceptionMode.CatchException"/>
    /// </summary>
    internal class AppExceptionHandler
    {
        /// <summary>
        /// Built in the constructor with the static ShowThreadExceptionDialog as its callback.
        /// </summary>
        private readonly ExceptionHandler commonExceptionHandler;
        /// <summary>
        /// Static so every static check method can log through the same instance.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Notifies subscribers that license violation occurred. State parameter specifies whether the license is not found (true) or license count is exceeded (false).
        /// </summary>
        public static event LicenseNotFoundDelegate OnLicenseViolation;

        /// <summary>
        /// State boolean indicates whether the license is not found (true) or whether the license count exceeded the maximum (false).
        /// </summary>
        /// <param name="state">Boolean. True: License is not found. False: License count is exceeded.</param>
        public delegate void LicenseNotFoundDelegate(object state);

        public AppExceptionHandler()
        {
            this.commonExceptionHandler = new ExceptionHandler(ShowThreadExceptionDialog);
        }

        /// <summary>
        /// Displays the exception dialog for exceptions thrown from the WinForms UI
        /// </summary>
        public static void ShowThreadExceptionDialog(Exception exception, ExceptionHandler.PostExceptionAction postExceptionAction = ExceptionHandler.PostExceptionAction.Continue)
        {
            // Every check except the endpoint one tests this innermost exception. For example, an
            // exception whose InnerException is a SocketException reaches CheckConnectionException
            // as that SocketException.
            Exception baseException = exception.GetBaseException();
            _log.InfoFormat("ShowThreadExceptionDialog() called with exception of type '{0}', base exception of type '{1}', and post-exception action of {2}", exception.GetType().ToString(), baseException.GetType().ToString(), postExceptionAction.ToString());

            // Runs first and tests the outer exception. If the user aborts and the action is not
            // Terminate, it returns false and the chain continues, usually ending at the general
            // dialog.
            if (CheckEndpointNotFoundException(exception, postExceptionAction)) {
                return;
            }

            if (CheckConnectionException(baseException, postExceptionAction)) {
                return;
            }

            if (CheckLicenseNotFoundException(baseException)) {
                return;
            }

            if (CheckLicenseViolatedException(baseException, postExceptionAction)) {
                return;
            }

            if (CheckHandledException(baseException)) {
                return;
            }

            if (CheckOtiNotAvailableException(baseException)) {
                return;
            }
          
            // Reached only when no check claimed the exception; the flag tells the dialog whether
            // the action is Terminate.
            var exceptionDialog = new ExceptionDialog(exception, postExceptionAction == ExceptionHandler.PostExceptionAction.Terminate);
            exceptionDialog.ShowDialog();
        }

        public static void HandleServiceConnectionException(EndpointNotFoundException exception)
        {
            // Forces Terminate so that aborting the reconnecting dialog kills the process instead
            // of letting the chain continue.
            ShowThreadExceptionDialog(exception, ExceptionHandler.PostExceptionAction.Terminate);
        }

        private static bool CheckHandledException(Exception exception)
        {
            if (exception is HandledException)
            {
                _log.Error("Connection error occurred: " + exception.Message);
                Utils.ShowAppErrorMessage(exception.Message);
                return true;
            }
            return false;
        }

        private static bool CheckEndpointNotFoundException(Exception exception, ExceptionHandler.PostExceptionAction postExceptionAction)
        {
            if (exception is EndpointNotFoundException)
            {
                _log.Error("Connection error occurred: " + exception.Message);
                // Fills the resource text with the exception message as argument 0 and a line
                // break as argument 1.
                string message = string.Format(Resources.DWGUICODE_OK0_19, exception.Message, Environment.NewLine);

                DialogResult dialogResult = ReconnectingDialog.ShowDialogWithMessage(message);
                // Abort kills the process only under Terminate; otherwise the method falls through
                // and returns false. Any non-Abort result counts as handled, but only OK signals
                // the connection watcher.
                if (dialogResult == DialogResult.Abort)
                {
                    if (postExceptionAction == ExceptionHandler.PostExceptionAction.Terminate)
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                }
                else
                {
                    if (dialogResult == DialogResult.OK)
                    {
                        OnEndpointNotFountExceptionHandled();
                    }

                    return true;
                }
            }

            return false;
        }

        private static void OnEndpointNotFountExceptionHandled()
        {
            // Sets the signaler on the shared watcher instance after the user chose OK in the
            // reconnecting dialog.
            AppServiceConnectionWatcher.Instance.ConnectionSignaler.Set();
        }

        private static bool CheckConnectionException(Exception exception, ExceptionHandler.PostExceptionAction postExceptionAction)
        {
            if (exception is System.Net.Sockets.SocketException)
            {
                _log.Error("Connection error occurred: " + exception.Message);
                string message = string.Format(Resources.DWGUICODE_OK0_19, exception.Message, Environment.NewLine);

                DialogResult dialogResult = ReconnectingDialog.ShowDialogWithMessage(message);
                // Unlike the endpoint check, Abort here kills the process whatever the
                // post-exception action is. Any other result counts as handled.
                if (dialogResult == DialogResult.Abort)
                {
                    Process.GetCurrentProcess().Kill();
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        private static bool CheckLicenseNotFoundException(Exception exception)
        {
            // Handled only when a subscriber is attached, so the subscriber list decides whether
            // this exception reaches the general dialog.
            if (exception is LicenseNotFoundException && OnLicenseViolation != null)
            {
                OnLicenseViolation(true);
                return true;
            }
            return false;
        }

        private static bool CheckLicenseViolatedException(Exception exception, ExceptionHandler.PostExceptionAction postExceptionAction)
        {
            var message = string.Empty;
            var errorText = string.Empty;
            var isLicenseProblem = false;
            // Both type tests run in turn; an exception matching both would end with the second
            // block's message and log text.
            if (exception is UsersCountExceededLicenseException)
            {
                message = Resources.DWGUICODE_OK0_21;
                errorText = "The number of enabled users exceeded the number of license seats.";
                isLicenseProblem = true;
            }
            if (exception is UsersCountFullLicenseException)
            {
                message = Resources.DWGUICODE_OK0_99;
                errorText = "The number of enabled users is maximal that the licence allows.";
                isLicenseProblem = true;
            }

            if (isLicenseProblem)
            {
                _log.Error(errorText);
                Utils.ShowAppErrorMessage(message);
                // Under Terminate the process is killed after the message is shown; otherwise the
                // exception counts as handled.
                if (postExceptionAction == ExceptionHandler.PostExceptionAction.Terminate)
                {
                    Process.GetCurrentProcess().Kill();
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        private static bool CheckOtiNotAvailableException(Exception exception)
        {
            if (exception is OtiNotAvailableException)
            {
                // Unlike the other checks this one logs nothing; the user only sees the resource
                // message before the chain stops.
                var message = Resources.DWGUIDCODE_JK0_1;
                Utils.ShowAppErrorMessage(message);
                return true;
            }
            return false;
        }
    }

}
