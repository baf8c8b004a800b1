/*
 * A wizard step that shows a progress bar while work driven from outside the step runs. On entry
 * it points its error-reporting and restart-prompt delegates at this step's own dialogs. It then
 * calls the Setup delegate with its progress bar, handing control to whatever code assigned Setup.
 * Setup must be assigned before the step is entered, or calling it throws a
 * NullReferenceException.
 */
namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI;
    using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
    using TelneLor.Server.Interfaces;
    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinEditors;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Wizard = TelneLor.Server.Configuration.ConfigurationWizard;

    public class ProgressBarStep : BaseStep, IExpressProgressBarView, IBaseView
    {
        private IContainer components;
        private UltraLabel labelHorizontalLine;
        private ProgressBar progressBarControl;
        private UltraLabel progressBarLabel;
        private System.Windows.Forms.PictureBox logoPictureBox;

        public ProgressBarStep(ISWLogger logger) : base(logger)
        {
            InitializeComponent();

            InitializeResourses();
        }

        private void InitializeResourses()
        {
            HeaderText = Wizard.Properties.Resources.DWGUICODE_YO0_2;
            progressBarLabel.Text = Wizard.Properties.Resources.DWGUICODE_OH0_8;
        }

        public override void OnStepEnter()
        {
            base.OnStepEnter();

            //Initializate delegates we need for operations
            ReportException = OnExceptionOccured;
            // The base method is exposed as a delegate, so code holding only the view interface
            // can ask the user to continue and restart services.
            ShowContinueAndRestartServiceMessage = base.ShowContinueAndRestartServiceMessage;

            Setup(progressBarControl);
        }

        /// <summary>
        /// helpInfo starts with an empty string and is passed by ref, so GetErrorMessage can
        /// replace it before the dialog is shown.
        /// </summary>
        private void OnExceptionOccured(Exception ex)
        {
            Infragistics.Win.UltraMessageBox.HelpInfo helpInfo = new Infragistics.Win.UltraMessageBox.HelpInfo(String.Empty);
            string msg_ = GetErrorMessage(ex, ref helpInfo);

            string caption_ = Wizard.Properties.Resources.DWGUICODE_PZ0_14;
            ShowErrorMessage(caption_, msg_, helpInfo);
        }

        public override void Pause()
        {
        }

        public override void Cancel()
        {
            // Cancel only greys out the Cancel button; nothing in this class stops the running
            // work.
            ConfigurationWizarController.SetButtonEnabled(ConfigurationWizardButton.Cancel, false);
        }

        public override void Resume()
        {
        }

        /// <summary>
        /// Cancel is the only button left enabled while progress is shown.
        /// </summary>
        public override ConfigurationWizardButton EnabledButtons
        {
            get
            {
                return ConfigurationWizardButton.Cancel;
            }
        }

        #region IExpressProgressBarView

        /// <summary>
        /// This is the same control that OnStepEnter passes to Setup.
        /// </summary>
        public ProgressBar ProgessBarControl
        {
            get { return this.progressBarControl; }
        }

        public Action<ProgressBar> Setup
        {
            get;
            set;
        }

        public Action<Exception> ReportException
        {
            get;
            set;
        }

        public Func<IList<String>, DialogResult> ShowContinueAndRestartServiceMessage
        {
            get;
            set;
        }

        #endregion IExpressProgressBarView

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Positions, sizes and texts come from the resource file through ApplyResources, not from
        /// values set in code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBarStep));
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.labelHorizontalLine = new Infragistics.Win.Misc.UltraLabel();
            this.progressBarControl = new System.Windows.Forms.ProgressBar();
            this.progressBarLabel = new Infragistics.Win.Misc.UltraLabel();
            this.panelContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            //
            // panelContent
            //
            this.panelContent.Controls.Add(this.progressBarControl);
            this.panelContent.Controls.Add(this.progressBarLabel);
            resources.ApplyResources(this.panelContent, "panelContent");
            //
            // logoPictureBox
            //
            resources.ApplyResources(this.logoPictureBox, "logoPictureBox");
            this.logoPictureBox.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.logo;
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.TabStop = false;
            //
            // labelHorizontalLine
            //
            resources.ApplyResources(this.labelHorizontalLine, "labelHorizontalLine");
            this.labelHorizontalLine.Name = "labelHorizontalLine";
            //
            // progressBarControl
            //
            resources.ApplyResources(this.progressBarControl, "progressBarControl");
            this.progressBarControl.Name = "progressBarControl";
            //
            // progressBarLabel
            //
            resources.ApplyResources(this.progressBarLabel, "progressBarLabel");
            this.progressBarLabel.Name = "progressBarLabel";
            //
            // ProgressBarStep
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelHorizontalLine);
            this.Name = "ProgressBarStep";
            this.Controls.SetChildIndex(this.labelHorizontalLine, 0);
            this.Controls.SetChildIndex(this.panelContent, 0);
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
