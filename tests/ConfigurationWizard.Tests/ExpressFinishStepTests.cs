using System.Windows.Forms;

using TelneLor.Server.Configuration.ConfigurationWizard.Steps;
using Xunit;

namespace TelneLor.Server.ConfigurationWizard.Tests
{
    /// <summary>
    /// The Express setup's last page (a window: the tests run on an Xvfb display).
    /// </summary>
    public class ExpressFinishStepTests
    {
        [Fact]
        public void TheConfigurationSummaryIsOnThePage()
        {
            using (var page = new ExpressFinishStep(WizardDatabase.Log))
            {
                Control[] summary = page.Controls.Find("configurationSummaryLabel", true);

                Assert.Single(summary);
                Assert.False(string.IsNullOrEmpty(summary[0].Text));
            }
        }
    }
}
