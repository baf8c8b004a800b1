#region Using Directives

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views
{
	/// <summary>
	/// View of the info step; the step only drives it through the lifecycle hooks of IBaseView.
	/// </summary>
	public interface IInfoView : IBaseView
	{
	}
}
