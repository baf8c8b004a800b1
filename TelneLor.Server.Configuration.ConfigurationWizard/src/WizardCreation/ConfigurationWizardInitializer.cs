/*
 * Builds a ready-to-run configuration wizard. Create makes the wizard, then builds each page by
 * pairing a WinForms step control with its counterpart from the common wizard library, and
 * collects the pages in a container keyed by type. It then assembles the starting state from the
 * command line, the configuration file, installed component information, the host name and role
 * settings read through the connection string. Steps and state go to a transition rule engine, and
 * the wizard is set up with state and engine. State creation throws if the connection string or
 * the installed components cannot be read.
 */
using System;
using System.Collections.Generic;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Configuration.Tools.ConfigurationFile;
using TelneLor.Server.Configuration.Tools.MachineAddress;
using TelneLor.Server.Configuration.Tools.Registry;
using TelneLor.Server.ConfigurationWizard.Common.Exceptions;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Configuration.Tools.Configuration;

namespace TelneLor.Server.Configuration.ConfigurationWizard.WizardCreation
{
    using TelneLor.Server.Configuration.ConfigurationWizard.Steps;
    using ConfigurationWizard = TelneLor.Server.ConfigurationWizard.Common.WizardComponents.ConfigurationWizard;
    using WizardComponents = TelneLor.Server.ConfigurationWizard.Common.WizardComponents;

    public class ConfigurationWizardInitializer : IConfigurationWizardInitializer
    {
        /// <summary>
        /// Only recognised argument name, matched without regard to case.
        /// </summary>
        private static readonly string ModeCmd = "-mode";

        /// <summary>
        /// The keys act as the set of accepted argument names; the stored values are null.
        /// </summary>
        private readonly IDictionary<string, object> _commands;
        private ISWLogger _logger;
        private string[] _cmdArgs;

        public ConfigurationWizardInitializer(string[] cmdArgs, ISWLogger logger)
        {
            // The ignore-case comparer makes "-MODE" and "-mode" the same key.
            _commands = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            _logger = logger;
            _cmdArgs = cmdArgs;
            InitializationCommandList();
        }

        private void InitializationCommandList()
        {
            _commands.Add(ModeCmd, null);
        }

        /// <summary>
        /// Each Setup call adds one entry keyed by the common step's runtime type. Dictionary.Add
        /// throws ArgumentException if two setups produced the same type, so each step type can
        /// appear only once.
        /// </summary>
        private IDictionary<Type, ConfigurationWizardUIStep> CreateStepContainer(ConfigurationWizard configurationWizard)
        {
            IDictionary<Type, ConfigurationWizardUIStep> stepContainer = new Dictionary<Type, ConfigurationWizardUIStep>();

            SetupWelcomeUiStep(configurationWizard, stepContainer);
            SetupInfoStep(configurationWizard, stepContainer);
            SetupExpressProgressBarStep(configurationWizard, stepContainer);
            SetupComponentConfigurationStep(configurationWizard, stepContainer);
            SetupExpressFinishStep(configurationWizard, stepContainer);
            SetupInternetProxyVerificationStep(configurationWizard, stepContainer);
            SetupAdvancedFinishStep(configurationWizard, stepContainer);

            return stepContainer;
        }

        private void SetupWelcomeUiStep(ConfigurationWizard configurationWizard, IDictionary<Type, ConfigurationWizardUIStep> stepContainer)
        {
            WelcomeStep welcomeStep = new WelcomeStep(_logger);
            // The common step wraps the UI control and shares this wizard and logger.
            TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step.WelcomeStep welcomeStepCommon = new WizardComponents.Step.WelcomeStep(welcomeStep, configurationWizard, _logger);
            // The key is the type of the common step, not of the WinForms control.
            stepContainer.Add(welcomeStepCommon.GetType(), welcomeStepCommon);
            _logger.Info("ConfigurationWizardInitializer: WelcomeStep Step has been initialized.");
        }

        private void SetupInfoStep(ConfigurationWizard configurationWizard, IDictionary<Type, ConfigurationWizardUIStep> stepContainer)
        {
            InfoStep infoStep = new InfoStep(_logger);
            TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step.InfoStep infoStepCommon = new WizardComponents.Step.InfoStep(infoStep, configurationWizard, _logger);
            stepContainer.Add(infoStepCommon.GetType(), infoStepCommon);
            _logger.Info("ConfigurationWizardInitializer: Info Step has been initialized.");
        }

