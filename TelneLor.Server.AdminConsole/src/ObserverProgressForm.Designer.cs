namespace TelneLor.Server.AdminConsole
{
    partial class ObserverProgressForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.ultraLabelProgressMessage = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelIterationMessage = new Infragistics.Win.Misc.UltraLabel();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 58);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(410, 23);
            this.progressBar.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(337, 118);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(85, 28);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ultraLabelProgressMessage
            // 
            this.ultraLabelProgressMessage.AutoSize = true;
            this.ultraLabelProgressMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ultraLabelProgressMessage.Location = new System.Drawing.Point(12, 38);
            this.ultraLabelProgressMessage.Name = "ultraLabelProgressMessage";
            this.ultraLabelProgressMessage.Size = new System.Drawing.Size(98, 14);
            this.ultraLabelProgressMessage.TabIndex = 70;
            this.ultraLabelProgressMessage.Text = "Progress message";
            // 
            // ultraLabelIterationMessage
            // 
            this.ultraLabelIterationMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.TextHAlignAsString = "Right";
            this.ultraLabelIterationMessage.Appearance = appearance1;
            this.ultraLabelIterationMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ultraLabelIterationMessage.Location = new System.Drawing.Point(263, 87);
            this.ultraLabelIterationMessage.Name = "ultraLabelIterationMessage";
            this.ultraLabelIterationMessage.Size = new System.Drawing.Size(159, 14);
            this.ultraLabelIterationMessage.TabIndex = 71;
            this.ultraLabelIterationMessage.Text = "Current / Total ( %)";
            // 
            // ObserverProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 158);
            this.ControlBox = false;
            this.Controls.Add(this.ultraLabelIterationMessage);
            this.Controls.Add(this.ultraLabelProgressMessage);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObserverProgressForm";
            this.Text = "Working, please wait ...";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBar;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private Infragistics.Win.Misc.UltraLabel ultraLabelProgressMessage;
        private Infragistics.Win.Misc.UltraLabel ultraLabelIterationMessage;

    }
}
