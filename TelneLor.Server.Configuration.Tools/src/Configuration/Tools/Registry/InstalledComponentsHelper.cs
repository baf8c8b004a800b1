/*
 * Reads from the local-machine registry which server components are installed, and runs external
 * command-line tools to switch DRS and MRC between centralized and standalone licensing. Registry
 * lookups open the 32-bit view of HKEY_LOCAL_MACHINE first and fall back to the 64-bit view.
 * GetInstalledComponents turns value names under one key into flags. The licensing methods read an
 * InstallFolder value to find the tools, build their arguments, run them hidden and report success
 * from the exit code.
 */
using TelneLor.Server.Interfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;


namespace TelneLor.Server.Configuration.Tools.Registry
{
    /// <summary>
    /// A flag is true only if a value with the matching name exists under the components key; the
    /// value's data is never read.
    /// </summary>
    public class InstalledComponentsData
    {
        public bool IsAdminConsoleInstalled { get; set; }
        public bool IsServerInstalled { get; set; }
        public bool IsDrsInstalled { get; set; }
        public bool IsMrcInstalled { get; set; }
    }

    public static class InstalledComponentsHelper
    {
        /// <summary>
        /// Path under HKEY_LOCAL_MACHINE. The names of the values stored directly under it are what
        /// GetInstalledComponents matches against the four component names below.
        /// </summary>
        private const string RegistryKeyPath = @"Software\ValteMex\Telnelor\ServerComponents";

        private const string AdminConsoleRegistryKey = "AdminConsole";
        private const string DrsRegistryKey = "DRS";
        private const string MrcRegistryKey = "MRC";
        private const string ServerRegistryKey = "Server";

#region Licensing Mode
        /// <summary>
        /// Keys whose InstallFolder value points at the directory that holds the licensing tools.
        /// </summary>
        private const string MrcPathKey = @"Software\ValteMex\Licensing\DMRC";
        private const string DrsPathKey = @"Software\ValteMex\Licensing\DRS";
        private const string PathKeyName = "InstallFolder";
        /// <summary>
        /// Static logger, overwritten by each licensing call and used by that call's error handler.
        /// </summary>
        private static ISWLogger _logger;

        
#endregion

