namespace ValteMex.TelneLor.Licensor
{
    partial class MainForm
    {
        private System.Windows.Forms.Button close;
        private System.Windows.Forms.PictureBox logoborder;
        private System.Windows.Forms.RichTextBox licenseDetails;
        private System.Windows.Forms.PictureBox logo;
        private System.Windows.Forms.Label logoTitle;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.close = new System.Windows.Forms.Button();
            this.logoborder = new System.Windows.Forms.PictureBox();
            this.licenseDetails = new System.Windows.Forms.RichTextBox();
            this.logo = new System.Windows.Forms.PictureBox();
            this.logoTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.logoborder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.logo)).BeginInit();
            this.SuspendLayout();
            // 
            // close
            // 
            resources.ApplyResources(this.close, "close");
            this.close.BackColor = System.Drawing.SystemColors.ControlLight;
            this.close.Name = "close";
            this.close.UseVisualStyleBackColor = true;
            this.close.Click += new System.EventHandler(this.close_Click);
            // 
            // logoborder
            // 
            resources.ApplyResources(this.logoborder, "logoborder");
            this.logoborder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.logoborder.Name = "logoborder";
            this.logoborder.TabStop = false;
            this.logoborder.Paint += new System.Windows.Forms.PaintEventHandler(this.logoborder_Paint);
            this.logoborder.Resize += new System.EventHandler(this.logoborder_Resize);
            // 
            // licenseDetails
            // 
            this.licenseDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.licenseDetails, "licenseDetails");
            this.licenseDetails.Name = "licenseDetails";
            // 
            // logo
            // 
            resources.ApplyResources(this.logo, "logo");
            this.logo.Image = global::ValteMex.TelneLor.Licensor.Properties.Resources.installer_banner;
            this.logo.Name = "logo";
            this.logo.TabStop = false;
            // 
            // logoTitle
            // 
            resources.ApplyResources(this.logoTitle, "logoTitle");
            this.logoTitle.BackColor = System.Drawing.Color.Transparent;
            this.logoTitle.Name = "logoTitle";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.logoTitle);
            this.Controls.Add(this.logo);
            this.Controls.Add(this.licenseDetails);
            this.Controls.Add(this.logoborder);
            this.Controls.Add(this.close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.logoborder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.logo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
