/*
 * A modal dialog that shows the current install certificate and lists the unattended agents
 * affected by replacing it, and lets the operator generate a new one. The constructor reads the
 * certificate and then fills the grid. The generate button asks for confirmation, quoting the
 * number of listed agents. On Yes it creates a new certificate remotely, rebuilds the deployment
 * package and marks every listed agent deleted under a progress bar, then always reloads the
 * certificate and grid. affectedAgentList is shared state: the generate handler counts and deletes
 * whatever the last RefreshGrid put there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace TelneLor.Server.AdminConsole
{
    public class UpdateInstallCertificateSettingsForm : Form
    {
        /// <summary>
        /// Static, so the nested AgentRowView can log from its Status getter too.
        /// </summary>
        private static readonly ISWLogger log = new SWLogger();
        /// <summary>
        /// Null until UpdateCertificateInfo succeeds; while null, the View button does nothing.
        /// </summary>
        private X509Certificate2 installCert;
        /// <summary>
        /// The same instance is bound to the grid; RefreshGrid clears and refills it rather than
        /// replacing it.
        /// </summary>
        private List<AgentRowView> affectedAgentList = new List<AgentRowView>();

        private IContainer components;
        private Panel panel1;
        private UltraPictureBox ultraPictureBox1;
        private Label labelTitle;
        private LinkLabel linkLabelCertificateHelp;
        private Label labelSeparator;
        private UltraButton buttonCancel;
        private GroupBox groupBoxForwardType;
        private UltraLabel ultraLabel4;
        private TableLayoutPanel tableLayoutPanel1;
        private UltraButton ultraButtonViewInstallCert;
        private UltraTextEditor ultraTextEditorInstallCertName;
        private UltraButton ultraButtonGenerateNewInstallCert;
        private UltraLabel labelAddress;
        internal UltraGrid ultraGridCentralServerAgents;
        private GroupBox groupBox1;

        /// <summary>
        /// One grid row per agent; the grid's IsOnline, ComputerName and Status columns bind to
        /// these property names, so renaming them breaks the layout.
        /// </summary>
        public class AgentRowView
        {
            private UnattendedAgent agent;

            public AgentRowView(UnattendedAgent agent)
            {
                this.agent = agent;
            }

            public UnattendedAgent Agent { get { return agent; } }

            public bool IsSelected { get; set; }

            /// <summary>
            /// Maps the agent's bool online flag to one of two localized strings.
            /// </summary>
            public string IsOnline { get { return agent.IsOnline ? TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_PC0_23 : TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_PC0_24; } }
            public string ComputerName { get { return agent.ComputerName; } }
            public string Status
            {
                get
                {
                    // Only the three known statuses map to text; any other value is logged and
                    // throws, which surfaces wherever the grid reads this cell.
                    switch (agent.Status)
                    {
                        case UnattendedAgent.AgentStatus.Blocked:
                            return TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_PC0_26;
                        case UnattendedAgent.AgentStatus.Approved:
                            return TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_PC0_25;
                        case UnattendedAgent.AgentStatus.Pending:
                            return TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_PC0_27;
                        default:
                            log.Error("AgentStatus has new undefined state.");
                            throw new ArgumentOutOfRangeException("status");
                    }
                }
            }
        }

        /// <summary>
        /// InitializeComponent must come first because both following calls write into its
        /// controls.
        /// </summary>
        public UpdateInstallCertificateSettingsForm()
        {
            InitializeComponent();

            UpdateCertificateInfo();
            RefreshGrid();
        }

        #region Events

        /// <summary>
        /// Passes false, where the generate handler passes true. Failures are only logged, leaving
        /// installCert and the text box at their previous values.
        /// </summary>
        private void UpdateCertificateInfo()
        {
            try
            {
                UnattendedCertificate cert = UnattendedCertificateManager.GetOrCreateInstallCertificateRemote(false);
                installCert = new X509Certificate2(cert.CertificateBytes);
                ultraTextEditorInstallCertName.Text = installCert.SubjectName.Name;
            }
            catch (Exception ex)
            {
                log.Error("Error occured during update of install certificate.", ex);
            }
        }

        private void ultraButtonViewInstallCert_Click(object sender, EventArgs e)
        {
            if (installCert != null)
                X509Certificate2UI.DisplayCertificate(installCert);

        }

        /// <summary>
        /// Only Yes proceeds; No, Cancel and exceptions still reach the finally block's reload.
        /// </summary>
        private void ultraButtonGenerateNewInstallCert_Click(object sender, EventArgs e)
        {
            try
            {
                // The count comes from the last RefreshGrid; with three listed agents, the prompt
                // is formatted with 3.
                string message = string.Format(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OF0_30, affectedAgentList.Count);
                DialogResult result = MessageBox.Show(message, TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OF0_31, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    log.Info("Generating new install certificate.");

                    #region GenerateNewCertPackageAndMarkAgentsForUpdate
                    // 1. Generate new install cert
                    UnattendedCertificateManager.GetOrCreateInstallCertificateRemote(true);

                    // 2. Generate new deployments packages.
                    // 3. Mark Pending Update agents as DELETED.
                    log.Debug("Generating new deployment packages.");
                    // Uses &= rather than &&, so every agent is still marked after an earlier step
                    // fails. If the package succeeds and the agents return true, false, true, the
                    // result is false.
                    Func<bool> generateFunct = () =>
                    {
                        bool success = true;
                        success &= UnattendedAgentDeployment.GenerateDeploymentPackage(false);

                        foreach (AgentRowView agentRow in affectedAgentList)
                            success &= UnattendedAgent.MarkAsDeleted(agentRow.Agent.ID);

                        return success;
                    };
                    // The whole batch runs behind the progress bar; its bool result is this
                    // lambda's return value.
                    bool deployResult = ProgressForm.WrapWithProgressBar(generateFunct, null);
                    #endregion

                    // A false result is only logged; the user sees no message, only the refreshed
                    // grid.
                    if (deployResult)
                        log.Debug("Deployment packages generated successfully.");
                    else
                        log.Error("Generating new deployment packages failed. Check server and proxy role logs or try again later.");
                }

            }
            catch (Exception ex)
            {
                log.Error("Exception occured during generation of new install certificate and packages.", ex);
            }
            finally
            {
                // Reloads so the dialog shows the new certificate's subject and the agent list
                // after deletions.
                UpdateCertificateInfo();
                RefreshGrid();
            }
        }

        private void linkLabelCertificateHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Utils.OpenUrlInBrowser(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OF0_36);
            }
            catch (Exception ex)
            {
                log.Error("Exception occured during openning KB link", ex);
            }
        }

        /// <summary>
        /// Keeps agents that are Blocked, or have a Certificate, or are Pending with a blank
        /// thumbprint and no Certificate. An Approved agent without a Certificate is left out, as
        /// is a Pending one with a non-blank thumbprint.
        /// </summary>
        public void RefreshGrid()
        {
            UnattendedAgentList unattendedAgentsList = null;
            try
            {
                unattendedAgentsList = ProgressForm.WrapWithProgressBar(() => UnattendedAgentList.GetUnattendedAgentsByFilter(null, null), null);
                // Cleared only after the fetch returns, so a failing fetch leaves the previous
                // rows in place.
                affectedAgentList.Clear();

                // Pick only agents versions that needs update.
                foreach (UnattendedAgent agent in unattendedAgentsList.Where(x => (x.Status == UnattendedAgent.AgentStatus.Blocked) ||
                                                                                 (x.Certificate != null) ||
                                                                                 (x.Status == UnattendedAgent.AgentStatus.Pending && String.IsNullOrWhiteSpace(x.CertificateThumbprint) && x.Certificate == null)))
                    affectedAgentList.Add(new AgentRowView(agent));

                // Rebinds the refilled list; the true argument hides bound properties the layout
                // does not define, such as Agent and IsSelected.
                ultraGridCentralServerAgents.SetDataBinding(affectedAgentList, null, true);
            }
            catch (Exception ex)
            {
                // Unlike certificate loading, a failure here is also shown to the user in an
                // exception dialog.
                log.Error("Exception occured during refreshing Central Server Unattended Agents List", ex);
                AppManagement.AppExceptionHandler.ShowThreadExceptionDialog(ex);
            }
        }
        #endregion

        /// <summary>
        /// Disposes only the designer container; the child controls are released by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The grid is read-only, with extended row selection, and its three
        /// columns are keyed by AgentRowView property names. buttonCancel closes the dialog with
        /// DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdateInstallCertificateSettingsForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            UltraGridBand ultraGridBand1 = new UltraGridBand("Band 0", -1);
            UltraGridColumn ultraGridColumn13 = new UltraGridColumn("IsOnline", 0);
            UltraGridColumn ultraGridColumn14 = new UltraGridColumn("ComputerName", 1);
            UltraGridColumn ultraGridColumn15 = new UltraGridColumn("Status", 2);
            this.panel1 = new Panel();
            this.ultraPictureBox1 = new UltraPictureBox();
            this.labelTitle = new Label();
            this.linkLabelCertificateHelp = new LinkLabel();
            this.labelSeparator = new Label();
            this.buttonCancel = new UltraButton();
            this.groupBoxForwardType = new GroupBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.ultraButtonViewInstallCert = new UltraButton();
            this.ultraTextEditorInstallCertName = new UltraTextEditor();
            this.ultraButtonGenerateNewInstallCert = new UltraButton();
            this.labelAddress = new UltraLabel();
            this.ultraLabel4 = new UltraLabel();
            this.ultraGridCentralServerAgents = new UltraGrid();
            this.groupBox1 = new GroupBox();
            this.panel1.SuspendLayout();
            this.groupBoxForwardType.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.ultraTextEditorInstallCertName)).BeginInit();
            ((ISupportInitialize)(this.ultraGridCentralServerAgents)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.White;
            this.panel1.Controls.Add(this.ultraPictureBox1);
            this.panel1.Controls.Add(this.labelTitle);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // ultraPictureBox1
            // 
            this.ultraPictureBox1.BorderShadowColor = Color.Empty;
            this.ultraPictureBox1.BorderStyle = UIElementBorderStyle.None;
            this.ultraPictureBox1.Image = resources.GetObject("ultraPictureBox1.Image");
            resources.ApplyResources(this.ultraPictureBox1, "ultraPictureBox1");
            this.ultraPictureBox1.Name = "ultraPictureBox1";
            this.ultraPictureBox1.ScaleImage = ScaleImage.Never;
            this.ultraPictureBox1.UseAppStyling = false;
            this.ultraPictureBox1.UseFlatMode = DefaultableBoolean.True;
            this.ultraPictureBox1.UseOsThemes = DefaultableBoolean.False;
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // linkLabelCertificateHelp
            // 
            resources.ApplyResources(this.linkLabelCertificateHelp, "linkLabelCertificateHelp");
            this.linkLabelCertificateHelp.LinkColor = Color.RoyalBlue;
            this.linkLabelCertificateHelp.Name = "linkLabelCertificateHelp";
            this.linkLabelCertificateHelp.TabStop = true;
            this.linkLabelCertificateHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelCertificateHelp_LinkClicked);
            // 
            // labelSeparator
            // 
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.BackColor = Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = SystemColors.ControlDarkDark;
            this.labelSeparator.Name = "labelSeparator";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.OK;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // groupBoxForwardType
            // 
            resources.ApplyResources(this.groupBoxForwardType, "groupBoxForwardType");
            this.groupBoxForwardType.Controls.Add(this.tableLayoutPanel1);
            this.groupBoxForwardType.Controls.Add(this.labelAddress);
            this.groupBoxForwardType.Controls.Add(this.ultraLabel4);
            this.groupBoxForwardType.Name = "groupBoxForwardType";
            this.groupBoxForwardType.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.ultraButtonViewInstallCert, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ultraTextEditorInstallCertName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ultraButtonGenerateNewInstallCert, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ultraButtonViewInstallCert
            // 
            resources.ApplyResources(this.ultraButtonViewInstallCert, "ultraButtonViewInstallCert");
            this.ultraButtonViewInstallCert.Name = "ultraButtonViewInstallCert";
            this.ultraButtonViewInstallCert.Click += new EventHandler(this.ultraButtonViewInstallCert_Click);
            // 
            // ultraTextEditorInstallCertName
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.ultraTextEditorInstallCertName, 2);
            resources.ApplyResources(this.ultraTextEditorInstallCertName, "ultraTextEditorInstallCertName");
            this.ultraTextEditorInstallCertName.Name = "ultraTextEditorInstallCertName";
            this.ultraTextEditorInstallCertName.ReadOnly = true;
            // 
            // ultraButtonGenerateNewInstallCert
            // 
            resources.ApplyResources(this.ultraButtonGenerateNewInstallCert, "ultraButtonGenerateNewInstallCert");
            this.ultraButtonGenerateNewInstallCert.Name = "ultraButtonGenerateNewInstallCert";
            this.ultraButtonGenerateNewInstallCert.Click += new EventHandler(this.ultraButtonGenerateNewInstallCert_Click);
            // 
            // labelAddress
            // 
            resources.ApplyResources(this.labelAddress, "labelAddress");
            this.labelAddress.Name = "labelAddress";
            // 
            // ultraLabel4
            // 
            appearance1.ForeColor = SystemColors.GrayText;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.ultraLabel4.Appearance = appearance1;
            resources.ApplyResources(this.ultraLabel4, "ultraLabel4");
            this.ultraLabel4.Name = "ultraLabel4";
            // 
            // ultraGridCentralServerAgents
            // 
            this.ultraGridCentralServerAgents.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            resources.ApplyResources(ultraGridColumn13.Header, "ultraGridColumn13.Header");
            ultraGridColumn13.Header.VisiblePosition = 0;
            ultraGridColumn13.Width = 58;
            ultraGridColumn13.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn14.Header, "ultraGridColumn14.Header");
            ultraGridColumn14.Header.VisiblePosition = 1;
            ultraGridColumn14.Width = 238;
            ultraGridColumn14.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn15.Header, "ultraGridColumn15.Header");
            ultraGridColumn15.Header.VisiblePosition = 2;
            ultraGridColumn15.Width = 101;
            ultraGridColumn15.ForceApplyResources = "Header";
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn13,
            ultraGridColumn14,
            ultraGridColumn15});
            this.ultraGridCentralServerAgents.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridCentralServerAgents.DisplayLayout.MaxRowScrollRegions = 1;
            this.ultraGridCentralServerAgents.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.ultraGridCentralServerAgents.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            this.ultraGridCentralServerAgents.DisplayLayout.Override.AllowRowFiltering = DefaultableBoolean.False;
            this.ultraGridCentralServerAgents.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            this.ultraGridCentralServerAgents.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            this.ultraGridCentralServerAgents.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            this.ultraGridCentralServerAgents.DisplayLayout.Override.SelectTypeCell = SelectType.None;
            this.ultraGridCentralServerAgents.DisplayLayout.Override.SelectTypeCol = SelectType.None;
            this.ultraGridCentralServerAgents.DisplayLayout.Override.SelectTypeRow = SelectType.Extended;
            this.ultraGridCentralServerAgents.DisplayLayout.ScrollBounds = ScrollBounds.ScrollToFill;
            this.ultraGridCentralServerAgents.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            this.ultraGridCentralServerAgents.DisplayLayout.TabNavigation = TabNavigation.NextControl;
            resources.ApplyResources(this.ultraGridCentralServerAgents, "ultraGridCentralServerAgents");
            this.ultraGridCentralServerAgents.Name = "ultraGridCentralServerAgents";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ultraGridCentralServerAgents);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // UpdateInstallCertificateSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBoxForwardType);
            this.Controls.Add(this.linkLabelCertificateHelp);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateInstallCertificateSettingsForm";
            this.panel1.ResumeLayout(false);
            this.groupBoxForwardType.ResumeLayout(false);
            this.groupBoxForwardType.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)(this.ultraTextEditorInstallCertName)).EndInit();
            ((ISupportInitialize)(this.ultraGridCentralServerAgents)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
