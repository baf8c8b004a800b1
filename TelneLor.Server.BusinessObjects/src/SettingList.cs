using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Csla;
using Csla.Data;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Strings;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.BusinessObjects
{
    /// <summary>
    /// The entire list of settings.
    /// </summary>
    [Serializable()]
    public sealed class SettingList : ReadOnlyListBase<SettingList, Setting>
    {
        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();

        #region Factory Methods

        /// <summary>
        /// Returns a list of all settings.
        /// </summary>
        /// <returns>A list of all settings.</returns>
        public static SettingList GetSettingsList()
        {
            // The DataPortal routes this through the proxy factory, so with forwarding on the OTI
            // part of the list comes from the remote proxy server.
            SettingList list = DataPortal.Fetch<SettingList>();
            return list;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// DO NOT REMOVE
        /// </summary>
        private SettingList() { }

        #endregion

        #region Data Access

        /// <summary>
        /// Fetches the list of settings from the database, using a factory method. This method initializes extended properties that could not otherwise be obtained from the database data alone. This method must only be invoked via a factory method.
        /// </summary>
        private void DataPortal_Fetch()
        {
            try
            {
                log.Debug("Fetching list of all settings from the database.");
                using (var connection = Database.CreateConnection())
                {
                    connection.Open();
                    // Ordered by the Order column, so local settings keep that order and any
                    // remote OTI settings are always appended after them.
                    var settingsQuery = "SELECT * FROM Settings ORDER BY [Order]";
                    log.DebugFormat("Fetch SQL query: {0}", settingsQuery);
                    using (var command = Database.CreateCommand(settingsQuery, connection))
                    {
                        using (IDataReader dr = command.ExecuteReader())
                        using (SafeDataReader safeReader = new SafeDataReader(dr))
                        {
                            // The list is unlocked only for the load; the finally block locks it
                            // again even when the load throws.
                            IsReadOnly = false;
                            while (safeReader.Read())
                            {
                                var setting = new Setting(safeReader);
                                // Add Oti setting to local list only if server forwarding is disabled
                                if (!setting.IsOtiProxySetting || !Setting.ForwardOtiSettings)
                                {
                                    // With forwarding on, local OTI proxy rows are skipped so the
                                    // remote copies added below do not duplicate them.
                                    Add(setting); 
                                }
                            }
                        }

                        // Only fetch OTI setting list if fowarding is enabled
                        if (Setting.ForwardOtiSettings)
                        {
                            log.Debug("Fetching list of OTI settings from remote OTI server");
                            // A failure here discards the whole list, local settings included,
                            // because the catch block rethrows.
                            List<Setting> settingsList = FetchOtiSettingListCommand.FetchOtiSettingList();
                            foreach (var setting in settingsList)
                            {
                                Add(setting);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message carries no exception detail; the full text and stack trace go only
                // to the log and event log.
                string msg = string.Format(SettingsStrings.LocalOrRemoteSettingListFetchError);
                string eventLogMsg = string.Format("{0} Error: {1}, StackTrace: {2}", msg, ex.Message, ex.StackTrace);
                if (ex.InnerException != null)
                {
                    eventLogMsg += " Inner Exception: " + ex.InnerException;
                }
                log.Error(eventLogMsg);
                EventLogger.Instance.LogWarning(eventLogMsg, EventLogger.EventId.FWD_2_CENTRAL_SERVER_FAILURES);
                // some SqlExceptions can have usernames and passwords in the message, so make the
                // message a generic one, and put the SqlException in the inner exception.
                ex = Database.TransformException(ex);
                // The original exception is replaced by the transformed one as the inner
                // exception, so callers see only the generic message.
                throw new ApplicationException(msg, ex);
            }
            finally
            {
                IsReadOnly = true;
            }
        }

        #endregion
    }
}
