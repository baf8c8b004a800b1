namespace TelneLor.Server.Configuration.ConfigurationWizard
{
    partial class ConfigurationWizardMainForm
    {
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.Misc.UltraPanel panelNavigationButtons;
        private System.Windows.Forms.Label labelHorizontalLine;
        private Infragistics.Win.Misc.UltraButton buttonBack;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private Infragistics.Win.Misc.UltraPanel panelStepPlaceHolder;
        private Infragistics.Win.Misc.UltraPanel panelNext;
        private Infragistics.Win.Misc.UltraPanel panelFinish;
        private Infragistics.Win.Misc.UltraButton buttonFinish;
        private Infragistics.Win.Misc.UltraPanel panelCancel;
        private Infragistics.Win.Misc.UltraPanel panelInfo;
        private Infragistics.Win.Misc.UltraPanel panelBack;
        private Infragistics.Win.Misc.UltraButton buttonNext;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationWizardMainForm));
            this.panelNavigationButtons = new Infragistics.Win.Misc.UltraPanel();
            this.panelInfo = new Infragistics.Win.Misc.UltraPanel();
            this.panelBack = new Infragistics.Win.Misc.UltraPanel();
            this.buttonBack = new Infragistics.Win.Misc.UltraButton();
            this.panelNext = new Infragistics.Win.Misc.UltraPanel();
            this.buttonNext = new Infragistics.Win.Misc.UltraButton();
            this.panelFinish = new Infragistics.Win.Misc.UltraPanel();
            this.buttonFinish = new Infragistics.Win.Misc.UltraButton();
            this.panelCancel = new Infragistics.Win.Misc.UltraPanel();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.labelHorizontalLine = new System.Windows.Forms.Label();
            this.panelStepPlaceHolder = new Infragistics.Win.Misc.UltraPanel();
            this.panelNavigationButtons.ClientArea.SuspendLayout();
            this.panelNavigationButtons.SuspendLayout();
            this.panelInfo.SuspendLayout();
            this.panelBack.ClientArea.SuspendLayout();
            this.panelBack.SuspendLayout();
            this.panelNext.ClientArea.SuspendLayout();
            this.panelNext.SuspendLayout();
            this.panelFinish.ClientArea.SuspendLayout();
            this.panelFinish.SuspendLayout();
            this.panelCancel.ClientArea.SuspendLayout();
            this.panelCancel.SuspendLayout();
            this.panelStepPlaceHolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelNavigationButtons
            // 
            this.panelNavigationButtons.ClientArea.Controls.Add(this.panelInfo);
            this.panelNavigationButtons.ClientArea.Controls.Add(this.panelBack);
            this.panelNavigationButtons.ClientArea.Controls.Add(this.panelNext);
            this.panelNavigationButtons.ClientArea.Controls.Add(this.panelFinish);
            this.panelNavigationButtons.ClientArea.Controls.Add(this.panelCancel);
            resources.ApplyResources(this.panelNavigationButtons, "panelNavigationButtons");
            this.panelNavigationButtons.Name = "panelNavigationButtons";
            // 
            // panelInfo
            // 
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.panelInfo.Name = "panelInfo";
            // 
            // panelBack
            // 
            this.panelBack.ClientArea.Controls.Add(this.buttonBack);
            resources.ApplyResources(this.panelBack, "panelBack");
            this.panelBack.Name = "panelBack";
            // 
            // buttonBack
            // 
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Click += new System.EventHandler(this.ButtonBackClick);
            // 
            // panelNext
            // 
            this.panelNext.ClientArea.Controls.Add(this.buttonNext);
            resources.ApplyResources(this.panelNext, "panelNext");
            this.panelNext.Name = "panelNext";
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Click += new System.EventHandler(this.ButtonNextClick);
            // 
            // panelFinish
            // 
            this.panelFinish.ClientArea.Controls.Add(this.buttonFinish);
            resources.ApplyResources(this.panelFinish, "panelFinish");
            this.panelFinish.Name = "panelFinish";
            // 
            // buttonFinish
            // 
            resources.ApplyResources(this.buttonFinish, "buttonFinish");
            this.buttonFinish.Name = "buttonFinish";
            this.buttonFinish.Click += new System.EventHandler(this.ButtonFinishClick);
            // 
            // panelCancel
            // 
            this.panelCancel.ClientArea.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.panelCancel, "panelCancel");
            this.panelCancel.Name = "panelCancel";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancelClick);
            // 
            // labelHorizontalLine
            // 
            this.labelHorizontalLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelHorizontalLine, "labelHorizontalLine");
            this.labelHorizontalLine.Name = "labelHorizontalLine";
            // 
            // panelStepPlaceHolder
            // 
            resources.ApplyResources(this.panelStepPlaceHolder, "panelStepPlaceHolder");
            this.panelStepPlaceHolder.Name = "panelStepPlaceHolder";
            // 
            // ConfigurationWizardMainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelStepPlaceHolder);
            this.Controls.Add(this.labelHorizontalLine);
            this.Controls.Add(this.panelNavigationButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationWizardMainForm";
            this.panelNavigationButtons.ClientArea.ResumeLayout(false);
            this.panelNavigationButtons.ResumeLayout(false);
            this.panelInfo.ResumeLayout(false);
            this.panelBack.ClientArea.ResumeLayout(false);
            this.panelBack.ResumeLayout(false);
            this.panelNext.ClientArea.ResumeLayout(false);
            this.panelNext.ResumeLayout(false);
            this.panelFinish.ClientArea.ResumeLayout(false);
            this.panelFinish.ResumeLayout(false);
            this.panelCancel.ClientArea.ResumeLayout(false);
            this.panelCancel.ResumeLayout(false);
            this.panelStepPlaceHolder.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
