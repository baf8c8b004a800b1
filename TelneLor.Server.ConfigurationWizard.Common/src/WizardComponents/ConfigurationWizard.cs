/*
 * Runs a wizard made of UI steps, with all navigation decisions delegated to a transition rule
 * engine. Setup stores the shared wizard state and the engine, then asks the engine for the
 * initial step and makes it the state's current step. GoNext and GoBack ask the engine for the
 * target step, exit the current UI step, then enter the target. Pause, Resume and Cancel forward
 * to whatever step the state currently holds. Setup must run before any member other than State,
 * because the engine and state fields stay null until then.
 */
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Interfaces;
using System;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents
{
    public class ConfigurationWizard
    {
        private readonly ISWLogger _logger;
        private ConfigurationWizardState _configurationWizardState;
        private ConfigurationWizardTransitionRuleEngine _ruleEngine;

        public ConfigurationWizard(ISWLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Both fields must be assigned before Initialize runs, since it reads the engine and
        /// writes into the state.
        /// </summary>
        public void Setup(ConfigurationWizardState state, ConfigurationWizardTransitionRuleEngine ruleEngine)
        {
            _configurationWizardState = state;
            _ruleEngine = ruleEngine;

            Initialize();
        }

        private void Initialize()
        {
            _configurationWizardState.Current = _ruleEngine.GetInitialStep();
        }

        /// <summary>
        /// Returns null when Setup has not run yet, or when the current step is not a
        /// ConfigurationWizardUIStep.
        /// </summary>
        private Step.ConfigurationWizardUIStep GetCurrentUiStep()
        {
            Step.ConfigurationWizardUIStep step = null;

            if (_configurationWizardState != null)
            {
                step = _configurationWizardState.Current as Step.ConfigurationWizardUIStep;
            }

            return step;
        }

        public ConfigurationWizardState State
        {
            get { return _configurationWizardState; }
        }

        public Boolean IsFinalStep()
        {
            return _ruleEngine.IsFinalStep();
        }

        /// <summary>
        /// Only reports whether the engine found a Next transition; the found step itself is
        /// discarded.
        /// </summary>
        public Boolean CanGoNext()
        {
            Step.ConfigurationWizardUIStep nextStep;

            var canGoNext = _ruleEngine.TryGetTransition(TransitionAction.Next, out nextStep);

            return canGoNext;
        }

        public Boolean CanGoBack()
        {
            Step.ConfigurationWizardUIStep previousStep;

            var canGoBack = _ruleEngine.TryGetTransition(TransitionAction.Back, out previousStep);

            return canGoBack;
        }

        public Boolean CanCancel()
        {
            return _ruleEngine.IsCancelAllowed();
        }

        public Boolean CanExit()
        {
            return _ruleEngine.IsExitAllowed();
        }

        public void GoNext()
        {
            var currentUiStep = GetCurrentUiStep();

            Step.ConfigurationWizardUIStep nextStep;

            _ruleEngine.TryGetTransition(TransitionAction.Next, out nextStep);

            // The current step is exited whether or not the engine returned a next step.
            if (currentUiStep != null)
            {
                currentUiStep.Exit();
            }

            if (nextStep != null)
            {
                nextStep.Enter();

                // OnStepEntered is raised only if, after Enter, the state's current step really is
                // nextStep; if anything made a different step current during Enter, the
                // notification is skipped. GoBack raises it unconditionally.
                if (GetCurrentUiStep() == nextStep)
                {
                    nextStep.OnStepEntered();
                }
            }
        }

        public void GoBack()
        {
            Step.ConfigurationWizardUIStep previousStep;

            _ruleEngine.TryGetTransition(TransitionAction.Back, out previousStep);

            var currentUiStep = GetCurrentUiStep();

            if (currentUiStep != null)
            {
                currentUiStep.Exit();
            }

            if (previousStep != null)
            {
                previousStep.Enter();
                previousStep.OnStepEntered();
            }
        }

        /// <summary>
        /// Resume, Pause and Cancel act on the current step as stored, not only on UI steps, and do
        /// nothing when no step is current.
        /// </summary>
        public void Resume()
        {
            var currentStep = _configurationWizardState.Current;
            if (currentStep != null) currentStep.Resume();
        }

        public void Pause()
        {
            var currentStep = _configurationWizardState.Current;
            if (currentStep != null) currentStep.Pause();
        }

        public void Cancel()
        {
            var currentStep = _configurationWizardState.Current;
            if (currentStep != null) currentStep.Cancel();
        }
    }
}
