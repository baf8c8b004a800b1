using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Shows the master certificate the central server signs agent certificates with.
    /// </summary>
    public class UpdateMasterCertificateSettingsForm : Form
    {
        private static readonly ISWLogger _log = new SWLogger();

        private TextBox textBoxCertificate;
        private Button buttonClose;

        public UpdateMasterCertificateSettingsForm(Setting setting)
        {
            InitializeComponent();
            if (setting != null)
            {
                Text = setting.DisplayName;
            }

            UpdateCertificateInfo();
        }

        private void UpdateCertificateInfo()
        {
            try
            {
                // false reads the current master certificate without replacing it.
                UnattendedCertificate certificate = UnattendedCertificateManager.GetOrCreateMasterCertificateRemote(false);
                textBoxCertificate.Text = CertificateValidationForm.DescribeCertificate(new X509Certificate2(certificate.CertificateBytes));
            }
            catch (Exception ex)
            {
                _log.Error("Error occured while reading the master certificate.", ex);
            }
        }

        private void InitializeComponent()
        {
            this.textBoxCertificate = new TextBox();
            this.buttonClose = new Button();
            this.SuspendLayout();
            // 
            // textBoxCertificate
            // 
            this.textBoxCertificate.Location = new Point(12, 12);
            this.textBoxCertificate.Multiline = true;
            this.textBoxCertificate.Name = "textBoxCertificate";
            this.textBoxCertificate.ReadOnly = true;
            this.textBoxCertificate.Size = new Size(456, 80);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = DialogResult.OK;
            this.buttonClose.Location = new Point(393, 100);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Text = DialogResult.OK.ToString();
            // 
            // UpdateMasterCertificateSettingsForm
            // 
            this.AcceptButton = this.buttonClose;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(480, 135);
            this.Controls.Add(this.textBoxCertificate);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateMasterCertificateSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "UpdateMasterCertificateSettingsForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
