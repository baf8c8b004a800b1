/*
 * Builds the closing page of an express configuration wizard as a WinForms step. On entry it pulls
 * the current server settings through a delegate, pushes each role's enabled, running and proxy
 * accessibility flags into a status control, and fills two credential panels with the console
 * accounts. The constructor lays out the controls from the component resource manager, then
 * overwrites label texts and fonts from string resources. On load, the top-level UltraLabels in
 * the content panel have "* " turned into a bullet. Entry and exit are logged and then passed to
 * the base step.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TelneLor.Server.Configuration.Tools;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;
using System.Linq;
using Infragistics.Win.Misc;
using System.Drawing;
using TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using Resources = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    /// <summary>
    /// Final express-wizard page showing role status and the default console accounts.
    /// </summary>
    public class ExpressFinishStep : BaseStep, IExpressFinishView
    {
        /// <summary>
        /// Pixel units keep the text size fixed regardless of DPI.
        /// </summary>
        private static readonly Font DefaultTextFont = new Font("Arial", 11f, FontStyle.Regular, GraphicsUnit.Pixel);
        /// <summary>
        /// The header font is half a pixel larger than the body text and also uses pixel units.
        /// </summary>
        private static readonly Font HeaderTextFont = new Font("Arial", 11.5f, FontStyle.Regular, GraphicsUnit.Pixel);

        private IContainer components;
        private Label configurationSummaryLabel;
        private Label labelHorizontalLine;
        private UltraLabel defaultAccountsLabel;
        private UserCredentialsPanel mrcCredentialsPanel;
        private UserCredentialsPanel adminConsoleCredentialsPanel;
        private ConnectionStatus connectionStatus;
        private Label labelStatusHeader;

        /// <summary>
        /// OnStepEnter calls this without a null check, so a delegate that returns null makes the
        /// first member access on the settings throw.
        /// </summary>
        public Func<CentralServerSettings> GetServerSettings { get; set; }

        public ExpressFinishStep(ISWLogger logger)
            : base(logger)
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the labels it writes to. These
            // texts and fonts also replace any that ApplyResources set.
            InitializeResources();
        }

        private void InitializeResources()
        {
            HeaderText = Resources.DWGUICODE_YO0_3;
            configurationSummaryLabel.Text = Resources.DWGUICODE_OH0_6;
            defaultAccountsLabel.Text = Resources.DWGUICODE_OH0_20;
            defaultAccountsLabel.Font = DefaultTextFont;
            labelStatusHeader.Text = Resources.DWGUICODE_YO0_35;
            labelStatusHeader.Font = HeaderTextFont;
        }

        public override void OnStepEnter()
        {
            // Settings are read fresh each time the step is entered, so edits made in earlier
            // steps show up. GetServerSettings must be assigned before entry.
            var serverData = GetServerSettings();
            // Both accounts are read here but given to their panels only after
            // connectionStatus.Setup has run.
            var mrcAccount = serverData.UserAccount;
            var adminAccount = serverData.AdminAccount;

            connectionStatus.CentralServerEnabled = serverData.RoleConfigurationData.CentralServerData.IsEnabled;
            // A role counts as enabled if it is enabled locally or configured on another machine.
            // The proxy and gateway both follow this rule; the central server has no remote case.
            connectionStatus.InternetProxyEnabled = serverData.RoleConfigurationData.OtiProxyData.IsEnabled || serverData.IsOtiProxyConfiguredRemotely;
            connectionStatus.MobileGatewayEnabled = serverData.RoleConfigurationData.MobileGatewayData.IsEnabled || serverData.IsGatewayConfiguredRemotely;
            connectionStatus.CentralServerRunning = serverData.IsRunning;
            connectionStatus.InternetProxyRunning = serverData.OtiProxySettings.IsRunning;
            // Running flags come from each role's own settings object and are not combined with
            // the enabled flags here, so the two can disagree.
            connectionStatus.MobileGatewayRunning = serverData.GatewaySettings.IsRunning;
            // Any AgentConnectivityUrlState other than Accessible is shown as not accessible.
            connectionStatus.ProxyAccessible = serverData.OtiProxySettings.AgentConnectivityUrlState == (int)ConnectivityState.Passed;

            // Setup runs after every flag is assigned, so it sees the whole state read from the
            // settings at once.
            connectionStatus.Setup();

            // Each panel is told which console type it shows, together with the matching account
            // from the settings.
            mrcCredentialsPanel.Setup(UserType.MrcConsole, mrcAccount);
            adminConsoleCredentialsPanel.Setup(UserType.AdminConsole, adminAccount);
            Logger.Info("ExpressFinishStep: Entered Express Finish Step");
            base.OnStepEnter();
        }

        protected override void OnLoad(EventArgs e)
        {
            // The base OnLoad runs first, and label texts were already set during construction, so
            // the substitution below sees the final resource text.
            base.OnLoad(e);

            if (panelContent != null)
            {
                // panelContent is only searched one level deep, so UltraLabels nested inside child
                // panels (the credentials panels, connectionStatus) are not converted.
                foreach (var lbl in panelContent.Controls.Cast<Control>().Where(x => x is UltraLabel))
                    SubstituteCharactersByUtf((UltraLabel)lbl);
            }
        }

        /// <summary>
        /// The match is not limited to the start of a line: "a * b" becomes "a • b".
        /// </summary>
        private void SubstituteCharactersByUtf(UltraLabel label)
        {
            if (label != null && !string.IsNullOrEmpty(label.Text))
            {
                // Only an asterisk followed by a space becomes a bullet, so a bare "*" elsewhere
                // in the text is left alone. The label Text is only reassigned when the label is
                // non-null and its text non-empty.
                label.Text = label.Text.Replace("* ", "• ");
            }
        }

        public override void OnStepExit()
        {
            Logger.Info("ExpressFinishStep: Exited from Express Finish Step");
            base.OnStepExit();
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here, and only on explicit disposal.
            // Everything else is left to the base class.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, adds them to panelContent and applies layout and text from the
        /// resource manager. Each SetChildIndex call to 0 moves that control to the front, so
        /// labelStatusHeader, set last, ends up frontmost. labelHorizontalLine is added to the step
        /// itself rather than panelContent. Layout is suspended until the end so the controls are
        /// laid out once.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ExpressFinishStep));
            configurationSummaryLabel = new Label();
            labelHorizontalLine = new Label();
            defaultAccountsLabel = new UltraLabel();
            mrcCredentialsPanel = new UserCredentialsPanel();
            adminConsoleCredentialsPanel = new UserCredentialsPanel();
            connectionStatus = new ConnectionStatus();
            labelStatusHeader = new Label();
            panelContent.SuspendLayout();
            SuspendLayout();
            // 
            // panelContent
            // 
            panelContent.Controls.Add(labelStatusHeader);
            panelContent.Controls.Add(connectionStatus);
            panelContent.Controls.Add(adminConsoleCredentialsPanel);
            panelContent.Controls.Add(mrcCredentialsPanel);
            panelContent.Controls.Add(defaultAccountsLabel);
            panelContent.Controls.Add(configurationSummaryLabel);
            resources.ApplyResources(panelContent, "panelContent");
            panelContent.Controls.SetChildIndex(defaultAccountsLabel, 0);
            panelContent.Controls.SetChildIndex(mrcCredentialsPanel, 0);
            panelContent.Controls.SetChildIndex(adminConsoleCredentialsPanel, 0);
            panelContent.Controls.SetChildIndex(connectionStatus, 0);
            panelContent.Controls.SetChildIndex(labelStatusHeader, 0);
            // 
            // configurationSummaryLabel
            // 
            resources.ApplyResources(configurationSummaryLabel, "configurationSummaryLabel");
            configurationSummaryLabel.ForeColor = Color.DarkBlue;
            configurationSummaryLabel.Name = "configurationSummaryLabel";
            // 
            // labelHorizontalLine
            // 
            labelHorizontalLine.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(labelHorizontalLine, "labelHorizontalLine");
            labelHorizontalLine.Name = "labelHorizontalLine";
            // 
            // defaultAccountsLabel
            // 
            resources.ApplyResources(defaultAccountsLabel, "defaultAccountsLabel");
            defaultAccountsLabel.Name = "defaultAccountsLabel";
            // 
            // mrcCredentialsPanel
            // 
            resources.ApplyResources(mrcCredentialsPanel, "mrcCredentialsPanel");
            mrcCredentialsPanel.Name = "mrcCredentialsPanel";
            // 
            // adminConsoleCredentialsPanel
            // 
            resources.ApplyResources(adminConsoleCredentialsPanel, "adminConsoleCredentialsPanel");
            adminConsoleCredentialsPanel.Name = "adminConsoleCredentialsPanel";
            // 
            // connectionStatus
            // 
            connectionStatus.CentralServerEnabled = false;
            connectionStatus.CentralServerRunning = false;
            resources.ApplyResources(connectionStatus, "connectionStatus");
            connectionStatus.InternetProxyEnabled = false;
            connectionStatus.InternetProxyRunning = false;
            connectionStatus.MobileGatewayEnabled = false;
            connectionStatus.MobileGatewayRunning = false;
            connectionStatus.Name = "connectionStatus";
            connectionStatus.ProxyAccessible = false;
            // 
            // labelStatusHeader
            // 
            resources.ApplyResources(labelStatusHeader, "labelStatusHeader");
            labelStatusHeader.Name = "labelStatusHeader";
            // 
            // ExpressFinishStep
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(labelHorizontalLine);
            Name = "ExpressFinishStep";
            Controls.SetChildIndex(labelHorizontalLine, 0);
            Controls.SetChildIndex(panelContent, 0);
            panelContent.ResumeLayout(false);
            panelContent.PerformLayout();
            ResumeLayout(false);
        }
    }
}
