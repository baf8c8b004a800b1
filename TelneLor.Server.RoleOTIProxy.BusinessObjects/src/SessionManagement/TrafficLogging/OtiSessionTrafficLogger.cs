/*
 * Periodically pushes traffic data for every attached session to storage. Sessions are attached
 * and detached by id in an in-memory repository under a lock. Start launches a worker task that,
 * on each interval, hands all attached sessions to an update function, which by default is
 * OtiSession.UpdateTraffic. Stop sets a flag, cancels the linked token and waits up to one
 * interval for the worker to exit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelneLor.Server.Common.Repository;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.TrafficLogging.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.TrafficLogging
{
    public class OtiSessionTrafficLogger : IOtiSessionTrafficLogger
    {
        #region Variables/Properties
        public static readonly string IntervalFileSettingName = "OtiSessionTrafficLogginIntervalInMs";

        /// <summary>
        /// Static, so it is shared by every instance of the logger, not just this one.
        /// </summary>
        private static readonly object _syncLock = new object();
        private InMemoryRepository<string, OtiSession> _sessionsData;
        private ISWLogger _logger;
        private CancellationTokenSource _cancellationTokenSource;
        private int _loggerInterval;
        private Task _workerTask;
        private bool _stopRequested;
        /// <summary>
        /// Receives the full set of attached sessions on each pass; the loop does not use its bool
        /// result.
        /// </summary>
        private Func<IEnumerable<OtiSession>, bool> _updateTrafficFunc;
        #endregion
        #region Constructor

        public OtiSessionTrafficLogger(int loggerInterval, CancellationToken cancellationToken, ISWLogger logger)
            : this(loggerInterval, cancellationToken, OtiSession.UpdateTraffic,logger)
        {
        }

        /// <summary>
        /// This internal overload lets the update step be replaced, for example by a stub, without
        /// touching the database.
        /// </summary>
        internal OtiSessionTrafficLogger(int loggerInterval, CancellationToken cancellationToken,  Func<IEnumerable<OtiSession>, bool> updateTrafficFunc, ISWLogger logger)
        {
            _stopRequested = false;
            _logger = logger;
            _sessionsData = new InMemoryRepository<string, OtiSession>();
            _loggerInterval = loggerInterval;
            // Linked to the caller's token, so either that token or Stop can end the worker.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            _updateTrafficFunc = updateTrafficFunc;
        }

        #endregion

        #region IOtiSessionTrafficLogger members

        public void AttachLogger(OtiSession session)
        {
            _logger.DebugFormat("OtiSessionTrafficLogger - Adding session:{0} for traffic logging.", session.SessionId);
            lock (_syncLock)
            {
                // Attaching an id that is already present is ignored, keeping the first session
                // object.
                if (!_sessionsData.Contains(session.SessionId))
                {
                    _sessionsData.Add(session.SessionId, session);
                }
            }
            _logger.DebugFormat("OtiSessionTrafficLogger - Added session:{0} for traffic logging.", session.SessionId);
        }

        public void DetachLogger(string sessionId)
        {
            _logger.DebugFormat("OtiSessionTrafficLogger - Removing session:{0} from traffic logging.", sessionId);
            lock (_syncLock)
            {
                // Detaching an unknown id is a no-op.
                if (_sessionsData.Contains(sessionId))
                {
                    _sessionsData.Remove(sessionId);
                }
            }
            _logger.DebugFormat("OtiSessionTrafficLogger - Removed session:{0} from traffic logging.", sessionId);
        }

        public void Start()
        {
            _logger.Info("OtiSessionTrafficLogger - Starting oti traffic logging service on Oti Proxy Role.");
            // If the token is already cancelled, StartNew does not run LoggingMethod.
            _workerTask = Task.Factory.StartNew(LoggingMethod, _cancellationTokenSource.Token,
                                                   TaskCreationOptions.PreferFairness, TaskScheduler.Default);
        }

        public void Stop()
        {
            // The flag and the cancellation both end the loop; cancelling also wakes the worker
            // from its wait.
            _stopRequested = true;
            try
            {
                _cancellationTokenSource.Cancel();
                Task.WaitAll(new[] {_workerTask}, _loggerInterval);
            }
            catch (AggregateException ex)
            {
                // A faulted worker surfaces as an AggregateException from WaitAll; each inner
                // exception is logged and treated as handled.
                ex.Flatten().Handle(innnerException =>
                {
                    _logger.ErrorFormat("OtiSessionTrafficLogger - Exception caught during stop method. Exception type:{0}, Exception message:{1}, Exception stack trace: {2}.",
                     innnerException.GetType(), innnerException.Message, innnerException.StackTrace);

                    return true;
                });
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("OtiSessionTrafficLogger - Exception caught during stop method. Exception type:{0}, Exception message:{1}, Exception stack trace: {2}.",
                    ex.GetType(), ex.Message, ex.StackTrace);
            }

        }
        #endregion

        #region Private methods

        private void LoggingMethod()
        {
            _logger.Info("OtiSessionTrafficLogger - Started oti traffic logging service on Oti Proxy Role.");

            while (!_stopRequested && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                // With no attached sessions the update is skipped, but the wait still runs.
                if (_sessionsData.Count > 0)
                {
                    try
                    {
                        _updateTrafficFunc(_sessionsData.GetValues());
                    }
                    catch (Exception ex)
                    {
                        // An update failure is logged and the loop goes on to the next interval.
                        _logger.ErrorFormat("OtiSessionTrafficLogger - Exception caught during traffic update. Exception type:{0}, Exception message:{1}, Exception stack trace: {2}.",
                            ex.GetType(), ex.Message, ex.StackTrace);
                    }
                }

                // Waits for the interval, or less if the token is cancelled, before the loop
                // checks its conditions again.
                WaitHandle.WaitAny(new WaitHandle[] {_cancellationTokenSource.Token.WaitHandle}, _loggerInterval);
            }

            _logger.Info("OtiSessionTrafficLogger - Stopped oti traffic logging service on Oti Proxy Role.");
        }

        #endregion
    }
}
