using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// The server's logger, handing every call on to log4net. Each instance logs under the name of
    /// the class that created it, so "new SWLogger()" in a static field logs as that class.
    /// </summary>
    public class SWLogger : ISWLogger
    {
        /// <summary>
        /// Folder under the common application data folder that holds the log files, the same
        /// folder the administration console opens its log from.
        /// </summary>
        public static readonly string LogFolderName = Path.Combine("TelneLor", "Server");

        /// <summary>
        /// Prefix taken off the program's assembly name to name its log file, so
        /// TelneLor.Server.AdminConsole logs to AdminConsole.log.
        /// </summary>
        private const string ProductAssemblyPrefix = "TelneLor.Server.";

        private const string LogPattern = "%date [%thread] %-5level %logger - %message%newline%exception";

        private static readonly object configureLock = new object();

        private readonly ILogger logger;

        static SWLogger()
        {
            // A program that never calls Configure still gets its log; Configure called later
            // replaces this set-up.
            lock (configureLock)
            {
                if (!Repository.Configured)
                {
                    ConfigureRepository(string.Empty);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SWLogger()
        {
            // The caller's frame names the logger; frame 0 is this constructor.
            Type callerType = null;
            MethodBase caller = new StackFrame(1, false).GetMethod();
            if (caller != null)
            {
                callerType = caller.DeclaringType;
            }
            this.logger = LogManager.GetLogger(callerType ?? typeof(SWLogger)).Logger;
        }

        /// <summary>
        /// Sets up logging for the program. A log4net configuration file may be named; an empty
        /// name uses the program's own .config file when it has a log4net section, and otherwise a
        /// rolling log file in the common application data folder plus console output.
        /// </summary>
        public static void Configure(string configurationFile)
        {
            lock (configureLock)
            {
                Repository.ResetConfiguration();
                ConfigureRepository(configurationFile);
            }
        }

        /// <summary>
        /// Full path of the log file the plain set-up writes: AdminConsole.log for
        /// TelneLor.Server.AdminConsole, Service.log for TelneLor.Server.Service.
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                string name = program.GetName().Name;
                if (name.StartsWith(ProductAssemblyPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    name = name.Substring(ProductAssemblyPrefix.Length);
                }
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), LogFolderName);
                return Path.Combine(folder, name + ".log");
            }
        }

        private static ILoggerRepository Repository
        {
            get { return LogManager.GetRepository(typeof(SWLogger).Assembly); }
        }

        private static void ConfigureRepository(string configurationFile)
        {
            if (!string.IsNullOrEmpty(configurationFile))
            {
                XmlConfigurator.Configure(Repository, new FileInfo(configurationFile));
                return;
            }

            if (ConfigurationManager.GetSection("log4net") != null)
            {
                XmlConfigurator.Configure(Repository);
                return;
            }

            var layout = new PatternLayout(LogPattern);
            layout.ActivateOptions();

            string logFilePath = LogFilePath;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
            {
                // Where the common folder cannot be written, the log goes beside the program.
                logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(logFilePath));
            }

            var fileAppender = new RollingFileAppender
            {
                File = logFilePath,
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaximumFileSize = "10MB",
                MaxSizeRollBackups = 5,
                StaticLogFileName = true,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = layout
            };
            fileAppender.ActivateOptions();

            var consoleAppender = new ConsoleAppender { Layout = layout };
            consoleAppender.ActivateOptions();

            var hierarchy = (Hierarchy)Repository;
            hierarchy.Root.AddAppender(fileAppender);
            hierarchy.Root.AddAppender(consoleAppender);
            hierarchy.Root.Level = Level.All;
            hierarchy.Configured = true;
        }

        private void Log(Level level, object message, Exception exception)
        {
            if (logger.IsEnabledFor(level))
            {
                // SWLogger is the boundary, so log4net reports the caller's location, not this
                // class.
                logger.Log(typeof(SWLogger), level, message, exception);
            }
        }

        private void LogFormat(Level level, string format, object[] args)
        {
            if (logger.IsEnabledFor(level))
            {
                logger.Log(typeof(SWLogger), level, string.Format(format, args), null);
            }
        }

        #region ISWLogger Members

        public void Trace(object message)
        {
            Log(Level.Trace, message, null);
        }

        public void TraceFormat(string format, params object[] args)
        {
            LogFormat(Level.Trace, format, args);
        }

        public void VerboseFormat(string format, params object[] args)
        {
            LogFormat(Level.Verbose, format, args);
        }

        public void Debug(object message)
        {
            Log(Level.Debug, message, null);
        }

        public void Debug(object message, Exception exception)
        {
            Log(Level.Debug, message, exception);
        }

        public void DebugFormat(string format, params object[] args)
        {
            LogFormat(Level.Debug, format, args);
        }

        public void Info(object message)
        {
            Log(Level.Info, message, null);
        }

        public void Info(object message, Exception exception)
        {
            Log(Level.Info, message, exception);
        }

        public void InfoFormat(string format, params object[] args)
        {
            LogFormat(Level.Info, format, args);
        }

        public void Warn(object message)
        {
            Log(Level.Warn, message, null);
        }

        public void Warn(object message, Exception exception)
        {
            Log(Level.Warn, message, exception);
        }

        public void WarnFormat(string format, params object[] args)
        {
            LogFormat(Level.Warn, format, args);
        }

        public void Error(object message)
        {
            Log(Level.Error, message, null);
        }

        public void Error(object message, Exception exception)
        {
            Log(Level.Error, message, exception);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            LogFormat(Level.Error, format, args);
        }

        #endregion
    }
}
