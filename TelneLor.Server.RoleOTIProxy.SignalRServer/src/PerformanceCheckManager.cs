using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Actions;
using TelneLor.Server.Common.Configuration;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;

namespace TelneLor.Server.RoleOTIProxy.SignalRServer.Server
{
    /// <summary>
    /// Manages performance checking operations against a given performance check configuration.  This class supports
    /// configurable execution rates.  Note that this class uses App.config file.
    /// </summary>
    public class PerformanceCheckManager : PeriodicActionExecutor, IDisposable
    {
        private bool _disposed;
        private string _appSettingKey;
        private IConfigurationFileWatcher _fileWatcher;

        /// <summary>
        /// Constructor for PerformanceCheckManager.
        /// </summary> 
        /// <param name="appSettingKey">The app key that is reported when the performance check inverval cannot be read.</param>
        /// <param name="cancellationToken">CancellationToken to indicate that operations execution should cease in performance check.</param>
        /// <param name="logger">Logger instance to use.</param>
        public PerformanceCheckManager(string appSettingKey, CancellationToken cancellationToken, ISWLogger logger)
            : this(appSettingKey,
                new ConfigurationFileWatcher(new List<string>() { "appSettings" }, cancellationToken),
                cancellationToken,
                logger)
        {
            
        }

        /// <summary>
        /// Constructor for PerformanceCheckManager.
        /// </summary> 
        /// <param name="appSettingKey">The app key that is reported when the performance check inverval cannot be read.</param>
        /// <param name="fileWatcher">Config file watcher.</param>
        /// <param name="cancellationToken">CancellationToken to indicate that operations execution should cease in performance check.</param>
        /// <param name="logger">Logger instance to use.</param>
        internal PerformanceCheckManager(string appSettingKey, IConfigurationFileWatcher fileWatcher, CancellationToken cancellationToken, ISWLogger logger)
            : base(cancellationToken, logger)
        {
            if (appSettingKey == null)
            {
                throw new ArgumentNullException("appSettingKey");
            }
            _appSettingKey = appSettingKey;
            // The interval is read before the watcher starts, with a fallback of zero, which the
            // warning text describes as no performance checking.
            IntervalBetweenExecutions = GetCheckIntervalFromAppSettings(0);
            // parse config file changes.
            _fileWatcher = fileWatcher;
            // Subscribe before Start so that a change raised as soon as watching begins still
            // reaches the handler.
            _fileWatcher.OnSectionChanged += OnAppSettingsSectionChanged;
            _fileWatcher.Start();
        }

        /// <summary>
        /// Returns the interval read from the app setting. The default only matters for the
        /// warning, and the key passed to the constructor is used only in that warning text.
        /// </summary>
        private TimeSpan GetCheckIntervalFromAppSettings(int defaultIntervalInMs)
        {
            int interval = defaultIntervalInMs;
            // Reading the interval from the appSettings, but falling back to the default.
            if (!ConfigurationFileSettingsHelper.TryReadAppSetting(CommonConstants.ConfigFile_PerformanceCheckIntervalSettingName, out interval))
            {
                interval = defaultIntervalInMs;
                _logger.WarnFormat("Could not load {0} app setting from config file. Original value: {1} is used (zero or less means no performance checking).",
                    _appSettingKey,
                    interval);
            }
            return TimeSpan.FromMilliseconds(interval);

        }

        private void OnAppSettingsSectionChanged(Object section)
        {
            // The current interval in whole milliseconds is the fallback. The int cast drops any
            // fractional part, so 1500.7 ms is passed as 1500.
            IntervalBetweenExecutions = GetCheckIntervalFromAppSettings((int)IntervalBetweenExecutions.TotalMilliseconds);
        }

        /// <summary>
        /// Dispose method for IDisposable interface.
        /// </summary>       
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method for IDisposable interface that is called by Dispose().
        /// </summary>
        /// <param name="disposing">Indicates whether this method is being called from Dispose().</param>       
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Stop watching for config changes, the watcher cannot be used after being stopped.
                    if (_fileWatcher != null)
                    {
                        _fileWatcher.Stop();
                        // Stop comes before unsubscribing, so no change event arrives while the
                        // handler is being detached. Setting the field to null makes a repeated
                        // call skip this block.
                        _fileWatcher.OnSectionChanged -= OnAppSettingsSectionChanged;
                        _fileWatcher = null;
                    }
                }

                // Call the base Dispose for this type which will stop the periodical check (with proper cleanup).
                base.Dispose(disposing);
                // The flag is set only after base.Dispose returns. If that call throws, a later
                // Dispose runs the cleanup again.
                _disposed = true;
            }
        }
    }
}
