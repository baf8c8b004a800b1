/*
 * Keeps licensed sessions from holding licenses after they stop refreshing. Start clears
 * unlicensed DRS and MRC sessions once, then runs a long-running background loop. The loop wakes
 * every minute and releases sessions whose last refresh is older than a configurable number of
 * hours; ForceOnce runs the same clean-up on demand. The worker's cancellation source is linked to
 * the host token, so either host shutdown or Stop ends the loop.
 */
using System;
using System.Collections.Generic;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using System.Threading.Tasks;
using System.Threading;

namespace TelneLor.Server.RoleCentralServer.Executive
{
    public class LicensedSessionManager
    {

        private Task _workerTask;
        private CancellationTokenSource _cancellationTokenSource;
        public ISessionProcessor SessionProcessor { get; set; }
        /// <summary>
        /// This one value sets both the monitor loop's clean-up interval and the longest time Stop
        /// waits for the worker.
        /// </summary>
        private readonly TimeSpan timeOut = new TimeSpan(0, 1, 0);

        private static readonly ISWLogger log = new SWLogger();

        #region Constructors

        public LicensedSessionManager()
        {
            // SessionProcessor is settable, so it can be replaced before Start calls
            // ClearUnlicensedSessions.
            this.SessionProcessor = new SessionProcessor();
        }
        #endregion

        public void Start(CancellationToken cancellationToken)
        {
            // Linking lets Stop cancel this manager's worker without cancelling the caller's
            // token, while host cancellation still reaches the worker.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // Runs synchronously on the caller's thread before the worker task is started.
            ClearUnlicensedSessions();

            // initial clean up of ended sessions and release of the lost sessions

            _workerTask = Task.Factory.StartNew(LicensedSessionMonitor, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current);
        }

        public void ClearUnlicensedSessions()
        {
            // Only the DRS and MRC license types are passed. This same method is the callback
            // handed to LicensingManager during LoadSubsystems.
            SessionProcessor.ClearUnlicensedSessions(new List<LicensedUser.UserLicenseType> { LicensedUser.UserLicenseType.DRS, LicensedUser.UserLicenseType.MRC });
        }

        /// <summary>
        /// Runs CleanUp on the calling thread, independent of the worker's one-minute timer.
        /// </summary>
        public void ForceOnce()
        {
            log.Info("LicensedSessionManager was forced to clean up.");
            this.CleanUp();
        }

        #region Worker thread

        private void LicensedSessionMonitor()
        {
            try
            {
                if (_cancellationTokenSource.Token.IsCancellationRequested)
                    return;

                bool done = false;

                while (!done)
                {
                    // WaitAny returns 0 when the token's handle is signalled, and
                    // WaitHandle.WaitTimeout after one minute without cancellation.
                    int result = WaitHandle.WaitAny(new WaitHandle[] { _cancellationTokenSource.Token.WaitHandle }, this.timeOut, false);
                    switch (result)
                    {
                        case 0:
                            {
                                log.Info("LicensedSessionManager was requested to shutdown.");
                                done = true;
                                break;
                            }
                        case WaitHandle.WaitTimeout:
                            {
                                log.Info("SessionManager will perform clean up since timeout interval elapsed");
                                // An exception from CleanUp leaves the loop and is logged below,
                                // after which no further periodic clean-up runs on this worker.
                                CleanUp();
                                break;
                            }
                    }

                    if (_cancellationTokenSource.Token.IsCancellationRequested)
                        return;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("IdleSessionCleanupThreadProc failed. Message: {0}, stack trace: {1}", ex.Message, ex.StackTrace);
            }

        }

        public void Stop()
        {
            try
            {
                _cancellationTokenSource.Cancel();
                // Waits at most one minute; if the worker is still running after that, Stop
                // returns without error. If the task was cancelled before it started, the wait
                // throws an AggregateException, which is handled below.
                Task.WaitAll(new[] { _workerTask }, this.timeOut);
            }
            catch (AggregateException ex)
            {
                // Every inner exception is logged and marked handled, so Stop does not rethrow.
                ex.Flatten().Handle(innnerException =>
                                    {
                                        log.ErrorFormat("LicensedSessionManager - Exception caught during stop method. Exception type:{0}, Exception message:{1}, Exception stack trace: {2}.", innnerException.GetType(), innnerException.Message, innnerException.StackTrace);
                                        return true;
                                    });
            }
            catch (Exception ex)
            {
                log.ErrorFormat("LicensedSessionManager - Exception caught during stop method. Exception type:{0}, Exception message:{1}, Exception stack trace: {2}.", ex.GetType(), ex.Message, ex.StackTrace);
            }
        }
        #endregion


        private void CleanUp()
        {
            log.Info("LicensedSessionManager cleaning up started");

            int sessionExpirationPeriod;
            try
            {
                Setting objSetting = Setting.GetSetting(CommonConstants.CentralServer_LicensedSessionExpirationPeriod);
                // A value that does not parse as an integer falls back to 5 hours, the same
                // default used when reading the setting throws.
                if (!int.TryParse(objSetting.Value, out sessionExpirationPeriod))
                    sessionExpirationPeriod = 5;
            }
            catch (Exception ex)
            {
                log.Warn(String.Format("Exception occured during loading setting '{0}'. The default value is used: '5h'", CommonConstants.CentralServer_LicensedSessionExpirationPeriod), ex);
                sessionExpirationPeriod = 5;
            }

            foreach (LicensedSession session in LicensedSessionList.GetLicensedSessions())
            {
                // Example: with a period of 5 and a LastRefresh of 08:00, the session is released
                // once the current UTC time passes 13:00. LastRefresh is compared against UtcNow,
                // so it is taken as UTC.
                if (session.LastRefresh.AddHours(sessionExpirationPeriod) < DateTime.UtcNow)
                {
                    session.ReleaseLicensedSession();
                }
            }
        }
    }
}
