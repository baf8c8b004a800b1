/*
 * Runs an ordered list of configuration commands one by one, either on a long-running background
 * task (ExecuteAsync) or on the calling thread (Execute), then notifies the caller through
 * OnWorkComplete and hides the optional progress form. WorkerMethod drives the list: a
 * ManualResetEvent lets Pause block the loop before the next command, and Cancel wakes it so it
 * can stop. If a command reports failure or an exception escapes, commands are rolled back from
 * the current index down to 0; otherwise every command saves its state. Either way all commands
 * are disposed, the optional continueWith action runs, and any captured exception goes to
 * ReportException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using TelneLor.Server.ConfigurationWizard.Common.Commands;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.Services
{
    internal class FlowExecutor : IDisposable
    {
        private readonly IList<BaseCommand> _commandList;
        private ISWLogger _logger;
        private Action _continueWith;
        private Action _showProgressForm;
        private Action _hideProgressForm;
        /// <summary>
        /// Starts signalled so the worker runs straight away; Pause resets it, and the worker then
        /// blocks at WaitOne before the next command until Resume or Cancel sets it again.
        /// </summary>
        private ManualResetEvent _commandManager = new ManualResetEvent(true);
        /// <summary>
        /// Set by Cancel and also by WorkerMethod when a command fails, so IsCancelled is true
        /// after a failed run as well as after a cancel.
        /// </summary>
        private bool _cancellationRequested = false;
        private bool _result = true;
        /// <summary>
        /// Shared by the run loop and RollBackProcessedCommands: when the loop stops early it
        /// points at the command that failed or was about to run, and the rollback counts it down,
        /// leaving it at -1.
        /// </summary>
        private int _currentCommandIndex = 0;
        private int _actionsCount = 0;
        private Task _asyncJob;
        
        /// <summary>
        /// Receives the zero-based index of each command that succeeds, then each descending index
        /// during rollback; with ExecuteAsync it is called on the worker's thread.
        /// </summary>
        public Action<int> ReportProgress;
        public Action OnWorkComplete;
        public Action<Exception> ReportException;

        #region Initialization

        internal FlowExecutor(IList<BaseCommand> commandList, ISWLogger logger, Action continueWith = null,  Action showProgressForm = null, Action hideProgressForm = null)
        {
            _continueWith = continueWith;
            _commandList = commandList;
            _logger = logger;
            _currentCommandIndex = 0;
            _cancellationRequested = false;
            _showProgressForm = showProgressForm;
            _hideProgressForm = hideProgressForm;
            // Counts one step per command plus one for continueWith when it is given, for example
            // 4 commands with a continueWith give 5; exposed through ActionsCount.
            _actionsCount = continueWith == null ? commandList.Count : commandList.Count + 1;
        }

        #endregion
        #region Public methods
        /// <summary>
        /// _asyncJob holds the continuation, not the worker task itself; the continuation disposes
        /// the finished worker task and calls OnFinish after WorkerMethod returns, while the show
        /// callback runs on the caller's thread right after the task is started.
        /// </summary>
        public void ExecuteAsync()
        {
            //Starting the async task.
            _asyncJob = Task.Factory.StartNew(WorkerMethod, TaskCreationOptions.LongRunning).ContinueWith(prevTask =>
            {
                if ( prevTask.IsCompleted)
                {
                    prevTask.Dispose();
                }
                OnFinish();
            });
            //Showing the progress form to follow the progress of the async task.
            if (_showProgressForm != null)
            {
                _showProgressForm();
            }
        }

        public void Execute()
        {
            WorkerMethod();
            OnFinish();
        }
        #region Private methods

        void OnFinish()
        {
            if (OnWorkComplete != null)
            {
                // A throwing completion handler is logged and passed to ReportException, so the
                // progress form is still hidden below.
                try
                {
                    OnWorkComplete();
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("FlowExecutor: Exception caught during flowexecutor on finish. Exception message: {0}, Stack trace: {1}.", ex.Message,
                        ex.StackTrace);
                    if (ReportException != null)
                    {
                        ReportException(ex);
                    }
                }
            }
            if (_hideProgressForm != null)
            {
                _hideProgressForm();
            }
        }
        private void WorkerMethod()
        {
            // Reset on every run so an earlier failure does not carry over into Result.
            _result = true;
            Exception lastEx = null;
            try
            {
                _currentCommandIndex = 0;
                while (_currentCommandIndex < _commandList.Count)
                {
                    // Blocks here while paused; checking the flag right after waking lets Cancel
                    // stop a paused flow without running another command.
                    _commandManager.WaitOne();
                    if (_cancellationRequested)
                        break;

                    var command = _commandList[_currentCommandIndex];
                    _logger.InfoFormat("FlowExecutor: executing command of type {0}", command.GetType().Name);
                    command.Execute();
                    // Command failed
                    if (!command.ExecutionSuccess)
                    {
                        // Setting the flag routes the run into the rollback branch below; the
                        // index is not advanced, so the failed command is included in the
                        // rollback.
                        _cancellationRequested = true;
                        _result = false;
                        lastEx = command.LastException;
                        break;
                    }
                    //Progress reporting
                    else
                    {
                        if (ReportProgress != null)
                        {
                            ReportProgress(_currentCommandIndex);
                        }
                    }
                    _currentCommandIndex++;    
                }
                // If we failed in the middle of the flow, we should rollback previously execute commands.
                if (_cancellationRequested)
                {                    
                    RollBackProcessedCommands();
                }
                // Otherwise, save all the states
                else
                {                    
                    SaveCommandStates();
                }
                // Runs after both rollback and save, so on the normal path every command is
                // disposed once.
                CleanupCommands();    
            }
            catch (Exception ex)
            {
                // Any exception escaping the loop or the save step lands here; the flow counts as
                // failed, is rolled back from the current index and disposed, and the exception is
                // reported below.
                _result = false;
                lastEx = ex;
                _logger.ErrorFormat("FlowExecutor: Exception occured while running configuration commands. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                RollBackProcessedCommands();
                CleanupCommands();
            }
            if (_continueWith != null)
            {
                // continueWith runs after success and failure alike; its own exceptions are only
                // logged and never reach ReportException or change Result.
                try
                {
                    _continueWith();
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("FlowExecutor: Exception occured while running configuration commands. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                }
            }

            // If there was exception inside the command (not the ones handled in ExecutionSuccess), 
            // send it outside so the UI can show error message            
            if (lastEx != null)
            {
                if (ReportException != null)
                {
                    ReportException(lastEx);
                }
            }
        }

        /// <summary>
        /// Walks from _currentCommandIndex down to 0 calling Rollback, so work is undone in reverse
        /// execution order; a command that fails to roll back is logged and the rest still run.
        /// With an empty list nothing runs.
        /// </summary>
        private void RollBackProcessedCommands()
        {
            if (_commandList.Count > 0)
            {
                //Runs the rollback method on the processed commands in reverse order.
                do
                {
                    try
                    {
                        _commandList[_currentCommandIndex].Rollback();
                        //Progress reporting
                        if (ReportProgress != null)
                        {
                            ReportProgress(_currentCommandIndex);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorFormat("FlowExecutor: Exception occured while rolling back configuration commands. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                    }
                    _currentCommandIndex--;
                } while (_currentCommandIndex >= 0);
            }
        }

        /// <summary>
        /// Called only when the loop ends without failure or cancel; a SaveState exception is not
        /// caught here and reaches WorkerMethod's catch.
        /// </summary>
        private void SaveCommandStates()
        {
            if (_commandList != null)
            {
                foreach (var command in _commandList)
                {
                    command.SaveState();
                }
            }
        }

        private void CleanupCommands()
        {
            if(_commandList != null)
            {
                foreach (var command in _commandList)
                {
                    try
                    {
                        command.Dispose();
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorFormat("FlowExecutor: Exception occured while disposing configuration commands. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                    }                    
                }
            }
        }

        /// <summary>
        /// Sets the event as well as the flag so a paused worker wakes and sees the cancel; a
        /// command already executing is not interrupted.
        /// </summary>
        public void Cancel()
        {
            _cancellationRequested = true;
            _commandManager.Set();
        }

        public void Pause()
        {
            _commandManager.Reset();
        }

        public void Resume()
        {
            _commandManager.Set();
        }

        #endregion
        #endregion
        #region Public properties

        public bool Result
        {
            get { return _result; }
        }

        /// <summary>
        /// Only detaches the logger and the public callbacks so no further notifications reach
        /// subscribers; the commands are disposed by the worker, not here.
        /// </summary>
        public void Dispose()
        {
            _logger = null;
            ReportProgress = null;
            OnWorkComplete = null;
            ReportException = null;
        }

        public bool IsCancelled
        {
            get { return _cancellationRequested; }
        }

        public int ActionsCount
        {
            get { return _actionsCount; }
        }
        #endregion
    }
}
