/*
 * Wraps the INetFwMgr Windows Firewall COM API to open and close TCP ports globally, add and
 * remove authorized applications, and report whether the firewall or an application is enabled.
 * Each operation gets a new manager from GetFirewallManager and works on the current profile of
 * the local policy, so changes affect only the profile active at call time. Only IsFirewallEnabled
 * catches exceptions; the other methods let COM and platform errors reach the caller.
 */
using System;
using System.Collections.Generic;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.Tools.WindowsFirewallManagement
{
    public static class WindowsFirewallManager
    {
        /// <summary>
        /// A shared logger created when the type initializes; only the port methods and
        /// IsFirewallEnabled write to it.
        /// </summary>
        private static ISWLogger logger = new SWLogger();

        private const string CLSID_FIREWALL_MANAGER = "{304CE942-6E39-40D8-943A-B913C40C9CD4}";
        private const string PROGID_OPEN_PORT = "HNetCfg.FWOpenPort";
        private const string PROGID_AUTHORIZED_APPLICATION = "HNetCfg.FwAuthorizedApplication";

        public static void GloballyOpenPort(string title, int port)
        {
            NetFwTypeLib.INetFwOpenPort openPort = null;
            NetFwTypeLib.INetFwMgr fwMgr = null;

            try
            {
                logger.Info("Trying globally open port");

                // The port entry is created as its own COM object and filled in before the manager
                // is fetched; Add then stores it in the current profile.
                Type to = Type.GetTypeFromProgID(PROGID_OPEN_PORT);
                openPort = System.Activator.CreateInstance(to) as NetFwTypeLib.INetFwOpenPort;

                openPort.Name = title;
                openPort.Port = port;
                // Applies to all remote addresses and both IP versions, over TCP only.
                // CloseOpenedPort also removes only the TCP entry.
                openPort.Scope = NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                openPort.Protocol = NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                openPort.IpVersion = NetFwTypeLib.NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;

                fwMgr = GetFirewallManager();
                fwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(openPort);
            }
            finally
            {
                // The finally blocks only clear local references and make no COM release call;
                // exceptions from the try still propagate.
                openPort = null;
                fwMgr = null;
            }
        }

        public static void CloseOpenedPort(int port)
        {
            NetFwTypeLib.INetFwMgr fwMgr = null;
            NetFwTypeLib.INetFwPolicy curPolicy = null;
            NetFwTypeLib.INetFwProfile curProfile = null;
            NetFwTypeLib.INetFwOpenPorts openPorts = null;

            try
            {
                logger.Info("Trying close opened port");

                fwMgr = GetFirewallManager();
                curPolicy = fwMgr.LocalPolicy;
                curProfile = curPolicy.CurrentProfile;
                openPorts = curProfile.GloballyOpenPorts;

                // Removal is keyed by port number and TCP; the title given to GloballyOpenPort
                // plays no part.
                openPorts.Remove(port, NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
            }
            finally
            {
                fwMgr = null;
                curPolicy = null;
                curProfile = null;
                openPorts = null;
            }
        }

        private static NetFwTypeLib.INetFwMgr GetFirewallManager()
        {
            // This only resolves the type; the object is created after the platform check below.
            Type objectType = Type.GetTypeFromCLSID(new Guid(CLSID_FIREWALL_MANAGER));
            // COM activation exists on Windows only; elsewhere the runtime aborts on it instead of
            // throwing, so it is refused here with an exception the callers handle.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                throw new PlatformNotSupportedException("The Windows firewall manager (COM) is available on Windows only.");
            // The as cast returns null rather than throwing if the created object does not expose
            // INetFwMgr.
            return System.Activator.CreateInstance(objectType) as NetFwTypeLib.INetFwMgr;
        }

        public static bool IsFirewallEnabled()
        {
            try
            {
                NetFwTypeLib.INetFwMgr manager = GetFirewallManager();
                // Reflects only the profile that is active now.
                return manager.LocalPolicy.CurrentProfile.FirewallEnabled;
            }
            catch (Exception ex)
            {
                // Any failure, including PlatformNotSupportedException from GetFirewallManager, is
                // logged and reported as false, so false can mean either disabled or unknown.
                string msg = String.Format("Windows Firewall Manager Error - {0}", ex.Message);
                logger.Error(msg);
                return false;
            }
        }

        /// <summary>
        /// Adds an appliction to allow for ANY network connection.
        /// </summary>
        /// <param name="applicationPath">Full file system path to application.</param>
        /// <param name="applicationFriendlyName">Friendly name of application; displays in firewall exceptions panel of Control Panel.</param>
        public static void AuthorizeApplication(string applicationPath, string applicationFriendlyName)
        {
            NetFwTypeLib.INetFwAuthorizedApplication app = null;
            NetFwTypeLib.INetFwMgr manager = null;

            try
            {
                Type objectType = Type.GetTypeFromProgID(PROGID_AUTHORIZED_APPLICATION);
                app = Activator.CreateInstance(objectType) as NetFwTypeLib.INetFwAuthorizedApplication;

                // The full path identifies the entry, and ForbidApplication and
                // IsApplicationAuthorized match on that path.
                app.ProcessImageFileName = applicationPath;
                app.Name = applicationFriendlyName;
                app.Enabled = true;
                app.IpVersion = NetFwTypeLib.NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
                app.Scope = NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_ALL;

                manager = GetFirewallManager();
                manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(app);
            }
            finally
            {
                manager = null;
                app = null;
            }
            
        }

        public static void ForbidApplication(string applicationpath)
        {
            NetFwTypeLib.INetFwMgr fwMgr = null;
            NetFwTypeLib.INetFwPolicy curPolicy = null;
            NetFwTypeLib.INetFwProfile curProfile = null;
            NetFwTypeLib.INetFwAuthorizedApplications authApps = null;

            try
            {
                fwMgr = GetFirewallManager();
                curPolicy = fwMgr.LocalPolicy;
                curProfile = curPolicy.CurrentProfile;
                authApps = curProfile.AuthorizedApplications;

                // Keyed by the image path that was given to AuthorizeApplication.
                authApps.Remove(applicationpath);
            }
            finally
            {
                fwMgr = null;
                curPolicy = null;
                curProfile = null;
                authApps = null;
            }
        }

        public static bool IsApplicationAuthorized(string applicationPath)
        {
            NetFwTypeLib.INetFwMgr fwMgr = null;
            try
            {
                fwMgr = GetFirewallManager();
                // The entries are enumerated through the custom enumerator marshaler declared on
                // INetFwAuthorizedApplications.GetEnumerator.
                foreach (NetFwTypeLib.INetFwAuthorizedApplication app in fwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications)
                {
                    // Needs both a case-insensitive path match and Enabled. For example,
                    // "C:\App\svc.exe" matches an entry "c:\app\SVC.EXE" only if that entry is
                    // enabled; a disabled match lets the search continue.
                    if (string.Equals(app.ProcessImageFileName, applicationPath, StringComparison.InvariantCultureIgnoreCase) && app.Enabled)
                    {
                        return true;
                    }
                }
                // Reached when no entry qualifies, including when the collection is empty;
                // exceptions are not caught here.
                return false;
            }
            finally
            {
                fwMgr = null;
            }
        }
    }
}
