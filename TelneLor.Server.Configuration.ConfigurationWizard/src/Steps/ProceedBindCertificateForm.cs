/*
 * Shows a dialog that puts a yes/no/cancel question about a port number and a certificate. The
 * constructor stores the certificate, builds the controls, hides the checkbox and puts the port
 * into the header text. Callers may then set the checkbox and Cancel visibility through the
 * properties before showing the form. On Load the header may get a second paragraph, and the View
 * button opens the certificate in the system certificate dialog.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.Interfaces;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    public class ProceedBindCertificateForm : Form
    {
        private ISWLogger logger = new SWLogger();
        private X509Certificate2 certificate;

        private IContainer components;
        private Button buttonYes;
        private Button btnNo;
        private Button btnViewCert;
        private Label labelHeaderInfo;
        private Button btnCancel;
        private CheckBox chkDoNotShowMeAgain;
        private TableLayoutPanel tableLayoutPanel1;

        public ProceedBindCertificateForm(int portNumber, X509Certificate2 cert)
        {
            // Thumbprint is read before anything else, so a null certificate throws here.
            logger.DebugFormat("Initialize form with port number {0}, certificate {1}", portNumber, cert.Thumbprint);

            certificate = cert;
            InitializeComponent();
            // Overrides whatever visibility the resources applied; callers opt in through
            // IsDoNotShowMeAgainVisible.
            chkDoNotShowMeAgain.Visible = false;
            labelHeaderInfo.Text = string.Format(Resources.DWGUICODE_YS0_01, portNumber);
        }

        private void BtnViewCert_Click(object sender, EventArgs e)
        {
            logger.Trace("Display certificate dialog.");
            // Passing this form's handle makes the certificate dialog owned by this form.
            X509Certificate2UI.DisplayCertificate(certificate, this.Handle);
        }

        public bool IsDoNotShowMeAgainChecked
        {
            get { return chkDoNotShowMeAgain.Checked; }
            set { chkDoNotShowMeAgain.Checked = value; }
        }

        public bool IsDoNotShowMeAgainVisible
        {
            get { return chkDoNotShowMeAgain.Visible; }
            set { chkDoNotShowMeAgain.Visible = value; }
        }

        public bool IsCancelVisible
        {
            get { return btnCancel.Visible; }
            set { btnCancel.Visible = value; }
        }

        private void ProceedBindCertificateForm_Load(object sender, EventArgs e)
        {
            if (IsCancelVisible)
            {
                // Two newlines leave a blank line between the port text and the added paragraph.
                labelHeaderInfo.Text += string.Format("{0}{0}{1}", Environment.NewLine, Resources.DWGUICODE_YS0_02);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the managed components are released, and only on an explicit Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Yes, No and Cancel carry DialogResult values, so a click closes a modal ShowDialog with
        /// that result; Enter maps to Yes and Escape to Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProceedBindCertificateForm));
            buttonYes = new Button();
            btnNo = new Button();
            btnViewCert = new Button();
            labelHeaderInfo = new Label();
            btnCancel = new Button();
            chkDoNotShowMeAgain = new CheckBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonYes
            // 
            resources.ApplyResources(buttonYes, "buttonYes");
            buttonYes.DialogResult = DialogResult.Yes;
            buttonYes.Name = "buttonYes";
            buttonYes.UseVisualStyleBackColor = true;
            // 
            // btnNo
            // 
            resources.ApplyResources(btnNo, "btnNo");
            btnNo.DialogResult = DialogResult.No;
            btnNo.Name = "btnNo";
            btnNo.UseVisualStyleBackColor = true;
            // 
            // btnViewCert
            // 
            resources.ApplyResources(btnViewCert, "btnViewCert");
            btnViewCert.Name = "btnViewCert";
            btnViewCert.UseVisualStyleBackColor = true;
            btnViewCert.Click += new EventHandler(BtnViewCert_Click);
            // 
            // labelHeaderInfo
            // 
            resources.ApplyResources(labelHeaderInfo, "labelHeaderInfo");
            labelHeaderInfo.Name = "labelHeaderInfo";
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // chkDoNotShowMeAgain
            // 
            resources.ApplyResources(chkDoNotShowMeAgain, "chkDoNotShowMeAgain");
            chkDoNotShowMeAgain.Name = "chkDoNotShowMeAgain";
            chkDoNotShowMeAgain.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(buttonYes, 0, 0);
            tableLayoutPanel1.Controls.Add(btnNo, 1, 0);
            tableLayoutPanel1.Controls.Add(btnCancel, 2, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ProceedBindCertificateForm
            // 
            this.AcceptButton = buttonYes;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = btnCancel;
            this.Controls.Add(tableLayoutPanel1);
            this.Controls.Add(chkDoNotShowMeAgain);
            this.Controls.Add(labelHeaderInfo);
            this.Controls.Add(btnViewCert);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProceedBindCertificateForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(ProceedBindCertificateForm_Load);
            tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
