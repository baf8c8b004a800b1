using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using Resources = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls
{
    /// <summary>
    /// What a central server on another machine needs to pair with the component that runs here:
    /// this machine's address and service port, and the pairing password derived from this
    /// machine's certificate.
    /// </summary>
    public class PairingDetails : UserControl
    {
        private IContainer components;
        private Label labelTitle;
        private Label labelHost;
        private TextBox textHost;
        private Label labelPort;
        private TextBox textPort;
        private Label labelPairingPassword;
        private TextBox textPairingPassword;

        public PairingDetails()
        {
            InitializeComponent();
            // InitializeComponent creates the labels, so resources must be applied after it or
            // these assignments hit null fields.
            InitializeResources();
        }

        private void InitializeResources()
        {
            labelTitle.Text = Resources.DWGUICODE_LK0_1;
            labelHost.Text = Resources.DWGUICODE_LK0_2;
            labelPort.Text = Resources.DWGUICODE_LK0_3;
            labelPairingPassword.Text = Resources.DWGUICODE_LK0_4;
        }

        /// <summary>
        /// Fills the fields from the settings; the values are read-only, for the user to copy.
        /// </summary>
        public void SetUp(Font font, CentralServerSettings settings)
        {
            // The three field labels share the caller's font; only the title gets its own bold
            // copy of it.
            labelHost.Font = labelPort.Font = labelPairingPassword.Font = font;
            labelTitle.Font = new Font(font, FontStyle.Bold);

            textHost.Text = settings.CslaHost;
            textPort.Text = settings.CslaPort.ToString();
            // The password is recomputed from the thumbprint on every SetUp, so it always matches
            // the certificate currently in the settings.
            textPairingPassword.Text = CertificateValidation.ComputeCertificatePassword(settings.CertificateThumbprint);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelHost = new System.Windows.Forms.Label();
            this.textHost = new System.Windows.Forms.TextBox();
            this.labelPort = new System.Windows.Forms.Label();
            this.textPort = new System.Windows.Forms.TextBox();
            this.labelPairingPassword = new System.Windows.Forms.Label();
            this.textPairingPassword = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Location = new System.Drawing.Point(0, 0);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(840, 18);
            this.labelTitle.TabIndex = 0;
            // 
            // labelHost
            // 
            this.labelHost.Location = new System.Drawing.Point(0, 28);
            this.labelHost.Name = "labelHost";
            this.labelHost.Size = new System.Drawing.Size(200, 18);
            this.labelHost.TabIndex = 1;
            // 
            // textHost
            // 
            this.textHost.BackColor = System.Drawing.Color.White;
            this.textHost.Location = new System.Drawing.Point(210, 25);
            this.textHost.Name = "textHost";
            this.textHost.ReadOnly = true;
            this.textHost.Size = new System.Drawing.Size(300, 20);
            this.textHost.TabIndex = 2;
            // 
            // labelPort
            // 
            this.labelPort.Location = new System.Drawing.Point(0, 56);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(200, 18);
            this.labelPort.TabIndex = 3;
            // 
            // textPort
            // 
            this.textPort.BackColor = System.Drawing.Color.White;
            this.textPort.Location = new System.Drawing.Point(210, 53);
            this.textPort.Name = "textPort";
            this.textPort.ReadOnly = true;
            this.textPort.Size = new System.Drawing.Size(80, 20);
            this.textPort.TabIndex = 4;
            // 
            // labelPairingPassword
            // 
            this.labelPairingPassword.Location = new System.Drawing.Point(0, 84);
            this.labelPairingPassword.Name = "labelPairingPassword";
            this.labelPairingPassword.Size = new System.Drawing.Size(200, 18);
            this.labelPairingPassword.TabIndex = 5;
            // 
            // textPairingPassword
            // 
            this.textPairingPassword.BackColor = System.Drawing.Color.White;
            this.textPairingPassword.Location = new System.Drawing.Point(210, 81);
            this.textPairingPassword.Name = "textPairingPassword";
            this.textPairingPassword.ReadOnly = true;
            this.textPairingPassword.Size = new System.Drawing.Size(300, 20);
            this.textPairingPassword.TabIndex = 6;
            // 
            // PairingDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelHost);
            this.Controls.Add(this.textHost);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.textPort);
            this.Controls.Add(this.labelPairingPassword);
            this.Controls.Add(this.textPairingPassword);
            this.Name = "PairingDetails";
            this.Size = new System.Drawing.Size(844, 108);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
