using System;
using System.Linq;
using System.Threading;
using System.Security.Principal;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using System.Security.AccessControl;
using System.IO;
using System.Diagnostics;

namespace TelneLor.Server.Executive
{
    /// <summary>
    /// Waits on shutdown, the debounced licence-file signal or a timeout. Every wake except
    /// shutdown runs the reload action, and only the file-change wake also signals the console
    /// event.
    /// </summary>
    internal sealed class LicenseMonitor
    {
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// 900000 ms is 15 minutes, the period of the fallback reload when no file change is seen.
        /// </summary>
        private const int MonitorInterval = 900000;
        private readonly WaitHandle _shutdownEvent;
        private readonly EventWaitHandle _licenseFileChangedEvent;
        private readonly EventWaitHandle _licenseChangedConsoleEvent;
        private Action _licenseReloadRequested;

        /// <summary>
        /// License Monitor Constructor.
        /// </summary>
        /// <param name="shutdownEvent">Terminate Server Executive event.</param>
        /// <param name="onLicenseReload">Action invoked to reload the license.</param>
        public LicenseMonitor(WaitHandle shutdownEvent, Action onLicenseReload)
        {
            // Required because every non-shutdown wake calls the action without a null check.
            if (onLicenseReload == null)
                throw new ArgumentNullException("LicenseMonitor constructor is executed without onLicenseReload action specified. This action must be explicitly defined to use LicenseMonitor.");

            _licenseReloadRequested = onLicenseReload;

            _shutdownEvent = shutdownEvent;
            // First access here builds the watcher singleton. Its event is auto-reset, so a wake
            // consumes the signal.
            _licenseFileChangedEvent = LicenseFileWatcher.Instance.FileChangedEvent;

            try
            {
                //Construct custom security for globaly shared eventLicenseChangedConsoleEvent, which will be used to inform Admin Console about license changes
                // Grant Everyone rights to use eventLicenseChangedConsoleEvent
                SecurityIdentifier WorldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);    // Everyone
                // Modify lets other processes set and reset the event, and Synchronize lets them
                // wait on it.
                EventWaitHandleAccessRule rule = new EventWaitHandleAccessRule(WorldSid, EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize, AccessControlType.Allow);

                // grant rights to read from this shared the event and to change state of shared eventLicenseChangedConsoleEvent
                EventWaitHandleSecurity eventSecurity = new EventWaitHandleSecurity();
                eventSecurity.AddAccessRule(rule);

                // Create eventLicenseChangedConsoleEvent and apply custom security
                bool eventCreated;
                // Named, auto-reset and initially unsignalled. If the name already exists, this
                // opens it, eventCreated is false and eventSecurity is not applied.
                _licenseChangedConsoleEvent = new EventWaitHandle(false, EventResetMode.AutoReset, CommonConstants.LicenseChangedEventName, out eventCreated, eventSecurity);

                _log.InfoFormat("Licence changed event [{0}] {1}.", CommonConstants.LicenseChangedEventName, eventCreated ? "created" : "opened");
            }
            catch (Exception ex)
            {
                // Leaves the handle null so the OpenExisting fallback below runs.
                _licenseChangedConsoleEvent = null;
                _log.WarnFormat("Creating licence changed event [{0}] failed. Will try to open. Exception: {1}", CommonConstants.LicenseChangedEventName, ex.Message);
            }

