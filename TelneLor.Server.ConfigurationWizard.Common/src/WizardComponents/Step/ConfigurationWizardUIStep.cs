using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step
{
    /// <summary>
    /// Represents a configuration wizard step with UI elements.
    /// </summary>
    public abstract class ConfigurationWizardUIStep : ConfigurationWizardStepBase
    {
        /// <summary>
        /// Every lifecycle call reads this, so it must return a view for each call.
        /// </summary>
        protected abstract IBaseView View { get; }

        public ConfigurationWizardUIStep(ConfigurationWizard configurationWizard, ISWLogger logger)
            :base(configurationWizard, logger)
        {
            
        }

        /// <summary>
        /// Performs a set of tasks before the step is executed.
        /// </summary>
        public override void Enter()
        {
            // State.Current is set before the view is told, so OnStepEnter already sees this step
            // as the current one.
            ConfigurationWizard.State.Current = this;
            View.OnStepEnter();
        }

        /// <summary>
        /// Performs a set of tasks before exiting the step to proceed to the next step.
        /// </summary>
        public override void Exit()
        {
            // Current is cleared before OnStepExit runs, so the view's exit handling already sees
            // no current step.
            ConfigurationWizard.State.Current = null;
            View.OnStepExit();
        }

        /// <summary>
        /// Performs a set of tasks to pause step execution..
        /// </summary>
        public override void Pause()
        {
            // Pause, resume and cancel leave State.Current untouched, so the step stays current
            // until Exit.
            View.Pause();
        }

        /// <summary>
        /// Performs a set of tasks to resume step execution..
        /// </summary>
        public override void Resume()
        {
            View.Resume();
        }


        /// <summary>
        /// Performs a set of tasks to cancel step execution..
        /// </summary>
        public override void Cancel()
        {
            View.Cancel();
        }
    }


}
