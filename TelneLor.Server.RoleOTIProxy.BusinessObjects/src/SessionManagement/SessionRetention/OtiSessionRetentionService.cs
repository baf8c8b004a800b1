/*
 * Runs a background cleanup pass on a fixed interval. Each pass loads the stored session list,
 * compares it with the ids the session engine currently holds, and bulk-deletes traffic for
 * sessions the engine no longer knows. Start schedules the loop as a task, Stop cancels it and
 * waits up to one interval, and Dispose releases the task once it has finished. Cancellation comes
 * either from Stop or from the token passed to the constructor, which is linked in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionRetention.Interface;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionRetention
{
    public class OtiSessionRetentionService : IOtiSessionRetentionService
    {
        #region Variables/Properties

        public static readonly string OtiRetentionServiceSettingName = "OtiRetentionServiceIntervalInMs";
        
        /// <summary>
        /// Set by Start and Stop; the worker loop returns through its cancellation checks.
        /// </summary>
        private ServiceState _state;
        private ISWLogger _logger;
        private CancellationTokenSource _cancellationTokenSource;
        private Task _retentionTask;
        private int _executionIntervalInMs;
        private ISessionEngine _sessionEngine;

        #endregion

        #region Constructor

        public OtiSessionRetentionService(int executionIntervalInMs, ISessionEngine sessionEngine, ISWLogger logger, CancellationToken cancellationToken)
        {
            _sessionEngine = sessionEngine;
            _executionIntervalInMs = executionIntervalInMs;
            _logger = logger;
            // A linked source lets Stop cancel the worker without cancelling the caller's token,
            // while cancelling the caller's token still stops the worker.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            _state = ServiceState.NotStarted;
        }

        #endregion

        #region Private methods

        private void OtiSessionRetentionMethod()
        {
            while (_state != ServiceState.StopRequested || _state != ServiceState.Stopped)
            {
                // Checked at the top so a cancellation that arrives between passes skips the
                // database work.
                var cancelToken = _cancellationTokenSource.Token;
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                try
                {
                OtiSessionList serverSessionList = OtiSessionList.GetSessionList();
                IEnumerable<String> sessionIds = _sessionEngine.GetActiveSessionList();
                // The dictionary gives constant-time membership checks; its values are unused.
                var activeSessionBag = sessionIds.ToDictionary(sessionId => sessionId, 
                                                               sessionId => (object)null);
                var sessionsToDelete = new List<OtiSession>();
                foreach (var serverSession in serverSessionList)
                {
                    // For example, stored sessions A, B and C with active ids A and C put only B
                    // in the delete list.
                    if (!activeSessionBag.ContainsKey(serverSession.SessionId))
                    {
                        sessionsToDelete.Add(serverSession);
                    }
                }

                // Sessions are removed in one bulk call per pass rather than one by one.
                OtiSession.DeleteTrafficBulked(sessionsToDelete);
                }
                catch (Exception ex)
                {
                    // A failed pass is logged and the loop continues, so one database error does
                    // not end the service.
                    _logger.ErrorFormat("Exception caught during OtiSessionRetentionService pass. Exception message: {0}, stack trace: {1}.",
                        ex.Message, ex.StackTrace);
                }

                // Sleeps for the interval but wakes at once when cancelled, so Stop does not have
                // to wait out a full interval.
                WaitHandle.WaitAny(new WaitHandle[] { _cancellationTokenSource.Token.WaitHandle }, _executionIntervalInMs);
                if (_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    return;
                }
            }
        }

        #endregion

        #region IOtiSessionRetentionService members

        public void Start()
        {
            try
            {
                // Passing the token means the task does not run if cancellation was already
                // requested before it starts.
                _retentionTask = Task.Factory.StartNew(OtiSessionRetentionMethod, _cancellationTokenSource.Token,
                                                       TaskCreationOptions.PreferFairness, TaskScheduler.Default);

                _state = ServiceState.Started;
                _logger.Info("OtiSessionRetentionService successfully started.");
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Exception caught during retention OtiSessionRetentionService. Exception message: {0}, stack trace: {1}.",
                    ex.Message, ex.StackTrace);
                throw;
            }
        }

        public void Stop()
        {
            _state = ServiceState.StopRequested;
            try
            {
                _logger.Info("OtiSessionRetentionService stop requested.");
                _cancellationTokenSource.Cancel();

                // Waits at most one interval for the worker to return.
                Task.WaitAny(new[] { _retentionTask }, _executionIntervalInMs);

                _state = ServiceState.Stopped;
                _logger.Info("OtiSessionRetentionService successfully stopped.");
            }
            catch (AggregateException ex)
            {
                // Each inner exception is logged and marked handled, so none propagates from Stop.
                ex.Flatten().Handle(innerException =>
                {
                    _logger.ErrorFormat("Exception caught during OtiSessionRetentionService stop. Exception message: {0}, stack trace: {1}.",
                        innerException.Message, innerException.StackTrace);
                    return true;
                });
                _state = ServiceState.Stopped;
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Exception caught during OtiSessionRetentionService stop. Exception message: {0}, stack trace: {1}.",
                    ex.Message, ex.StackTrace);
            }
        }

        public void Dispose()
        {
            _sessionEngine = null;

            if (_retentionTask != null)
            {
                // Task.Dispose throws on a task that has not completed, so a still-running task is
                // left undisposed.
                if (_retentionTask.IsCanceled || _retentionTask.IsCompleted || _retentionTask.IsFaulted)
                {
                    _retentionTask.Dispose();
                    _retentionTask = null;
                }
            }
            _logger = null;
        }

        #endregion

        #region Internal types
        private enum ServiceState
        {
            NotStarted,
            Started,
            StopRequested,
            Stopped
        }
        
        #endregion
    }
}