            if (_licenseChangedConsoleEvent == null)    // event was not created
            {
                //Events are essentially public and a handle is valid throughout a current thread, so trying to open existing event might help
                _log.Info("Trying to open licence changed event as the creation failed.");
                try
                {
                    // Asks only for Modify and Synchronize, the rights granted to Everyone above.
                    _licenseChangedConsoleEvent = EventWaitHandle.OpenExisting(CommonConstants.LicenseChangedEventName, EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize);
                    _log.InfoFormat("Licence changed event [{0}] opened.", CommonConstants.LicenseChangedEventName);
                }
                catch (Exception ex)
                {
                    // With a null handle, monitoring and reloads still run and only the console
                    // signal is skipped.
                    _licenseChangedConsoleEvent = null;
                    _log.ErrorFormat("Error while opening licence changed event. Administration console will not react to license changes immediately and automatically. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Monitors the License Settings.  Checks license settings
        /// on a interval or when the license settings change.
        /// </summary>
        public void Monitor()
        {
            try
            {
                bool keepMonitoring = true;

                while (keepMonitoring)
                {
                    _log.Debug("Monitor() cycled.");

                    // Order matters. If both handles are signalled, WaitAny returns the lowest
                    // index, so shutdown wins.
                    WaitHandle[] waitHandles = { _shutdownEvent, _licenseFileChangedEvent };

                    int indexOfWaitHandle = WaitHandle.WaitAny(waitHandles, MonitorInterval);

                    switch (indexOfWaitHandle)
                    {
                        case 0:
                            _log.Info("LicenseMonitor requested to shutdown.");
                            keepMonitoring = false;
                            break;

                        case 1:
                            _log.Info("LicenseMonitor will perform check as an license file changed event was signaled.");
                            // The console is signalled only after the reload has returned.
                            _licenseReloadRequested();

                            // Set global event so that adminconsole knows about the change
                            if (_licenseChangedConsoleEvent != null)
                            {
                                try
                                {
                                    _licenseChangedConsoleEvent.Set();
                                }
                                catch (Exception ex)
                                {
                                    _log.ErrorFormat("Error setting license changed event. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
                                }
                            }
                            break;

                        // 258 is WaitHandle.WaitTimeout, returned when neither handle is signalled
                        // within MonitorInterval.
                        case 258:
                            _log.Info("LicenseMonitor will perform check as a monitor interval elapsed.");
                            _licenseReloadRequested();
                            break;

                        default:
                            throw new ArgumentOutOfRangeException("indexOfWaitHandle", "Unknown wait index: " + indexOfWaitHandle);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the reload action, ends the loop, and
                // monitoring does not resume.
                _log.ErrorFormat("Monitor failed. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Singleton that turns last-write notifications for license.dat in
        /// CommonApplicationData\ValteMex into one signal, set 2 s after the latest notification
        /// of a burst.
        /// </summary>
        internal sealed class LicenseFileWatcher
        {
            private static readonly ISWLogger log = new SWLogger();

            private sealed class Nested
            {
                public Nested() { }

                /// <summary>
                /// Created once, on first access to Nested, under the CLR's type-initialisation
                /// guarantee.
                /// </summary>
                internal static readonly LicenseFileWatcher Instance = new LicenseFileWatcher();
            }

            private const string LicenseFile = "license.dat";

            private readonly string _licenseFolder;
            private readonly FileSystemWatcher _fileSystemWatcher;

            private readonly EventWaitHandle _fileChangedEvent;
            public EventWaitHandle FileChangedEvent { get { return _fileChangedEvent; } }
            private Guid _lastThreadToken;

            public static LicenseFileWatcher Instance
            {
                get { return Nested.Instance; }
            }

            private LicenseFileWatcher()
            {
                // Created before the try, so FileChangedEvent is never null. If the watcher fails,
                // no file signal ever arrives but timed reloads still happen.
                _fileChangedEvent = new AutoResetEvent(false);

                try
                {
                    _licenseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValteMex");

                    _fileSystemWatcher = new FileSystemWatcher(_licenseFolder, LicenseFile);
                    // Only last-write changes raise Changed. Create, delete and rename alone do
                    // not.
                    _fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
                    _fileSystemWatcher.IncludeSubdirectories = false;
                    _fileSystemWatcher.Changed += LicenseFileChanged;
                    _fileSystemWatcher.EnableRaisingEvents = true;
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("The '{0}' file watcher initialization failed. Exception: {1}, StackTrace: {2}", LicenseFile, ex.Message, ex.StackTrace);
                }
            }

            private void LicenseFileChanged(object o, FileSystemEventArgs e)
            {
                _log.Debug("LicenseFileChanged() called");
                // One write can raise several Changed events. Each takes a new token, and only the
                // thread holding the newest token sets the event after its sleep.
                var thisThreadToken = _lastThreadToken = Guid.NewGuid();

                ParameterizedThreadStart threadHandler = (token) =>
                {
                    Guid threadToken = (Guid)token;

                    // Need to sleep in case the file is copied, otherwise we might verifiy stale license
                    // Note: i am not negative about this approach, I know the Sleep is not production good, but it is proven to work best in this component
                    Thread.Sleep(2000);

                    //if this thread is equal to the last one then allow it to finish
                    //if they aren't that means a new one was set while this one was sleeping
                    if (threadToken == _lastThreadToken)
                    {
                        _log.Debug("FileChangedEvent set.");
                        _fileChangedEvent.Set();
                    }
                    return;
                };
                try
                {
                    // Background, so a pending delay does not keep the process alive.
                    var thread = new Thread(threadHandler) { IsBackground = true };
                    thread.Start(thisThreadToken);
                }
                catch (Exception)
                {
                    // If no thread can be started, the 2 s delay runs on the watcher's callback
                    // thread and blocks it.
                    threadHandler(thisThreadToken);
                }
            }
        }
    }
}
