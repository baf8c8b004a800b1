/*
 * Base for wizard steps: it holds the wizard and logger given at construction and exposes the
 * wizard's shared state, while each step implements the hooks for entering, exiting, pausing,
 * resuming and cancelling. OnStepEntered is a settable callback that this class never invokes.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    using System;

    using TelneLor.Server.Common;
    using TelneLor.Server.Interfaces;
    using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

    public abstract class ConfigurationWizardStepBase
    {
        private readonly ISWLogger _logger;
        private readonly ConfigurationWizard _configurationWizard;

        public ConfigurationWizardStepBase(ConfigurationWizard configurationWizard, ISWLogger logger)
        {
            this._configurationWizard = configurationWizard;
            this._logger = logger;
        }

        public Action OnStepEntered { get; set; }

        public ConfigurationWizard ConfigurationWizard
        {
            get { return this._configurationWizard; }
        }

        /// <summary>
        /// Reads the wizard's State on every access, so a step sees a replaced state object rather
        /// than one captured at construction.
        /// </summary>
        protected ConfigurationWizardState ConfigurationWizardState
        {
            get { return this._configurationWizard.State; }
        }

        protected ISWLogger Logger
        {
            get { return this._logger; }
        }

        public abstract void Cancel();

        public abstract void Pause();

        public abstract void Resume();

        public abstract void Enter();

        public abstract void Exit();
    }
}