        private void SetupComponentConfigurationStep(ConfigurationWizard configurationWizard,
            IDictionary<Type, ConfigurationWizardUIStep> stepContainer)
        {
            ComponentConfigurationStep componentConfigurationStep = new ComponentConfigurationStep( _logger);
            TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step.ComponentConfigurationStep componentConfigurationStepCommon = new WizardComponents.Step.ComponentConfigurationStep(componentConfigurationStep, configurationWizard, _logger);
            stepContainer.Add(componentConfigurationStepCommon.GetType(), componentConfigurationStepCommon);
            _logger.Info("ConfigurationWizardInitializer: Component Configuration Step has been initialized.");
        }
       
        private void SetupExpressProgressBarStep(ConfigurationWizard configurationWizard, IDictionary<Type, ConfigurationWizardUIStep> stepContainer)
        {
            ProgressBarStep progressBarStep = new ProgressBarStep(_logger);
            TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step.ExpressProgressBarStep progressBarStepCommon = new WizardComponents.Step.ExpressProgressBarStep(progressBarStep, configurationWizard, _logger);
            stepContainer.Add(progressBarStepCommon.GetType(), progressBarStepCommon);
            _logger.Info("ConfigurationWizardInitializer: Process Bar Step has been initlalized.");
        }

        private void SetupExpressFinishStep(ConfigurationWizard configurationWizard, IDictionary<Type, ConfigurationWizardUIStep> stepContainer)
        {
            ExpressFinishStep expressFinishStep = new ExpressFinishStep(_logger);
            TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step.ExpressFinishStep expressFinishStepCommon = new WizardComponents.Step.ExpressFinishStep(expressFinishStep, configurationWizard, _logger);
            stepContainer.Add(expressFinishStepCommon.GetType(), expressFinishStepCommon);
            _logger.Info("ConfigurationWizardInitializer: Express Finish Step has been initialized.");
        }

        private void SetupAdvancedFinishStep(ConfigurationWizard configurationWizard, IDictionary<Type, ConfigurationWizardUIStep> stepContainer)
        {
            AdvancedFinishStep advancedFinishStep = new AdvancedFinishStep(_logger);
            TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step.AdvancedFinishStep advancedFinishStepCommon = new WizardComponents.Step.AdvancedFinishStep(advancedFinishStep, configurationWizard, _logger);
            stepContainer.Add(advancedFinishStepCommon.GetType(), advancedFinishStepCommon);
            _logger.Info("ConfigurationWizardInitializer: Advanced Finish Step has been initialized.");
        }

        private void SetupInternetProxyVerificationStep(ConfigurationWizard configurationWizard, IDictionary<Type, ConfigurationWizardUIStep> stepContainer)
        {
            IntenetProxyVerificationStep intenetProxyVerificationStep = new IntenetProxyVerificationStep(_logger);
            TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step.InternetProxyVerificationStep internetProxyVerificationStepCommon = new WizardComponents.Step.InternetProxyVerificationStep(intenetProxyVerificationStep, configurationWizard, _logger);
            stepContainer.Add(internetProxyVerificationStepCommon.GetType(), internetProxyVerificationStepCommon);
        }

        /// <summary>
        /// The state starts as unfinished and in Express mode, and the command line may then change
        /// the mode. SetConfigurationWizardMode runs last and overwrites the mode unconditionally,
        /// so the final mode always follows the role status.
        /// </summary>
        private ConfigurationWizardState CreateConfigurationWizardState()
        {
            ConfigurationWizardState configurationWizardState = new ConfigurationWizardState()
            {
                IsFinished = false,
                ConfigurationWizardMode = ConfigurationWizardMode.Express
            };

            SetConfigurationWizardStateFromCommandLineArgs(_cmdArgs, configurationWizardState, _logger);

            string connectionString = string.Empty;
            // On failure the error is logged and a plain Exception ends state creation, leaving
            // the other fields unset.
            if (!ConfigurationFileHelper.TryGetDatabaseConnectionString(_logger, out connectionString))
            {
                string message = "ConfigurationWizardInitializer: Could not load TelneLor Server connection string.";
                _logger.Error(message);
                throw new Exception(message);
            }
            // Must be stored before SetConfigurationWizardMode, which reads the connection string
            // to query role status.
            configurationWizardState.ConnectionString = connectionString;
            // Throws NotInstalledException when no component information is returned.
            configurationWizardState.InstalledComponents = ReadInstalledComponentsInformation();
            configurationWizardState.HostName = MachineAddressHelper.GetHostName(_logger);
            configurationWizardState.ServerSettings = new CentralServerSettings(_logger);
            SetConfigurationWizardMode(configurationWizardState);
            return configurationWizardState;
        }

