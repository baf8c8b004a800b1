/*
 * Shows a one-line help strip with a tip icon, two labels and two links over a rounded background
 * image. The constructor builds the child controls, fills their texts and images from resources,
 * then wires the link clicks. One link opens the deployment guide PDF from the working directory;
 * the other opens a modal dialog.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls {
	public class RoundedInformationPanelWithExclamation : UserControl {
		private IContainer components;
		private PictureBox _iconExclamation;
		private Label _needHelpLabel;
		private LinkLabel _deploymentGuideLink;
		private Label _needHelp2Label;
		private LinkLabel _recommendedComponentDeploymentLink;
		private Panel _parentLayoutPanel;
		/// <summary>
		/// Resolved once, when the control is constructed, so it uses the process working directory
		/// at that moment rather than at click time.
		/// </summary>
		private readonly string _deploymentGuidePath = Path.Combine(Environment.CurrentDirectory, @"Docs\TelneLor_Server_Deployment_Guide.pdf");
		private ISWLogger logger = new SWLogger();

		public RoundedInformationPanelWithExclamation() {
			// Order matters: InitializeResources and AttachEvents use child controls that only
			// exist after InitializeComponent has run.
			InitializeComponent();
			InitializeResources();
			AttachEvents();
		}

		private void AttachEvents() {
			_recommendedComponentDeploymentLink.Click += RecommendedComponentDeploymentLink_Click;
			_deploymentGuideLink.Click += DeploymentGuideLink_Click;
		}

		private void DeploymentGuideLink_Click(object sender, EventArgs e) {
			// A missing file shows an error box and returns without trying to launch anything.
			if (!File.Exists(_deploymentGuidePath)) {
				MessageBox.Show(Resources.DWGUICODE_OH0_40, Resources.DWGUICODE_OH0_40, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			try {
				Process.Start(_deploymentGuidePath);
			}
			catch (Exception ex) {
				logger.Error(ex);
				var msg = string.Format(Resources.DWGUICODE_YS0_03, _deploymentGuidePath);
				MessageBox.Show(msg, Resources.DWGUICODE_PZ0_21, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void RecommendedComponentDeploymentLink_Click(object sender, EventArgs e) {
			var dialog = new RecommededConfigurationDialog();
			// ShowDialog blocks until the user closes the dialog.
			dialog.ShowDialog();
		}

		private void InitializeResources() {
			// Transparent backgrounds let the panel's rounded background image show behind the
			// icon and texts.
			_needHelpLabel.BackColor = _needHelp2Label.BackColor = _iconExclamation.BackColor = _deploymentGuideLink.BackColor = _recommendedComponentDeploymentLink.BackColor = Color.Transparent;

			// These replace the placeholder texts that InitializeComponent assigns.
			_needHelpLabel.Text = Resources.DWGUICODE_OH0_36;
			_deploymentGuideLink.Text = Resources.DWGUICODE_OH0_37;
			_needHelp2Label.Text = Resources.DWGUICODE_OH0_38;
			_recommendedComponentDeploymentLink.Text = Resources.DWGUICODE_OH0_39;
			_iconExclamation.Image = Resources.Tip_Icon_16x16_100pct;
			_parentLayoutPanel.BackgroundImage = Resources.roundedInformationPanelBackground;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this._iconExclamation = new PictureBox();
			this._needHelpLabel = new Label();
			this._deploymentGuideLink = new LinkLabel();
			this._needHelp2Label = new Label();
			this._recommendedComponentDeploymentLink = new LinkLabel();
			this._parentLayoutPanel = new Panel();
			((ISupportInitialize)this._iconExclamation).BeginInit();
			this._parentLayoutPanel.SuspendLayout();
			this.SuspendLayout();

			this._iconExclamation.Location = new Point(4, 4);
			this._iconExclamation.Margin = new Padding(4, 4, 0, 0);
			this._iconExclamation.Name = "_iconExclamation";
			this._iconExclamation.Size = new Size(18, 19);
			this._iconExclamation.TabIndex = 1;
			this._iconExclamation.TabStop = false;

			this._needHelpLabel.Location = new Point(22, 6);
			this._needHelpLabel.Margin = new Padding(0, 5, 0, 0);
			this._needHelpLabel.Name = "_needHelpLabel";
			this._needHelpLabel.Size = new Size(218, 15);
			this._needHelpLabel.TabIndex = 7;
			this._needHelpLabel.Text = "_needHelpLabel";

			this._deploymentGuideLink.Location = new Point(237, 6);
			this._deploymentGuideLink.Margin = new Padding(0, 5, 0, 0);
			this._deploymentGuideLink.Name = "_deploymentGuideLink";
			this._deploymentGuideLink.Size = new Size(95, 15);
			this._deploymentGuideLink.TabIndex = 8;
			this._deploymentGuideLink.TabStop = true;
			this._deploymentGuideLink.Text = "_deploymentGuideLink";

			this._needHelp2Label.Location = new Point(330, 6);
			this._needHelp2Label.Margin = new Padding(0, 5, 0, 0);
			this._needHelp2Label.Name = "_needHelp2Label";
			this._needHelp2Label.Size = new Size(44, 13);
			this._needHelp2Label.TabIndex = 9;
			this._needHelp2Label.Text = "_needHelp2Label";

			this._recommendedComponentDeploymentLink.Location = new Point(370, 6);
			this._recommendedComponentDeploymentLink.Margin = new Padding(0, 5, 0, 0);
			this._recommendedComponentDeploymentLink.Name = "_recommendedComponentDeploymentLink";
			this._recommendedComponentDeploymentLink.Size = new Size(204, 13);
			this._recommendedComponentDeploymentLink.TabIndex = 10;
			this._recommendedComponentDeploymentLink.TabStop = true;
			this._recommendedComponentDeploymentLink.Text = "_recommendedComponentDeploymentLink";

			this._parentLayoutPanel.Controls.Add(this._iconExclamation);
			this._parentLayoutPanel.Controls.Add(this._needHelpLabel);
			this._parentLayoutPanel.Controls.Add(this._deploymentGuideLink);
			this._parentLayoutPanel.Controls.Add(this._needHelp2Label);
			this._parentLayoutPanel.Controls.Add(this._recommendedComponentDeploymentLink);
			this._parentLayoutPanel.Location = new Point(0, 0);
			this._parentLayoutPanel.Margin = new Padding(0);
			this._parentLayoutPanel.Name = "_parentLayoutPanel";
			this._parentLayoutPanel.Size = new Size(592, 26);
			this._parentLayoutPanel.TabIndex = 8;

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this._parentLayoutPanel);
			this.Margin = new Padding(0);
			this.Name = "RoundedInformationPanelWithExclamation";
			this.Size = new Size(592, 26);
			((ISupportInitialize)this._iconExclamation).EndInit();
			this._parentLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
