/*
 * Activates product licenses, either silently from command-line switches or through a Windows
 * Forms licensing UI. Main first checks the licensing framework library. With /silent it parses
 * "/name=value" switches into a dictionary and calls RunLicensingWindow for one product or for all
 * three; otherwise it starts the configuration wizard process or the Licensing form.
 * RunLicensingWindow either activates online through SilentLicensigExecution, or checks existing
 * licenses through HasCommercialLicense and shows the activation wizard. It turns licensing
 * framework exceptions into log entries, message boxes and Application.Exit calls. The activation
 * dictionary is shared across those calls and must contain every activation key, because
 * SilentLicensigExecution reads each one by index.
 */
namespace ValteMex.TelneLor.Licensor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;
    using System.Windows.Forms;

    using ValteMex.Licensing.Framework;
    using ValteMex.Licensing.Framework.LARW;
    using ValteMex.Logging;

    using global::TelneLor;
    using ValteMex.TelneLor.Licensor.Properties;
        
    internal static class Program
    {
        /// <summary>
        /// Shared logger for every method here; Main calls Log.Configure before anything is logged.
        /// </summary>
        private static readonly Log _log = new Log();
        /// <summary>
        /// Relative to the directory of the executing assembly, not the current directory;
        /// RunConfigWizard resolves it there.
        /// </summary>
        private const string CONFIG_WIZARD_EXEPATH = "ConfigurationWizard.exe";
        /// <summary>
        /// Both switches are found with List.Contains, so they must match exactly and
        /// case-sensitively; "/SILENT" or "-silent" is not recognised.
        /// </summary>
        private const string LAUNCH_OPTION_FORCE_ONLINE_CHECK = "/foc";
        private const string SILENT_INSTALL_ARGUMENT = "/silent";
        /// <summary>
        /// Read only when passed as "/product=VALUE"; the leading slash is stripped before the name
        /// becomes a dictionary key.
        /// </summary>
        private const string PRODUCT_NAME_ARGUMENT = "product";

        /// <summary>
        /// Names of the "/name=value" switches for silent activation. Each one is seeded with an
        /// empty value in silent mode, so the direct lookups in SilentLicensigExecution always find
        /// a key.
        /// </summary>
        private const string ACTIVATION_KEY_ARGUMENT = "key";
        private const string ACTIVATION_EMAIL_ARGUMENT = "e";
        private const string ACTIVATION_FIRST_NAME_ARGUMENT = "fn";
        private const string ACTIVATION_LAST_NAME_ARGUMENT = "ln";
        private const string ACTIVATION_PHONE_NUMBER_ARGUMENT = "phn";
        private const string ACTIVATION_PROXY_ADDRESS_ARGUMENT = "pa";
        private const string ACTIVATION_PROXY_PORT_ARGUMENT = "pprt";
        private const string ACTIVATION_PROXY_USER_ARGUMENT = "pu";
        private const string ACTIVATION_PROXY_PASSWORD_ARGUMENT = "ppsw";
        private const string ACTIVATION_AMOUNT_TO_ACTIVATE = "aa";

        /// <summary>
        /// Windows Forms dialogs and the activation wizard need a single-threaded apartment on the
        /// main thread.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Initialize global logger
            Log.Configure();
            // When the framework check reports a problem, the callback receives a message, logs it
            // and shows a localized error box.
            LicensingFrameworkChecker.CheckLicensingFramework("ValteMex.Licensing.Framework.dll", message =>
            {
                _log.Error(message);
                MessageBox.Show(Resources.DWGUICODE_LK0_21, Resources.DWGUICODE_LK0_22, MessageBoxButtons.OK, MessageBoxIcon.Error);
            });

            // Filled only in silent mode and passed unchanged to every RunLicensingWindow call, so
            // all products see the same switches.
            var activationParameters = new Dictionary<string, string>();

            var lst_params = new List<string>(args);
            var quietInstall = lst_params.Contains(SILENT_INSTALL_ARGUMENT);
            var forceLicensingOnlineCheck = lst_params.Contains(LAUNCH_OPTION_FORCE_ONLINE_CHECK);
            
            if (quietInstall)
            {
                // Seeding every key first lets switches be omitted; an absent switch reads as
                // empty rather than throwing on lookup.
                activationParameters[ACTIVATION_KEY_ARGUMENT] = string.Empty;
                activationParameters[ACTIVATION_EMAIL_ARGUMENT] = string.Empty;
                activationParameters[ACTIVATION_FIRST_NAME_ARGUMENT] = string.Empty;
                activationParameters[ACTIVATION_LAST_NAME_ARGUMENT] = string.Empty;
                activationParameters[ACTIVATION_PHONE_NUMBER_ARGUMENT] = string.Empty;
                activationParameters[ACTIVATION_PROXY_ADDRESS_ARGUMENT] = string.Empty;
                activationParameters[ACTIVATION_PROXY_PORT_ARGUMENT] = string.Empty;
                activationParameters[ACTIVATION_PROXY_USER_ARGUMENT] = string.Empty;
                activationParameters[ACTIVATION_PROXY_PASSWORD_ARGUMENT] = string.Empty;
                activationParameters[ACTIVATION_AMOUNT_TO_ACTIVATE] = string.Empty;
                
                foreach (var arg in lst_params)
                {
                    // Parses "/name=value" into the dictionary. Example: "/pprt=8080" gives
                    // valueIndex 5, key Substring(1, 4) = "pprt", value "8080". "/silent" has no
                    // '=' and "/key=" ends in '=', so both are skipped, and "/key=" leaves the
                    // seeded empty value. A later duplicate overwrites an earlier one. Keys
                    // compare case-sensitively, so "/KEY=x" is stored under a separate entry.
                    if (arg.StartsWith("/", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int valueIndex = arg.IndexOf("=", StringComparison.InvariantCultureIgnoreCase);
                        if (valueIndex != -1 && valueIndex != arg.Length - 1)
                        {
                            string value = arg.Substring(valueIndex + 1);
                            // A value of "0" counts as not supplied. "/pprt=0" or "/aa=0"
                            // therefore skip the integer conversions in SilentLicensigExecution.
                            if (value == "0")
                            {
                                value = string.Empty;
                            }
                            activationParameters[arg.Substring(1, valueIndex - 1)] = value;
                        }
                    }
                }

                //If the product parameter missing, run for all - TelneLor GEM / TelneLor Remote Support Commercial / TelneLor Mini Remote Control Commercial
                if (activationParameters.ContainsKey(PRODUCT_NAME_ARGUMENT))
                {
                    LicenseInfo licInfo = null;
                    // Product codes match exactly. An unrecognized code is logged and leaves
                    // licInfo null.
                    switch (activationParameters[PRODUCT_NAME_ARGUMENT])
                    {
                        case "DMG":
                            licInfo = LicenseInfo.GetLicenseDMG();
                            break;
                        case "DRSC":
                            licInfo = LicenseInfo.GetLicenseDRS();
                            break;
                        case "DMRCC":
                            licInfo = LicenseInfo.GetLicenseDMRC();
                            break;
                        default:
                            _log.Error("Usupported 'product' parameter. Only supported products are: 'DRSC', 'DMRCC' and 'DMG'");
                            break;
                    }

                    RunLicensingWindow(licInfo, quietInstall, activationParameters, forceLicensingOnlineCheck);
                }
                else 
                {
                    // A key belongs to a single product, so a key with no product stops the run
                    // before any activation is tried.
                    if (string.IsNullOrEmpty(activationParameters[ACTIVATION_KEY_ARGUMENT]) == false)
                    {
                        _log.Error("You have entered a key without specifying product, please specify to which product the key belongs. Only supported products are: 'DRSC', 'DMRCC' and 'DMG'");
                        return;
                    }

                    // Without a key, each of the three products is processed in this order, with
                    // the same switches.
                    LicenseInfo[] licInfos = new LicenseInfo[] { LicenseInfo.GetLicenseDMG(), LicenseInfo.GetLicenseDRS(), LicenseInfo.GetLicenseDMRC() };

                    foreach (var licInfo in licInfos)
                    {
                        RunLicensingWindow(licInfo, quietInstall, activationParameters, forceLicensingOnlineCheck);
                    }
                }
            }
            else
            {
                // Visual styles and text rendering must be set before any form is created.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(true);

                // FindArg accepts "-configwizard" or "/configwizard" in any letter case.
                if (FindArg(args, "configwizard") >= 0)
                {
                    RunConfigWizard();
                }
                else
                {
                    if (!quietInstall)
                    {
                        Application.Run(new Licensing(forceLicensingOnlineCheck));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the zero-based index of the first argument matching name after a '-' or '/'
        /// prefix, or -1. i is incremented before the test, hence i - 1. Example: { "x", "
        /// /ConfigWizard " } trims to "/ConfigWizard", which matches at index 1. Arguments shorter
        /// than two characters after trimming, such as a bare "/", never match.
        /// </summary>
        private static int FindArg(string[] args, string name)
        {
            var i = 0;

            foreach (var param in args)
            {
                i++;
                var value = param.Trim();
                if (value.Length >= 2)
                {
                    if (value.Substring(0, 1).Equals("-", StringComparison.InvariantCulture) || value.Substring(0, 1).Equals("/", StringComparison.InvariantCulture))
                    {
                        if (value.Substring(1).Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
                            return i - 1;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the product's licenses in interactive mode. The silent path and every handled
        /// failure fall through to the final null.
        /// </summary>
        internal static IProductLicense[] RunLicensingWindow(LicenseInfo licInfo, bool silentInstallation,
            Dictionary<string, string> activationArguments, bool forceOnlineCheck)
        {
            var licManager = LicenseManager.GetInstance();
            
            try
            {
                if (silentInstallation == true)
                {
                    // Activation outcome is only logged inside; nothing is returned on this path.
                    SilentLicensigExecution(licInfo, activationArguments);
                }
                else
                {
                    // The activation wizard opens only when a commercial or maintenance license
                    // already exists; the license list is loaded afterwards either way.
                    bool hasCommercialLicense = HasCommercialLicense(licInfo, forceOnlineCheck);
                    if (hasCommercialLicense)
                    {
                        var productVersion = new ProductVersionData(licInfo.Version, licInfo.ProductVersionSpecification);
                        // The using block disposes the wizard form once its modal dialog closes.
                        using (var form = LicenseManager.GetActivationWizard(licInfo.ProductName, productVersion, licInfo.LicenseVersion, licInfo.BuildTime))
                        {
                            form.ShowDialog();
                        }
                    }
                    // Queried after the wizard so the returned array reflects any activation done
                    // in it.
                    var productLicenses = licManager.GetLicenses(licInfo.ProductName, licInfo.Version, licInfo.ProductVersionSpecification,
                        licInfo.LicenseVersion, licInfo.BuildTime, true, false);
                    return productLicenses;
                }
            }
            catch (NullReferenceException e)
            {
                // Treated as the license manager failing to initialize. Application.Exit returns
                // to the caller, and execution continues to the final return null.
                _log.Error("Could not initialize license manager.", e);
                if (!silentInstallation)
                {
                    MessageBox.Show(Resources.DWGUICODE_LK0_13, Resources.DWGUICODE_LK0_12, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                Application.Exit();
            }
            catch (ProductLicenseNotFoundException)
            {
                // No license for the product is not an error here; the caller receives null
                // without a log entry.
                return null;
            }
            catch (ValteMex.Licensing.Framework.ValteMexLicensingException e)
            {
                // Missing administrator rights are reported as the likely cause of the licensing
                // error; the error box appears only outside silent mode.
                if (!IsAdministrator())
                {
                    _log.Error("The activation wizard must be run with administrator privilege.", e);
                    if (!silentInstallation)
                    {
                        MessageBox.Show(Resources.DWGUICODE_LK0_11, Resources.DWGUICODE_LK0_12, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Application.Exit();
                }

                if (!silentInstallation)
                {
                    // This path builds ProductVersionData from Version alone, then reloads
                    // licenses so the wizard's changes are returned.
                    var form = LicenseManager.GetActivationWizard(licInfo.ProductName, new ProductVersionData(licInfo.Version), licInfo.LicenseVersion, licInfo.BuildTime);
                    form.ShowDialog();
                    try
                    {
                        // reload the license database after the activation wizard was closed
                        var productLicenses = licManager.GetLicenses(licInfo.ProductName, licInfo.Version, licInfo.ProductVersionSpecification, 
                            licInfo.LicenseVersion, licInfo.BuildTime, false, false);
                        return productLicenses;
                    }
                    catch (Exception ex)
                    {
                        // A failure while reloading is logged and the application asked to exit;
                        // the method then returns null.
                        _log.Error("ValteMex Licensing error occurred.", ex);
                        Application.Exit();
                    }
                }
            }
            catch (System.Security.SecurityException e)
            {
                // Same administrator check as for licensing errors; the security error is then
                // logged whatever the check found.
                if (!IsAdministrator())
                {
                    _log.Error("The activation wizard must be run with administrator privilege.", e);
                    if (!silentInstallation)
                    {
                        MessageBox.Show(Resources.DWGUICODE_LK0_11, Resources.DWGUICODE_LK0_12, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Application.Exit();
                }
                _log.Error("Some security error occurred.", e);
                Application.Exit();
            }

            return null;
        }

        /// <summary>
        /// Builds ActivationDetails from the dictionary and activates online. Key, email and name
        /// values are passed even when empty.
        /// </summary>
        private static void SilentLicensigExecution(LicenseInfo licInfo, Dictionary<string, string> activationArguments)
        {
            var details = new ActivationDetails
                              {
                                  ActivationKey = activationArguments[ACTIVATION_KEY_ARGUMENT],
                                  ProductName = licInfo.ProductName,
                                  ProductVersion =
                                      new ProductVersionData(licInfo.Version),
                                  ProductRtmDate = licInfo.BuildTime,
                                  LicenseVersion = licInfo.LicenseVersion,
                                  EmailAddress = activationArguments[ACTIVATION_EMAIL_ARGUMENT],
                                  FirstName = activationArguments[ACTIVATION_FIRST_NAME_ARGUMENT],
                                  LastName = activationArguments[ACTIVATION_LAST_NAME_ARGUMENT],
                                  PhoneNumber = activationArguments[ACTIVATION_PHONE_NUMBER_ARGUMENT],
                              };

            // A proxy is configured only when an address is given; port, user and password are
            // each optional on top of it.
            if(!string.IsNullOrEmpty(activationArguments[ACTIVATION_PROXY_ADDRESS_ARGUMENT])) 
            {
                details.Proxy = new HttpProxyDetails();
                details.Proxy.UseProxy = true;
                details.Proxy.Hostname = activationArguments[ACTIVATION_PROXY_ADDRESS_ARGUMENT];                
            
                if(!string.IsNullOrEmpty(activationArguments[ACTIVATION_PROXY_PORT_ARGUMENT]))    
                {
                    // Port is parsed as a decimal integer: "8080" becomes 8080.
                    details.Proxy.Port = Convert.ToInt32(activationArguments[ACTIVATION_PROXY_PORT_ARGUMENT]);
                }

                if(!string.IsNullOrEmpty(activationArguments[ACTIVATION_PROXY_USER_ARGUMENT]))
                {
                    details.Proxy.UsernameWithDomain = activationArguments[ACTIVATION_PROXY_USER_ARGUMENT];
                }

                if(!string.IsNullOrEmpty(activationArguments[ACTIVATION_PROXY_PASSWORD_ARGUMENT]))
                { 
                    details.Proxy.Password = activationArguments[ACTIVATION_PROXY_PASSWORD_ARGUMENT];
                                }
                            } 
            else
            {
                details.Proxy = null;
            }

            // Example: "/aa=3" gives AmountToActivate 3. "/aa=0" was normalized to empty, so 0 is
            // never set here.
            if (string.IsNullOrEmpty(activationArguments[ACTIVATION_AMOUNT_TO_ACTIVATE]) == false)
            { 
                details.AmountToActivate = Convert.ToInt32(activationArguments[ACTIVATION_AMOUNT_TO_ACTIVATE]);
            }

            // Failure is logged with the server's message and not thrown, so the caller's loop
            // goes on to the next product.
            var response = LicenseManager.ActivateLicenseOnline(details);

            if (response.activationResult == ActivationResultValues.Success)
            {
                _log.Info("Silent license activation succeeded.");
                return;
            }
            _log.Error("Silent license activation failed. " + response.message);
        }

        /// <summary>
        /// Queries existing licenses, passing forceOnlineCheck as the last argument. A null result
        /// counts as having no commercial license.
        /// </summary>
        private static bool HasCommercialLicense(LicenseInfo licInfo, bool forceOnlineCheck)
        {
            bool hasCommercialLicense = false;
            IProductLicense[] productLicenses = null;
            var licManager = LicenseManager.GetInstance();
            productLicenses = licManager.GetLicenses(
                licInfo.ProductName,
                licInfo.Version,
                licInfo.ProductVersionSpecification,
                licInfo.LicenseVersion,
                licInfo.BuildTime,
                false,
                forceOnlineCheck);
            
            if (productLicenses != null)
            {
                hasCommercialLicense = HasCommercialLicense(productLicenses);
            }

            return hasCommercialLicense;
        }

        /// <summary>
        /// True when any license is LICENSED_COMMERCIAL or LICENSED_MAINTENANCE; a null or empty
        /// array gives false.
        /// </summary>
        internal static bool HasCommercialLicense(IProductLicense[] productLicenses)
        {
            var hasCommercial = false;
            if (productLicenses != null)
            {
                hasCommercial = productLicenses.Any(license => license.LicenseType == LicenseType.LICENSED_COMMERCIAL ||
                    license.LicenseType == LicenseType.LICENSED_MAINTENANCE);
            }

            return hasCommercial;
        }

        /// <summary>
        /// Checks whether the current Windows identity is in the built-in Administrators role.
        /// </summary>
        private static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Starts ConfigurationWizard.exe from the executable's folder with no arguments and
        /// without the shell. It returns true once the process starts, or logs the exception and
        /// returns false.
        /// </summary>
        private static bool RunConfigWizard()
        {
            try
            {
                String exeName;
                String workingDirectory;
                String arguments = null;
                Boolean bWait = false;
                String folder;
                
                exeName = Path.GetFileName(CONFIG_WIZARD_EXEPATH);
                folder = Path.GetDirectoryName(CONFIG_WIZARD_EXEPATH);
                // Anchoring on the assembly location finds the wizard even when the tool is
                // launched from another working directory.
                folder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), folder);
                workingDirectory = Path.GetFullPath(folder);
                exeName = Path.Combine(workingDirectory, exeName);
                var startInfo = new ProcessStartInfo(exeName)
                {
                    WindowStyle = ProcessWindowStyle.Normal,
                    WorkingDirectory = workingDirectory,
                    CreateNoWindow = false,
                    Arguments = arguments,
                    UseShellExecute = false
                };
                var process = new Process();
                process.StartInfo = startInfo;
                process.Start();

                // bWait is false, so the method returns right after starting the process and does
                // not wait for the wizard to close.
                if (bWait)
                {
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                _log.Error("unable to start configuration wizard.", ex);
                return false;
            }

            return true;
        }

    }
}