        /// <summary>
        /// Any one enabled role is enough for Advanced. Example: only the mobile gateway role
        /// enabled gives Advanced; all three disabled gives Express.
        /// </summary>
        private void SetConfigurationWizardMode(ConfigurationWizardState configurationWizardState)
        {
            Common.RoleConfiguration.RoleConfigurationData roleConfigs = Configuration.Tools.Configuration.RoleConfiguration.GetRoleStatus(configurationWizardState.ConnectionString);
            if (roleConfigs.CentralServerData.IsEnabled || roleConfigs.MobileGatewayData.IsEnabled || roleConfigs.OtiProxyData.IsEnabled)
                configurationWizardState.ConfigurationWizardMode = ConfigurationWizardMode.Advanced;
            else
                configurationWizardState.ConfigurationWizardMode = ConfigurationWizardMode.Express;
        }

        /// <summary>
        /// A null result from the helper is treated as "nothing installed" and aborts creation.
        /// </summary>
        private InstalledComponentsData ReadInstalledComponentsInformation()
        {
            InstalledComponentsData installedComponentsData = InstalledComponentsHelper.GetInstalledComponents();
            if (installedComponentsData == null)
            {
                string message = "ConfigurationWizardInitializer: No ValteMex products were installed.";
                _logger.Error(message);

                throw new NotInstalledException(message);
            }
            return installedComponentsData;
        }

        /// <summary>
        /// Each argument is split on '='. "-mode=Advanced" yields two parts and sets the mode,
        /// while arguments without '=' are skipped. Enum.IsDefined with a string is case-sensitive
        /// and matches names only, so "-mode=advanced" or "-mode=1" leave the mode unchanged even
        /// though Enum.Parse would ignore case. When "-mode" appears more than once, the last valid
        /// value wins.
        /// </summary>
        private void ParseCommandArgs(IEnumerable<string> commandLineArgs, ConfigurationWizardState configurationWizardState)
        {
            foreach (string cmdArg in commandLineArgs)
            {
                // "-mode=a=b" splits into three parts, and only "a" is checked as the value.
                string[] cmdArgArr = cmdArg.Split('=');

                if (cmdArgArr.Length > 1)
                {
                    if (_commands.ContainsKey(cmdArgArr[0]) &&
                        string.Equals(cmdArgArr[0], ModeCmd, StringComparison.InvariantCultureIgnoreCase) &&
                        Enum.IsDefined(typeof(ConfigurationWizardMode), cmdArgArr[1]))
                    {
                        configurationWizardState.ConfigurationWizardMode = (ConfigurationWizardMode)Enum.Parse(typeof(ConfigurationWizardMode), cmdArgArr[1], true);
                    }
                }
            }
        }

        /// <summary>
        /// Expects a non-null array; an empty array only logs that no command was given.
        /// </summary>
        private void SetConfigurationWizardStateFromCommandLineArgs(string[] cmdLineArgs, ConfigurationWizardState configurationWizardState, ISWLogger logger)
        {
            if (cmdLineArgs.Length > 0)
            {
                ParseCommandArgs(cmdLineArgs, configurationWizardState);
                _logger.Info(string.Format("ConfigurationWizard initialized with {0} command(s)", string.Join(" ", cmdLineArgs)));
            }
            else
                _logger.Info(string.Format("ConfigurationWizard initialized with no command"));
        }


        /// <summary>
        /// Step controls are built before the state, so a failure while reading the configuration
        /// or the installed components throws after the controls already exist. Each call returns a
        /// new wizard with its own steps and state.
        /// </summary>
        public ConfigurationWizard Create()
        {
            ConfigurationWizard configurationWizard = new ConfigurationWizard(_logger);
            IDictionary<Type, ConfigurationWizardUIStep> stepContainer = CreateStepContainer(configurationWizard);
            ConfigurationWizardState state = CreateConfigurationWizardState();
            // The engine receives the step container and the state, so every step must be
            // registered before it is built.
            ConfigurationWizardTransitionRuleEngine transitionRuleEngine = new ConfigurationWizardTransitionRuleEngine(stepContainer, state, _logger);
            configurationWizard.Setup(state, transitionRuleEngine);
            return configurationWizard;
        }

    }
}
