using System;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using System.ServiceProcess;
using System.Collections.Generic;
using TelneLor.Server.Configuration.Tools.Registry;
using TelneLor.Server.Configuration.Tools.ServerComponents;
using TelneLor.Server.Common.Configuration;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace TelneLor.Server.Configuration.Tools.Services
{
    /// <summary>
    /// Static helpers around the one installed service. Every public method catches its own
    /// exceptions, logs them and returns false, so callers only ever see a bool.
    /// </summary>
    public static class TelneLorServiceHelper
    {
        private const string AppSettingsKey_ServiceStartTimeoutInSecs = "ServiceStartTimeoutInSecs";
        /// <summary>
        /// Fallback used when the app setting is absent or cannot be read as an int, giving
        /// TimeSpan.FromSeconds(60).
        /// </summary>
        private const int DefaultServiceStartTimeoutInSecs = 60; // 1 minute

        /// <summary>
        /// Special value that leaves a setting unchanged.
        /// </summary>
        const uint SERVICE_NO_CHANGE = 0xffffffff;
        const uint SERVICE_QUERY_CONFIG = 0x00000001;
        const uint SERVICE_CHANGE_CONFIG = 0x00000002;
        const uint SC_MANAGER_ALL_ACCESS = 0x000F003F;

        /// <summary>
        /// SetLastError must stay true, or Marshal.GetLastWin32Error below would not report this
        /// call's failure. CharSet.Unicode binds the wide-character entry point, which matches the
        /// string parameters.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool ChangeServiceConfig(
            IntPtr service, uint serviceType, uint startType, uint errorControl, 
            string binaryPathName, string loadOrderGroup, IntPtr tagId, 
            [In] char[] dependencies, string serviceStartName, string password, string displayName);

        /// <summary>
        /// Every ServiceController and the uninstaller look the service up by this name, so it must
        /// equal the name the service was registered under.
        /// </summary>
        private static readonly string InstalledServiceName = "TelneLor Server";

        /// <summary>
        /// Returns service start timeout.
        /// </summary>
        /// <value>Service start timeout.</value>
        public static TimeSpan ServiceStartTimeout
        {
            // The setting is re-read on each access rather than cached.
            get
            {
                int timeoutInSecs;
                // If the read fails, the default applies. For example, a missing key gives 60
                // seconds.
                if (!ConfigurationFileSettingsHelper.TryReadAppSetting(AppSettingsKey_ServiceStartTimeoutInSecs, out timeoutInSecs, null, false, false))
                {
                    timeoutInSecs = DefaultServiceStartTimeoutInSecs;
                }

                return TimeSpan.FromSeconds(timeoutInSecs);
            }
        }

        /// <summary>
        /// Changes only the start type. SERVICE_NO_CHANGE keeps the service type and error control,
        /// and the null arguments leave path, group, dependencies, account, password and display
        /// name as they are.
        /// </summary>
        private static void SetStartMode(this ServiceController service, ServiceStartMode mode)
        {
            // ServiceHandle hands out a SafeHandle that the caller owns; disposing it closes the
            // SCM handle.
            using (var handle = service.ServiceHandle)
            {
                // The cast relies on ServiceStartMode values equalling the SCM start-type codes
                // (Automatic = 2, Manual = 3).
                if (!ChangeServiceConfig(
                    handle.DangerousGetHandle(), SERVICE_NO_CHANGE, (uint)mode, SERVICE_NO_CHANGE, null, null, IntPtr.Zero, null, null, null, null))
                {
                    // The last Win32 error is read immediately, before any other interop call can
                    // overwrite it.
                    throw new ExternalException("Could not change service start type",
                        new Win32Exception(Marshal.GetLastWin32Error()));
                }
            }
        }

        #region Service functionality

        /// <summary>
        /// Starts the TelneLor Server service for the current process.
        /// </summary>
        /// <returns><c>true</c>, if TelneLor service was started or is already running, otherwise <c>false</c>.</returns>
        /// <remarks>
        /// By passing args we can override the service start parameters.</remarks>
        public static bool StartService(ISWLogger logger, string[] args = null)
        {
            bool result = false;
            try
            {
                // Constructing the controller does not contact the SCM. The Status read below
                // does, and it throws if the service is not installed; that lands in the catch and
                // yields false.
                using (ServiceController sc = new ServiceController(InstalledServiceName))
                {
                    // Any state other than Running, including StartPending, leads to a Start call.
                    // An already running service returns true without its start mode being
                    // touched.
                    if (sc.Status != ServiceControllerStatus.Running)
                    {
                        logger.Info("TelneLorServiceHelper: Sending start command to TelneLor Service through SCM...");

                        //Set to automatic start
                        sc.SetStartMode(ServiceStartMode.Automatic);
                        // The start mode is switched to Automatic before starting, so the service
                        // also comes up at boot.
                        if (args != null)
                        {
                            sc.Start(args);
                        }
                        else
                        {
                            sc.Start();
                        }
                        // If the timeout elapses, WaitForStatus throws and the method returns
                        // false, even though the service may still finish starting.
                        sc.WaitForStatus(ServiceControllerStatus.Running, ServiceStartTimeout);
                        logger.Info("TelneLorServiceHelper: TelneLor Service successfully started.");
                    }
                    result = true;
                }
            }
            catch (Exception e)
            {
                logger.ErrorFormat("TelneLorServiceHelper: Exception caught during starting of TelneLor Service. Exception message: {0}, Stack trace: {1}.", e.Message, e.StackTrace);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Stops the DamwWare Server service for the current process.
        /// </summary>
        /// <returns><c>true</c>, if TelneLor service was stopped or is already stopped, otherwise <c>false</c>.</returns>
        public static bool StopService(ISWLogger logger)
        {
            bool result = false;
            try
            {
                using (ServiceController sc = new ServiceController(InstalledServiceName))
                {
                    // Every state other than Stopped, including StopPending, sends a Stop. If Stop
                    // throws, the method returns false.
                    if (sc.Status != ServiceControllerStatus.Stopped)
                    {
                        logger.Info("TelneLorServiceHelper: Sending stop command to TelneLor Service through SCM...");

                        //Set to manual start
                        sc.SetStartMode(ServiceStartMode.Manual);

                        // The start mode was set to Manual first, so the stopped service does not
                        // come back at the next boot.
                        sc.Stop();
                        // The stop wait is a fixed 30 seconds, independent of ServiceStartTimeout.
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                        logger.Info("TelneLorServiceHelper: TelneLor Service successfully stopped");
                    }
                    result = true;
                }
            }
            catch (Exception e)
            {
                logger.ErrorFormat("TelneLorServiceHelper: Exception caught during stopping of TelneLor Service. Exception message: {0}, Stack trace: {1}.", e.Message, e.StackTrace);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Uninstalls the TelneLor Server service.
        /// </summary>
        /// <returns><c>true</c>, if service was uninstalled, <c>false</c> otherwise.</returns>
        public static bool UninstallService(ISWLogger logger)
        {
            bool result = false;
            try
            {
                // The installer needs a Context and ServiceName before Uninstall. Passing null as
                // the saved state removes the registration by name.
                ServiceInstaller serviceInstaller = new ServiceInstaller();
                InstallContext context = new InstallContext();
                serviceInstaller.Context = context;
                serviceInstaller.ServiceName = InstalledServiceName;
                //Do not worry if exception is thrown, the try catch block will take care
                serviceInstaller.Uninstall(null);
                // Reached only when Uninstall returned without throwing.
                result = true;
            }
            catch (Exception e)
            {
                logger.ErrorFormat("TelneLorServiceHelper: Exception caught during uninstalling of TelneLor Service. Exception message: {0}, Stack trace: {1}.", e.Message, e.StackTrace);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Is the service running?
        /// </summary>
        /// <returns><c>true</c>, if TelneLor Server service is running for the current process, otherwise <c>false</c>.</returns>
        public static bool IsServiceRunning(ISWLogger logger)
        {
            bool isRunning = false;
            try
            {
                using (ServiceController sc = new ServiceController(InstalledServiceName))
                {
                    // Only Running counts. Pending and paused states report false.
                    isRunning = (sc.Status == ServiceControllerStatus.Running);
                }
            }
            catch (Exception e)
            {
                logger.ErrorFormat("TelneLorServiceHelper: Exception caught during getting status of TelneLor Service. Exception message: {0}, Stack trace: {1}.", e.Message, e.StackTrace);
                isRunning = false;
            }
            return isRunning;
        }

        /// <summary>
        /// Restarts the TelneLor Server service for the current process.
        /// </summary>
        /// <returns><c>true</c>, if service was restarted, <c>false</c> otherwise.</returns>
        /// <remarks>
        /// By passing args we can override the service start parameters.</remarks>
        public static bool RestartService(ISWLogger logger, string[] args = null)
        {
            bool success = false;
            // A running service is stopped and then started. If the stop fails, no start is
            // attempted and the result is false. A service in any other state goes straight to
            // StartService.
            if (IsServiceRunning(logger))
            {
                if (StopService(logger))
                {
                    success = StartService(logger, args);
                }
            }
            else
            {
                success = StartService(logger, args);
            }
            return success;
        }
        #endregion
    }
}
