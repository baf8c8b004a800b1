using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TelneLor.Server.Executive
{
    /// <summary>
    /// It stores settings. It subscribes itself to the central configuration manager to be notified
    /// whenever one of the settings changes on the Central Server. Other clients may get the settings from here.
    /// </summary>
    internal sealed class SettingsCache : ISettingsCache
    {
        /// <summary>
        /// SettingName reads NewSetting, so NewSetting must never be null. OldSetting is null when
        /// the name was not cached before.
        /// </summary>
        public class SettingChangedEventArgs : EventArgs, ISettingChangedEventArgs
        {
            public SettingChangedEventArgs(Setting newSetting, Setting oldSetting)
            {
                this.NewSetting = newSetting;
                this.OldSetting = oldSetting;
            }

            public ISetting NewSetting { get; private set; }
            public ISetting OldSetting { get; private set; }
            public string SettingName
            {
                get
                {
                    return this.NewSetting.Name;
                }
            }
        }

        private readonly ISWLogger _log = new SWLogger();
        private readonly Dictionary<string, ISetting> _settings = new Dictionary<string, ISetting>();

        /// <summary>
        /// When retrieving setting from DB, waiting between retries.
        /// </summary>
        private readonly TimeSpan retryInterval = TimeSpan.FromSeconds(10);

        /// <summary>
        /// When retrieving setting from DB, how many times it will retry.
        /// </summary>
        private readonly int retryCount = 3;
        /// <summary>
        /// Created on first use of the class. The constructor's refresh can block that first caller
        /// for about 30 s (3 attempts × 10 s wait) when the database is unreachable.
        /// </summary>
        private static readonly SettingsCache _instance = new SettingsCache();

        public static SettingsCache Instance
        {
            get
            {
                return _instance;
            }
        }

        private SettingsCache()
        {
            // Subscribes before loading, so a change arriving during the load is not missed.
            Setting.OnServerSettingChanged += Setting_ServerSettingChanged;
            RefreshSettings();
        }

        private void Setting_ServerSettingChanged(object sender, Setting.ServerSettingChangedEventArgs e)
        {
            try
            {
                _log.InfoFormat("SettingCache received change notification for Setting '{0}'", e.SettingName);
                ISetting existing;
                Setting oldSetting = null;
                lock (_settings)
                {
                    if (_settings.TryGetValue(e.SettingName, out existing))
                        oldSetting = (Setting)existing.Clone();
                }
                Setting newSetting = (Setting)sender;

                lock (_settings)
                {
                    // Clones are stored and passed on, so the cache and handlers never share the
                    // object that raised the event.
                    _settings[e.SettingName] = ((Setting)sender).Clone();
                }

                // Handlers run outside the lock. One handler throwing stops the rest of the list,
                // and the exception is logged below.
                _OnSettingChanged(new SettingChangedEventArgs(newSetting.Clone(), oldSetting));
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("SettingsCache.Setting_ServerSettingChanged() encountered exception. Error: {0}, StackTrace: {1}",
                    ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts as a no-op delegate that subscribers cannot remove, so it is never null and can
        /// be invoked without a check.
        /// </summary>
        private Action<ISettingChangedEventArgs> _OnSettingChanged = new Action<ISettingChangedEventArgs>((param) => { });

        /// <summary>
        /// This event is triggered whenever there is a change in one of the settings on the Server
        /// and it updates local copies in RAM.
        /// A client registers itself for this event to be notified whenever one of the settings changes.
        /// </summary>
        public event Action<ISettingChangedEventArgs> OnSettingChanged
        {
            // Lock-free add. Delegates are immutable, so a new combined one is built, and the loop
            // retries if another thread swapped the field between read and exchange.
            add
            {
                Action<ISettingChangedEventArgs> oldReference;
                Action<ISettingChangedEventArgs> newReference;
                do
                {
                    oldReference = this._OnSettingChanged;
                    newReference = (Action<ISettingChangedEventArgs>)Delegate.Combine(oldReference, value);
                } while (Interlocked.CompareExchange<Action<ISettingChangedEventArgs>>(
                    ref this._OnSettingChanged, newReference, oldReference) != oldReference);
            }
            remove
            {
                Action<ISettingChangedEventArgs> oldReference;
                Action<ISettingChangedEventArgs> newReference;
                do
                {
                    oldReference = this._OnSettingChanged;
                    newReference = (Action<ISettingChangedEventArgs>)Delegate.Remove(oldReference, value);
                } while (Interlocked.CompareExchange<Action<ISettingChangedEventArgs>>(
                    ref this._OnSettingChanged, newReference, oldReference) != oldReference);
            }
        }

        /// <summary>
        /// Returns an Setting object given the setting name. 
        /// Setting will not be null, but Value may be null.
        /// </summary>
        /// <exception cref="KeyNotFoundException">if Setting was not retrieved from DB.</exception>
        public ISetting GetSetting(string settingName)
        {
            try
            {
                ISetting setting;
                lock (_settings)
                {
                    // Returns a clone so callers cannot change the cached copy. A name that was
                    // never loaded throws KeyNotFoundException, which is rethrown after logging.
                    setting = _settings[settingName].Clone();
                }
                return setting;
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("SettingsCache.GetSetting could not retrieve Setting with name '{0}'. Error: {1}, StackTrace: {2}",
                    settingName, ex.Message, ex.StackTrace);
                throw;
            }
        }
        /// <summary>
        /// If all attempts fail, no exception escapes. The cache keeps whatever was loaded,
        /// possibly nothing, and GetSetting then throws for missing names. The wait also runs after
        /// the last failed attempt.
        /// </summary>
        private void RefreshSettings()
        {
            bool settingsRefreshed = false; // we won't keep trying unless it failed
            var attemptCount = 0;

            while (!settingsRefreshed && (attemptCount < this.retryCount))
            {
                attemptCount++;
                try
                {
                    _log.Info("SettingsCache will refresh settings from database...");
                    lock (_settings)
                    {
                        SettingList settings = SettingList.GetSettingsList();
                        foreach (Setting setting in settings)
                        {
                            _settings[setting.Name] = setting;
                        }
                    }
                    _log.InfoFormat("SettingsCache refresh operation succeeded, settings cache contains {0} Setting objects", _settings.Count);
                    settingsRefreshed = true; // we won't keep trying unless it failed
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("Error in SettingsCache.RefreshSettings attempt {0}. Error occurred attempting to retrieve settings from the database: {1}, StackTrace: {2}", attemptCount, ex.Message, ex.StackTrace);
                    // wait some number of seconds and then try again
                    Thread.Sleep(retryInterval);
                }
            }
        }
    }
}
