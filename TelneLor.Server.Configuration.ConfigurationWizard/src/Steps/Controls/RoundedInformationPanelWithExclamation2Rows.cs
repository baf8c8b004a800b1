/*
 * Shows a small help strip on a rounded background image with two links: one opens a deployment
 * guide PDF, the other opens a modal recommended-configuration dialog. The constructor runs three
 * steps in order. InitializeComponent creates and places the controls, InitializeResources
 * replaces their placeholder texts with resource strings and sets the images, and AttachEvents
 * wires the two Click handlers. The later steps would hit null references if run before the
 * controls exist.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls
{
    public partial class RoundedInformationPanelWithExclamation2Rows : UserControl
    {
        private IContainer components;
        private PictureBox _iconExclamation;
        private Label _needHelpLabel;
        private LinkLabel _deploymentGuideLink;
        private Label _needHelp2Label;
        private Panel _parentLayoutPanel;
        private LinkLabel _recommendedComponentDeploymentLink;
        /// <summary>
        /// Resolved once, at construction, against the process working directory rather than the
        /// executable's folder, so a later change of working directory does not move it.
        /// </summary>
        private readonly string _deploymentGuidePath = Path.Combine(Environment.CurrentDirectory, @"Docs\TelneLor_Server_Deployment_Guide.pdf");
        private ISWLogger logger = new SWLogger();

        public RoundedInformationPanelWithExclamation2Rows()
        {
            InitializeComponent();
            InitializeResources();
            AttachEvents();
        }

        private void AttachEvents()
        {
            _recommendedComponentDeploymentLink.Click += RecommendedComponentDeploymentLink_Click;
            _deploymentGuideLink.Click += DeploymentGuideLink_Click;
        }

        /// <summary>
        /// Checks for the file first, so a missing guide gives an error box without an exception.
        /// If Process.Start still throws, the exception is logged and the path is shown in the
        /// error message.
        /// </summary>
        private void DeploymentGuideLink_Click(object sender, EventArgs e)
        {
            if (File.Exists(_deploymentGuidePath) == false)
            {
                MessageBox.Show(Resources.DWGUICODE_OH0_40, Resources.DWGUICODE_OH0_40, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                System.Diagnostics.Process.Start(_deploymentGuidePath);
            }
            catch (Exception popup)
            {
                this.logger.Error(popup);
                string msg = string.Format(Resources.DWGUICODE_YS0_03, _deploymentGuidePath);
                MessageBox.Show(msg, Resources.DWGUICODE_PZ0_21, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void RecommendedComponentDeploymentLink_Click(object sender, EventArgs e)
        {
            // A new dialog is created on each click, and ShowDialog blocks this handler until the
            // user closes it.
            RecommededConfigurationDialog dialog = new RecommededConfigurationDialog();
            dialog.ShowDialog();
        }

        private void InitializeResources()
        {
            // Transparent backgrounds let the rounded image set on _parentLayoutPanel show through
            // behind the text and icon.
            _needHelpLabel.BackColor = _needHelp2Label.BackColor = _iconExclamation.BackColor = _deploymentGuideLink.BackColor = _recommendedComponentDeploymentLink.BackColor = System.Drawing.Color.Transparent;
            _needHelpLabel.Text = Resources.DWGUICODE_OH0_36;
            _deploymentGuideLink.Text = Resources.DWGUICODE_OH0_37;
            _needHelp2Label.Text = Resources.DWGUICODE_OH0_38;
            _recommendedComponentDeploymentLink.Text = Resources.DWGUICODE_OH0_39;
            _iconExclamation.Image = Resources.Tip_Icon_16x16_100pct;
            _parentLayoutPanel.BackgroundImage = Resources.roundedInformationPanel2Rows;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this._iconExclamation = new System.Windows.Forms.PictureBox();
            this._needHelpLabel = new System.Windows.Forms.Label();
            this._deploymentGuideLink = new System.Windows.Forms.LinkLabel();
            this._needHelp2Label = new System.Windows.Forms.Label();
            this._parentLayoutPanel = new System.Windows.Forms.Panel();
            this._recommendedComponentDeploymentLink = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this._iconExclamation)).BeginInit();
            this._parentLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _iconExclamation
            // 
            this._iconExclamation.Location = new System.Drawing.Point(4, 4);
            this._iconExclamation.Margin = new System.Windows.Forms.Padding(4, 4, 0, 0);
            this._iconExclamation.Name = "_iconExclamation";
            this._iconExclamation.Size = new System.Drawing.Size(18, 19);
            this._iconExclamation.TabIndex = 1;
            this._iconExclamation.TabStop = false;
            // 
            // _needHelpLabel
            // 
            this._needHelpLabel.Location = new System.Drawing.Point(22, 6);
            this._needHelpLabel.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this._needHelpLabel.Name = "_needHelpLabel";
            this._needHelpLabel.Size = new System.Drawing.Size(218, 15);
            this._needHelpLabel.TabIndex = 7;
            this._needHelpLabel.Text = "_needHelpLabel";
            // 
            // _deploymentGuideLink
            // 
            this._deploymentGuideLink.Location = new System.Drawing.Point(237, 6);
            this._deploymentGuideLink.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this._deploymentGuideLink.Name = "_deploymentGuideLink";
            this._deploymentGuideLink.Size = new System.Drawing.Size(95, 15);
            this._deploymentGuideLink.TabIndex = 8;
            this._deploymentGuideLink.TabStop = true;
            this._deploymentGuideLink.Text = "_deploymentGuideLink";
            // 
            // _needHelp2Label
            // 
            this._needHelp2Label.Location = new System.Drawing.Point(329, 6);
            this._needHelp2Label.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this._needHelp2Label.Name = "_needHelp2Label";
            this._needHelp2Label.Size = new System.Drawing.Size(44, 13);
            this._needHelp2Label.TabIndex = 9;
            this._needHelp2Label.Text = "_needHelp2Label";
            // 
            // _parentLayoutPanel
            // 
            this._parentLayoutPanel.Controls.Add(this._recommendedComponentDeploymentLink);
            this._parentLayoutPanel.Controls.Add(this._iconExclamation);
            this._parentLayoutPanel.Controls.Add(this._needHelpLabel);
            this._parentLayoutPanel.Controls.Add(this._deploymentGuideLink);
            this._parentLayoutPanel.Controls.Add(this._needHelp2Label);
            this._parentLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._parentLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._parentLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this._parentLayoutPanel.Name = "_parentLayoutPanel";
            this._parentLayoutPanel.Size = new System.Drawing.Size(382, 49);
            this._parentLayoutPanel.TabIndex = 8;
            // 
            // _recommendedComponentDeploymentLink
            // 
            this._recommendedComponentDeploymentLink.Location = new System.Drawing.Point(22, 24);
            this._recommendedComponentDeploymentLink.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this._recommendedComponentDeploymentLink.Name = "_recommendedComponentDeploymentLink";
            this._recommendedComponentDeploymentLink.Size = new System.Drawing.Size(218, 13);
            this._recommendedComponentDeploymentLink.TabIndex = 11;
            this._recommendedComponentDeploymentLink.TabStop = true;
            this._recommendedComponentDeploymentLink.Text = "_recommendedComponentDeploymentLink";
            // 
            // RoundedInformationPanelWithExclamation2Rows
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._parentLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "RoundedInformationPanelWithExclamation2Rows";
            this.Size = new System.Drawing.Size(382, 49);
            ((System.ComponentModel.ISupportInitialize)(this._iconExclamation)).EndInit();
            this._parentLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