        /// <summary>
        /// Returns null when the key is missing or holds no values; callers must check for null,
        /// not for an empty result. Names are compared ordinally and case-sensitively, and other
        /// names are ignored. Example: values "Server" and "DRS" set IsServerInstalled and
        /// IsDrsInstalled, leaving the other two false.
        /// </summary>
        public static InstalledComponentsData GetInstalledComponents()
        {
            InstalledComponentsData data = null;

            IEnumerable<string> installedComponentsRegistryKeys = ReadFromRegisty(RegistryKeyPath);
            if (installedComponentsRegistryKeys != null)
            {
                data = new InstalledComponentsData();
                foreach (var registryKeyName in installedComponentsRegistryKeys)
                {
                    if (string.Equals(registryKeyName, AdminConsoleRegistryKey))
                    {
                        data.IsAdminConsoleInstalled = true;
                    }

                    if (string.Equals(registryKeyName, DrsRegistryKey))
                    {
                        data.IsDrsInstalled = true;
                    }

                    if (string.Equals(registryKeyName, MrcRegistryKey))
                    {
                        data.IsMrcInstalled = true;
                    }

                    if (string.Equals(registryKeyName, ServerRegistryKey))
                    {
                        data.IsServerInstalled = true;
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Any mode other than Centralized takes the standalone branch. It returns false when
        /// InstallFolder is missing or any step throws, for example when Process.Start cannot find
        /// an executable. The same arguments go to two tools in turn, and only the second tool's
        /// exit code decides the result, because x is overwritten.
        /// </summary>
        public static bool SetupDrsLicensingMode(LicenseMode licenseMode, ISWLogger logger, string userName = null, string password = null, string hostName = null, int port = 0)
        {
            _logger = logger;
            string pathToExe = ReadPathFromRegisty(DrsPathKey);

            try
            {
                if (licenseMode == LicenseMode.Centralized)
                {
                    if (!string.IsNullOrEmpty(pathToExe))
                    {
                        string commandArgument = BuildCentralizedCommand(userName, password, hostName, port);
                        string pathToExecute = Path.Combine(pathToExe, "DNTU.exe");
                        bool x = RunExeProcess(pathToExecute, commandArgument);
                        pathToExecute = Path.Combine(pathToExe, "DWRCC.exe");
                        x = RunExeProcess(pathToExecute, commandArgument);
                        return x;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(pathToExe))
                    {
                        string commandArgument = string.Format(" -storestandaloneconfig");
                        string pathToExecute = Path.Combine(pathToExe, "DNTU.exe");
                        bool x = RunExeProcess(pathToExecute, commandArgument);
                        pathToExecute = Path.Combine(pathToExe, "DWRCC.exe");
                        x = RunExeProcess(pathToExecute, commandArgument);
                        return x;
                    }
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Error durring DRS {0} Licensing Mode - {1}", licenseMode.ToString(), ex.Message);
                _logger.Error(message);
            }
            return false;
        }

        /// <summary>
        /// Same flow as SetupDrsLicensingMode, but only one tool is run, so its exit code alone
        /// decides the result.
        /// </summary>
        public static bool SetupMrcLicensingMode(LicenseMode licenseMode, ISWLogger logger, string userName = null, string password = null, string hostName = null, int port = 0)
        {
            _logger = logger;
            string pathToExe = ReadPathFromRegisty(MrcPathKey);

            try
            {
                if (licenseMode == LicenseMode.Centralized)
                {
                    if (!string.IsNullOrEmpty(pathToExe))
                    {
                        string commandArgument = BuildCentralizedCommand(userName, password, hostName, port);
                        string pathToExecute = Path.Combine(pathToExe, "DWRCC.exe");
                        bool x = RunExeProcess(pathToExecute, commandArgument);
                        return x;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(pathToExe))
                    {
                        string commandArgument = string.Format(" -storestandaloneconfig");
                        string pathToExecute = Path.Combine(pathToExe, "DWRCC.exe");
                        bool x = RunExeProcess(pathToExecute, commandArgument);
                        return x;
                    }
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Error durring TelneLor Mini Remote Control {0} Licensing Mode - {1}", licenseMode.ToString(), ex.Message);
                _logger.Error(message);
            }
            return false;
        }

        /// <summary>
        /// Standard output is redirected and read to the end before WaitForExit; reading first
        /// keeps the child from blocking on a full output pipe. The output itself is discarded, and
        /// success means exit code 0.
        /// </summary>
        private static bool RunExeProcess(string exec, string arguments)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = exec,
                Arguments = arguments,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            var proc = new Process { StartInfo = startInfo };
            proc.Start();
            proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();
            bool returnCode = proc.ExitCode == 0;
            return returnCode;
        }

        /// <summary>
        /// Arguments are ordered host, port, user, password. A null or empty value is inserted as
        /// nothing rather than as a quoted empty string, so the tool then sees fewer arguments.
        /// Example: host srv, port 8080, user a"b gives -storecentralizedconfig "srv" 8080 "a\"b"
        /// followed by the quoted password.
        /// </summary>
        private static string BuildCentralizedCommand(string userName, string password, string hostName, int port)
        {
            return string.Format(" -storecentralizedconfig {0} {1} {2} {3}", QuoteArgument(hostName), port, QuoteArgument(userName), QuoteArgument(password));
        }

        /// <summary>
        /// Quotes a value following the Windows command-line parsing rules. Backslashes that
        /// precede a quote are doubled, and the quote becomes \". Trailing backslashes are doubled
        /// so they cannot escape the closing quote. Examples: C:\dir\ becomes "C:\dir\\" and x\"y
        /// becomes "x\\\"y". Null or empty values are returned unquoted.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Returns the InstallFolder data from whichever registry view holds the key, or an empty
        /// string when the key or value is missing or empty.
        /// </summary>
        public static string ReadPathFromRegisty(string registryKeyPath)
        {
            RegistryKey installedComponentsRegistryKey = GetValtemexProductsRegistryKey(registryKeyPath);
            if (installedComponentsRegistryKey != null)
            {
                String path = (String)installedComponentsRegistryKey.GetValue(PathKeyName);
                if (!string.IsNullOrEmpty(path))
                {
                    return path;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Collects the names of values, not subkeys, stored directly under the key.
        /// </summary>
        private static IEnumerable<string> ReadFromRegisty(string registryKeyPath)
        {
            var values = new List<string>();

            RegistryKey installedComponentsRegistryKey = GetValtemexProductsRegistryKey(registryKeyPath);
            if (installedComponentsRegistryKey != null)
            {
                var belowRegistryKeys = installedComponentsRegistryKey.GetValueNames();

                if (belowRegistryKeys.Length > 0)
                {
                    values.AddRange(belowRegistryKeys);
                }
            }

            if (values.Count == 0)
            {
                return null;
            }

            return values;
        }

        private static RegistryKey GetValtemexProductsRegistryKey(string registryKeyPath)
        {
            // The 32-bit view is tried first, which on 64-bit Windows maps to the WOW6432Node
            // location used by 32-bit installers. The 64-bit view is used only when the key is not
            // found there.
            RegistryKey installedComponentsRegistryKey = GetValtemexProductsRegistryKeyBySystemPlatform(need32Bit: true, registryKeyPath: registryKeyPath) ??
                                                         GetValtemexProductsRegistryKeyBySystemPlatform(need32Bit: false, registryKeyPath: registryKeyPath);

            return installedComponentsRegistryKey;
        }

        private static RegistryKey GetValtemexProductsRegistryKeyBySystemPlatform(bool need32Bit, string registryKeyPath)
        {
            // Both calls use HKEY_LOCAL_MACHINE. OpenSubKey then opens the path read-only and
            // returns null when it does not exist, which lets the ?? fallback above take over.
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            if (need32Bit)
            {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }

            baseKey = baseKey.OpenSubKey(registryKeyPath);

            return baseKey;
        }
    }
}
