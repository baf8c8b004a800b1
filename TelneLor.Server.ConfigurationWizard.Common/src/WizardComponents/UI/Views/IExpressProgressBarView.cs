/*
 * Express-mode progress view. Setup receives the Windows Forms ProgressBar to configure, and
 * another callback shows a continue-and-restart message for a list of strings and returns the
 * DialogResult.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

#endregion

namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views
{
	public interface IExpressProgressBarView : IBaseView
	{
		#region Properties (3)

		Action<ProgressBar> Setup { get; set; }

		Action<Exception> ReportException { get; set; }

		Func<IList<string>, DialogResult> ShowContinueAndRestartServiceMessage { get; set; }
		#endregion Properties
	}
}
