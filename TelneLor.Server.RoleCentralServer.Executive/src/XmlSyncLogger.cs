/*
 * Builds an XML report of one synchronization run in memory and writes it to a file when the run
 * is closed. CreateLogger picks the output directory from configuration, or a default under the
 * all-users profile, creates it if needed and prepares the root, information, users and events
 * elements. LogUser and LogEvent add entries while the run goes on. Close fills in the finish
 * time, duration, status and message, then saves the file. When directory creation or element
 * setup fails, the logger is still returned and writes nothing to XML, but its event counters
 * still grow.
 */
using System;
using System.IO;
using System.Xml.Linq;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Configuration;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.RoleCentralServer.Executive
{
    public sealed class XmlSyncLogger
    {
        /// <summary>
        /// Creation time in UTC. It is used in the file name, as the start time, and in Close to
        /// work out the run duration.
        /// </summary>
        private DateTime _createdDateTime;
        private string _filename;
        private XElement _root;
        private XElement _information;
        private XElement _users;
        private XElement _events;

        private static readonly string AppSettingsKey_SynchronizationLogsDirectory =
            "SynchronizationLogsDirectory";
        private static readonly ISWLogger _log = new SWLogger();

        public enum EventType
        {
            Info,
            Warn,
            Error
        }

        public enum UserType
        {
            Added,
            Deleted,
            Updated
        }

        private XmlSyncLogger()
        {
        }

        /// <summary>
        /// Creates logger object on the base of information from config file
        ///   Empty elements inside constructor are filled when synchronization will be over
        /// </summary>
        /// <returns> the instance of XmlSyncLogger </returns>
        public static XmlSyncLogger CreateLogger(SyncSource source)
        {
            _log.Info("Create Synchronization Logger.");
            
            var logger = new XmlSyncLogger();

            // gets directory for logging output from config file
            if (!ConfigurationFileSettingsHelper.TryReadAppSetting(AppSettingsKey_SynchronizationLogsDirectory, out string
                directory) || string.IsNullOrWhiteSpace(directory))
            {
                // default
                directory =
                    @"%AllUsersProfile%\Application Data\TelneLor\Server\Sync";
            }

            // Environment variables in the configured or default path are expanded before the
            // directory is checked or created.
            directory = Environment.ExpandEnvironmentVariables(directory);

            // if directory for output exists or was created
            if (CreateDirectoryIfMissing(directory))
            {
                // create file name
                try
                {
                    logger._createdDateTime = DateTime.UtcNow;
                    // The file name takes the form Sync.<source name>.<UTC creation time as
                    // yyyyMMdd.HHmmss>.xml inside the output directory.
                    logger._filename =
                        Path.Combine(directory,
                            string.Format("Sync.{0}.{1}.xml", source.Name,
                                logger._createdDateTime.ToString("yyyyMMdd.HHmmss")));

                    // fill xml logger elements
                    logger._root = new XElement("root");
                    // The finish, duration, status and message elements start empty and are filled
                    // by Close.
                    logger._information = new XElement("information", new XElement("source_name", source.Name),
                        new XElement("source_id", source.ID),
                        new XElement("sync_started", logger._createdDateTime.ToString("MM/dd/yyyy HH:mm:ss")),
                        new XElement("sync_finished"), new XElement("sync_time"), new XElement("sync_status"),
                        new XElement("sync_message"));
                    logger._users = new XElement("users");
                    logger._events = new XElement("events");

                    // composing root element
                    logger._root.Add(logger._information);
                    logger._root.Add(logger._users);
                    logger._root.Add(logger._events);
                }
                catch (Exception ex)
                {
                    // On failure the logger is still returned. Elements not yet built stay null,
                    // so later LogUser and LogEvent calls write nothing to XML.
                    LogException(ex, "Create file for synchronization logs output.");

                    var message = $"Cannot create file [{logger._filename}].";

                    // log error message
                    _log.ErrorFormat(message);

                    // event log
                    EventLogger.Instance.LogWarning(
                          message, EventLogger.EventId.RemoteAgentProcessingErrorException);
                }
            }

            // Set only when the elements were built, but it does not mean the document
            // exists.
            logger.IsInitialized = logger._events != null;

            _log.Info("Synchronization Logger created.");
            return logger;
        }

        public string Filename => _filename;

        public int InfoCount { get; set; }

        public int ErrorCount { get; set; }

        public int WarnCount { get; set; }

        public bool IsInitialized { get; set; }

        /// <summary>
        /// Returns true when the directory already exists or was created. On failure it writes to
        /// the application log and the event log and returns false, and CreateLogger then skips
        /// building the XML elements.
        /// </summary>
        private static bool CreateDirectoryIfMissing(string directory)
        {
            if (!Directory.Exists(directory))
            {
                try
                {
                    // create new
                    Directory.CreateDirectory(directory);
                }
                catch (Exception ex)
                {
                    LogException(ex, "Create directory for synchronization logs output.");

                    var message = $"Cannot create directory [{directory}].";

                    // log error message
                    _log.ErrorFormat(message);

                    // event log
                    EventLogger.Instance.LogWarning(
                        message, EventLogger.EventId.RemoteAgentProcessingErrorException);

                    return false;
                }
            }

            return true;
        }

        private static void LogException(Exception exception, string operation)
        {
            _log.ErrorFormat("Exception caught during '{0}'. Exception type:{1}, Exception message:{2}, Exception stack trace: {3}.",
                operation,
                exception.GetType(),
                exception.Message,
                exception.StackTrace);
        }

        /// <summary>
        /// An explicit enabled value is written in place of the user's own UserEnabled flag.
        /// Nothing is written when the users element was not built.
        /// </summary>
        public void LogUser(UserType userType, LicensedUser user, bool? enabled = default(bool?))
        {
            _users?.Add(
                new XElement("user",
                    new XAttribute("type", userType),
                    new XElement("login", user.LoginName),
                    new XElement("license", user.LicenseType),
                    new XElement("enabled", enabled ?? user.UserEnabled)));
        }

        public void LogEvent(EventType eventType, int code, string message)
        {
            _events?.Add(
                new XElement("event",
                    new XAttribute("type", eventType),
                    new XElement("code", code),
                    new XElement("message", message)));

            // The counters grow even when no XML element was built, and Close uses them to choose
            // the status.
            switch (eventType)
            {
                case EventType.Info:
                    InfoCount++;
                    break;
                case EventType.Warn:
                    WarnCount++;
                    break;
                case EventType.Error:
                    ErrorCount++;
                    break;
            }
        }

        /// <summary>
        /// Finish synchronization logger and save it to its file.
        /// </summary>
        /// <param name="message"> message which will be added to xml logger </param>
        public void Close(string message)
        {
            _log.Info("Close synchronization logger.");
            // Cleared first, so IsInitialized is false after Close whether or not a file is saved.
            IsInitialized = false;

            if (_root != null)
            {
                DateTime finished = DateTime.UtcNow;

                // filling xml logger
                _information.Element("sync_finished").Value = finished.ToString("MM/dd/yyyy HH:mm:ss");
                _information.Element("sync_time").Value = DateTimeHelper.GetFriendlyTimeSpan(finished - _createdDateTime);
                // The status follows the worst event seen: any error gives Error, otherwise any
                // warning gives Warning, otherwise Success. For example, 0 errors and 2 warnings
                // give Warning.
                if (ErrorCount > 0)
                {
                    _information.Element("sync_status").Value = SyncSource.LastSyncStatusCode.Error.ToString();
                }
                else if (WarnCount > 0)
                {
                    _information.Element("sync_status").Value = SyncSource.LastSyncStatusCode.Warning.ToString();
                }
                else
                {
                    _information.Element("sync_status").Value = SyncSource.LastSyncStatusCode.Success.ToString();
                }
                _information.Element("sync_message").Value = message;

                // Writes the whole document to the file name chosen at creation. The root is then
                // dropped, so a second Close does not save again.
                _root.Save(_filename);

                // clean xml logger
                _root = null;
            }
        }
    }
}
