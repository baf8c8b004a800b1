/*
 * Runs the server as a Windows service and offers static helpers that install, uninstall, start,
 * stop and change the start mode of that service through the Service Control Manager, all found by
 * one fixed service name. Installation runs this executable's own installers through an
 * AssemblyInstaller: install, then commit, with a rollback on failure. Event log and subsystem
 * extras are registered in a separate step. When hosted, OnStart may first run a backup or restore
 * command taken from its first argument, then starts the executive subsystems. OnStop stops them
 * again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Text;
using System.Configuration.Install;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;

using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Executive;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Service
{
	/// <summary>
	/// Service host class; the static members work from outside the running service on the
	/// installed service entry, and the instance members run inside it.
	/// </summary>
	public class DWService : ServiceBase
	{
        /// <summary>
        /// Name used for every ServiceController lookup and assigned to ServiceName in the
        /// constructor, so it must match the name the installers register.
        /// </summary>
        public static readonly string InstalledServiceName = "TelneLor Server";
        /// <summary>
        /// Shared by static and instance members alike, so helpers run from the command line and
        /// the running service write to the same logger.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();
        private static readonly ExceptionHandler commonExceptionHandler = new ExceptionHandler();

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose(bool).
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Special DWORD value that can be passed to ChangeServiceConfig to indicate that
        /// the service type, start type, or error control should not be changed.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF; 

        /// <summary>
        /// SetLastError is set so that Marshal.GetLastWin32Error in SetStartMode reports the
        /// failure of this call rather than of a later one.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig",
            SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool ChangeServiceConfig(IntPtr service, uint serviceType,
           uint startType, uint errorControl, string binaryPathName, string loadOrderGroup,
           IntPtr tagId, [In] char[] dependencies, string serviceStartName, string password,
           string displayName);

        /// <summary>
        /// Change the specified service's start mode.
        /// </summary>
        /// <param name="service">The service to change.</param>
        /// <param name="mode">The new start mode.</param>
        private static void SetStartMode(ServiceController service, ServiceStartMode mode)
        {
            // The handle taken from ServiceHandle is released when the using block ends, after the
            // native call has finished with it.
            using (SafeHandle serviceHandle = service.ServiceHandle)
            {
                // Only the start type is changed; SERVICE_NO_CHANGE keeps the service type and
                // error control, and the null strings and pointer leave the other settings alone.
                // The cast works because ServiceStartMode values equal the Win32 start type codes,
                // e.g. Automatic is 2 and Disabled is 4.
                if (!ChangeServiceConfig(serviceHandle.DangerousGetHandle(), SERVICE_NO_CHANGE,
                   (uint)mode, SERVICE_NO_CHANGE, null, null, IntPtr.Zero, null, null, null, null))
                {
                    // The Win32 error code is kept as the inner exception so the cause survives
                    // the wrap.
                    throw new ExternalException("Could not change service start type",
                       new Win32Exception(Marshal.GetLastWin32Error()));
                }
            }
        }

        #region Install / Uninstall

        /// <summary>
        /// When the service is already installed, only prints and logs a notice and returns. Any
        /// install failure leaves as an ApplicationException, after a rollback attempt.
        /// </summary>
        internal static void InstallService()
        {
            if( IsServiceInstalled )
            {
                string message = string.Format("{0} service is already installed.\r\nTo force re-install, use -uninstall command first.\r\n", InstalledServiceName);
                _log.Info( message );
                Console.WriteLine( message );
                return;
            }

            try
            {
                _log.InfoFormat( "Installing {0} service with SCM...", InstalledServiceName );

                using (AssemblyInstaller installer = GetInstaller())
                {
                    // The same state dictionary must go to Install, Commit and Rollback, because
                    // the installers record there what Rollback has to undo.
                    IDictionary state = new Hashtable();
                    try
                    {
                        installer.Install( state );
                        installer.Commit( state );

                        string message = string.Format("{0} service was successfully installed", InstalledServiceName);
                        _log.Info(message);
                        Console.WriteLine(message);
                    }
                    catch
                    {
                        // A rollback failure is only logged, so the bare throw below rethrows the
                        // original install exception and not the rollback one.
                        try
                        {
                            _log.Error( "DWService.InstallService - error occurred during service install, rolling back." );
                            installer.Rollback( state );
                        }
                        catch ( Exception ex )
                        {
                            _log.Error("DWService.InstallService - error occurred during rollback", ex);
                        }

                        throw;
                    }
                }
            }
            catch (Exception e) 
            {
                string message = string.Format("Error occurred during service installation - {0}", e.Message);
                // Prefixes the cause's message, keeping the exception itself as the inner
                // exception for the caller.
                throw new ApplicationException(message, e);
            }
        }

        /// <summary>
        /// RegisterEventLogSource catches its own errors, so exceptions reaching this catch come
        /// from the subsystem step. They are logged and rethrown.
        /// </summary>
        public static void InstallExtraItems()
        {
            try
            {
                RegisterEventLogSource();
                ExecutiveSubSystems.Instance.InstallExtraItems();
            }
            catch
            {
                _log.Error("DWService.InstallExtraItems - error occurred.");
                throw;
            }
        }

        /// <summary>
        /// Unlike InstallService, failures here are only logged and printed, never thrown, and
        /// nothing is rolled back. A missing service is reported and skipped.
        /// </summary>
        internal static void UnInstallService()
        {
            if( !IsServiceInstalled )
            {
                string message = string.Format("{0} service does not appear to be installed.", InstalledServiceName);
                _log.Info(message);
                Console.WriteLine(message);
                return;
            }

            try
            {
                _log.InfoFormat( "Uninstalling {0} service from SCM...", InstalledServiceName );

                using (AssemblyInstaller installer = GetInstaller())
                {
                    IDictionary state = new Hashtable();
                    installer.Uninstall(state);

                    string message = String.Format("{0} service was successfully uninstalled", InstalledServiceName);
                    _log.Info(message);
                    Console.WriteLine(message);
                }
            }
            catch (Exception e) 
            {
                 string message = string.Format("Error occurred during service uninstallation - {0}", e.Message);
                _log.Error(message);
                Console.WriteLine(message);
            }
        }

        /// <summary>
        /// A failure to remove the event source is reported but does not stop the subsystem
        /// uninstall that follows. Exceptions from that uninstall propagate to the caller.
        /// </summary>
        public static void UninstallExtraItems()
        {
            try
            {
                UnregisterEventLogSource();

                string message = string.Format("Custom event log for the gateway service was unregistered");
                _log.Info( message );
                Console.WriteLine( message );
            }
            catch ( Exception e )
            {
                string message = string.Format("Error occurred during unregistration of the custom event log - {0}", e.Message);
                _log.Error( message );
                Console.WriteLine( message );
            }

            ExecutiveSubSystems.Instance.UninstallExtraItems();
        }

        /// <summary>
        /// Reading Status throws when the SCM has no service with this name. Any exception from
        /// that read gives false, so a status that cannot be read also counts as not installed.
        /// </summary>
        internal static bool IsServiceInstalled
        {
            get
            {
                using( ServiceController ctl = new ServiceController( InstalledServiceName ) )
                {
                    try
                    {
                        ServiceControllerStatus status = ctl.Status;
                    }
                    catch ( Exception e )
                    {
                        _log.DebugFormat("DWService.IsServiceInstalled - caught exception, returning false - {0}", e.Message);
                        return false;
                    }
                    _log.Debug("DWService.IsServiceInstalled - returning true.");

                    return true;
                }
            }
        }

        /// <summary>
        /// StartPending counts as running; Stopped, StopPending, Paused and the other states give
        /// false, as does any exception such as a missing service.
        /// </summary>
        internal static bool IsServiceRunning
        {
            get
            {
                using (ServiceController ctl = new ServiceController(InstalledServiceName))
                {
                    try
                    {
                        ServiceControllerStatus status = ctl.Status;

                        switch (status)
                        {
                            case ServiceControllerStatus.Running:
                            case ServiceControllerStatus.StartPending:
                                _log.Debug("DWService.IsServiceRunning - returning true.");
                                return true;
                            default:
                                _log.Debug("DWService.IsServiceRunning - returning false.");
                                return false;
                        }
                    }
                    catch (Exception e)
                    {
                        _log.DebugFormat("DWService.IsServiceRunning - caught exception (service not installed?), returning false - {0}", e.Message);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the service is not installed or already stopped. Otherwise waits up to
        /// 30 seconds for Stopped. A timeout or SCM error is wrapped in an ApplicationException.
        /// </summary>
        internal static void StopService()
        {
            if (!IsServiceInstalled) return;
            
            //First, stop the service if its running
            try
            {
                using (ServiceController ctrl = new ServiceController(InstalledServiceName))
                {
                    if (ctrl.Status != ServiceControllerStatus.Stopped)
                    {
                        _log.Debug("DWService.StopService - sending stop command to service through SCM...");
                        ctrl.Stop();
                        ctrl.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                        _log.Info("DWService.StopService - service successfully stopped");
                    }
                }
            }
            catch (Exception e)
            {
                _log.ErrorFormat("DWService.StopService - error occurred stoppping service - {0}", e.Message);
                throw new ApplicationException("Unable to stop service", e);
            }
        }

        /// <summary>
        /// Unlike StopService, a missing service is logged before returning. Any status other than
        /// Running, Paused included, leads to a Start call and a wait of up to 30 seconds. Timeouts
        /// and SCM errors are wrapped in an ApplicationException.
        /// </summary>
        internal static void StartService()
        {
            if (!IsServiceInstalled)
            {
                _log.Info("DWService.StartService - service is not installed, so it cannot be started.");
                return;
            }

            try
            {
                using (ServiceController ctrl = new ServiceController(InstalledServiceName))
                {
                    if (ctrl.Status != ServiceControllerStatus.Running)
                    {
                        _log.Debug("DWService.StartService - sending start command to service through SCM...");
                        ctrl.Start();
                        ctrl.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                        _log.Info("DWService.StartService - service successfully started");
                        
                    }
                }
            }
            catch (Exception e)
            {
                _log.ErrorFormat("DWService.StartService - error occurred starting service - {0}", e.Message);
                throw new ApplicationException("Unable to start service", e);
            }
        }

        /// <summary>
        /// Public entry point for the private native overload. Unlike start and stop, errors here
        /// are only logged with their stack trace and never reach the caller.
        /// </summary>
        internal static void SetStartMode(ServiceStartMode mode)
        {
            if (!IsServiceInstalled)
            {
                _log.Info("DWService.StartService - service is not installed, so it cannot possible to set start mode.");
                return;
            }

            try
            {
                using (ServiceController ctrl = new ServiceController(InstalledServiceName))
                {
                    _log.Info("TelneLorServiceHelper: Set start mode to TelneLor Service through SCM...");
                    SetStartMode(ctrl, mode);
                    _log.Info("TelneLorServiceHelper: Set start mode to TelneLor Service successfully started.");
                }
            }
            catch (Exception e)
            {
                _log.ErrorFormat(   "TelneLorServiceHelper: Exception caught during starting of " +
                                    "TelneLor Service. Exception message: {0}, Stack trace: {1}.",
                                    e.Message, e.StackTrace);
                
            }
        }

        /// <summary>
        /// Get an initialized AssemblyInstaller for our .EXE
        /// </summary>
        /// <returns>AssemblyInstaller that is setup for our executable</returns>
        private static AssemblyInstaller GetInstaller()
        {
            // Builds the installer from this assembly with no command-line arguments.
            // UseNewContext gives each install or uninstall run a fresh install context.
            AssemblyInstaller installer = new AssemblyInstaller(typeof(DWService).Assembly,null);
            installer.UseNewContext = true;
            return installer;
        }

        /// <summary>
        /// Errors are logged and swallowed, so a failed event source creation does not stop
        /// InstallExtraItems.
        /// </summary>
        private static void RegisterEventLogSource()
        {
            try
            {
                IEventLogWriter log = new EventLogWriter( CommonConstants.EventSourceName, CommonConstants.EventLogName );
                log.CreateEventSource();
                _log.InfoFormat( "DWService.RegisterEventLogSource - custom event source {0} successully created", CommonConstants.EventSourceName);
            }
            catch ( Exception e )
            {
                _log.ErrorFormat("Error occurred while creating custom event log source - {0}", e.Message);
            }
        }

        /// <summary>
        /// Unlike registration, failures are rethrown as ApplicationException. UninstallExtraItems
        /// catches them and reports them.
        /// </summary>
        private static void UnregisterEventLogSource()
        {
            try
            {
                IEventLogWriter log = new EventLogWriter( CommonConstants.EventSourceName, CommonConstants.EventLogName );
                log.RemoveEventSource( false );
                _log.DebugFormat( "DWService.UnregisterEventLogSource - custom event source {0} successully removed", CommonConstants.EventSourceName);
            }
            catch ( Exception e )
            {
                string message = string.Format("Error occurred removing custom event log source - {0}", e.Message);
                throw new ApplicationException( message, e );
            }
        }
        #endregion

		#region DWService members

		/// <summary>
		/// The order matters: InitializeComponent sets a placeholder ServiceName, and the
		/// assignment after it replaces it with InstalledServiceName.
		/// </summary>
		public DWService()
		{
            // This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The ServiceName property does not seem to be implemented
			// in the form designer, so set it manually.
			ServiceName = InstalledServiceName;
			
			// In addition, the base ServiceBase doesn't know about these
			// other properties, so set them manually.  
			CanStop = true;
			CanPauseAndContinue = true;
			// With AutoLog, ServiceBase itself writes start, stop, pause and continue entries to
			// the Application event log.
			AutoLog = true;
		}

        /// <summary>
        /// Set only by StartFromCommandline; OnStop reads it to decide whether to end the Windows
        /// Forms message loop.
        /// </summary>
        private bool _commandLineStart = false;

        /// <summary>
        /// Runs the service code inside the current process without the SCM. The null arguments
        /// skip command dispatch and go straight to starting the subsystems.
        /// </summary>
        public void StartFromCommandline()
        {
            _commandLineStart = true;
            OnStart(null);
        }
        
        /// <summary>
		/// Method overridden to handle the commands sent from SCM to start the service, or process
        /// commands from command line. 
		/// </summary>
		/// <param name="args">Start arguments; null when started from the command line.</param>
		protected override void OnStart(string[] args)
		{
			try
			{
                // Only the first argument selects a command. An unknown one prints usage but does
                // not stop startup, and a backup or restore command runs before the subsystems
                // start, not in place of that start.
                if (args != null && args.Length > 0)
                {
                    switch(args[0])
                    {
                        case "-backup":
                        case "/backup":
                            Backup(args);
                            break;
                        case "-restore":
                        case "/restore":
                            Restore(args);
                            break;
                        default:
                            OnInvalidParameters(args);
                            break;
                    }
                }

                // Always start subsystems
                ExecutiveSubSystems.Instance.Start();
			}
            catch(ExpiredBetaException)
            {
                // Rethrown as is, without the error log entry that the general catch below writes
                // for other exceptions.
                throw;
            }
			catch(Exception ex)
			{
                _log.Error("Service Startup encountered unexpected exception.", ex);
				throw;
			}
		}
        
		/// <summary>
		/// Method overridden to shut the service down
		/// </summary>
		protected override void OnStop()
		{
			try
			{
                // Subsystems are stopped before the message loop is ended, so a command-line run
                // exits only after they have shut down.
                ExecutiveSubSystems.Instance.Stop(); 
                if (_commandLineStart == true) 
                {
                    System.Windows.Forms.Application.Exit(); 
                }
			}
			catch(Exception ex)
			{
                _log.Error("Service Shutdown encountered unexpected exception.", ex);
				throw;
			}
		}

        /// <summary>
        /// Expects exactly three arguments: the command, then the data path, then the backup path;
        /// e.g. "-backup dataDir backupDir" gives dataPath "dataDir" and backupPath "backupDir".
        /// Any other count prints usage and returns without throwing.
        /// </summary>
        public static void Backup(string[] args)
        {
            if (args.Length != 3)
            {
                OnInvalidParameters(args);
                return;
            }

            string dataPath = args[1];
            string backupPath = args[2];

            Recovery.BackupPrepare(dataPath, backupPath);
        }

        /// <summary>
        /// Takes the same three-argument layout as Backup and hands the two paths to
        /// Recovery.RestorePrepare. A wrong count prints usage and returns.
        /// </summary>
        public static void Restore(string[] args)
        {
            if (args.Length != 3)
            {
                OnInvalidParameters(args);
                return;
            }

            string dataPath = args[1];
            string backupPath = args[2];

            Recovery.RestorePrepare(dataPath, backupPath);
        }

		/// <summary>
		/// The program name in the text is the executing assembly's short name. The message is both
		/// logged as a warning and written to the console.
		/// </summary>
		public static void OnInvalidParameters(string[] args)	
		{
			string modulename = Assembly.GetExecutingAssembly().GetName().Name;

			StringBuilder message = new StringBuilder();
			message.AppendFormat("\r\nIncorrect number or type of command line arguments. \r\n{0} can be run with one of the following \r\ncommand line arguments:\r\n\r\n", modulename);
			
			message.AppendLine("\t-install\tInstalls the service with the Service Control Manager");
			message.AppendLine("\t-uninstall\tUninstalls the service from the Service Control Manager.\r\n");

			_log.Warn(message.ToString());
			Console.WriteLine(message.ToString());
		}
		#endregion      
        
        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets ServiceBase
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The "Service1" name set here is a placeholder; the constructor replaces it straight
        /// after this call.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();	
            ServiceName = "Service1";
        }
    }
}
