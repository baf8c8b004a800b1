/*
 * Checks for IPv6 and installs it by running netsh with a fixed argument string and reading its
 * redirected output. Both public methods take the same path: on systems whose OS major version is
 * 6 or higher they return true without running anything; otherwise they run the netsh step once
 * and, if that fails on a 64-bit system, run it again on a separate task with WOW64 file system
 * redirection turned off, turning it back on afterwards. The local result is shared with the
 * task's lambda and read only after Wait returns. Every netsh run and every failure is logged
 * through the supplied logger.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common
{
    public static class IpV6Helper
    {
        #region Private Constants

        private const string Ipv6NotInstalled = "IPv6 is not installed.";
        private const string Ipv6InstalledSuccessfully = "ok.";
        /// <summary>
        /// Sixty seconds, in milliseconds, allowed for each netsh run before it is killed and a
        /// TimeoutException is thrown.
        /// </summary>
        private const int ProcessTimeout = 60000;

        #endregion

        #region Private Fields
        private static readonly string _netshExeName = "netsh.exe";
        private static readonly string _checkIpV6CommandText = "interface ipv6 show interface";
        private static readonly string _installIpV6CommandText = "interface ipv6 install";
        #endregion

        #region Public Interface

        public static bool IsIpV6Installed(ISWLogger logger)
        {
            bool result = false;

            // Systems with an OS major version of 6 or higher are reported as having IPv6 without
            // any check; only older ones reach netsh.
            if (Environment.OSVersion.Version.Major < 6)
            {
                // Exceptions from this first attempt, such as the TimeoutException from
                // PerformCheck, are not caught here and reach the caller.
                result = PerformCheck(logger);

                // On a 32-bit system a false result is final; only a 64-bit system gets a second
                // attempt with redirection disabled.
                if (!result && Environment.Is64BitOperatingSystem)
                {
                    logger.Info("Failed to check IPv6 installation on 64-bit system. Trying to disable file system redirection.");

                    // The retry runs on its own task, so redirection is disabled, used and
                    // reverted on one thread; the lambda writes directly into result, which is
                    // read after Wait.
                    Task task = Task.Factory.StartNew(
                        () =>
                        {
                            IntPtr ptr = IntPtr.Zero;
                            // ptr receives the value that Wow64RevertWow64FsRedirection needs to
                            // restore redirection; if disabling fails, result keeps its false
                            // value and only a warning is logged.
                            bool wowDisableRetValue = Wow64DisableWow64FsRedirection(ref ptr);

                            if (wowDisableRetValue)
                            {
                                result = PerformCheck(logger);

                                // A failed revert is only logged; the result of the check still
                                // stands.
                                bool wowRevertRetValue = Wow64RevertWow64FsRedirection(ptr);
                                if (!wowRevertRetValue)
                                {
                                    logger.Warn("Failed to revert file system redirection.");
                                }
                            }
                            else
                            {
                                logger.Warn("Failed to disable file system redirection.");
                            }
                        });

                    try
                    {
                        // Wait rethrows anything the task threw, wrapped in an AggregateException.
                        task.Wait();
                    }
                    catch (AggregateException aex)
                    {
                        // Every inner exception is logged and marked handled by returning true, so
                        // nothing is rethrown and result stays false, because the check never got
                        // to assign it.
                        aex.Flatten().Handle(
                            exception =>
                            {
                                logger.Error("AggregateException ocurred during checking of IPv6 installation.", exception);
                                return true;
                            });
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Exception ocurred during checking of IPv6 installation.", ex);
                    }
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Same flow as IsIpV6Installed, but each attempt runs the install command and its result
        /// comes from PerformInstallation.
        /// </summary>
        public static bool InstallIpV6(ISWLogger logger)
        {
            bool result = false;

            // Major version 6 or higher returns true without installing anything.
            if (Environment.OSVersion.Version.Major < 6)
            {
                result = PerformInstallation(logger);

                // As in the check, only a 64-bit system retries with redirection disabled, and an
                // exception in the first attempt reaches the caller.
                if (!result && Environment.Is64BitOperatingSystem)
                {
                    logger.Info("Failed to install IPv6 on 64-bit system. Trying to disable file system redirection.");

                    Task task = Task.Factory.StartNew(
                        () =>
                        {
                            IntPtr ptr = IntPtr.Zero;
                            bool wowDisableRetValue = Wow64DisableWow64FsRedirection(ref ptr);

                            if (wowDisableRetValue)
                            {
                                result = PerformInstallation(logger);

                                bool wowRevertRetValue = Wow64RevertWow64FsRedirection(ptr);
                                if (!wowRevertRetValue)
                                {
                                    logger.Warn("Failed to revert file system redirection.");
                                }
                            }
                            else
                            {
                                logger.Warn("Failed to disable file system redirection.");
                            }
                        });

                    try
                    {
                        task.Wait();
                    }
                    catch (AggregateException aex)
                    {
                        // Inner exceptions are logged and swallowed, leaving result false.
                        aex.Flatten().Handle(
                            exception =>
                            {
                                logger.Error("AggregateException ocurred during installation.", exception);
                                return true;
                            });
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Exception ocurred during installation.", ex);
                    }
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Kernel32 functions that turn WOW64 file system redirection off and back on; each returns
        /// false on failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true only if netsh exits within the timeout, no output line contains the
        /// not-installed text in any letter case, and the exit code is 0. Example: exit code 0 with
        /// a line reading IPv6 is not installed. gives false; exit code 1 with no such line also
        /// gives false.
        /// </summary>
        private static bool PerformCheck(ISWLogger logger)
        {
            bool result = false;

            string arguments = string.Empty;

            arguments += _checkIpV6CommandText;


            logger.InfoFormat("Checking if IPv6 is installed using {0} and arguments='{1}'", _netshExeName, arguments);

            ProcessStartInfo processStartInfo = new ProcessStartInfo
                                                    {
                                                        FileName = _netshExeName,
                                                        Arguments = arguments,
                                                        UseShellExecute = false,
                                                        RedirectStandardOutput = true,
                                                        CreateNoWindow = true
                                                    };

            var outputData = new StringBuilder();

            Process process = new Process { StartInfo = processStartInfo };
            // Output lines are collected asynchronously; the null Data sent at end of stream adds
            // only a line break, which the line scan below passes over harmlessly.
            process.OutputDataReceived += (sender, args) => { outputData.AppendLine(args.Data); };

            process.Start();
            process.BeginOutputReadLine();

            // If netsh is still running after the timeout, it is killed and the TimeoutException
            // reaches the caller instead of a result.
            bool exited = process.WaitForExit(ProcessTimeout);
            if (!exited)
            {
                process.Kill();
                throw new TimeoutException(string.Format("Process wait timeout expired for process checking for ipv6 installation process {0} and arguments='{1}'", _netshExeName, arguments));
            }
            // The timed wait can return before the last output lines arrive; this one waits for them.
            process.WaitForExit();

            // Starting value once netsh has exited; a matching output line or a nonzero exit code
            // turns it false.
            result = true;

            logger.DebugFormat("Process output: {0}", outputData.ToString());

            using (StringReader reader = new StringReader(outputData.ToString()))
            {
                string line = String.Empty;
                while ((line = reader.ReadLine()) != null)
                {
                    // The scan goes on after a match, but once false the result cannot become true
                    // again within the loop.
                    if (line.IndexOf(Ipv6NotInstalled, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        result = false;
                    }
                }
            }

            int exitCode = process.ExitCode;
            result = result && exitCode == 0;

            logger.InfoFormat("Checking of IPv6 finished with result = {0} and exit code = {1}", result, exitCode);


            return result;
        }

        /// <summary>
        /// Success needs at least one output line containing ok. in any letter case and an exit
        /// code of 0. Example: a line ok. with exit code 0 gives true; no such line gives false
        /// whatever the exit code. Timeout handling matches PerformCheck.
        /// </summary>
        private static bool PerformInstallation(ISWLogger logger)
        {
            bool result = false;

            string arguments = string.Empty;

            arguments += _installIpV6CommandText;

            logger.InfoFormat("Installing IPv6 using {0} and arguments='{1}'", _netshExeName, arguments);

            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                FileName = _netshExeName,
                Arguments = arguments,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            var outputData = new StringBuilder();

            Process process = new Process { StartInfo = processStartInfo };
            process.OutputDataReceived += (sender, args) => { outputData.AppendLine(args.Data); };

            process.Start();
            process.BeginOutputReadLine();

            bool exited = process.WaitForExit(ProcessTimeout);
            if (!exited)
            {
                process.Kill();
                throw new TimeoutException(string.Format("Process wait timeout expired for ipv6 installation process {0} and arguments='{1}'", _netshExeName, arguments));
            }
            // The timed wait can return before the last output lines arrive; this one waits for them.
            process.WaitForExit();

            logger.DebugFormat("Process output: {0}", outputData.ToString());

            using (StringReader reader = new StringReader(outputData.ToString()))
            {
                string line = string.Empty;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.IndexOf(Ipv6InstalledSuccessfully, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        result = true;
                    }
                }
            }

            int exitCode = process.ExitCode;

            result = result && exitCode == 0;

            logger.InfoFormat("Installation of IPv6 finished with result = {0} and exit code = {1}", result, exitCode);

            return result;
        }
        #endregion

    }
}
