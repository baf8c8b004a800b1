/*
 * Builds the wizard's last page, which shows whether the central server, internet proxy and mobile
 * gateway roles are enabled and running, plus optional pairing details and the default account
 * credentials. The constructor lays out the designer controls and then fills in resource text and
 * fonts. Each time the step is entered, OnStepEnter reads fresh credentials and settings through
 * three delegate properties that the host must assign. It then hides every optional panel, shows
 * only the ones the settings call for, moves the admin panel into place, picks the accounts
 * heading and finally calls the base entry. Two help handlers open help topics with the parent
 * form as owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Helper;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    /// <summary>
    /// The base class provides panelContent, which InitializeComponent fills with this step's flow
    /// layout, and HeaderText, which InitializeResources sets.
    /// </summary>
    public class AdvancedFinishStep : BaseStep, IAdvancedFinishView
    {
        /// <summary>
        /// This matches the admin panel's designer X. It equals 72 (console panel left) + 350
        /// (panel width) + 55 (gap).
        /// </summary>
        private const int AdminConsoleCredentialsPanelLeftOffset = 477;
        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel flowLayoutPanelContent;
        private Panel panelPairingDetails;
        private Panel userPanel;
        private Infragistics.Win.Misc.UltraLabel defaultAccountsLabel;
        private Controls.UserCredentialsPanel mrcCredentialsPanel;
        private Controls.UserCredentialsPanel adminConsoleCredentialsPanel;
        private Controls.PairingDetails pairingDetails;
        private Panel panelStatus;
        private Label labelStatusHeader;
        private Controls.ConnectionStatus connectionStatus;
        /// <summary>
        /// These fonts are static and shared by all instances, so they are not disposed with the
        /// control.
        /// </summary>
        private static readonly Font DefaultTextFont = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel);
        private static readonly Font HeaderTextFont = new Font("Arial", 11.5f, FontStyle.Regular, GraphicsUnit.Pixel);
        private Panel panelWhatNext;
        private ListBox listWhatNext;
        private Label labelWhatNextTitle;

        /// <summary>
        /// Designer layout must exist before resources are applied, because InitializeResources
        /// writes to the controls it creates.
        /// </summary>
        public AdvancedFinishStep(ISWLogger logger) : base(logger)
        {
            InitializeComponent();
            InitializeResources();
        }

        private void InitializeResources()
        {
            // The what-next list is filled once per instance here. OnStepEnter never refreshes it,
            // so the three entries stay the same across re-entries.
            listWhatNext.Font = HeaderTextFont;
            listWhatNext.Items.Add(Resources.DWGUICODE_RN0_15);
            listWhatNext.Items.Add(Resources.DWGUICODE_RN0_16);
            listWhatNext.Items.Add(Resources.DWGUICODE_RN0_17);

            // This creates a new bold font from the shared header font each time, leaving the
            // shared font unchanged.
            labelWhatNextTitle.Font = new Font(HeaderTextFont,FontStyle.Bold);
            labelWhatNextTitle.Text = Resources.DWGUICODE_LK0_5;

            HeaderText = Resources.DWGUICODE_YO0_3;

            // This single-account text is only the starting value, because OnStepEnter overwrites
            // the label on every entry.
            defaultAccountsLabel.Text = Resources.DWGUICODE_YO0_46;
            defaultAccountsLabel.Font = HeaderTextFont;

            labelStatusHeader.Text = Resources.DWGUICODE_YO0_35;
            labelStatusHeader.Font = HeaderTextFont;
        }

        public override void OnStepEnter()
        {
            // Visibility is recomputed on every entry, so everything starts hidden and is shown
            // only when the current settings call for it.
            userPanel.Visible = false;
            mrcCredentialsPanel.Visible = false;
            adminConsoleCredentialsPanel.Visible = false;
            // All three delegates must be assigned before the step is entered. The settings result
            // is dereferenced without a null check.
            var clientCredentials = GetConsoleUserCredentials.Invoke();
            var adminCredentials = GetAdminConsoleCredentials.Invoke();
            // The settings object is read again on each entry, so the page shows the state at that
            // moment rather than at construction.
            var config = GetServerSettingCollection.Invoke();

            connectionStatus.CentralServerEnabled = config.RoleConfigurationData.CentralServerData.IsEnabled;
            // A role configured remotely counts as enabled for the status display, even if its
            // local flag is off.
            connectionStatus.InternetProxyEnabled = config.RoleConfigurationData.OtiProxyData.IsEnabled ||
                                                    config.IsOtiProxyConfiguredRemotely;
            connectionStatus.MobileGatewayEnabled = config.RoleConfigurationData.MobileGatewayData.IsEnabled ||
                                                    config.IsGatewayConfiguredRemotely;

            // The central server's running flag comes from the top-level settings, while the proxy
            // and gateway flags come from their own nested settings objects.
            connectionStatus.CentralServerRunning = config.IsRunning;
            connectionStatus.InternetProxyRunning = config.OtiProxySettings.IsRunning;
            connectionStatus.MobileGatewayRunning = config.GatewaySettings.IsRunning;
            // Any state other than Responding shows the proxy as not accessible.
            connectionStatus.ProxyAccessible =
                config.OtiProxySettings.AgentConnectivityUrlState == (int)ConnectivityState.Passed;
            // Setup runs after all seven status properties are assigned, so it sees one consistent
            // snapshot.
            connectionStatus.Setup();

            // The console account is shown only when the central server role is enabled, even if
            // credentials exist.
            if (clientCredentials != null && config.RoleConfigurationData.CentralServerData.IsEnabled)
            {
                userPanel.Visible = true;
                // One UserCredentialsPanel class serves both accounts, and the user type passed to
                // Setup tells the two apart.
                mrcCredentialsPanel.Setup(Steps.Controls.UserType.MrcConsole, clientCredentials);
            }
            if (adminCredentials != null)
            {
                // A proxy-only setup never shows the admin account. Only the central server or the
                // mobile gateway does.
                if (config.RoleConfigurationData.CentralServerData.IsEnabled ||
                    config.RoleConfigurationData.MobileGatewayData.IsEnabled)
                {
                    userPanel.Visible = true;
                    adminConsoleCredentialsPanel.Setup(Steps.Controls.UserType.AdminConsole, adminCredentials);
                    // With no console panel shown, the admin panel moves to the console panel's
                    // left edge (72) so no gap is left. Otherwise it goes back to the second
                    // column.
                    if (!mrcCredentialsPanel.Visible)
                    {
                        // For example, with the console panel hidden the admin panel moves to 72.
                        // With both panels shown it sits at 477 = 72 + 350 + 55, so the two panels
                        // do not overlap.
                        adminConsoleCredentialsPanel.Left = mrcCredentialsPanel.Left;
                    }
                    else
                    {
                        adminConsoleCredentialsPanel.Left = AdminConsoleCredentialsPanelLeftOffset;
                    }
                }
            }
            // This reset must run on every entry; otherwise a control shown on an earlier visit
            // would stay visible after the settings change. The container panel stays visible and
            // also holds panelWhatNext at nearly the same spot. Because pairingDetails was added
            // first, it is on top and covers the list while it is shown.
            pairingDetails.Visible = false;
            // Pairing details appear only when the central server is off on this machine and the
            // gateway or proxy is enabled here rather than configured remotely. The gateway is
            // checked first, but both branches give the same result.
            if (!config.RoleConfigurationData.CentralServerData.IsEnabled)
            {
                // Example: central server off and gateway enabled locally gives visible. Central
                // server off, gateway remote and proxy enabled locally falls through to the else
                // branch and also gives visible.
                if (!config.IsGatewayConfiguredRemotely && config.RoleConfigurationData.MobileGatewayData.IsEnabled)
                {
                    pairingDetails.Visible = true;
                }
                else if (!config.IsOtiProxyConfiguredRemotely && config.RoleConfigurationData.OtiProxyData.IsEnabled)
                {
                    pairingDetails.Visible = true;
                }
            }
            if (pairingDetails.Visible)
            {
                // Setup runs only for the shown control, using the same 11-pixel font as the rest
                // of the page.
                pairingDetails.SetUp(DefaultTextFont, config);
            }
            // This reads the visibility set above, so it must stay after both credential blocks.
            // The combined label is used only when both accounts are shown.
            defaultAccountsLabel.Text = mrcCredentialsPanel.Visible && adminConsoleCredentialsPanel.Visible ? Resources.DWGUICODE_OH0_20 : Resources.DWGUICODE_YO0_46;
            // The base call comes last, after every control reflects the current settings.
            base.OnStepEnter();
        }

        /// <summary>
        /// These delegates are invoked on every OnStepEnter. A null credential result hides that
        /// account's panel, and a null settings result throws.
        /// </summary>
        public Func<System.Net.NetworkCredential> GetConsoleUserCredentials { get; set; }
        public Func<System.Net.NetworkCredential> GetAdminConsoleCredentials { get; set; }
        public Func<CentralServerSettings> GetServerSettingCollection { get; set; }

        private void LearnMoreLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // This handler opens the default-account help topic inside the help guide file, with
            // the parent form as the owner window.
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), HelpGuideTopicsHelper.GetAboultDefaultAccount());
        }

        /// <summary>
        /// The navigation link carries only a display name. Clicks on it are handled by
        /// OnLinkClicked below.
        /// </summary>
        protected override LinkLabel.Link OnGetNavigationLink()
        {
            return new LinkLabel.Link
            {
                Name = Resources.DWGUICODE_YO0_28
            };
        }

        protected override void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // This opens a different topic in the same help guide file than the default-account
            // handler does.
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), HelpGuideTopicsHelper.GetIwouldLikeKnowMoreHelpTopic());
        }

        protected override void Dispose(bool disposing)
        {
            // Components are disposed only during explicit disposal, and only when the container
            // exists. The base disposal runs in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Because the flow panel is top-down and does not wrap, it stacks the status, pairing and
        /// user panels. In a FlowLayoutPanel a hidden child takes no space, so a hidden userPanel
        /// leaves no gap at the bottom. userPanel starts hidden until OnStepEnter decides to show
        /// it.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanelContent = new System.Windows.Forms.FlowLayoutPanel();
            this.panelStatus = new System.Windows.Forms.Panel();
            this.labelStatusHeader = new System.Windows.Forms.Label();
            this.connectionStatus = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.ConnectionStatus();
            this.panelPairingDetails = new System.Windows.Forms.Panel();
            this.pairingDetails = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.PairingDetails();
            this.panelWhatNext = new System.Windows.Forms.Panel();
            this.listWhatNext = new System.Windows.Forms.ListBox();
            this.labelWhatNextTitle = new System.Windows.Forms.Label();
            this.userPanel = new System.Windows.Forms.Panel();
            this.defaultAccountsLabel = new Infragistics.Win.Misc.UltraLabel();
            this.mrcCredentialsPanel = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.UserCredentialsPanel();
            this.adminConsoleCredentialsPanel = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.UserCredentialsPanel();
            this.panelContent.SuspendLayout();
            this.flowLayoutPanelContent.SuspendLayout();
            this.panelStatus.SuspendLayout();
            this.panelPairingDetails.SuspendLayout();
            this.panelWhatNext.SuspendLayout();
            this.userPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.flowLayoutPanelContent);
            this.panelContent.Controls.SetChildIndex(this.flowLayoutPanelContent, 0);
            // 
            // flowLayoutPanelContent
            // 
            this.flowLayoutPanelContent.Controls.Add(this.panelStatus);
            this.flowLayoutPanelContent.Controls.Add(this.panelPairingDetails);
            this.flowLayoutPanelContent.Controls.Add(this.userPanel);
            this.flowLayoutPanelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanelContent.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanelContent.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanelContent.Name = "flowLayoutPanelContent";
            this.flowLayoutPanelContent.Size = new System.Drawing.Size(900, 474);
            this.flowLayoutPanelContent.TabIndex = 19;
            this.flowLayoutPanelContent.WrapContents = false;
            // 
            // panelStatus
            // 
            this.panelStatus.Controls.Add(this.labelStatusHeader);
            this.panelStatus.Controls.Add(this.connectionStatus);
            this.panelStatus.Location = new System.Drawing.Point(3, 3);
            this.panelStatus.Name = "panelStatus";
            this.panelStatus.Size = new System.Drawing.Size(894, 96);
            this.panelStatus.TabIndex = 20;
            // 
            // labelStatusHeader
            // 
            this.labelStatusHeader.AutoSize = true;
            this.labelStatusHeader.Location = new System.Drawing.Point(23, 6);
            this.labelStatusHeader.Name = "labelStatusHeader";
            this.labelStatusHeader.Size = new System.Drawing.Size(94, 13);
            this.labelStatusHeader.TabIndex = 1;
            this.labelStatusHeader.Text = "labelStatusHeader";
            // 
            // connectionStatus
            // 
            this.connectionStatus.CentralServerEnabled = false;
            this.connectionStatus.CentralServerRunning = false;
            this.connectionStatus.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.connectionStatus.InternetProxyEnabled = false;
            this.connectionStatus.InternetProxyRunning = false;
            this.connectionStatus.Location = new System.Drawing.Point(2, 23);
            this.connectionStatus.Margin = new System.Windows.Forms.Padding(4);
            this.connectionStatus.MobileGatewayEnabled = false;
            this.connectionStatus.MobileGatewayRunning = false;
            this.connectionStatus.Name = "connectionStatus";
            this.connectionStatus.ProxyAccessible = false;
            this.connectionStatus.Size = new System.Drawing.Size(860, 72);
            this.connectionStatus.TabIndex = 0;
            // 
            // panelPairingDetails
            // 
            this.panelPairingDetails.Controls.Add(this.pairingDetails);
            this.panelPairingDetails.Controls.Add(this.panelWhatNext);
            this.panelPairingDetails.Location = new System.Drawing.Point(3, 105);
            this.panelPairingDetails.Name = "panelPairingDetails";
            this.panelPairingDetails.Size = new System.Drawing.Size(894, 148);
            this.panelPairingDetails.TabIndex = 0;
            // 
            // pairingDetails
            // 
            this.pairingDetails.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.pairingDetails.Location = new System.Drawing.Point(22, 30);
            this.pairingDetails.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.pairingDetails.Name = "pairingDetails";
            this.pairingDetails.Size = new System.Drawing.Size(844, 108);
            this.pairingDetails.TabIndex = 0;
            // 
            // panelWhatNext
            // 
            this.panelWhatNext.Controls.Add(this.listWhatNext);
            this.panelWhatNext.Controls.Add(this.labelWhatNextTitle);
            this.panelWhatNext.Location = new System.Drawing.Point(22, 28);
            this.panelWhatNext.Name = "panelWhatNext";
            this.panelWhatNext.Size = new System.Drawing.Size(844, 108);
            this.panelWhatNext.TabIndex = 1;
            // 
            // listWhatNext
            // 
            this.listWhatNext.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listWhatNext.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listWhatNext.FormattingEnabled = true;
            this.listWhatNext.Location = new System.Drawing.Point(0, 30);
            this.listWhatNext.Name = "listWhatNext";
            this.listWhatNext.Size = new System.Drawing.Size(844, 78);
            this.listWhatNext.TabIndex = 1;
            // 
            // labelWhatNextTitle
            // 
            this.labelWhatNextTitle.AutoSize = true;
            this.labelWhatNextTitle.Location = new System.Drawing.Point(0, 0);
            this.labelWhatNextTitle.Name = "labelWhatNextTitle";
            this.labelWhatNextTitle.Size = new System.Drawing.Size(35, 13);
            this.labelWhatNextTitle.TabIndex = 0;
            this.labelWhatNextTitle.Text = "label1";
            // 
            // userPanel
            // 
            this.userPanel.Controls.Add(this.defaultAccountsLabel);
            this.userPanel.Controls.Add(this.mrcCredentialsPanel);
            this.userPanel.Controls.Add(this.adminConsoleCredentialsPanel);
            this.userPanel.Location = new System.Drawing.Point(3, 259);
            this.userPanel.Name = "userPanel";
            this.userPanel.Size = new System.Drawing.Size(894, 212);
            this.userPanel.TabIndex = 19;
            this.userPanel.Visible = false;
            // 
            // defaultAccountsLabel
            // 
            this.defaultAccountsLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.defaultAccountsLabel.Location = new System.Drawing.Point(26, 3);
            this.defaultAccountsLabel.Name = "defaultAccountsLabel";
            this.defaultAccountsLabel.Size = new System.Drawing.Size(801, 23);
            this.defaultAccountsLabel.TabIndex = 12;
            this.defaultAccountsLabel.Text = "defaultAccountsLabel";
            // 
            // mrcCredentialsPanel
            // 
            this.mrcCredentialsPanel.AutoSize = true;
            this.mrcCredentialsPanel.Location = new System.Drawing.Point(72, 30);
            this.mrcCredentialsPanel.Name = "mrcCredentialsPanel";
            this.mrcCredentialsPanel.Size = new System.Drawing.Size(350, 156);
            this.mrcCredentialsPanel.TabIndex = 13;
            // 
            // adminConsoleCredentialsPanel
            // 
            this.adminConsoleCredentialsPanel.AutoSize = true;
            this.adminConsoleCredentialsPanel.Location = new System.Drawing.Point(477, 30);
            this.adminConsoleCredentialsPanel.Name = "adminConsoleCredentialsPanel";
            this.adminConsoleCredentialsPanel.Size = new System.Drawing.Size(350, 156);
            this.adminConsoleCredentialsPanel.TabIndex = 14;
            // 
            // AdvancedFinishStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.Name = "AdvancedFinishStep";
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            this.flowLayoutPanelContent.ResumeLayout(false);
            this.panelStatus.ResumeLayout(false);
            this.panelStatus.PerformLayout();
            this.panelPairingDetails.ResumeLayout(false);
            this.panelWhatNext.ResumeLayout(false);
            this.panelWhatNext.PerformLayout();
            this.userPanel.ResumeLayout(false);
            this.userPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
