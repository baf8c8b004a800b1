#region Using Directives

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views
{
	/// <summary>
	/// View of the express connection details step; the step wires no callbacks, so the view is
	/// driven only through the lifecycle hooks of IBaseView.
	/// </summary>
	public interface IExpressConnectionDetailsView : IBaseView
	{
	}
}
