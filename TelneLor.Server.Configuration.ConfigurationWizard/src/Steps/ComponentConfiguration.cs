/*
 * A wizard card that shows one server component's state (turned off, running locally, or connected
 * to another network machine) together with its address, ports and URLs, and offers buttons to
 * turn it on or off, connect it or edit its details. Setting State or one of the flag properties
 * stores the value and calls UpdateCotrolState, which rebuilds the visible panel, status image,
 * colours, button texts and enabled flags from all the stored fields together. The card leaves the
 * real work to its host: clicks raise events, and the connect dialog's test requests are forwarded
 * to the host's TestConnection handler. Address and ports are kept only in label texts, so their
 * getters read the labels back.
 */
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents;
using TelneLor.Server.Configuration.ConfigurationWizard.Helper;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.Configuration.Tools.Services;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    public partial class ComponentConfiguration : UserControl
    {
        #region private fileds

        /// <summary>
        /// Backing field for State; UpdateCotrolState and both hover handlers choose their output
        /// from it.
        /// </summary>
        private RoleState _state;
        /// <summary>
        /// Setting this does not refresh the controls, so for the Disconnected button text to
        /// follow it, it must be set before State or before another refreshing property.
        /// </summary>
        private bool _configuredRemotely;
        //flag to check true TurnOnOffbutton availability
        private bool _turnOnOffButtonEnabled = true;
        /// <summary>
        /// False until the host sets it, so the Connect button and the "or" label start disabled.
        /// </summary>
        private bool _connectButtonEnabled;
        /// <summary>
        /// While false, the end of UpdateCotrolState hides Connect and "or" even in the TurnedOff
        /// state, where they would otherwise be shown.
        /// </summary>
        private bool _connectButtonVisible;
        private bool _communicationPortVisible;
        private bool _description2Visible = true;
        /// <summary>
        /// False at construction, so UpdateUrlsVisibility in the constructor hides the internet
        /// session URL row until the host opts in.
        /// </summary>
        private bool _urlsVisibile;
        /// <summary>
        /// Null until set, and UpdateCotrolState copies it into labelDescription1 on every refresh,
        /// replacing the resource text InitializeResources assigned.
        /// </summary>
        private string _description1Text;
        /// <summary>
        /// Used only by the four info-icon handlers; the button and help-icon tooltips go through
        /// the designer's toolTipButton instead.
        /// </summary>
        private ToolTip _toolTip;

        #endregion private fileds

        #region events

        /// <summary>
        /// Raised after the connect dialog returns OK and the new address, port, password and
        /// Connected state have been applied.
        /// </summary>
        public event Action SaveSettings;

        public event Action UpdateNow;

        /// <summary>
        /// Receives host, port and pairing password from the connect dialog and returns the result
        /// the dialog shows.
        /// </summary>
        public event Func<string, int, string, ConnectionResult> TestConnection;

        /// <summary>
        /// Raised by Edit details only when the component is not configured remotely; remote setups
        /// reopen the connect dialog instead.
        /// </summary>
        public event EventHandler EditDetails;

        /// <summary>
        /// The card does not change its own State on this click; the host is expected to act and
        /// then set State.
        /// </summary>
        public event EventHandler TurnOnOffClicked;

        #endregion events

        #region public properties

        public RoleState State
        {
            get { return _state; }
            // Every assignment triggers a full refresh, even when the value is unchanged.
            set
            {
                _state = value;
                UpdateCotrolState();
            }
        }

        /// <summary>
        /// Unlike the other flags, this setter does not refresh the controls.
        /// </summary>
        public bool ConfiguredRemotely
        {
            get { return _configuredRemotely; }
            set
            {
                _configuredRemotely = value;
            }
        }

        /// <summary>
        /// This and the following flag setters each store the value and redo the whole
        /// UpdateCotrolState pass, not only the control they name.
        /// </summary>
        public bool TurnOnOffButtonEnabled
        {
            get { return _turnOnOffButtonEnabled; }
            set
            {
                _turnOnOffButtonEnabled = value;
                UpdateCotrolState();
            }
        }

        public bool ConnectButtonEnabled
        {
            get { return _connectButtonEnabled; }
            set
            {
                _connectButtonEnabled = value;
                UpdateCotrolState();
            }
        }

        public bool ConnectButtonVisible
        {
            get { return _connectButtonVisible; }
            set
            {
                _connectButtonVisible = value;
                UpdateCotrolState();
            }
        }

        public bool CommunicationPortVisible
        {
            get { return _communicationPortVisible; }
            set
            {
                _communicationPortVisible = value;
                UpdateCotrolState();
            }
        }

        public bool Description2Visible
        {
            get { return _description2Visible; }
            set
            {
                _description2Visible = value;
                UpdateCotrolState();
            }
        }

        /// <summary>
        /// Refreshes only the URL row through UpdateUrlsVisibility, not the rest of the card.
        /// </summary>
        public bool UrlsVisible
        {
            get { return _urlsVisibile; }
            set
            {
                _urlsVisibile = value;
                UpdateUrlsVisibility();
            }
        }

        public string Description1Text
        {
            get { return _description1Text; }
            set
            {
                _description1Text = value;
                UpdateCotrolState();
            }
        }

        public Image Icon { get => icon.Image; set => icon.Image = value; }
        public string Title { get => labelTitle.Text; set => labelTitle.Text = value; }
        public string IpOrHostname { get => labelIPAddress.Text; set => labelIPAddress.Text = value; }
        /// <summary>
        /// The getter parses the label, so the designer placeholder "0000" reads as 0 and any
        /// non-numeric text throws FormatException; setting 8080 writes "8080".
        /// </summary>
        public int ServicePort { get => int.Parse(labelServicePort.Text); set => labelServicePort.Text = value.ToString(); }
        /// <summary>
        /// Same label round trip as ServicePort, on the communication port label.
        /// </summary>
        public int CommunicationPort { get => int.Parse(labelCommunicationPort.Text); set => labelCommunicationPort.Text = value.ToString(); }
        public string InternetSessionUrl { get => labelInternetSessionUrl.Text; set => labelInternetSessionUrl.Text = value; }
        /// <summary>
        /// Held only in memory from the connect dialog and never shown on a label.
        /// </summary>
        public string PairingPassword { get; set; }
        public string ConnectionDetailsHeaderInfo { get; set; }
        public string ConnectionDetailsFormTitle { get; set; }
        /// <summary>
        /// InfoHelpLink and HelpTopicLink are passed unchanged to Help.ShowHelp when the help icon
        /// is clicked.
        /// </summary>
        public string InfoHelpLink { get; set; }
        public string HelpTopicLink { get; set; }
        #endregion public properties

        #region constructor

        public ComponentConfiguration()
        {
            // The order matters: controls must exist before styling, resource texts then replace
            // designer texts, and UpdateCotrolState runs last so it can override the button text
            // and labelDescription1 for the current state.
            InitializeComponent();
            InitializeControls();
            InitializeResources();
            UpdateCotrolState();
            UpdateUrlsVisibility();

            _toolTip = new ToolTip();
            // Info tooltips appear 100 ms after the pointer arrives and stay for 5000 ms.
            _toolTip.AutoPopDelay = 5000;
            _toolTip.InitialDelay = 100;
            _toolTip.ReshowDelay = 100;
            _toolTip.UseAnimation = false;
            _toolTip.UseFading = false;

            // Specify that the form display is rectangular with rounded corners.
            try
            {
                // The rounded region uses 6 by 6 corner ellipses and the size at this moment; it
                // is not recomputed if the control is resized later.
                this.Region = System.Drawing.Region.FromHrgn(
                    CreateRoundRectRgn(0, 0, this.Width, this.Height, 6, 6));
            }
            catch (DllNotFoundException)
            {
                // Gdi32 exists on Windows only; elsewhere the card keeps its square corners.
            }
        }

        /// <summary>
        /// Returns a GDI region handle that Region.FromHrgn turns into a managed Region.
        /// </summary>
        [DllImport("Gdi32.dll")]
        private static extern IntPtr CreateRoundRectRgn(
          int upperLeftX,
          int upperLeftY,
          int lowerRightX,
          int lowerRightY,
          int ellipseHeight,
          int ellipseWidth);
        #endregion constructor

        #region private methods

        private void InitializeControls()
        {
            // The chained assignments give all three buttons the same flat, borderless grey look,
            // matching the grey of the status strip and painted border.
            buttonTurnOnOff.UseOsThemes =
                buttonConnect.UseOsThemes =
                    buttonEdit.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;

            buttonTurnOnOff.ButtonStyle =
                buttonConnect.ButtonStyle =
                    buttonEdit.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Borderless;

            buttonTurnOnOff.BackColor =
                buttonConnect.BackColor =
                    buttonEdit.BackColor = Color.FromArgb(0xDD, 0xDD, 0xDD);

            // The border colour is semi-transparent because its alpha component is 0xB8.
            buttonTurnOnOff.Appearance.BorderColor =
                buttonConnect.Appearance.BorderColor =
                    buttonEdit.Appearance.BorderColor = Color.FromArgb(0xB8, 0xB8, 0xB8, 0xB8);
        }

        private void InitializeResources()
        {
            iconInfo.Image = Resources.help_icon17x17;
            ipAdressInfoPictureBox.Image = Resources.info_icon12x12;
            servicePortPictureBox.Image = Resources.info_icon12x12;
            communicationPortPictureBox.Image = Resources.info_icon12x12;
            internetSesUrlPictureBox.Image = Resources.info_icon12x12;

            // These replace the design-time texts with resource strings; the turn on/off button
            // text is overwritten again by UpdateCotrolState according to State.
            labelHeader.Text = Resources.DWGUICODE_YO0_7;
            buttonTurnOnOff.Text = Resources.DWGUICODE_YO0_8;
            buttonConnect.Text = Resources.DWGUICODE_YO0_9;
            buttonEdit.Text = Resources.DWGUICODE_YO0_10;
            labelCommunicationDesc.Text = Resources.DWGUICODE_YO0_13;
            labelConnectedStatus.Text = Resources.DWGUICODE_YO0_14;
            labelDescription1.Text = Resources.DWGUICODE_YO0_16;
            labelDescription2.Text = Resources.DWGUICODE_YO0_17;
            labelIPAddrDesc.Text = Resources.DWGUICODE_YO0_18;
            labelOff.Text = Resources.DWGUICODE_YO0_19;
            labelOr.Text = Resources.DWGUICODE_YO0_20;
            labelServiceDesc.Text = Resources.DWGUICODE_YO0_21;
            labelInternetSessionDesc.Text = Resources.DWGUICODE_PH0_13;
            labelAgentDownloadDesc.Text = Resources.DWGUICODE_PH0_14;
            labelEditDetails.Text = Resources.DWGUICODE_YO0_39;
        }

        private void UpdateCotrolState()
        {
            // Any state other than TurnedOff shows the details panel; only TurnedOff shows the off
            // panel, the "or" label and Connect.
            panelConnected.Visible = _state != RoleState.TurnedOff;
            panelDisconnected.Visible = labelOr.Visible = buttonConnect.Visible = _state == RoleState.TurnedOff;

            // Green marks Connected and TurnedOn, orange the URL-check-skipped variants, red the
            // Disconnected ones; the skipped variants also colour the session URL orange and show
            // labelEditDetails at a state-specific height.
            switch (_state)
            {
                case RoleState.TurnedOn:
                    pictureStatus.Image = Resources.Connected;
                    pictureStatus.BackColor = labelConnectedStatus.ForeColor = Color.FromArgb(0x77, 0xBB, 0x32);
                    labelInternetSessionUrl.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
                    buttonTurnOnOff.Text = Resources.DWGUICODE_YO0_11;
                    labelConnectedStatus.Text = Resources.DWGUICODE_YO0_14;
                    labelEditDetails.Visible = false;
                    break;
                case RoleState.TurnedOnUrlCheckSkipped:
                    pictureStatus.Image = Resources.UrlCheckFailed;
                    pictureStatus.BackColor = labelConnectedStatus.ForeColor = Color.FromArgb(0xF9, 0x98, 0x1D);
                    labelInternetSessionUrl.ForeColor = Color.FromArgb(0xF9, 0x98, 0x1D);
                    buttonTurnOnOff.Text = Resources.DWGUICODE_YO0_11;
                    labelConnectedStatus.Text = Resources.DWGUICODE_YO0_36;
                    labelEditDetails.Location = new Point(0, 47);
                    labelEditDetails.Visible = true;
                    break;

                case RoleState.Connected:
                    pictureStatus.Image = Resources.Connected;
                    pictureStatus.BackColor = labelConnectedStatus.ForeColor = Color.FromArgb(0x77, 0xBB, 0x32);
                    labelInternetSessionUrl.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
                    buttonTurnOnOff.Text = Resources.DWGUICODE_YO0_12;
                    labelConnectedStatus.Text = Resources.DWGUICODE_YO0_15;
                    labelEditDetails.Visible = false;
                    break;
                case RoleState.ConnectedUrlCheckSkipped:
                    pictureStatus.Image = Resources.UrlCheckFailed;
                    pictureStatus.BackColor = labelConnectedStatus.ForeColor = Color.FromArgb(0xF9, 0x98, 0x1D);
                    labelInternetSessionUrl.ForeColor = Color.FromArgb(0xF9, 0x98, 0x1D);
                    buttonTurnOnOff.Text = Resources.DWGUICODE_YO0_12;
                    labelConnectedStatus.Text = Resources.DWGUICODE_YO0_38;
                    labelEditDetails.Location = new Point(0, 41);
                    labelEditDetails.Visible = true;
                    break;
                case RoleState.Disconnected:
                    pictureStatus.Image = Resources.FailedConnect;
                    pictureStatus.BackColor = labelConnectedStatus.ForeColor = Color.FromArgb(0xDC, 0x00, 0x00);
                    labelInternetSessionUrl.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
                    // A disconnected component takes the Connected button text when configured
                    // remotely and the TurnedOn text otherwise.
                    buttonTurnOnOff.Text = ConfiguredRemotely ? Resources.DWGUICODE_YO0_12 : Resources.DWGUICODE_YO0_11;
                    labelConnectedStatus.Text = Resources.DWGUICODE_YO0_32;
                    labelEditDetails.Visible = false;
                    break;
                case RoleState.DisconnectedUrlCheckSkipped:
                    pictureStatus.Image = Resources.FailedConnect;
                    pictureStatus.BackColor = labelConnectedStatus.ForeColor = Color.FromArgb(0xDC, 0x00, 0x00);
                    labelInternetSessionUrl.ForeColor = Color.FromArgb(0xF9, 0x98, 0x1D);
                    buttonTurnOnOff.Text = ConfiguredRemotely ? Resources.DWGUICODE_YO0_12 : Resources.DWGUICODE_YO0_11;
                    labelConnectedStatus.Text = Resources.DWGUICODE_YO0_32;
                    labelEditDetails.Location = new Point(0, 47);
                    labelEditDetails.Visible = true;
                    break;
                // TurnedOff and any other value reset to the grey image and turn-on text, leaving
                // labelConnectedStatus's text and colour as they were.
                default:
                    pictureStatus.Image = Resources.Disconnected;
                    pictureStatus.BackColor = Color.FromArgb(0xDD, 0xDD, 0xDD);
                    labelInternetSessionUrl.ForeColor = Color.FromKnownColor(KnownColor.ControlText);
                    buttonTurnOnOff.Text = Resources.DWGUICODE_YO0_8;
                    labelEditDetails.Visible = false;
                    break;
            }

            // These flag-driven steps run after the switch so that they apply in every state.
            labelCommunicationDesc.Visible = labelCommunicationPort.Visible = _communicationPortVisible;
            buttonTurnOnOff.Enabled = _turnOnOffButtonEnabled;
            buttonConnect.Enabled = labelOr.Enabled = _connectButtonEnabled;

            labelDescription1.Text = _description1Text;
            labelDescription2.Visible = _description2Visible;

            // Runs last to override the TurnedOff visibility set above; when the flag is true,
            // nothing here changes.
            if (!_connectButtonVisible)
            {
                buttonConnect.Visible = labelOr.Visible = false;
            }
        }

        /// <summary>
        /// Touches only the internet session row; the agent download row keeps the hidden state the
        /// designer gives it.
        /// </summary>
        public void UpdateUrlsVisibility()
        {
            labelInternetSessionDesc.Visible = _urlsVisibile;
            labelInternetSessionUrl.Visible = _urlsVisibile;
            internetSesUrlPictureBox.Visible = _urlsVisibile;
        }

        /// <summary>
        /// Returns true only for OK; Cancel or closing the box gives false. Nothing in this class
        /// calls it.
        /// </summary>
        public bool ConfirmTurnOff()
        {
            var result = MessageBox.Show(
            Resources.DWGUICODE_PH0_24,
            Resources.DWGUICODE_PH0_23,
            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

            return result == DialogResult.OK;
        }

        #endregion private methods

        #region event handlers

        private void ComponentConfiguration_Paint(object sender, PaintEventArgs e)
        {
            // The border is 4 pixels on the left and top and 5 on the right and bottom, painted
            // inside the client rectangle on each Paint.
            ControlPaint.DrawBorder(
                e.Graphics, this.ClientRectangle,
                Color.FromArgb(0xDD, 0xDD, 0xDD), 4, ButtonBorderStyle.Solid,
                Color.FromArgb(0xDD, 0xDD, 0xDD), 4, ButtonBorderStyle.Solid,
                Color.FromArgb(0xDD, 0xDD, 0xDD), 5, ButtonBorderStyle.Solid,
                Color.FromArgb(0xDD, 0xDD, 0xDD), 5, ButtonBorderStyle.Solid);
        }

        #region events from buttons from panel Connected

        private void ButtonConnect_Click(object sender, EventArgs e)
        {
            // ServicePort is parsed from its label here, outside the try below, so the dialog
            // always opens with the current service port.
            ConnectionDetailsForm connectionDetailsForm = new ConnectionDetailsForm
            {
                FormTitle = ConnectionDetailsFormTitle,
                HeaderInfo = ConnectionDetailsHeaderInfo,                
                ConnectionPort = ServicePort,
                HelpFilePath = HelpGuideTopicsHelper.GetHelperGuidePath(),
                HelpTopicIndex = HelpGuideTopicsHelper.GetComponentPairingTopic()
            };

            // Only a remote setup pre-fills the address, so a first connection starts with an
            // empty address field.
            if (_configuredRemotely)
            {
                connectionDetailsForm.ConnectionAddress = IpOrHostname;
                connectionDetailsForm.ConnectionPort = ServicePort;
            }

            connectionDetailsForm.TestConnection += ConnectionForm_TestConnection;
            // On OK the values are applied in order and State is set before SaveSettings, so the
            // card already shows Connected when the handlers run.
            if (connectionDetailsForm.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    IpOrHostname = connectionDetailsForm.ConnectionAddress;
                    ServicePort = connectionDetailsForm.ConnectionPort;
                    PairingPassword = connectionDetailsForm.PairingPassword;
                    State = RoleState.Connected;
                    SaveSettings?.Invoke();
                }
                catch (Exception ex)
                {
                    // Assignments made before a failure, including one thrown by a SaveSettings
                    // handler, stay applied; the error box only reports the message.
                    MessageBox.Show(string.Format(Resources.DWGUICODE_YO0_31, ex.Message),
                        Resources.DWGUICODE_YO0_29, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private ConnectionResult ConnectionForm_TestConnection(string host, int port, string password)
        {
            if (TestConnection != null)
            {
                // With several subscribers, the delegate call returns the last handler's result.
                return TestConnection(host, port, password);
            }

            // Without a host handler every test reports ConnectionResult.None.
            return ConnectionResult.None;
        }

        private void ButtonEdit_Click(object sender, EventArgs e)
        {
            if (_configuredRemotely)
            {
                // A remote setup is edited by rerunning the connect dialog, prefilled with the
                // current address and port.
                ButtonConnect_Click(sender, e);
            }
            else
            {
                EditDetails?.Invoke(sender, e);
            }
        }

        #endregion events from buttons from panel Connected

        private void ButtonTurnOnOff_Click(object sender, EventArgs e)
        {
            TurnOnOffClicked?.Invoke(sender, e);
        }

        private void IconInfoClick(object sender, EventArgs e)
        {
            // The parent form owns the help window, with InfoHelpLink as the help source and
            // HelpTopicLink as the topic.
            Help.ShowHelp(this.ParentForm, InfoHelpLink, HelpTopicLink);
        }

        private void IconInfoMouseEnter(object sender, EventArgs e)
        {            
            // The text is assigned when the pointer enters, just before the tooltip is due to show
            // it.
            toolTipButton.SetToolTip(iconInfo, Resources.DWGUICODE_PH0_19);
        }
        #endregion event handlers

        //Mouse hover events
        #region events

        #region button events

        private void ButtonTurnOnOffMouseHover(object sender, EventArgs e)
        {
            // Connected and Disconnected share one tooltip; the URL-check-skipped states and any
            // other value return without a change and keep whatever tooltip was set before.
            switch (State)
            {
                case RoleState.Connected:
                case RoleState.Disconnected:
                    {
                        toolTipButton.SetToolTip(buttonTurnOnOff, Resources.DWGUICODE_PH0_18);
                        break;
                    }
                case RoleState.TurnedOff:
                    {
                        toolTipButton.SetToolTip(buttonTurnOnOff, Resources.DWGUICODE_PH0_15);
                        break;
                    }
                case RoleState.TurnedOn:
                    {
                        toolTipButton.SetToolTip(buttonTurnOnOff, Resources.DWGUICODE_PH0_16);
                        break;
                    }
                default: return;
            }
        }

        private void ButtonConnectMouseHover(object sender, EventArgs e)
        {
            // Show displays the tip at once instead of registering it, and only in TurnedOff and
            // Disconnected; other states show nothing.
            switch (State)
            {
                case RoleState.TurnedOff:
                case RoleState.Disconnected:
                    {
                        toolTipButton.Show(Resources.DWGUICODE_PH0_17, buttonConnect);
                        break;
                    }
            }
        }

        #endregion button events

        #region picture mouse hover
        private void IpAdressInfoPictureBox_MouseEnter(object sender, EventArgs e)
        {
            // The resource string is a format pattern whose {0} is replaced by a line break,
            // splitting the tip over lines.
            string text = string.Format(Resources.DWGUICODE_RN0_70, Environment.NewLine);
            _toolTip.SetToolTip(ipAdressInfoPictureBox, text);
        }

        private void ServicePortPictureBox_MouseEnter(object sender, EventArgs e)
        {
            string text = string.Format(Resources.DWGUICODE_RN0_71, Environment.NewLine);
            _toolTip.SetToolTip(servicePortPictureBox, text);
        }

        private void CommunicationPortPictureBox_MouseEnter(object sender, EventArgs e)
        {
            string text = string.Format(Resources.DWGUICODE_RN0_72, Environment.NewLine);
            _toolTip.SetToolTip(communicationPortPictureBox, text);
        }

        private void InternetSesUrlPictureBox_MouseEnter(object sender, EventArgs e)
        {
            string text = string.Format(Resources.DWGUICODE_RN0_73, Environment.NewLine);
            _toolTip.SetToolTip(internetSesUrlPictureBox, text);
        }

        /// <summary>
        /// Forwards to the host's UpdateNow handlers and does nothing if none are attached.
        /// </summary>
        private void UpdateSessionLink(object sender, EventArgs e)
        {
            UpdateNow?.Invoke();
        }
        #endregion
        #endregion events

    }
}
