// Stand-in for the maker's log class (ValteMex.Logging.Log): written from this product's callers; not the library's code.
// Hands on to log4net: each Log writes through the log4net logger named after the class that made it.
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;

namespace ValteMex.Logging
{
    /// <summary>
    /// A logger for the class that creates it, usually as a static field of that class.
    /// </summary>
    public class Log
    {
        private const string LayoutPattern = "%date [%thread] %-5level %logger - %message%newline%exception";

        private static readonly object ConfigureLock = new object();

        private readonly ILog logger;

        /// <summary>
        /// The logger is named after the class whose code runs this constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Log()
        {
            MethodBase caller = new StackFrame(1, false).GetMethod();
            Type owner = caller == null ? null : caller.DeclaringType;
            logger = LogManager.GetLogger(owner ?? typeof(Log));
        }

        /// <summary>
        /// Sets up logging for the process: from the log4net section of the program's
        /// configuration file where there is one, else into "&lt;program&gt;.log" in the
        /// program's folder. Does nothing when logging is already set up.
        /// </summary>
        public static void Configure()
        {
            lock (ConfigureLock)
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? typeof(Log).Assembly;
                ILoggerRepository repository = LogManager.GetRepository(entry);
                if (repository.Configured)
                {
                    return;
                }
                if (HasConfigurationSection())
                {
                    XmlConfigurator.Configure(repository);
                    return;
                }
                var layout = new PatternLayout(LayoutPattern);
                var appender = new RollingFileAppender
                {
                    File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, entry.GetName().Name + ".log"),
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Size,
                    MaxSizeRollBackups = 5,
                    MaximumFileSize = "10MB",
                    StaticLogFileName = true,
                    LockingModel = new FileAppender.MinimalLock(),
                    Layout = layout
                };
                appender.ActivateOptions();
                BasicConfigurator.Configure(repository, appender);
            }
        }

        public void Debug(string message)
        {
            logger.Debug(message);
        }

        public void DebugFormat(string format, params object[] args)
        {
            logger.DebugFormat(format, args);
        }

        public void Info(string message)
        {
            logger.Info(message);
        }

        public void Warn(string message, Exception exception)
        {
            logger.Warn(message, exception);
        }

        public void Error(string message)
        {
            logger.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            logger.Error(message, exception);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            logger.ErrorFormat(format, args);
        }

        private static bool HasConfigurationSection()
        {
            try
            {
                return ConfigurationManager.GetSection("log4net") != null;
            }
            catch (ConfigurationErrorsException)
            {
                return false;
            }
        }
    }
}
