/*
 * Lifecycle calls each wizard view receives: step enter, exit and rollback, plus pause, resume and
 * cancel.
 */
#region Using Directives

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI
{
	public interface IBaseView
	{
		#region Methods (6)

		// Public Methods (6)

        void OnStepRollback();
		
        void OnStepEnter();

		void OnStepExit();

		void Pause();

		void Resume();

        void Cancel();

		#endregion Methods
	}
}
