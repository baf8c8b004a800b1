/*
 * Collects changed settings and writes them to the database in one pass. MarkDirty records a
 * setting once in a dictionary used as a set, with null values, and Flushdata saves each recorded
 * setting over the given connection and optional transaction, then forgets it. The base class can
 * save only LocalSetting instances and leaves the CSLA and role-status hooks to derived classes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using TelneLor.Server.Common;
using TelneLor.Server.Configuration.Tools;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement
{
    using TelneLor.Server.Interfaces;   
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Concurrent;

    public class SettingsManager : IDisposable
    {
        private IDictionary<ISetting, object> _dirtyObjects;
        protected CslaHelper _cslaHelper;
        protected ISWLogger _logger;
        /// <summary>
        /// Only derived classes can change this; the base class never sets it, so IsRunning is
        /// false here.
        /// </summary>
        protected bool _isRunning = false;

        public SettingsManager(ISWLogger logger)
        {
            _logger = logger;
            _cslaHelper = new CslaHelper(_logger);

            _dirtyObjects = new Dictionary<ISetting, object>();
        }

        protected virtual void CleanupDirtyObjects()
        {
            _dirtyObjects.Clear();
        }

        protected virtual void MarkDirty(ISetting setting)
        {
            if (!_dirtyObjects.ContainsKey(setting))
            {
                _dirtyObjects.Add(setting, null);
            }
        }

        /// <summary>
        /// Saves setting only on the machine that executes it.
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="connection"></param>
        protected virtual void SaveSetting(ISetting setting, IDbConnection connection, IDbTransaction transaction = null)
        {
            {
                LocalSetting localSetting;
                // Any setting that is not a LocalSetting reaches the NotSupportedException below,
                // which aborts Flushdata.
                if ((localSetting = setting as LocalSetting) != null)
                {
                    localSetting.SaveLocally(connection, transaction);
                    return;
                }
            }
            throw new NotSupportedException();
        }

        public virtual void Flushdata(IDbConnection connection, IDbTransaction transaction = null)
        {
            // Saved settings are removed after the loop because removing keys while enumerating
            // the dictionary would throw. If any save throws, the second loop is skipped and every
            // setting stays dirty, including those already written.
            IList<ISetting> objectsToRemove = new List<ISetting>();

            foreach (ISetting setting in _dirtyObjects.Keys)
            {
                SaveSetting(setting, connection, transaction);
                objectsToRemove.Add(setting);
            }

            foreach (ISetting setting in objectsToRemove)
            {
                _dirtyObjects.Remove(setting);
            }
        }

        protected virtual bool AuthenticateViaCsla()
        {
            throw new NotSupportedException();
        }
        protected virtual bool GetRoleStatus()
        {
            throw new NotSupportedException();
        }

        public virtual bool IsRunning
        {
            get
            {
                return _isRunning;
            }
        }

        /// <summary>
        /// The dictionary is set to null, so MarkDirty or Flushdata after Dispose throws
        /// NullReferenceException.
        /// </summary>
        public virtual void Dispose()
        {
            _cslaHelper.Dispose();
            _dirtyObjects = null;
            _logger = null;
        }
    }
}
