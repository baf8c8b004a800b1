/*
 * Hosts the server's subsystem plugins behind a lazily created singleton. Construction checks the
 * licensing framework DLL, then creates each plugin class that carries an
 * ExecutiveSubSystemsAttribute with IsSecureClass set and registers it with the shared
 * ServiceProvider; later operations enumerate that registry, not the plugin list. Start sets the
 * event log level, initialises the database, TLS settings, certificate callback and CSLA data
 * portal, then loads each enabled subsystem with a shared cancellation token. Stop cancels that
 * token before unloading subsystems, then stops the data portal and removes the certificate
 * callback. A failure in one subsystem is logged and does not stop the others.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Threading;
using EventLogger = TelneLor.Server.Common.EventLogger;
using System.Security.AccessControl;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ServiceProvider = TelneLor.Server.Common.ServiceProvider;
using System.Reflection;
using System.IO;
using TelneLor.Server.Common.Configuration;
using ValteMex.Licensing.Framework;

namespace TelneLor.Server.Executive
{
    public class ExecutiveSubSystems
    {
        private static readonly ISWLogger log = new SWLogger();
        /// <summary>
        /// Created once under syncRoot by Instance; every later access returns the same object.
        /// </summary>
        private static volatile ExecutiveSubSystems instance = null;
        private static object syncRoot = new Object();
        /// <summary>
        /// Read only by the constructor, which runs once for the singleton.
        /// </summary>
        private static Plugin plugin = new Plugin();

        /// <summary>
        /// Never replaced, so once Stop cancels it, the token handed to subsystems stays cancelled
        /// for the life of the singleton.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Sends a licensing-framework message to both the file log and the event log; passed to
        /// the framework check as its reporting callback.
        /// </summary>
        private static Action<string> reportLFFRCriticalMessage = (message) =>
        {
            log.Error(message);
            EventLogger.EventLogger.Instance.LogError(message);
        };
        private ExecutiveSubSystems()
        {
            // The framework DLL is looked for in the same folder as the executing assembly, and
            // problems are reported through reportLFFRCriticalMessage.
            LicensingFrameworkChecker.CheckLicensingFramework(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ValteMex.Licensing.Framework.dll"), reportLFFRCriticalMessage);

            foreach (var type in plugin.GetClasses<IExecutiveSubSystems>())
            {
                foreach (var attribute in Attribute.GetCustomAttributes(type))
                {
                    var subSysAttribute = attribute as ExecutiveSubSystemsAttribute;
                    // Types without the attribute, or with IsSecureClass false, are never
                    // registered, so none of the later loops see them.
                    if (subSysAttribute != null && subSysAttribute.IsSecureClass)
                    {
                        log.InfoFormat("Added instance of class '{0}' to subsystem", type.FullName);
                        // Each instance is created with its parameterless constructor here, before
                        // Start runs, and is registered under its concrete type.
                        ServiceProvider.ServiceProvider.Instance.RegisterService(type, Activator.CreateInstance(type) as IExecutiveSubSystems);
                    }
                }
            }
        }

        public static ExecutiveSubSystems Instance
        {
            get
            {
                // Locking on every read makes the null check and the creation one step, so two
                // threads racing on the first access get one instance.
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new ExecutiveSubSystems();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// Passed to each subsystem's LoadSubsystems; Stop cancels it before any UnloadSubsystems
        /// call.
        /// </summary>
        public CancellationToken CancellationToken
        {
            get { return cancellationTokenSource.Token; }
        }

        /// <summary>
        /// Each registered subsystem is tried in turn; an exception is logged with its type name
        /// and the loop moves on.
        /// </summary>
        public void InstallExtraItems()
        {
            foreach (var executiveSubsystem in ServiceProvider.ServiceProvider.Instance.GetServices<IExecutiveSubSystems>())
            {
                try
                {
                    log.InfoFormat("Installing Extra Items of {0} sub system", executiveSubsystem.GetType().FullName);
                    executiveSubsystem.InstallExtraItems();
                }
                catch (Exception e)
                {
                    log.Error("Unable to Install Extra Items from assembly " + executiveSubsystem.GetType().FullName + ". Message: " + e.Message + "\r\nStack Trace: " + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Mirrors InstallExtraItems, with the same per-subsystem error isolation.
        /// </summary>
        public void UninstallExtraItems()
        {
            foreach (var executiveSubsystem in ServiceProvider.ServiceProvider.Instance.GetServices<IExecutiveSubSystems>())
            {
                try
                {
                    log.InfoFormat("Uninstalling Extra Items of {0} sub system", executiveSubsystem.GetType().FullName);
                    executiveSubsystem.UninstallExtraItems();
                }
                catch (Exception e)
                {
                    log.Error("Unable to Uninstall Extra Items from assembly " + executiveSubsystem.GetType().FullName + ". Message: " + e.Message + "\r\nStack Trace: " + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Exceptions from these steps are logged and not rethrown, so if the database or data
        /// portal start fails, no subsystem is loaded and the caller is not told.
        /// </summary>
        public void Start()
        {
            try
            {
                // Runs first so that the messages logged next are filtered by the configured
                // level.
                InitializeEventLogLevel();

                string message = "Starting the TelneLor Server Service.";
                EventLogger.EventLogger.Instance.LogInfo(message);
                log.Info(message);

                LoadSubsystems();

                log.Info("The TelneLor Server Service started.");
            }
            catch (Exception e)
            {
                log.Error("Unable to start the Gateway Executive. Message: " + e.Message + "\r\nStack Trace: " + e.StackTrace);
            }
        }

        //reads EventLogLevel setting from Configuration File
        // if the job fails (i.e. there is no such setting in app.config or it cannot be parsed)
        //the default setting is used unless stated otherwise
        private static void InitializeEventLogLevel()
        {
            try
            {
                string eventLogLevelStr;
                log.InfoFormat("InitializeEventLogLevel");

                if (!ConfigurationFileSettingsHelper.TryReadAppSetting<string>("EventLogLevel", out eventLogLevelStr))
                {
                    eventLogLevelStr = "Warning";
                    log.Warn("Error retrieving EventLogLevel setting from app.config. Default value [Warning] will be used. Only supported values are [Error], [Warning] and [Information]");
                }

                EventLogger.EventLogger.LogEntryLevel eventLogLevelValue;
                // This overload is case-sensitive, so "warning" fails and falls back to Warning; a
                // numeric string such as "7" parses even if no level has that value.
                if (!Enum.TryParse(eventLogLevelStr, out eventLogLevelValue))
                {
                    eventLogLevelValue = EventLogger.EventLogger.LogEntryLevel.Warning;
                    log.WarnFormat("Error parsing eventLogLevel setting got from app.config (loaded value was: '{0}'). Default value [Warning] will be used. Only supported values are [Error], [Warning] and [Information]", eventLogLevelStr);
                }

                EventLogger.EventLogger.Instance.LogLevel = eventLogLevelValue;
            }
            catch(Exception e)
            {
                log.Error("Failed to retrieve event log level setting from app.config", e);
            }
            // Logged even after the catch, showing whatever level the event logger holds at that
            // point.
            log.InfoFormat("ExecutiveSubSystems - initializing with event log level = '{0}'", EventLogger.EventLogger.Instance.LogLevel.ToString());
        }

        private void LoadSubsystems()
        {
            // A throw here skips TLS setup, the callback and every subsystem load, and is caught
            // only in Start.
            Common.Database.InitDatabase();

            //Make sure we have TLS1.2 available for usage
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            // Added with += and removed in Stop with -=; it applies process-wide to connections
            // made through ServicePointManager.
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;

            // Initialize CSLA's DataPortalServer used for communication between the D1 Console and the server(via Interop)
            CslaDataPortalServer.Start(log);

            foreach (var executiveSubsystem in ServiceProvider.ServiceProvider.Instance.GetServices<IExecutiveSubSystems>())
            {
                try
                {
                    // Cleared before loading, so a subsystem that is disabled or whose
                    // LoadSubsystems throws stays marked as not running.
                    executiveSubsystem.IsRunning = false;
                    if (executiveSubsystem.Enabled)
                    {
                        log.InfoFormat("Load subsystems of {0} sub system", executiveSubsystem.GetType().FullName);
                        // SettingsCache.Instance is shared by all subsystems; IsRunning becomes
                        // true only if this call returns normally.
                        executiveSubsystem.LoadSubsystems(CancellationToken, SettingsCache.Instance);
                        executiveSubsystem.IsRunning = true;
                        log.InfoFormat("Load subsystems of {0} sub system is done", executiveSubsystem.GetType().FullName);
                    }
                    else
                    {
                        log.InfoFormat("{0} subsystem is not enabled for current installation", executiveSubsystem.GetType().FullName);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Unable to load subsystems from assembly " + executiveSubsystem.GetType().FullName + ". Message: " + e.Message + "\r\nStack Trace: " + e.StackTrace);
                }
            }

            // Logged once after the loop, however many subsystems loaded.
            EventLogger.EventLogger.Instance.LogInfo("CSLA channel is opened.");
        }

        /// <summary>
        /// An exception outside the per-subsystem try, for example from the data portal stop, is
        /// logged by message only and skips the steps after it.
        /// </summary>
        public void Stop()
        {
            try
            {
                string message = "The TelneLor Server Service has been requested to stop.";
                EventLogger.EventLogger.Instance.LogInfo(message);
                log.Info(message);

                // Cancelling first lets subsystems watching the token begin winding down before
                // their UnloadSubsystems is called.
                cancellationTokenSource.Cancel();

                foreach (var executiveSubsystem in ServiceProvider.ServiceProvider.Instance.GetServices<IExecutiveSubSystems>())
                {
                    try
                    {
                        if (executiveSubsystem.Enabled)
                        {
                            log.InfoFormat("Unload subsystem of {0} subsystem", executiveSubsystem.GetType().FullName);
                            executiveSubsystem.UnloadSubsystems();
                            // Left unchanged when UnloadSubsystems throws; disabled subsystems are
                            // not touched.
                            executiveSubsystem.IsRunning = false;
                            log.InfoFormat("Unload subsystem of {0} subsystem is done", executiveSubsystem.GetType().FullName);
                        }
                        else
                        {
                            log.InfoFormat("{0} sub system is not enabled for current installation", executiveSubsystem.GetType().FullName);
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("Unable to unload subsystems from assembly " + executiveSubsystem.GetType().FullName + ". Message: " + e.Message + "\r\nStack Trace: " + e.StackTrace);
                    }
                }

                // Shut down CSLA Data Portal server
                CslaDataPortalServer.Stop(log);

                // Removing the handler added in LoadSubsystems keeps a later Start from
                // registering it twice.
                ServicePointManager.ServerCertificateValidationCallback -= ValidateRemoteCertificate;

                EventLogger.EventLogger.Instance.LogInfo("CSLA channel is closed.");
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
        }


        /// <summary>
        /// A certificate whose name does not match the host, or no certificate at all, is rejected
        /// outright; otherwise the decision rests only on
        /// CertificateValidation.VerifyServerCertificate with the chain, whatever chain-error flag
        /// is set.
        /// </summary>
        private bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
            {
                return false;
            }

            return CertificateValidation.VerifyServerCertificate(chain);
        }

        /// <summary>
        /// Because the constructor reads plugin once, a new value affects discovery only if set
        /// before Instance is first read.
        /// </summary>
        internal static void SetPlugin(Plugin newPlugin)
        {
            plugin = newPlugin;
        }

    }
}
