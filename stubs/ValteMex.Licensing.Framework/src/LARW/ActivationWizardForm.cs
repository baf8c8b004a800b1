// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValteMex.Licensing.Framework.LARW
{
    /// <summary>
    /// Activation dialog returned by LicenseManager.GetActivationWizard. OK sends the entered
    /// details to LicenseManager.ActivateLicenseOnline and shows the answer in the status label
    /// and a message box. The dialog closes with DialogResult.OK only on a successful activation;
    /// after a failure it stays open so the details can be corrected or the dialog cancelled.
    /// </summary>
    internal sealed class ActivationWizardForm : Form
    {
        private readonly string _productName;
        private readonly ProductVersionData _productVersion;
        private readonly int _licenseVersion;
        private readonly DateTime _productRtmDate;

        private TableLayoutPanel _layout;
        private Label _productLabel;
        private TextBox _activationKey;
        private TextBox _emailAddress;
        private TextBox _firstName;
        private TextBox _lastName;
        private TextBox _phoneNumber;
        private NumericUpDown _amountToActivate;
        private CheckBox _useProxy;
        private TextBox _proxyHostname;
        private NumericUpDown _proxyPort;
        private TextBox _proxyUsernameWithDomain;
        private TextBox _proxyPassword;
        private Label _statusLabel;
        private Button _okButton;
        private Button _cancelButton;

        public ActivationWizardForm(string productName, ProductVersionData productVersion, int licenseVersion, DateTime productRtmDate)
        {
            _productName = productName;
            _productVersion = productVersion;
            _licenseVersion = licenseVersion;
            _productRtmDate = productRtmDate;

            InitializeComponent();
            UpdateProxyFields();
        }

        /// <summary>
        /// The details as entered. The proxy is null unless "Use proxy" is ticked.
        /// </summary>
        internal ActivationDetails GetActivationDetails()
        {
            var details = new ActivationDetails
            {
                ActivationKey = _activationKey.Text.Trim(),
                ProductName = _productName,
                ProductVersion = _productVersion,
                ProductRtmDate = _productRtmDate,
                LicenseVersion = _licenseVersion,
                EmailAddress = _emailAddress.Text.Trim(),
                FirstName = _firstName.Text.Trim(),
                LastName = _lastName.Text.Trim(),
                PhoneNumber = _phoneNumber.Text.Trim(),
                AmountToActivate = (int)_amountToActivate.Value
            };

            if (_useProxy.Checked)
            {
                details.Proxy = new HttpProxyDetails
                {
                    UseProxy = true,
                    Hostname = _proxyHostname.Text.Trim(),
                    Port = (int)_proxyPort.Value,
                    UsernameWithDomain = _proxyUsernameWithDomain.Text.Trim(),
                    Password = _proxyPassword.Text
                };
            }

            return details;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            ActivationResponse response;
            Cursor = Cursors.WaitCursor;
            try
            {
                response = LicenseManager.ActivateLicenseOnline(GetActivationDetails());
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            bool succeeded = response.activationResult == ActivationResultValues.Success;
            _statusLabel.ForeColor = succeeded ? SystemColors.ControlText : Color.Red;
            _statusLabel.Text = response.message;

            MessageBox.Show(this, response.message, Text, MessageBoxButtons.OK,
                succeeded ? MessageBoxIcon.Information : MessageBoxIcon.Error);

            if (succeeded)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void useProxy_CheckedChanged(object sender, EventArgs e)
        {
            UpdateProxyFields();
        }

        private void UpdateProxyFields()
        {
            _proxyHostname.Enabled = _useProxy.Checked;
            _proxyPort.Enabled = _useProxy.Checked;
            _proxyUsernameWithDomain.Enabled = _useProxy.Checked;
            _proxyPassword.Enabled = _useProxy.Checked;
        }

        private void InitializeComponent()
        {
            _layout = new TableLayoutPanel();
            _productLabel = new Label();
            _activationKey = new TextBox();
            _emailAddress = new TextBox();
            _firstName = new TextBox();
            _lastName = new TextBox();
            _phoneNumber = new TextBox();
            _amountToActivate = new NumericUpDown();
            _useProxy = new CheckBox();
            _proxyHostname = new TextBox();
            _proxyPort = new NumericUpDown();
            _proxyUsernameWithDomain = new TextBox();
            _proxyPassword = new TextBox();
            _statusLabel = new Label();
            _okButton = new Button();
            _cancelButton = new Button();

            SuspendLayout();

            _layout.ColumnCount = 2;
            _layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            _layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _layout.Dock = DockStyle.Fill;
            _layout.Padding = new Padding(8);
            _layout.AutoSize = true;

            _productLabel.AutoSize = true;
            _productLabel.Text = string.Format("Product: {0} {1} (licence version {2})", _productName, _productVersion, _licenseVersion);
            _layout.Controls.Add(_productLabel, 0, 0);
            _layout.SetColumnSpan(_productLabel, 2);

            AddField("Activation key:", _activationKey, 1);
            AddField("E-mail address:", _emailAddress, 2);
            AddField("First name:", _firstName, 3);
            AddField("Last name:", _lastName, 4);
            AddField("Phone number:", _phoneNumber, 5);

            _amountToActivate.Minimum = 0;
            _amountToActivate.Maximum = int.MaxValue;
            AddField("Amount to activate (0 = all):", _amountToActivate, 6);

            _useProxy.AutoSize = true;
            _useProxy.Text = "Use an HTTP proxy";
            _useProxy.CheckedChanged += new EventHandler(useProxy_CheckedChanged);
            _layout.Controls.Add(_useProxy, 0, 7);
            _layout.SetColumnSpan(_useProxy, 2);

            AddField("Proxy address:", _proxyHostname, 8);
            _proxyPort.Minimum = 0;
            _proxyPort.Maximum = 65535;
            AddField("Proxy port (0 = default):", _proxyPort, 9);
            AddField("Proxy user (DOMAIN\\user):", _proxyUsernameWithDomain, 10);
            _proxyPassword.UseSystemPasswordChar = true;
            AddField("Proxy password:", _proxyPassword, 11);

            _statusLabel.AutoSize = true;
            _statusLabel.MaximumSize = new Size(440, 0);
            _layout.Controls.Add(_statusLabel, 0, 12);
            _layout.SetColumnSpan(_statusLabel, 2);

            var buttons = new FlowLayoutPanel();
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Fill;
            buttons.AutoSize = true;
            _cancelButton.Text = "Cancel";
            _cancelButton.DialogResult = DialogResult.Cancel;
            _okButton.Text = "OK";
            _okButton.Click += new EventHandler(okButton_Click);
            buttons.Controls.Add(_cancelButton);
            buttons.Controls.Add(_okButton);
            _layout.Controls.Add(buttons, 0, 13);
            _layout.SetColumnSpan(buttons, 2);

            Controls.Add(_layout);
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
            ClientSize = new Size(480, 420);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Licence activation";

            ResumeLayout(false);
            PerformLayout();
        }

        private void AddField(string caption, Control input, int row)
        {
            var label = new Label();
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            label.Text = caption;
            input.Dock = DockStyle.Fill;
            _layout.Controls.Add(label, 0, row);
            _layout.Controls.Add(input, 1, row);
        }
    }
}
