using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.Configuration
{
    /// <summary>
    /// Watches the program's configuration file and, after it is written, reloads the named
    /// sections and raises OnSectionChanged once for each, with the section's new content.
    /// </summary>
    public class ConfigurationFileWatcher : IConfigurationFileWatcher
    {
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Editors write a file in several steps; changes closer together than this are handled
        /// once.
        /// </summary>
        private const int ChangeSettleMilliseconds = 500;

        private readonly List<string> sectionNames;
        private readonly CancellationToken cancellationToken;
        private readonly string configurationFilePath;
        private readonly object syncLock = new object();
        private FileSystemWatcher watcher;
        private Timer settleTimer;
        private CancellationTokenRegistration cancellationRegistration;
        private bool disposed;

        public event Action<object> OnSectionChanged;

        public ConfigurationFileWatcher(List<string> sectionNames, CancellationToken cancellationToken)
        {
            if (sectionNames == null)
            {
                throw new ArgumentNullException("sectionNames");
            }

            this.sectionNames = new List<string>(sectionNames);
            this.cancellationToken = cancellationToken;
            this.configurationFilePath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        }

        public void Start()
        {
            lock (syncLock)
            {
                if (disposed || watcher != null || cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                settleTimer = new Timer(state => RaiseSectionChanges(), null, Timeout.Infinite, Timeout.Infinite);
                watcher = new FileSystemWatcher(Path.GetDirectoryName(configurationFilePath), Path.GetFileName(configurationFilePath))
                {
                    NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName
                };
                watcher.Changed += OnFileChanged;
                watcher.Created += OnFileChanged;
                watcher.Renamed += OnFileChanged;
                watcher.EnableRaisingEvents = true;
                cancellationRegistration = cancellationToken.Register(Stop);
                log.DebugFormat("Watching configuration file [{0}].", configurationFilePath);
            }
        }

        public void Stop()
        {
            lock (syncLock)
            {
                if (watcher != null)
                {
                    watcher.EnableRaisingEvents = false;
                    watcher.Dispose();
                    watcher = null;
                }

                if (settleTimer != null)
                {
                    settleTimer.Dispose();
                    settleTimer = null;
                }
            }
        }

        public void Dispose()
        {
            Stop();
            cancellationRegistration.Dispose();
            disposed = true;
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            lock (syncLock)
            {
                if (settleTimer != null)
                {
                    settleTimer.Change(ChangeSettleMilliseconds, Timeout.Infinite);
                }
            }
        }

        private void RaiseSectionChanges()
        {
            foreach (string sectionName in sectionNames)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                try
                {
                    ConfigurationManager.RefreshSection(sectionName);
                    object section = ConfigurationManager.GetSection(sectionName);
                    log.InfoFormat("Configuration section [{0}] reloaded.", sectionName);

                    Action<object> handler = OnSectionChanged;
                    if (handler != null)
                    {
                        handler(section);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Reloading configuration section [{0}] failed.", sectionName), ex);
                }
            }
        }
    }
}
