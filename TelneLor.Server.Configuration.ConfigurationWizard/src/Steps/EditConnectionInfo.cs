/*
 * Dialog that edits a server component's host, service port, communication port and Internet
 * Session URL held by an IEditConnection. It checks the values, tests the connection and writes
 * the values back. The constructor builds the controls and sets panel visibility from the
 * connection's flags. It then replaces the designer texts with resource strings and registers one
 * validator per input in _fieldsValidation. ValidateFields hides the status panels and reruns
 * every validator, and each failing validator shows its own panel again. Both Save and Test
 * validate first: Test writes host and port to the connection and may persist through
 * SaveValues(true) before testing, while Save tests and then copies the values without persisting.
 * Callers read the outcome from the public properties and RemoveSslCertHash.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Helper;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    public partial class EditConnectionInfo : Form
    {
        private Form _parent { get; set; }
        /// <summary>
        /// Last test result, kept across clicks and starting as Success; if the URL branch of
        /// TestButton_Click finds no parsable URI, the panels show the previous outcome, or success
        /// on the first test.
        /// </summary>
        private ConnectionResult _connectionTestResult = ConnectionResult.Success;
        private IEditConnection _editConnection;


        /// <summary>
        /// Validators keyed by control Name; each returns false on bad input and makes its field's
        /// error panel visible, but none hides a panel, which is left to InitializePanelVisibility.
        /// </summary>
        private IDictionary<string, Func<bool>> _fieldsValidation;
        /// <summary>
        /// Tooltip for the three small info icons, with shorter delays than the designer's
        /// toolTipInfo used by InfoIcon.
        /// </summary>
        private ToolTip _toolTip;
        private ISWLogger _loger;

        public EditConnectionInfo(IEditConnection editConnection, Form parent, ISWLogger loger)
        {
            _editConnection = editConnection;
            _parent = parent;
            _loger = loger;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            // InitializeComponent must run before the following Inizialize calls, which all
            // reference the controls it creates.
            this.InitializeComponent();
            this.InizializePanel();
            this.InizializeResourses();
            this.InizializeDictionary();
            // The public properties start as the connection's current values, so a cancelled
            // dialog still reports the original settings.
            this.Host = _editConnection.Host;
            this.ServicePort = _editConnection.ServicesPort;
            this.CommunicationPort = _editConnection.CommunicationPort;
            this.InternetSessionUrl = _editConnection.WebConnectionBaseUrl;
            this.internetSessionUrlTest.WhyTestConnectionLinkVisible = true;
            this.internetSessionUrlTest.InfoIconVisible = true;
            // InitializePanelVisibility never resets the warning panel, so in this class it is
            // only ever set visible.
            this.InternetSessionWarning.Visible = true;
            this._toolTip = new ToolTip();
            _toolTip.AutoPopDelay = 5000;
            _toolTip.InitialDelay = 100;
            _toolTip.ReshowDelay = 100;
            _toolTip.UseAnimation = false;
            _toolTip.UseFading = false;
        }
        #region Propeties

        public string Host { get; set; }

        public int ServicePort { get; set; }

        public int CommunicationPort { get; set; }

        public string InternetSessionUrl { get; set; }

        /// <summary>
        /// Set by CheckBaseUrlPortChange from the helper's out value; stays null until SaveValues
        /// runs while the URL control is visible.
        /// </summary>
        public string RemoveSslCertHash { get; set; }

        #endregion

        /// <summary>
        /// Text boxes are filled from the connection, not from the properties, so whatever the
        /// connection holds when the form loads is what the user sees.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.textAddressOrHostname.Text = _editConnection.Host;
            this.textServicePort.Text = _editConnection.ServicesPort.ToString();
            this.textComunicationPort.Text = _editConnection.CommunicationPort.ToString();
            this.internetSessionUrlTest.InternetSessionUrl = _editConnection.WebConnectionBaseUrl;
            this.internetSessionUrlTest.InternetSessionUrlOverrideOption = _editConnection.OverridenInternetSessionUrl;
        }

        private void InizializeDictionary()
        {
            _fieldsValidation = new Dictionary<string, Func<bool>>();
            _fieldsValidation.Add(this.textAddressOrHostname.Name,
                                                                () =>
                                                                {
                                                                    // Only emptiness is checked here; whether the host
                                                                    // answers is left to the connection test.
                                                                    if (string.IsNullOrWhiteSpace(textAddressOrHostname.Text))
                                                                    {
                                                                        HostValidation.Visible = true;
                                                                        return false;
                                                                    }
                                                                    return true;
                                                                });

            _fieldsValidation.Add(this.textServicePort.Name,
                                                                () =>
                                                                {
                                                                    int intResult = 0;
                                                                    // TryParse fails on empty text, non-ASCII numerals
                                                                    // and values beyond int range; for example "70000"
                                                                    // parses but exceeds 65535 and fails, while "0"
                                                                    // passes.
                                                                    var isDigit = !string.IsNullOrWhiteSpace(textServicePort.Text) && int.TryParse(textServicePort.Text, out intResult);

                                                                    if (!isDigit || intResult > 65535)
                                                                    {
                                                                        ServicePortValidation.Visible = true;
                                                                        return false;
                                                                    }
                                                                    return true;
                                                                });

            // Same rule as the service port, reported through CommunicationPortValidation.
            _fieldsValidation.Add(this.textComunicationPort.Name, () =>
                 {
                     int intResult = 0;
                     var isDigit = !string.IsNullOrWhiteSpace(textComunicationPort.Text) && int.TryParse(textComunicationPort.Text, out intResult);

                     if (!isDigit || intResult > 65535)
                     {
                         CommunicationPortValidation.Visible = true;
                         return false;
                     }
                     return true;
                 });

            _fieldsValidation.Add(this.internetSessionUrlTest.Name,
                                                                () =>
                                                                {
                                                                    // Visible is false whenever the parent
                                                                    // panelInternetSessionInfo is hidden, so the URL is
                                                                    // checked only when the connection shows the
                                                                    // Internet Session panel; a host name without a
                                                                    // scheme is not an absolute URI and fails.
                                                                    if (internetSessionUrlTest.Visible)
                                                                    {
                                                                        Uri uriResult;
                                                                        if (string.IsNullOrWhiteSpace(internetSessionUrlTest.InternetSessionUrl) || !Uri.TryCreate(internetSessionUrlTest.InternetSessionUrl, UriKind.Absolute, out uriResult))
                                                                        {
                                                                            InternetSessionValidation.Visible = true;
                                                                            return false;
                                                                        }
                                                                    }

                                                                    // A well-formed URL must also pass the helper's
                                                                    // scheme check; both failures show the same
                                                                    // validation panel.
                                                                    if (internetSessionUrlTest.Visible && !CheckBaseUrlShemeChange())
                                                                    {
                                                                        this.InternetSessionValidation.Visible = true;
                                                                        return false;
                                                                    }

                                                                    return true;
                                                                });
        }

        private void InizializePanel()
        {
            // Hiding panelInternetSessionInfo also makes internetSessionUrlTest report Visible as
            // false, which turns off every URL-specific branch in this class.
            this.panelInternetSessionInfo.Visible = this._editConnection.InternetSessionPanelShow;
            this.TestPanel.Visible = this._editConnection.TestBtnPanelShow;
            this.InitializePanelVisibility();
        }

        /// <summary>
        /// Resets the status panels before each validation pass so that only the current failures
        /// show.
        /// </summary>
        private void InitializePanelVisibility()
        {
            this.TestSuccessPanel.Visible = false;
            this.TestFailedPanel.Visible = false;
            this.ServicePortValidation.Visible = false;
            this.CommunicationPortValidation.Visible = false;
            this.HostValidation.Visible = false;
            this.InternetSessionValidation.Visible = false;
            this.InternetSessionSuccess.Visible = false;
        }

        private void InizializeResourses()
        {
            this.HeaderText.Text = _editConnection.LabelText;
            this.Text = _editConnection.FormName;
            this.InfoIcon.Image = Resources.help_icon17x17;
            this.ipAddressPictureBox.Image = Resources.info_icon12x12;
            this.communPortPictureBox.Image = Resources.info_icon12x12;
            this.servicePortPictureBox.Image = Resources.info_icon12x12;
            this.labelIpOrHostname.Text = Resources.DWGUICODE_RN0_37;
            this.labelIpOrHostnameHint.Text = Resources.DWGUICODE_RN0_38;
            this.labelHostValidation.Text = Resources.DWGUICODE_PH0_7;
            this.labelCommunicationPort.Text = Resources.DWGUICODE_RN0_39;
            // The communication port hint has its own text for the OtiProxy component.
            this.labelCommunicationPortHint.Text = _editConnection.EditConnectionType == Tools.ServerComponents.ServerComponent.OtiProxy ? Resources.DWGUICODE_OH0_22 : Resources.DWGUICODE_RN0_40;
            this.labelCommunicationPortValidation.Text = Resources.DWGUICODE_PH0_8;
            this.labelServicePort.Text = Resources.DWGUICODE_RN0_41;
            this.labelServicePortHint.Text = Resources.DWGUICODE_RN0_42;
            this.labelServicePortValidation.Text = Resources.DWGUICODE_PH0_8;
            this.labelUrlCheckFailed.Text = Resources.DWGUICODE_PH0_41;
            this.labelUrlCheckFailedDescription.Text = Resources.DWGUICODE_PH0_42;
            this.labelFixStepDescription1.Text = Resources.DWGUICODE_PH0_43;
            this.linkFixStep1Help.Text = Resources.DWGUICODE_PH0_44;
            this.labelFixStepDescription2.Text = Resources.DWGUICODE_PH0_45;
            this.linkFixStep2Help.Text = Resources.DWGUICODE_PH0_46;
            this.labelSaveDescription.Text = Resources.DWGUICODE_PH0_48;
            this.labelUrlCheckWarning.Text = Resources.DWGUICODE_PH0_49;
            this.labelUrlCheckWarningDescription.Text = Resources.DWGUICODE_PH0_50;
            this.labelUrlCheckSuccessful.Text = Resources.DWGUICODE_PH0_51;
            this.internetSessionUrlTest.OptionTestText = Resources.DWGUICODE_PH0_33;
            this.internetSessionUrlTest.OptionTestDescription = Resources.DWGUICODE_PH0_34;
            this.internetSessionUrlTest.OptionDontTestText = Resources.DWGUICODE_PH0_56;
            this.internetSessionUrlTest.OptionDontTestDescription = Resources.DWGUICODE_PH0_55;
            this.labelTestFailed.Text = Resources.DWGUICODE_YO0_41;
            this.labelTestSuccess.Text = Resources.DWGUICODE_YO0_42;
            this.TestButton.Text = Resources.DWGUICODE_PH0_9;
            this.SaveBtn.Text = Resources.DWGUICODE_PH0_10;
            this.CancelBtn.Text = Resources.DWGUICODE_PH0_11;
        }

        private bool ValidateFields()
        {
            this.InitializePanelVisibility();
            var validationResult = true;
            // There is no early exit, so every validator runs and all invalid fields are flagged
            // at once.
            foreach (var validator in _fieldsValidation)
            {
                var validate = validator.Value;
                if (!validate())
                {
                    validationResult = false;
                }
            }
            return validationResult;
        }


        private void SaveBtn_Click(object sender, EventArgs e)
        {
            var validationResult = ValidateFields();
            if (!validationResult)
            {
                // SaveBtn carries DialogResult OK, which would close the dialog after this
                // handler; setting None keeps it open.
                this.DialogResult = DialogResult.None;
                MessageBox.Show(Resources.DWGUICODE_RN0_58, Resources.DWGUICODE_RN0_59,
                                             MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The validator has already confirmed the URL is absolute under the same Visible
            // condition, so new Uri does not throw here; without the Test option the parameterless
            // test runs.
            var res = internetSessionUrlTest.Visible && (internetSessionUrlTest.TestConnectionOption == TestConnectionOption.Test) ?
                                                                _editConnection.TestConnection(new Uri(internetSessionUrlTest.InternetSessionUrl)) :
                                                                _editConnection.TestConnection();

            if (res == ConnectionResult.Success)
            {
                // This call does not pass performSavingOfSettings, so values are only copied to
                // the connection and its Save is not called.
                if (!SaveValues())
                {
                    _loger.Debug("Save cancelled by user.");
                    this.DialogResult = DialogResult.None;
                    return;
                }
            }
            else
            {
                // The message is the first resource text, a blank line, then the second text.
                var resultMessage = string.Format("{0}{1}{1}{2}",
                                                Resources.DWGUICODE_RN0_52,
                                                Environment.NewLine,
                                                Resources.DWGUICODE_RN0_53);
                var result = MessageBox.Show(resultMessage,
                                             _editConnection.FormName,
                                             MessageBoxButtons.YesNo,
                                             MessageBoxIcon.Warning);
                // On Yes the values are copied despite the failed test; on No nothing is copied,
                // and Close then keeps the OK result the button already set.
                if (result == DialogResult.Yes)
                {
                    if (!SaveValues())
                    {
                        _loger.Debug("Save cancelled by user.");
                        this.DialogResult = DialogResult.None;
                        return;
                    }
                }
                this.Close();
            }
        }

        private bool SaveValues(bool performSavingOfSettings = false)
        {
            // A false result from the port-change check means nothing is written, and the caller
            // either keeps the dialog open or skips the test.
            if (internetSessionUrlTest.Visible && !CheckBaseUrlPortChange())
            {
                _loger.Debug("Do not save. User will revert URL manually.");
                return false;
            }

            // Each value goes to both the connection and this form's properties; int.Parse relies
            // on every caller having run ValidateFields first.
            _editConnection.Host = this.Host = textAddressOrHostname.Text;
            _editConnection.ServicesPort = this.ServicePort = int.Parse(textServicePort.Text);
            _editConnection.CommunicationPort = this.CommunicationPort = int.Parse(textComunicationPort.Text);
            _editConnection.WebConnectionBaseUrl = this.InternetSessionUrl = internetSessionUrlTest.InternetSessionUrl;

            // Only the Test path passes true, persisting through the connection's Save before the
            // test runs.
            if (performSavingOfSettings)
            {
                _editConnection.Save();
            }

            return true;
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void TestButton_Click(object sender, EventArgs e)
        {
            // Layout is suspended so that the visibility changes below are applied in one pass at
            // ResumeLayout.
            this.SuspendLayout();
            if (ValidateFields())
            {
                // This check writes host and port to the connection; false means the user declined
                // or SaveValues refused, and no test runs.
                var canTest = CheckCanPerformTestConnection();

                if (canTest)
                {
                    if (internetSessionUrlTest.Visible && internetSessionUrlTest.TestConnectionOption == TestConnectionOption.Test)
                    {
                        {
                            Uri uriToTest = null;
                            // The override URL is tried first, and the entered URL only if the
                            // override does not parse as absolute.
                            if (Uri.TryCreate(internetSessionUrlTest.InternetSessionUrlOverrideOption, UriKind.Absolute, out uriToTest) ||
                                 Uri.TryCreate(internetSessionUrlTest.InternetSessionUrl, UriKind.Absolute, out uriToTest))
                            {
                                _connectionTestResult = ProgressBarForm.WrapWithProgressBar(() => _editConnection.TestConnection(uriToTest), _loger);
                            }
                        }
                        // InternetSessionSuccess is updated only on this branch; on the other
                        // branch it stays hidden from the ValidateFields reset.
                        this.InternetSessionSuccess.Visible = (_connectionTestResult & ConnectionResult.Success) == ConnectionResult.Success;
                    }
                    else
                    {
                        _connectionTestResult = ProgressBarForm.WrapWithProgressBar(() => _editConnection.TestConnection(), _loger);
                    }

                    // The result is read as flags, so one result can show several panels; for
                    // example one holding IpInvalidOrNotAvailable and PortInvalidOrNotAvailable
                    // but not Success shows the failed panel plus the host and service port
                    // panels. CommunicationPortValidation is not driven by the result.
                    this.TestSuccessPanel.Visible = (_connectionTestResult & ConnectionResult.Success) == ConnectionResult.Success;
                    this.TestFailedPanel.Visible = !this.TestSuccessPanel.Visible;
                    this.HostValidation.Visible = (_connectionTestResult & ConnectionResult.IpInvalidOrNotAvailable) == ConnectionResult.IpInvalidOrNotAvailable;
                    this.ServicePortValidation.Visible = (_connectionTestResult & ConnectionResult.PortInvalidOrNotAvailable) == ConnectionResult.PortInvalidOrNotAvailable;
                    this.InternetSessionValidation.Visible = (_connectionTestResult & ConnectionResult.UrlInvalid) == ConnectionResult.UrlInvalid;
                }
            }
            this.ResumeLayout(true);
        }

        private void Ports_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled drops the key; char.IsNumber also lets through numerals such as
            // superscripts, which int.TryParse then rejects in the validators.
            e.Handled = !char.IsNumber(e.KeyChar) && e.KeyChar != (char)Keys.Back;
        }

        private void InfoIcon_Click(object sender, EventArgs e)
        {
            // Opens the help topic the connection supplies, in the connection's help file.
            Help.ShowHelp(this.ParentForm, _editConnection.HelpFilePath, _editConnection.HelpTopicIndex);
        }

        private void InfoIcon_MouseHover(object sender, EventArgs e)
        {
            // Uses the designer toolTipInfo, shown on hover instead of being attached like the
            // info-icon tips.
            this.toolTipInfo.Show(Resources.DWGUICODE_PH0_20, this.InfoIcon);
        }

        private void IpAddressPictureBox_MouseEnter(object sender, EventArgs e)
        {
            // Any {0} in the resource text becomes a line break, and the tip text is reassigned on
            // every mouse entry.
            var hint = string.Format(Resources.DWGUICODE_RN0_70, Environment.NewLine);
            _toolTip.SetToolTip(this.ipAddressPictureBox, hint);
        }

        private void CommunPortPictureBox_MouseEnter(object sender, EventArgs e)
        {
            var hint = string.Format(Resources.DWGUICODE_RN0_72, Environment.NewLine);
            _toolTip.SetToolTip(this.communPortPictureBox, hint);
        }

        private void ServicePortPictureBox_MouseEnter(object sender, EventArgs e)
        {
            var hint = string.Format(Resources.DWGUICODE_RN0_71, Environment.NewLine);
            _toolTip.SetToolTip(this.servicePortPictureBox, hint);
        }

        private void LinkFixStep1Help_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Both fix-step links open the general help guide instead of the connection's help
            // file.
            Help.ShowHelp(this.ParentForm,
                          HelpGuideTopicsHelper.GetHelperGuidePath(),
                          HelpGuideTopicsHelper.GetHelpMeSetThisUp());
        }

        private void LinkFixStep2Help_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(this.ParentForm,
                          HelpGuideTopicsHelper.GetHelperGuidePath(),
                          HelpGuideTopicsHelper.GetHelpMeWithFirewallSettings());
        }

        private bool CheckCanPerformTestConnection()
        {
            // The parse succeeds because this runs only after ValidateFields returns true.
            var servicePort = int.Parse(textServicePort.Text);
            // A restart prompt is needed when the service port differs, the host differs ignoring
            // case, or the trimmed URL differs ignoring case from a non-null stored URL; stored
            // 6132 and typed 6200 trigger it, while a change to the communication port alone does
            // not.
            var checkProxyConRestart = _editConnection.ServicesPort != servicePort ||
                !_editConnection.Host.Equals(textAddressOrHostname.Text, StringComparison.InvariantCultureIgnoreCase) ||
                (_editConnection.WebConnectionBaseUrl != null && !internetSessionUrlTest.InternetSessionUrl.Trim().Equals(_editConnection.WebConnectionBaseUrl.Trim(), StringComparison.InvariantCultureIgnoreCase));
            // Host and port are written before the prompt, so the test uses them and they stay
            // even if the user cancels; a later click then compares against these new values.
            _editConnection.Host = textAddressOrHostname.Text;
            _editConnection.ServicesPort = servicePort;

            if (checkProxyConRestart)
            {
                var result = MessageBox.Show(Resources.DWGUICODE_OH0_28, Resources.DWGUICODE_OH0_24,
                                                                                MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                var userAgreed = result == DialogResult.OK;
                // On OK, SaveValues(true) copies all fields and persists them; if it refuses, the
                // test is skipped.
                if (userAgreed && !SaveValues(true))
                {
                    return false;
                }
                return userAgreed;
            }
            else
            {
                return true;
            }
        }

        private bool CheckBaseUrlPortChange()
        {
            string removeSslCertHash;
            // The helper receives this form and the entered URL, and its out value is kept in
            // RemoveSslCertHash for the caller.
            var result = TelneLor.Server.Configuration.ConfigurationWizard.Helper.InternetSessionUrlHelper.CheckBaseUrlPortChange(this, _loger, internetSessionUrlTest.InternetSessionUrl, out removeSslCertHash);
            _loger.DebugFormat("Change port for URL {0} called.", internetSessionUrlTest.InternetSessionUrl);
            RemoveSslCertHash = removeSslCertHash;
            return result;
        }

        private bool CheckBaseUrlShemeChange()
        {
            // Used only by the URL validator, so a false result blocks both Save and Test through
            // validation.
            var result = TelneLor.Server.Configuration.ConfigurationWizard.Helper.InternetSessionUrlHelper.CheckBaseUrlShemeChange(_loger, internetSessionUrlTest.InternetSessionUrl);
            return result;
        }
    }
}
