/*
 * Shows the first page of the express setup, where the user has nothing to decide. The constructor
 * creates the labels and the information panel, then fills the header, title and description from
 * resources and sets their fonts. Entering and leaving the page only log before handing over to
 * the base step. Only Next and Cancel are offered, so Back never appears here.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;
using Resources = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    /// <summary>
    /// First page of the express setup: tells what the wizard is about to do. It has nothing to
    /// decide; Next leads on to the mode choice.
    /// </summary>
    public class InfoStep : BaseStep, IInfoView
    {
        /// <summary>
        /// Static, so every instance shares one pair of fonts; the title font differs only by being
        /// bold.
        /// </summary>
        private static readonly Font DefaultTextFont = new Font("Arial", 11.5f, FontStyle.Regular, GraphicsUnit.Pixel);
        private static readonly Font TitleFont = new Font("Arial", 11.5f, FontStyle.Bold, GraphicsUnit.Pixel);

        private IContainer components;
        private Label labelTitle;
        private Label labelDescription;
        private Controls.RoundedInformationPanelWithExclamation2Rows roundedInformationPanel;

        public InfoStep(ISWLogger logger)
            : base(logger)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the labels this fills.
            InitializeResources();
        }

        private void InitializeResources()
        {
            HeaderText = Resources.DWGUICODE_YO0_4;
            labelTitle.Text = Resources.DWGUICODE_OH0_10;
            labelTitle.Font = TitleFont;
            labelDescription.Text = Resources.DWGUICODE_OH0_11;
            labelDescription.Font = DefaultTextFont;
        }

        public override void OnStepEnter()
        {
            Logger.Info("InfoStep: Entering Info Step.");
            base.OnStepEnter();
        }

        public override void OnStepExit()
        {
            Logger.Info("InfoStep: Exiting from Info Step.");
            base.OnStepExit();
        }

        /// <summary>
        /// There is no page before this one.
        /// </summary>
        public override ConfigurationWizardButton EnabledButtons
        {
            get { return ConfigurationWizardButton.Next | ConfigurationWizardButton.Cancel; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Moving each control to child index 0 in turn leaves the information panel frontmost and
        /// the title last of the three. The panel sits at y 300, below the description's band from
        /// 60 to 260.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.roundedInformationPanel = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.RoundedInformationPanelWithExclamation2Rows();
            this.panelContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.roundedInformationPanel);
            this.panelContent.Controls.Add(this.labelDescription);
            this.panelContent.Controls.Add(this.labelTitle);
            this.panelContent.Controls.SetChildIndex(this.labelTitle, 0);
            this.panelContent.Controls.SetChildIndex(this.labelDescription, 0);
            this.panelContent.Controls.SetChildIndex(this.roundedInformationPanel, 0);
            // 
            // labelTitle
            // 
            this.labelTitle.ForeColor = System.Drawing.Color.DarkBlue;
            this.labelTitle.Location = new System.Drawing.Point(36, 30);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(824, 20);
            this.labelTitle.TabIndex = 0;
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(36, 60);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(824, 200);
            this.labelDescription.TabIndex = 1;
            // 
            // roundedInformationPanel
            // 
            this.roundedInformationPanel.Location = new System.Drawing.Point(36, 300);
            this.roundedInformationPanel.Name = "roundedInformationPanel";
            this.roundedInformationPanel.TabIndex = 2;
            // 
            // InfoStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "InfoStep";
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
