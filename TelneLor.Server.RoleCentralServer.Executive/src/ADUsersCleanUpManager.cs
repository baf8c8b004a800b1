/*
 * Permanently deletes licensed users that were soft-deleted longer ago than a configurable number
 * of days, both on a daily background loop and on demand. Start links the caller's token to a
 * private token source, reads the run-on-start flag and launches CleanUpMonitor as a long-running
 * task. The monitor can clean once at startup, then waits one cleanup period at a time and cleans
 * on each timeout until cancellation is seen. Stop cancels the shared token source and waits for
 * the task, so it relies on Start having run first. ForceOne runs CleanUp directly on the caller's
 * thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.RoleCentralServer.Services.Implementation;
using TelneLor.Server.Common.Configuration;

namespace TelneLor.Server.RoleCentralServer.Executive
{
    public class ADUsersCleanUpManager
    {
        private static readonly TelneLor.Server.Interfaces.ISWLogger log = new TelneLor.Server.Common.SWLogger();

        private bool runOnStart;

        /// <summary>
        /// Used when the days setting is missing or reading it throws; thirty days.
        /// </summary>
        private TimeSpan defaultSafetyPeriod = new TimeSpan(30, 0, 0, 0);
        /// <summary>
        /// One day; it is both the interval between periodic passes and the longest time Stop waits
        /// for the worker.
        /// </summary>
        private TimeSpan cleanUpPeriod = new TimeSpan(1, 0, 0, 0);

        private Task workerTask;
        private CancellationTokenSource cancellationTokenSource;

        private static readonly string AppSettingsKey_DeleteADUsersPermanentlyAfterDays = "DeleteADUsersPermanentlyAfterDays";
        private static readonly string AppSettingsKey_ADUsersCleanUpManagerRunOnStart = "ADUsersCleanUpManagerRunOnStart";

        public void Start(CancellationToken cancelToken)
        {
            // Linking means either the caller's token or Stop's Cancel ends the monitor loop.
            cancellationTokenSource =
                CancellationTokenSource.CreateLinkedTokenSource(cancelToken);

            // Read before the task is created, so CleanUpMonitor sees the value assigned here.
            ConfigurationFileSettingsHelper.TryReadAppSetting<bool>(
                AppSettingsKey_ADUsersCleanUpManagerRunOnStart,
                out runOnStart);

            // LongRunning asks for a dedicated thread because the loop blocks for a day at a time;
            // passing the token keeps the task from starting if cancellation already happened.
            workerTask =
                Task.Factory.StartNew(
                    CleanUpMonitor, 
                    cancellationTokenSource.Token,
                    TaskCreationOptions.LongRunning,
                    TaskScheduler.Current);
        }

        public void Stop()
        {
            try
            {
                cancellationTokenSource.Cancel();

                // If the token was cancelled before the task began, the task ends cancelled and
                // WaitAll throws an AggregateException, handled below.
                Task.WaitAll(new[] { workerTask }, this.cleanUpPeriod);
            }
            catch (AggregateException aggEx)
            {
                // Each inner exception is logged and marked handled, so Stop does not rethrow.
                aggEx.Flatten().Handle(inner =>
                {
                    log.Warn("Exception occurred during stopping of a ADUsersCleanUpManager.", inner);

                    return true;
                });
            }
            catch (Exception e)
            {
                log.Warn("Exception occurred during stopping of a ADUsersCleanUpManager.", e);
            }
        }

        public void ForceOne()
        {
            log.Info("ADUsersCleanUpManager was forced to clean up.");

            CleanUp();
        }

        /// <summary>
        /// Monitoring over cancellation token.
        /// Periodically runs clean up.
        /// </summary>
        public void CleanUpMonitor()
        {
            try
            {
                if (this.cancellationTokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                // Gives this worker thread the server identity in the Csla local context, which
                // the business-object calls in CleanUp run under.
                Csla.ApplicationContext.LocalContext["CslaIdentity"] = CentralServerIdentity.CreateServerIdentity();
                Thread.CurrentThread.Name = "ADUsersCleanUpManagerThread";

                if (runOnStart)
                {
                    CleanUp();
                }

                bool run = true;

                while (run)
                {
                    // Blocks until cancellation is signalled or the period elapses; with only one
                    // handle, any index other than WaitTimeout means cancellation.
                    int eventIndex = WaitHandle.WaitAny(
                        new[] { this.cancellationTokenSource.Token.WaitHandle },
                        this.cleanUpPeriod,
                        false);

                    if (eventIndex == WaitHandle.WaitTimeout)
                    {
                        log.Info(
                            String.Format(
                            "ADUsersCleanUpManager will perform clean up since timeout interval elapsed ({0}).",
                            this.cleanUpPeriod.ToString()));

                        CleanUp();
                    }
                    else
                    {
                        log.Info("ADUsersCleanUpManager was requested to shutdown.");
                        run = false;
                    }

                    if (this.cancellationTokenSource.Token.IsCancellationRequested)
                    {
                        return;
                    }
                }
            }
            catch(Exception e)
            {
                // Catching here ends the loop with a warning instead of faulting the task, and no
                // further periodic passes run afterwards.
                log.Warn("Exception occurred during ADUsersCleanUpManager monitoring.", e);
            }
        }

        /// <summary>
        /// Deletes any soft-deleted users permanently.
        /// </summary>
        public void CleanUp()
        {
            log.Info("ADUsersCleanUpManager started with clean up.");

            int counter = 0;

            TimeSpan safetyPeriod;

            try
            {
                int safetyParam;

                // A setting of 7 gives a seven-day safety period; when the read fails the
                // thirty-day default applies.
                if (ConfigurationFileSettingsHelper.TryReadAppSetting<int>(AppSettingsKey_DeleteADUsersPermanentlyAfterDays, out safetyParam))
                {
                    safetyPeriod = new TimeSpan(safetyParam, 0, 0, 0);
                }
                else
                {
                    // default will be used
                    safetyPeriod = defaultSafetyPeriod;
                }
            }
            catch (Exception e)
            {
                log.Warn(String.Format("Exception occurred during settings loading. Default value '{0}' is used.", defaultSafetyPeriod.ToString()), e);

                // default value will be used
                safetyPeriod = defaultSafetyPeriod;
            }

            try
            {
                // All users are loaded and filtered here; a failure while loading or enumerating
                // aborts the rest of the pass, but the count so far is still logged.
                foreach (var user in LicensedUserList.GetLicensedUsers(LicensedUserList.SearchCriteriaEnum.All))
                {
                    if (!user.MarkedAsDeleted)
                    {
                        continue;
                    }

                    // Users marked deleted without a date are skipped, since their age cannot be
                    // measured.
                    if (!user.MarkedAsDeletedDate.HasValue)
                    {
                        continue;
                    }

                    // For example, a user marked deleted on day 0 with a 30-day period becomes
                    // eligible once the current UTC time passes day 30.
                    DateTime safe = user.MarkedAsDeletedDate.Value + safetyPeriod;

                    if (safe < DateTime.UtcNow)
                    {
                        try
                        {
                            LicensedUser.DeleteLicensedUser(user.UserId, user.LoginName);
                            counter++;
                        }
                        catch (Exception e)
                        {
                            // A failed delete is logged and the loop moves on, so the counter only
                            // counts successful deletions.
                            log.Warn(String.Format("Exception occurred during clean up and deleting user ID:  {0}, Login: {1}.", user.UserId, user.LoginName), e);
                            continue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn("Exception occurred during ADUsersCleanUpManager clean up.", e);
            }

            log.InfoFormat("ADUsersCleanUpManager clean up finished. Number of users deleted: '{0}'.", counter);
        }
    }
}
