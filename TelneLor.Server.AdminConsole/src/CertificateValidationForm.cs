/*
 * Shows a certificate as read-only text and lets the user answer with OK or Cancel, each button
 * setting the DialogResult directly. The constructor rejects a null certificate, builds the
 * controls and then fills the text box from DescribeCertificate, which is static and internal and
 * so needs no form to produce the same text.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Asks whether to trust a server certificate that did not validate. OK trusts it, Cancel
    /// refuses it.
    /// </summary>
    public class CertificateValidationForm : Form
    {
        private readonly X509Certificate2 certificate;

        private TextBox textBoxCertificate;
        private Button buttonOk;
        private Button buttonCancel;
        private FlowLayoutPanel panelButtons;

        public CertificateValidationForm(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            this.certificate = certificate;
            InitializeComponent();
            // Must follow InitializeComponent, because textBoxCertificate stays null until that
            // method creates it.
            textBoxCertificate.Text = DescribeCertificate(certificate);
        }

        /// <summary>
        /// The certificate's subject, issuer, validity and thumbprint, one to a line.
        /// </summary>
        internal static string DescribeCertificate(X509Certificate2 certificate)
        {
            var builder = new StringBuilder();
            builder.AppendLine(certificate.Subject);
            builder.AppendLine(certificate.Issuer);
            // The validity dates are formatted in the current culture, so the text differs between
            // machines.
            builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "{0} - {1}", certificate.NotBefore, certificate.NotAfter));
            // Append rather than AppendLine, so the text ends on the thumbprint with no trailing
            // line break.
            builder.Append(certificate.Thumbprint);
            return builder.ToString();
        }

        /// <summary>
        /// panelButtons flows right to left, so buttonCancel, added first, sits at the right edge
        /// with buttonOk to its left; TopMost keeps the prompt above other windows.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxCertificate = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.panelButtons = new FlowLayoutPanel();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxCertificate
            // 
            this.textBoxCertificate.Dock = DockStyle.Fill;
            this.textBoxCertificate.Multiline = true;
            this.textBoxCertificate.ReadOnly = true;
            this.textBoxCertificate.ScrollBars = ScrollBars.Vertical;
            this.textBoxCertificate.Name = "textBoxCertificate";
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = DialogResult.OK.ToString();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = DialogResult.Cancel.ToString();
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOk);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.FlowDirection = FlowDirection.RightToLeft;
            this.panelButtons.Height = 35;
            this.panelButtons.Name = "panelButtons";
            // 
            // CertificateValidationForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(480, 200);
            this.Controls.Add(this.textBoxCertificate);
            this.Controls.Add(this.panelButtons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CertificateValidationForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "CertificateValidationForm";
            this.TopMost = true;
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
