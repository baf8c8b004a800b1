/*
 * Runs periodic clean up of remote hosts on a long-running background task. Start links a
 * cancellation source to the caller's token and launches CleanUpMonitor, which can clean once at
 * once and then cleans each time a one-day wait ends without cancellation. Stop cancels that
 * source and waits up to one cleanup period for the task. Each CleanUp pass refreshes the last
 * seen date of online hosts, marks long-inactive offline hosts as deleted, and then permanently
 * removes offline hosts that have stayed marked past a second threshold. Start must run before
 * Stop or CleanUpMonitor, since both use the cancellation source it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Configuration;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Csla;

namespace TelneLor.Server.RoleCentralServer.Executive
{
    /// <summary>
    ///     RemoteHostsCleanUpManager runs clean up of remote hosts on regular basis
    /// </summary>
    class RemoteHostsCleanUpManager
    {
        /// <summary>
        /// Defaults are 90 days before hiding and 30 days before permanent deletion. CleanUp
        /// replaces them with the configured day counts when those settings can be read.
        /// </summary>
        private TimeSpan defaultHideAfterPeriod = new TimeSpan(90, 0, 0, 0);
        private TimeSpan defaultDeleteAfterPeriod = new TimeSpan(30, 0, 0, 0);
        /// <summary>
        /// One day. It is both the length of each wait in the monitor loop and the longest time
        /// Stop waits for the worker task.
        /// </summary>
        private TimeSpan cleanUpPeriod = new TimeSpan(1, 0, 0, 0);

        /// <summary>
        /// Read in Start. When true, the monitor runs one clean up right away instead of first
        /// waiting a full period.
        /// </summary>
        private bool runOnStart;
        private Task workerTask;
        private CancellationTokenSource cancellationTokenSource;
        private static readonly ISWLogger log = new SWLogger();
        private static readonly string AppSettingsKey_DeleteRemoteHostsPermanentlyAfterDays =
            "DeleteRemoteHostsPermanentlyAfterDays";

        private static readonly string AppSettingsKey_HideInactiveRemoteHostsAfterDays =
            "HideInactiveRemoteHostsAfterDays";

        private static readonly string AppSettingsKey_RemoteHostsCleanUpManagerRunOnStart =
            "RemoteHostsCleanUpManagerRunOnStart";

        public void Start(CancellationToken cancelToken)
        {
            // A linked source lets either the caller's token or Stop cancel the worker, and Stop
            // and CleanUpMonitor both read this field.
            cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);

            //// Readin the settings from config
            ConfigurationFileSettingsHelper.TryReadAppSetting(AppSettingsKey_RemoteHostsCleanUpManagerRunOnStart, out runOnStart);

            //// Create working task and start worker cycle
            workerTask =
                Task.Factory.StartNew(CleanUpMonitor, cancellationTokenSource.Token, TaskCreationOptions.LongRunning,
                    TaskScheduler.Current);
        }

        public void Stop()
        {
            try
            {
                cancellationTokenSource.Cancel();
                Task.WaitAll(new[] { workerTask }, cleanUpPeriod); // each Stop requires worst case 1 day period (length of one clean up cycle)
            }
            catch (AggregateException ex)
            {
                // If the task was cancelled before it started, waiting on it throws an
                // AggregateException holding a TaskCanceledException. Each inner exception is
                // logged as a warning and marked handled, so Stop does not throw.
                ex.Flatten().Handle(inner =>
                {
                    log.Warn("Exception occurred during stopping of a RemoteHostsCleanUpManager.", inner);
                    return true;
                });
            }
            catch (Exception ex)
            {
                log.Warn("Exception occurred during stopping of a RemoteHostsCleanUpManager.", ex);
            }
        }

        /// <summary>
        /// Runs one clean up synchronously on the caller's thread, apart from the monitor loop and
        /// its timer.
        /// </summary>
        public void ForceOne()
        {
            log.Info("RemoteHostsCleanUpManager was forced to clean up.");
            this.CleanUp();
        }

        /// <summary>
        ///     Wills start clean up monitoring loop
        /// </summary>
        public void CleanUpMonitor()
        {
            try
            {
                // Returns at once if cancellation was requested before the task body began.
                if (cancellationTokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                // Stores the server identity in the Csla local context of this worker thread
                // before any clean up runs on it.
                ApplicationContext.LocalContext["CslaIdentity"] = CentralServerIdentity.CreateServerIdentity();
                Thread.CurrentThread.Name = "RemoteHostsCleanUpManagerThread";

                if (runOnStart)
                {
                    this.CleanUp();
                }

                bool workingFlag = true;
                while (workingFlag)
                {
                    // Blocks for at most one cleanup period. WaitAny returns WaitTimeout when the
                    // period has elapsed, and 0 when cancellation signals the token's handle.
                    int handle = WaitHandle.WaitAny(new[] { cancellationTokenSource.Token.WaitHandle }, cleanUpPeriod);
                    if (handle == WaitHandle.WaitTimeout)
                    {
                        log.Info(
                            $"RemoteHostsCleanUpManager will perform clean up since timeout interval elapsed ({cleanUpPeriod.ToString()}).");
                        this.CleanUp();
                    }
                    else
                    {
                        log.Info("RemoteHostsCleanUpManager was requested to shutdown.");
                        workingFlag = false;
                    }

                    // If cancellation arrives while a clean up is running, the loop ends as soon
                    // as that clean up finishes, without starting another full wait.
                    if (cancellationTokenSource.Token.IsCancellationRequested)
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception that escapes CleanUp ends the monitor loop for good; it is logged
                // and the task completes normally.
                log.Warn("Exception occurred during RemoteHostsCleanUpManager monitoring.", ex);
            }
        }

        /// <summary>
        ///     Mark hosts inactive since given <paramref name="hideLastSeenBefore" /> as deleted
        /// </summary>
        /// <returns> Number of hosts marked as deleted. </returns>
        private int HideHostsAfterPeriod(DateTime? hideLastSeenBefore)
        {
            // Counts only hosts whose MarkAsDeleted call returned true. A false result or an
            // exception leaves the count unchanged, and the loop moves on to the next host.
            int deletedCounter = 0;

            //// Get Hosts satisfying filter
            IEnumerable<UnattendedAgentDTO> hostCollection = UnattendedAgentList
                .GetUnattendedAgentsByFilterAsDto()
                .Where(x =>
                    !x.MarkedAsDeleted
                    && (x.LastSeenDate != null)
                    && x.LastSeenDate.Value < hideLastSeenBefore.Value
                    && !x.IsOnline);

            // A host qualifies if it is not yet marked, has a last seen date older than the cutoff
            // and is offline. For example, with a 90-day cutoff an offline host last seen 100 days
            // ago is marked, while one seen 80 days ago, or any online host, is kept. The cutoff's
            // Value is read, so callers pass only a cutoff that has one.
            log.DebugFormat(
                "RemoteHostsCleanUpManager: {0} remote hosts satisfied filter for marking as deleted.",
                hostCollection.Count());

            foreach (UnattendedAgentDTO host in hostCollection)
            {
                log.InfoFormat("RemoteHostsCleanUpManager: marking remote host as deleted with ID: '{0}', Host inactive since '{1}'.",
                        host.ID,
                        host.LastSeenDate.Value.ToShortDateString());

                try
                {
                    if (UnattendedAgent.MarkAsDeleted(host.ID))
                    {
                        log.Debug("RemoteHostsCleanUpManager: Marked successfully.");
                        deletedCounter++;
                    }
                    else
                    {
                        log.Debug("RemoteHostsCleanUpManager: Marking failed.");
                    }
                }
                catch (Exception ex)
                {
                    log.Error(
                        $"Error occured during marking remote host as deleted with ID: '{host.ID}', Host inactive since '{host.LastSeenDate.Value.ToShortDateString()}'.",
                        ex);
                }
            }

            return deletedCounter;
        }

        /// <summary>
        ///     Permanently delete hosts marked as "deleted" before given <paramref name="deleteMarkedBefore" />
        /// </summary>
        private int DeleteHostsAfterPeriod(DateTime? deleteMarkedBefore)
        {
            // Counts every host whose delete call returned without an exception; failures are
            // logged and the loop goes on.
            int deletedCounter = 0;

            //// Get Hosts satisfying filter
            IEnumerable<UnattendedAgentDTO> hostCollection =
                UnattendedAgentList.GetUnattendedAgentsMarkedAsDeletedAsDTO()
                    .Where(x =>
                            x.MarkedAsDeleted && x.MarkedAsDeletedDate != null
                                              && x.MarkedAsDeletedDate.Value < deleteMarkedBefore.Value
                                              && !x.IsOnline);

            // A host qualifies if it is marked as deleted, has a recorded mark date older than the
            // cutoff and is offline. For example, with a 30-day setting, a host marked 31 days ago
            // is removed now, while one marked 29 days ago waits for a later pass.
            log.DebugFormat(
                "RemoteHostsCleanUpManager: {0} remote hosts satisfied filter for permanently deleting.",
                hostCollection.Count());

            foreach (UnattendedAgentDTO host in hostCollection)
            {
                log.InfoFormat(
                    "RemoteHostsCleanUpManager: permanently deleting remote host with ID: '{0}', Marked as deleted since '{1}'.",
                    host.ID,
                    host.MarkedAsDeletedDate.Value.ToShortDateString());

                try
                {
                    UnattendedAgent.DeleteUnattendedAgentById(host.ID);
                    deletedCounter++;
                }
                catch (Exception ex)
                {
                    log.Error(
                        $"Error occured during deleting remote host with ID: '{host.ID}', Marked as deleted since '{host.MarkedAsDeletedDate.Value.ToShortDateString()}'.",
                        ex);
                }
            }

            return deletedCounter;
        }

        /// <summary>
        /// Refreshes the last seen date of each given host and returns how many updates reported
        /// success. Exceptions for a single host are logged and skipped, so one failure does not
        /// stop the rest.
        /// </summary>
        private static int SetLastSeenDate(IEnumerable<UnattendedAgentDTO> hostCollection)
        {
            var numberOfHostsUpdatedCounter = 0;

            foreach (var host in hostCollection)
            {
                log.InfoFormat("RemoteHostsCleanUpManager: Updating host with ID: '{0}'.", host.ID);

                try
                {
                    if (UnattendedAgent.SetLastSeenDate(host.ID))
                    {
                        log.Debug("RemoteHostsCleanUpManager: Updated successfully.");
                        numberOfHostsUpdatedCounter++;
                    }
                    else
                    {
                        log.Debug("RemoteHostsCleanUpManager: Updating failed.");
                    }
                }
                catch (Exception ex)
                {
                    log.Error($"Error occured during updating remote host with ID: '{host.ID}'.", ex);
                }
            }

            return numberOfHostsUpdatedCounter;
        }

        /// <summary>
        ///     Perform clean up
        /// </summary>
        public void CleanUp()
        {
            log.Info("RemoteHostsCleanUpManager started with clean up.");

            var hostDeletedCounter = 0; //// Deleted permanently
            var hostMarkedCounter = 0;  //// Marked as deleted
            var hostMarkedForUpdate = 0; //// Marked for updating of last seen date

            //// Read configuration if missing we'll consider as "disabled"
            var deletePermanentlyAfterDays = defaultDeleteAfterPeriod;
            var hideRemoteHostsAfterDays = defaultHideAfterPeriod;

            if (ConfigurationFileSettingsHelper.TryReadAppSetting(
                AppSettingsKey_DeleteRemoteHostsPermanentlyAfterDays, out int deleteDays))
            {
                // The configured number of days becomes a whole-day TimeSpan; for example, 45
                // becomes 45 days.
                deletePermanentlyAfterDays = new TimeSpan(deleteDays, 0, 0, 0);
            }

            if (ConfigurationFileSettingsHelper.TryReadAppSetting(AppSettingsKey_HideInactiveRemoteHostsAfterDays,
                out int hideDays))
            {
                hideRemoteHostsAfterDays = new TimeSpan(hideDays, 0, 0, 0);
            }

            //// Compute deleteBefore and hideAfter dates
            DateTime? deleteMarkedBefore = deleteDays != 0
                ? DateTime.UtcNow.Subtract(deletePermanentlyAfterDays)
                : (DateTime?) null;
            // Both cutoffs count back from the current UTC time. A day count of 0 for either
            // setting gives null, and the matching step below is then skipped. For example, a hide
            // setting of 90 gives a cutoff 90 days before now.
            DateTime? hideLastSeenBefore = hideDays != 0
                ? DateTime.UtcNow.Subtract(hideRemoteHostsAfterDays)
                : (DateTime?) null;

            // All three steps run inside one Database.UseSharedDBConnection scope, which is
            // disposed when the block ends even if a step throws.
            using (Database.UseSharedDBConnection)
            {
                try
                {
                    // Online hosts get their last seen date refreshed before the hide step is
                    // evaluated.
                    IEnumerable<UnattendedAgentDTO> hostCollection =
                    UnattendedAgentList.GetUnattendedAgentsByFilterAsDto(isOnline: true); // We search only those host that are "alive" (no date set for disconnect)
                    log.DebugFormat(
                    "RemoteHostsCleanUpManager: {0} remote hosts satisfied filter for refreshing last seen date.",
                    hostCollection.Count());
                    hostMarkedForUpdate = SetLastSeenDate(hostCollection);

                    // Now Mark all hosts that had no activity before "hideLastSeenBefore" as hidden
                    if (!hideLastSeenBefore.HasValue) // not set indicates problem or setting to disable cleaning up
                    {
                        log.Debug(
                            "RemoteHostsCleanUpManager: HideInactiveRemoteHostsAfterDays is set to 0. Skipping hiding ...");
                    }
                    else
                    {
                        hostMarkedCounter =
                            HideHostsAfterPeriod(hideLastSeenBefore);
                    }

                    //// Delete all that were hidden before "deleteMarkedBefore" (permanently)
                    if (!deleteMarkedBefore.HasValue) // not set indicates problem or setting to disable cleaning
                    {
                        log.Debug(
                            "RemoteHostsCleanUpManager: DeleteRemoteHostsPermanentlyAfterDays is set to 0. Skipping deleting ...");
                    }
                    else
                    {
                        hostDeletedCounter = this.DeleteHostsAfterPeriod(deleteMarkedBefore);
                    }
                }
                catch (LicenseNotFoundException)
                {
                    // A missing license aborts the rest of the pass. The counters keep the values
                    // reached so far, and the summary below is still logged. Any other exception
                    // leaves CleanUp altogether.
                    log.Warn(
                        "RemoteHostsCleanUpManager: License not found. Leaving current cleanup."
                    );
                }
            }

            // The summary lists, in order, hosts permanently deleted, hosts marked as deleted, and
            // hosts whose last seen date was refreshed.
            log.InfoFormat("RemoteHostsCleanUpManager clean up finished. Number of users deleted/marked/updated for delete: '{0} / {1} / {2}'.",
                hostDeletedCounter, hostMarkedCounter, hostMarkedForUpdate);
        }
    }
}
