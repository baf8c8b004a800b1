/*
 * Runs a background loop that, after a startup delay, rereads the sync source list on each pass
 * and does at most one operation per pass: first a pending deletion, then a manual sync, then a
 * regular sync that is due. Start links a token source to the caller's token, clears leftover
 * Synchronizing flags through ValidateSources, and then launches the loop as a long-running task.
 * When nothing is due, the loop sleeps on an auto-reset event until the next due time, capped at
 * one hour, or until SetSyncNotificationEvent or Stop signals it. Stop cancels the shared token,
 * wakes the loop and waits a bounded time for it to end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Csla;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;


namespace TelneLor.Server.RoleCentralServer.Executive
{
    public sealed class SyncScheduler
    {
        private readonly TimeSpan _startupDelay;
        private readonly TimeSpan _shutdownMaxWaitingTime;
        /// <summary>
        /// Cap on one idle wait, so the source list is reread at least once an hour even if no one
        /// signals the event.
        /// </summary>
        private readonly TimeSpan _syncNotificationMaxWatingTime;
        /// <summary>
        /// Auto-reset, so each Set releases one wait and then clears itself; a Set made while the
        /// loop is busy stays pending and makes the next wait return at once.
        /// </summary>
        private readonly AutoResetEvent _syncNotificationEvent;
        private readonly ISWLogger _logger;
        private Task _syncTask;
        /// <summary>
        /// Null until Start creates it; the loop and Stop both read the token from this field.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public CancellationTokenSource CancellationTokenSource
        {
            get { return _cancellationTokenSource; }
            set { _cancellationTokenSource = value; }
        }

        public SyncScheduler(ISWLogger logger)
        {
            _logger = logger;
            _startupDelay = TimeSpan.FromMinutes(2);
            _syncNotificationEvent = new AutoResetEvent(false);
            _syncNotificationMaxWatingTime = TimeSpan.FromHours(1);
            _shutdownMaxWaitingTime = TimeSpan.FromMinutes(2);
        }

        private void SyncSchedulerJob()
        {
            _logger.InfoFormat("Sync Scheduler thread started. Waiting for [{0}] minutes...", _startupDelay);
            
            // Waiting on the token's handle lets cancellation end the two-minute delay early,
            // after which the loop condition is false and the job ends.
            _cancellationTokenSource.Token.WaitHandle.WaitOne(_startupDelay);

            // The identity is set on the worker task before any of the data access below runs.
            ApplicationContext.LocalContext["CslaIdentity"] =
                CentralServerIdentity.CreateServerIdentity();

            _logger.Info("Staring scheduler loop..");

            while (!_cancellationTokenSource.Token.IsCancellationRequested)
            {
                // If reading fails the list is empty, so all three operations return false and the
                // loop waits the full hour unless signalled.
                var sourceList = GetSyncSourceListSafety();
                
                if(_cancellationTokenSource.Token.IsCancellationRequested)
                    break;

                // Returning true means an operation was handled and the list must be read again
                // before the next choice.
                if (TryDeleteSource(sourceList))
                    continue;

                if (_cancellationTokenSource.Token.IsCancellationRequested)
                    break;

                if (TrySyncManually(sourceList))
                    continue;

                if (_cancellationTokenSource.Token.IsCancellationRequested)
                    break;

                TimeSpan? timeToNextSync;

                if (TrySyncRegular(sourceList, out timeToNextSync))
                    continue;

                // Example: a source due in 10 minutes gives a 10-minute wait; one due in 3 hours,
                // or no scheduled source, gives the one-hour cap.
                var timeToWait = timeToNextSync.HasValue && timeToNextSync.Value < _syncNotificationMaxWatingTime ? 
                                    timeToNextSync.Value : _syncNotificationMaxWatingTime;
                _logger.Debug("Wait until someone is set event.");
                _syncNotificationEvent.WaitOne(timeToWait);    
            }

            _logger.Info("SyncScheduler thread finished.");
        }

        /// <summary>
        /// Of the sources with no pending action and a schedule other than NotSynchronize, it takes
        /// the one with the earliest NextSync. If that one is due, it is synchronized and true is
        /// returned, even when the sync throws, so the loop rereads the list. Otherwise false is
        /// returned with the time left, or null when no source qualifies.
        /// </summary>
        public bool TrySyncRegular( IEnumerable<SyncSource> sourceList, out TimeSpan? timeToNextSync)
        {
            _logger.Trace("TrySyncRegular invoked.");

            var sources =
                sourceList.Where(
                    el =>
                        (el.Action == SyncSource.SourceActions.None) &&
                        el.ScheduledSyncType != SyncSource.SyncScheduleType.NotSynchronize)
                    .OrderBy(el => el.NextSync);

            var nextSource = sources.FirstOrDefault();

            if (nextSource != null)
            {
                // NextSync is compared with UTC time, so it must hold a UTC value.
                var now = DateTime.UtcNow;

                if (nextSource.NextSync <= now)
                {
                    try
                    {
                        _logger.DebugFormat("Synchronize source with Name [{0}], ID [{1}].", nextSource.Name, nextSource.ID);
                        SourceSynchronizer.SynchronizeSource(nextSource, _cancellationTokenSource.Token);
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "Sync Regular");
                    }

                    timeToNextSync = null;
                    
                    return true;
                }

                // Example: NextSync at 12:30 and now 12:00 gives 30 minutes.
                timeToNextSync = nextSource.NextSync - now;

                _logger.DebugFormat("Time to next source sync [{0}].", timeToNextSync);

                return false;
            }

            timeToNextSync = null;
            
            return false;
        }

        public bool TryDeleteSource(IEnumerable<SyncSource> sourceList)
        {
            _logger.Trace("TryDeleteSource invoked.");

            // HasFlag matches sources whose action combines MarkForDelete with other flags too;
            // only the first match is handled per pass.
            var source = sourceList.FirstOrDefault(el => el.Action.HasFlag(SyncSource.SourceActions.MarkForDelete));
            if (source != null)
            {
                try
                {
                    _logger.DebugFormat("Delete source with Name [{0}], ID [{1}].",
                        source.Name, source.ID);
                    SyncSource.DeleteSyncSourceByID(source.ID);
                }
                catch (Exception ex)
                {
                    LogException(ex, "Delete Source");
                    return false;
                }

                // Returns true only when deletion succeeded. A failed deletion lets the other
                // operations and the wait run before it is tried again.
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Unlike deletion, this returns true even when the sync throws, so a failed manual sync
        /// still counts as handled for this pass.
        /// </summary>
        public bool TrySyncManually(IEnumerable<SyncSource> sourceList)
        {
            _logger.Trace("TrySyncManually invoked.");
            
            var source = sourceList.FirstOrDefault(el => el.Action.HasFlag(SyncSource.SourceActions.MarkForManualSync));
            if (source != null)
            {
                try
                {
                    _logger.DebugFormat("Synchronize source with Name [{0}], ID [{1}].", source.Name,
                        source.ID);
                    SourceSynchronizer.SynchronizeSource(source, _cancellationTokenSource.Token);
                }
                catch (Exception ex)
                {
                    LogException(ex, "Sync Manual");
                }

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Each source still flagged Synchronizing is reported as an error and a warning event, has
        /// the flag removed and gets an Error status. Each source has its own try, so one failure
        /// does not stop the rest.
        /// </summary>
        public void ValidateSources(IEnumerable<SyncSource> sourceList)
        {
            _logger.Info("Validate existing sources that sync was not terminated.");

            var incompletedSyncList = sourceList.Where(el => el.Action.HasFlag(SyncSource.SourceActions.Synchronizing));
            foreach (var source in incompletedSyncList)
            {
                try
                {
                    var message = string.Format("Source with Name [{0}], ID [{1}] is not properly finished synchronization process.",
                        source.Name, source.ID);
                    _logger.Error(message);

                    EventLogger.Instance.LogWarning(message, EventLogger.EventId.WAR2009SynchronizationStoppedUnexpectedly);
                    SyncSource.RemoveAction(source.ID, SyncSource.SourceActions.Synchronizing);
                    SyncSource.SetLastSyncStatus(source.ID, SyncSource.LastSyncStatusCode.Error, "Synchronization terminated unexpectedly");
                }
                catch (Exception ex)
                {
                    LogException(ex, "Validate Sources");
                }
            }
        }

        private void LogException(Exception exception, String operation)
        {
            _logger.ErrorFormat("SyncScheduler - Exception caught during '{0}'. Exception type:{1}, Exception message:{2}, Exception stack trace: {3}.", operation,exception.GetType(), exception.Message, exception.StackTrace);
        }

        /// <summary>
        /// Never throws; a failed read is logged and yields an empty sequence.
        /// </summary>
        private IEnumerable<SyncSource> GetSyncSourceListSafety()
        {
            var sources = Enumerable.Empty<SyncSource>();
            try
            {
                sources = SyncSourceList.GetSyncSources();
            }
            catch (Exception ex)
            {
                LogException(ex, "Get Sync Source List");
            }

            return sources;
        }

        public void Start(CancellationToken cancellationToken)
        {
            _logger.Info("SyncScheduler Starting..");

            // The linked source is cancelled either by the caller's token or by Stop.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            var sourceList = GetSyncSourceListSafety();
            // This runs before the task starts, so the loop never sees those Synchronizing flags.
            ValidateSources(sourceList);

            // LongRunning requests a dedicated thread, as the job blocks on waits for long
            // periods; if the token is already cancelled the task does not start.
            _syncTask = Task.Factory.StartNew(SyncSchedulerJob, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current);
        }

        public void Stop()
        {
            _logger.Info("SyncScheduler Stopping..");
            try
            {
                _cancellationTokenSource.Cancel();
                // Waking the loop lets it see the cancellation at once instead of after up to an
                // hour.
                _syncNotificationEvent.Set();
                // Returns after two minutes even if a sync is still running, so Stop can finish
                // while the loop is still active; faults from the task arrive as
                // AggregateException.
                _syncTask.Wait(_shutdownMaxWaitingTime);
            }
            catch (AggregateException ae)
            {
                // Flatten unwraps nested aggregates, and returning true marks every inner
                // exception handled, so none are rethrown.
                ae.Flatten().Handle(innnerException =>
                {
                    LogException(innnerException, "stop");
                    return true;
                });
            }
            catch (Exception ex)
            {
                LogException(ex, "stop");
            }

            _logger.Info("SyncScheduler Stopped..");
        }

        /// <summary>
        /// Wakes an idle loop so it rereads the list and acts on new marks without waiting for the
        /// timeout.
        /// </summary>
        public void SetSyncNotificationEvent()
        {
            _syncNotificationEvent.Set();
        }

    }
}
