/*
 * Drives the wizard step that shows the central server, internet proxy and mobile gateway side by
 * side, each as a ComponentConfiguration control, and passes the user's actions on to whatever
 * object handles the view's events and callbacks. That handler fills the public properties and
 * raises RefreshView, and UpdateControls then copies those values into the three controls and
 * works out each control's RoleState from the enabled, reachable and remote-configuration flags.
 * Turn on/off, save, test and edit actions go back out through the public events, mostly after a
 * prompt asking to restart locally running components. Control handlers are attached in
 * OnStepEnter and removed in OnStepExit, so those two calls must come in pairs. Progress and error
 * callbacks are set up so that the handler can trigger the progress form, the certificate prompt
 * and error boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.Common.PortForwarding;
using TelneLor.Server.Common.WinControls;
using TelneLor.Server.Configuration.ConfigurationWizard.Helper;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.Interfaces;
using Infragistics.Win.UltraMessageBox;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    /// <summary>
    /// Implements IComponentConfigurationView. The public properties are the shared state: the
    /// handler writes them before a refresh, and the save and edit handlers write them back before
    /// raising the matching save event.
    /// </summary>
    public class ComponentConfigurationStep : BaseStep, IComponentConfigurationView
    {
        /// <summary>
        /// Kept alongside the logger given to the base class because the edit models, the
        /// certificate prompt and the step enter and exit messages all log through this field.
        /// </summary>
        private ISWLogger _logger;
        /// <summary>
        /// The progress dialog currently in use. InitializeControls creates one and
        /// OpenProgressBarForm replaces it each time the bar is shown, so ReportProgress and
        /// CloseProgressBarForm always act on the latest instance.
        /// </summary>
        private ProgressBarForm _progressBarForm;

        #region Constructor

        public ComponentConfigurationStep(ISWLogger logger)
            : base(logger)
        {
            // Must run first, because InitializeResources writes text into the controls this call
            // creates.
            InitializeComponent();

            InitializeResources();

            _logger = logger;

            // The callbacks set here are what the handler uses to reach the UI. The ones that
            // touch controls go through InvokeControlAction instead of changing controls directly.
            RefreshView = () => this.InvokeControlAction(UpdateControls);

            ShowProgressBar = limitless => this.InvokeControlAction(() =>
            {
                OpenProgressBarForm(limitless);
            });

            HideProgressBar = () => this.InvokeControlAction(CloseProgressBarForm);

            // Hands the handler a way to ask the user about a certificate for a port, returning
            // both the replace choice and the do-not-ask-again choice.
            NotifyAboutUnknownCerificate = NotifyAboutUnknownCerificateAction;

            // Returns true when nothing is running locally, or when the user does not cancel the
            // restart prompt.
            AskToRestart = AskToRestartAction;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Replaces the designer's placeholder titles and descriptions. The designer sets the same
        /// "Central Server" title on all three controls, so the titles only become distinct here.
        /// </summary>
        private void InitializeResources()
        {
            HeaderText = Resources.DWGUICODE_YO0_5;
            labelDescription.Text = Resources.DWGUICODE_YO0_23;

            controlServerConfig.Title = Resources.DWGUICODE_RN0_5;
            controlServerConfig.Description1Text = Resources.DWGUICODE_PH0_53;
            controlProxyConfig.Title = Resources.DWGUICODE_RN0_6;
            controlProxyConfig.Description1Text = Resources.DWGUICODE_YO0_16;
            controlProxyConfig.ConnectionDetailsHeaderInfo = Resources.DWGUICODE_PH0_21;
            controlProxyConfig.ConnectionDetailsFormTitle = Resources.DWGUICODE_PZ0_6;
            controlGatewayConfig.Title = Resources.DWGUICODE_RN0_7;
            controlGatewayConfig.Description1Text = Resources.DWGUICODE_PH0_54;
            controlGatewayConfig.ConnectionDetailsHeaderInfo = Resources.DWGUICODE_PH0_22;
            controlGatewayConfig.ConnectionDetailsFormTitle = Resources.DWGUICODE_PZ0_8;
        }

        /// <summary>
        /// Called from OnStepEnter rather than the constructor, so every entry into the step
        /// attaches these handlers again. OnStepExit removes the same set, and entering twice
        /// without an exit would attach each handler twice.
        /// </summary>
        private void InitializeControls()
        {
            controlServerConfig.Description2Visible = false;
            controlServerConfig.Icon = Resources.cs;
            controlProxyConfig.Icon = Resources.InternatProxyIcon_32x32;
            controlGatewayConfig.Icon = Resources.mg;

            // All three controls share one help guide path and differ only in their topic.
            controlServerConfig.InfoHelpLink = HelpGuideTopicsHelper.GetHelperGuidePath();
            controlServerConfig.HelpTopicLink = HelpGuideTopicsHelper.GetCentralServerHelpTopic();
            controlProxyConfig.InfoHelpLink = HelpGuideTopicsHelper.GetHelperGuidePath();
            controlProxyConfig.HelpTopicLink = HelpGuideTopicsHelper.GetInternetProxyHelpTopic();
            controlGatewayConfig.InfoHelpLink = HelpGuideTopicsHelper.GetHelperGuidePath();
            controlGatewayConfig.HelpTopicLink = HelpGuideTopicsHelper.GetMobileGatewayHelpTopic();

            controlServerConfig.TurnOnOffClicked += ControlServerConfig_TurnOnOffClicked;
            controlServerConfig.SaveSettings += ControlServerConfig_SaveSettings;
            controlServerConfig.UpdateNow += ControlComponentConfig_UpdateNow;

            controlProxyConfig.SaveSettings += ControlProxyConfig_SaveSettings;
            controlProxyConfig.TestConnection += ControlProxyConfig_TestConnection;
            controlProxyConfig.TurnOnOffClicked += ControlProxyConfig_TurnOnOffClicked;
            controlProxyConfig.UpdateNow += ControlComponentConfig_UpdateNow;
            
            controlGatewayConfig.SaveSettings += ControlGatewayConfig_SaveSettings;
            controlGatewayConfig.TestConnection += ControlGatewayConfig_TestConnection;
            controlGatewayConfig.TurnOnOffClicked += ControlGatewayConfig_TurnOnOffClicked;
            controlGatewayConfig.UpdateNow += ControlComponentConfig_UpdateNow;

            controlServerConfig.EditDetails += ControlServerConfig_EditDetails;
            controlProxyConfig.EditDetails += ControlProxyConfig_EditDetails;
            controlGatewayConfig.EditDetails += ControlGatewayConfig_EditDetails;

            // Creates a progress form before any ShowProgressBar call, so ReportProgress and the
            // Cancel wiring have a target from the start.
            _progressBarForm = new ProgressBarForm();
            _progressBarForm.Cancel += CancelAction;

            // Progress is pushed through this step's Invoke only when the progress form reports
            // InvokeRequired. A call made on the form's own thread leaves the bar unchanged.
            ReportProgress = i =>
            {
                if (_progressBarForm.InvokeRequired)
                {
                    this.Invoke(new Action<int>(_progressBarForm.SetProgress), i);
                }
            };
            ReportException = OnExceptionOccured;

            // Reuses the normal error path with a fixed resource message instead of a real
            // exception.
            DisplayIPv6Error = () => OnExceptionOccured(new Exception(Resources.DWGUICODE_YO0_47));
        }

        #endregion

        #region Actions

        /// <summary>
        /// Asks the handler to refresh the properties first, then pushes them into all three
        /// controls. The central server shows its MRC listening port as its communication port and
        /// never offers Connect. Connect on the proxy and gateway is enabled only while the central
        /// server is reachable.
        /// </summary>
        private void UpdateControls()
        {
            // With no subscriber, the controls are filled from whatever the properties already
            // hold.
            if (GetComponentsState != null)
            {
                GetComponentsState();
            }

            // Setup the server state
            controlServerConfig.ConnectButtonVisible = false;
            controlServerConfig.CommunicationPortVisible = true;
            controlServerConfig.ConfiguredRemotely = false;
            controlServerConfig.IpOrHostname = CentalServerHost;
            controlServerConfig.ServicePort = CentalServerPort;
            controlServerConfig.CommunicationPort = MrcListeningPort;
            RefreshServerConfigControlState();

            // Setup the proxy state
            controlProxyConfig.UrlsVisible = true;
            controlProxyConfig.CommunicationPortVisible = true;
            controlProxyConfig.ConnectButtonVisible = true;
            controlProxyConfig.ConnectButtonEnabled = IsCentralServerReachable;
            controlProxyConfig.ConfiguredRemotely = IsInternetProxyRemotelyConfigured;
            controlProxyConfig.CommunicationPort = CommunicationPort;
            controlProxyConfig.InternetSessionUrl = WebConnectionBaseUrl;
            RefreshProxyConfigControlState();

            // Setup the gateway state
            controlGatewayConfig.CommunicationPortVisible = true;
            controlGatewayConfig.ConnectButtonVisible = true;
            controlGatewayConfig.ConnectButtonEnabled = IsCentralServerReachable;
            controlGatewayConfig.CommunicationPort = MobileGatewayCommunicationPort;
            controlGatewayConfig.ConfiguredRemotely = IsMobileGatewayRemotelyConfigured;
            RefreshGatewayConfigControlState();

            // A proxy that is not remotely configured is shown at the central server's address.
            // For example, with the flag false and the central server at host H on port P, the
            // proxy control shows H and P, not InternetProxyHost and InternetProxyPort.
            if (IsInternetProxyRemotelyConfigured)
            {
                controlProxyConfig.IpOrHostname = InternetProxyHost;
                controlProxyConfig.ServicePort = InternetProxyPort;
            }
            else
            {
                controlProxyConfig.IpOrHostname = CentalServerHost;
                controlProxyConfig.ServicePort = CentalServerPort;
            }

            // The gateway host falls back to the central server address in the same way as the
            // proxy.
            if (IsMobileGatewayRemotelyConfigured)
            {
                controlGatewayConfig.IpOrHostname = MobileGatewayHost;
                controlGatewayConfig.ServicePort = MobileGatewayPort;
            }
            else
            {
                controlGatewayConfig.IpOrHostname = CentalServerHost;
                controlGatewayConfig.ServicePort = CentalServerPort;
            }
        }

        /// <summary>
        /// Shows the certificate decision dialog on the thread of the first open application form,
        /// which also owns the dialog. Only Yes counts as agreeing to replace the certificate, so
        /// closing the dialog any other way reports false.
        /// </summary>
        private UnknownCertificateUsageState NotifyAboutUnknownCerificateAction(int portNumber, System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
        {
            ProceedBindCertificateForm form = null;
            DialogResult dialogResult = DialogResult.None;

            // The first entry in Application.OpenForms is taken as the owner, so at least one form
            // must be open when the handler calls this.
            var parentForm = Application.OpenForms[0];
            if (parentForm.InvokeRequired)
            {
                // Control.Invoke is synchronous, so form and dialogResult are already set by the
                // lambda when the code below reads them.
                parentForm.Invoke((Action) (() =>
                {
                    form = new ProceedBindCertificateForm(portNumber, cert);
                    form.IsCancelVisible = false;
                    form.IsDoNotShowMeAgainVisible = true;
                    dialogResult = form.ShowDialog(parentForm);
                }));
            }
            else
            {
                form = new ProceedBindCertificateForm(portNumber, cert);
                form.IsCancelVisible = false;
                form.IsDoNotShowMeAgainVisible = true;
                dialogResult = form.ShowDialog(parentForm);
            }

            _logger.DebugFormat("Replace cerificate, user decision is [{0}]", dialogResult == DialogResult.Yes);
            // The checkbox is read after the dialog closes. The form object stays usable because
            // it is never disposed here.
            _logger.DebugFormat("Do not ask again user decision is [{0}]", form.IsDoNotShowMeAgainChecked);
            return new UnknownCertificateUsageState(form.IsDoNotShowMeAgainChecked, dialogResult == DialogResult.Yes);
        }

        /// <summary>
        /// Shared by all three controls. It raises UpdateNow and then refreshes every control,
        /// whether or not anything handled the event.
        /// </summary>
        private void ControlComponentConfig_UpdateNow() 
        {
            if (UpdateNow != null)
            {
                UpdateNow();
            }

            UpdateControls();
        }

        private void ControlServerConfig_SaveSettings()
        {
            if (SaveCentralServerSettings != null)
            {
                SaveCentralServerSettings();
            }
        }

        /// <summary>
        /// Reached from the proxy control's own save. Without IPv6 installed, the user's answer
        /// sets the forwarding mode: Yes selects CentralServer, and No, the default button, selects
        /// OTIProxy.
        /// </summary>
        private void ControlProxyConfig_SaveSettings()
        {
            if (!IpV6Helper.IsIpV6Installed(Logger))
            {
                var ipv6SelectionResult = AskForIpv6Install();
                MrcForwardingType = ipv6SelectionResult == DialogResult.Yes ? MrcForwardingType.CentralServer : MrcForwardingType.OTIProxy;
            }

            // Reachability is taken from the control's displayed state, not from a new check. Only
            // a Connected control counts, and only then are its host, port and pairing password
            // copied into the remote proxy settings.
            IsInternetProxyReachable = controlProxyConfig.State == RoleState.Connected;
            if (IsInternetProxyReachable)
            {
                IsInternetProxyRemotelyConfigured = true;
                InternetProxyHost = controlProxyConfig.IpOrHostname;
                InternetProxyPort = controlProxyConfig.ServicePort;
                InternetProxyPairingPassword = controlProxyConfig.PairingPassword;
            }

            if (SaveInternetProxySettings != null)
            {
                // True marks a save that comes from the control itself, while the edit dialog's
                // Save passes false.
                SaveInternetProxySettings(true);
            }
        }

        private void ControlGatewayConfig_SaveSettings()
        {
            // Follows the proxy save rules but has no IPv6 prompt: only a Connected gateway
            // control is recorded as remotely configured, together with its address and pairing
            // password.
            IsMobileGatewayReachable = controlGatewayConfig.State == RoleState.Connected;
            if (IsMobileGatewayReachable)
            {
                IsMobileGatewayRemotelyConfigured = true;
                MobileGatewayHost = controlGatewayConfig.IpOrHostname;
                MobileGatewayPort = controlGatewayConfig.ServicePort;
                MobileGatewayPairingPassword = controlGatewayConfig.PairingPassword;
            }

            if (SaveMobileGatewaySettings != null)
            {
                SaveMobileGatewaySettings(true);
            }
        }

        /// <summary>
        /// Returns Fail when no handler is attached, so the control reports a failed test instead
        /// of throwing.
        /// </summary>
        private ConnectionResult ControlProxyConfig_TestConnection(string host, int port, string pairingPassword)
        {
            if (TestInternetProxyConnection != null)
            {
                return TestInternetProxyConnection(host, port, pairingPassword);
            }

            return ConnectionResult.Fail;
        }

        /// <summary>
        /// Same fallback as the proxy test: no subscriber gives ConnectionResult.Fail.
        /// </summary>
        private ConnectionResult ControlGatewayConfig_TestConnection(string host, int port, string pairingPassword)
        {
            if (TestMobileGatewayConnection != null)
            {
                return TestMobileGatewayConnection(host, port, pairingPassword);
            }

            return ConnectionResult.Fail;
        }

        /// <summary>
        /// Opens the connection editor for the gateway, starting from the host and port shown in
        /// the control. The editor has a test button but no internet session panel.
        /// </summary>
        private void ControlGatewayConfig_EditDetails(object sender, EventArgs e)
        {
            MobileGatewayEdit mobileGatewayEdit = new MobileGatewayEdit();
            mobileGatewayEdit.Logger = _logger;
            mobileGatewayEdit.FormName = Resources.DWGUICODE_RN0_46;
            mobileGatewayEdit.LabelText = Resources.DWGUICODE_RN0_47;
            mobileGatewayEdit.InternetSessionPanelShow = false;
            mobileGatewayEdit.TestBtnPanelShow = true;
            mobileGatewayEdit.Host = controlGatewayConfig.IpOrHostname;
            mobileGatewayEdit.ServicesPort = controlGatewayConfig.ServicePort;
            mobileGatewayEdit.CommunicationPort = MobileGatewayCommunicationPort;
            mobileGatewayEdit.HelpFilePath = HelpGuideTopicsHelper.GetHelperGuidePath();
            mobileGatewayEdit.HelpTopicIndex = HelpGuideTopicsHelper.GetMobileGatewayHelpTopic();

            // Runs only after the dialog returns OK. The restart prompt is shown only if some
            // component is both enabled and reachable, and Cancel there stops the save.
            mobileGatewayEdit.Save = () =>
            {
                if (AllowToAskForServiceRestart() && ShowContinueAndRestartServiceMessage(GetLocallyRunningComponents()) == DialogResult.Cancel)
                {
                    return;
                }

                SaveMobileGatewaySettings(false);
            };

            EditConnectionInfo editConnectionInfo = new EditConnectionInfo(mobileGatewayEdit, ParentForm, _logger);
            if (editConnectionInfo.ShowDialog() == DialogResult.OK)
            {
                // The new host and ports go into the properties before Save runs, so they stay
                // there even if the restart prompt is then cancelled.
                MobileGatewayHost = editConnectionInfo.Host;
                MobileGatewayPort = editConnectionInfo.ServicePort;
                MobileGatewayCommunicationPort = editConnectionInfo.CommunicationPort;
                mobileGatewayEdit.Save();
            }
        }
        
        /// <summary>
        /// Opens the connection editor for the proxy, which, unlike the other two, shows the
        /// internet session URL panel and an overridden URL.
        /// </summary>
        private void ControlProxyConfig_EditDetails(object sender, EventArgs e)
        {
            InternetProxyEdit internetProxyEdit = new InternetProxyEdit();
            internetProxyEdit.Logger = _logger;
            internetProxyEdit.FormName = Resources.DWGUICODE_RN0_48;
            internetProxyEdit.LabelText = Resources.DWGUICODE_RN0_49;
            internetProxyEdit.InternetSessionPanelShow = true;
            internetProxyEdit.TestBtnPanelShow = true;
            internetProxyEdit.WebConnectionBaseUrl = WebConnectionBaseUrl;
            internetProxyEdit.OverridenInternetSessionUrl = OverridenInternetProxyUrl;
            internetProxyEdit.Host = controlProxyConfig.IpOrHostname;
            internetProxyEdit.ServicesPort = controlProxyConfig.ServicePort;
            internetProxyEdit.CommunicationPort = CommunicationPort;
            internetProxyEdit.HelpFilePath = HelpGuideTopicsHelper.GetHelperGuidePath();
            internetProxyEdit.HelpTopicIndex = HelpGuideTopicsHelper.GetInternetProxyHelpTopic();

            // Created before the Save lambda because the lambda reads the edited host, ports, URL
            // and certificate hash from this instance when it runs.
            EditConnectionInfo editConnectionInfo = new EditConnectionInfo(internetProxyEdit, ParentForm, _logger);
            internetProxyEdit.Save = () =>
            {
                if (AllowToAskForServiceRestart() && ShowContinueAndRestartServiceMessage(GetLocallyRunningComponents()) == DialogResult.Cancel)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(editConnectionInfo.RemoveSslCertHash))
                {
                    var uri = new Uri(editConnectionInfo.InternetSessionUrl);
                    _logger.DebugFormat("Remove binded certificate [{0}] from port [{1}]", editConnectionInfo.RemoveSslCertHash, uri.Port);
                    var removeBindingResult = CertManagement.RemoveSslBindingByThumbprint(editConnectionInfo.RemoveSslCertHash, uri.Port, _logger);
                    _logger.DebugFormat("Remove binded certificate result is [{0}]", removeBindingResult);
                }

                // Unlike the gateway editor, the proxy properties change only after the restart
                // prompt has passed, so cancelling leaves them untouched.
                InternetProxyHost = editConnectionInfo.Host;
                InternetProxyPort = editConnectionInfo.ServicePort;
                CommunicationPort = editConnectionInfo.CommunicationPort;
                WebConnectionBaseUrl = editConnectionInfo.InternetSessionUrl;

                SaveInternetProxySettings(false);
            };

            if (editConnectionInfo.ShowDialog() == DialogResult.OK)
            {
                internetProxyEdit.Save();
            }
        }

        /// <summary>
        /// Opens the connection editor for the central server, with no test button and no session
        /// URL. Its communication port is the MRC listening port.
        /// </summary>
        private void ControlServerConfig_EditDetails(object sender, EventArgs e)
        {
            CentralServerEdit centralServerEdit = new CentralServerEdit();
            centralServerEdit.Logger = _logger;
            centralServerEdit.FormName = Resources.DWGUICODE_RN0_50;
            centralServerEdit.LabelText = Resources.DWGUICODE_RN0_51;
            centralServerEdit.InternetSessionPanelShow = false;
            centralServerEdit.TestBtnPanelShow = false;
            centralServerEdit.Host = controlServerConfig.IpOrHostname;
            centralServerEdit.ServicesPort = controlServerConfig.ServicePort;
            centralServerEdit.CommunicationPort = MrcListeningPort;
            centralServerEdit.HelpFilePath = HelpGuideTopicsHelper.GetHelperGuidePath();
            centralServerEdit.HelpTopicIndex = HelpGuideTopicsHelper.GetCentralServerHelpTopic();

            centralServerEdit.Save = () =>
            {
                if (AllowToAskForServiceRestart() && ShowContinueAndRestartServiceMessage(GetLocallyRunningComponents()) == DialogResult.Cancel)
                {
                    return;
                }

                SaveCentralServerSettings();
            };

            EditConnectionInfo editConnectionInfo = new EditConnectionInfo(centralServerEdit, ParentForm, _logger);
            if (editConnectionInfo.ShowDialog() == DialogResult.OK)
            {
                // The IPv6 prompt is shown only after OK and before the new values are stored, and
                // it sets MrcForwardingType by the same Yes/No rule as the proxy save.
                if (!IpV6Helper.IsIpV6Installed(Logger))
                {
                    var ipv6SelectionResult = AskForIpv6Install();
                    MrcForwardingType = ipv6SelectionResult == DialogResult.Yes ? MrcForwardingType.CentralServer : MrcForwardingType.OTIProxy;
                }

                CentalServerHost = editConnectionInfo.Host;
                CentalServerPort = editConnectionInfo.ServicePort;
                MrcListeningPort = editConnectionInfo.CommunicationPort;
                centralServerEdit.Save();
            }
        }
      
        /// <summary>
        /// The base enter runs before the controls are wired. The controls themselves are only
        /// filled when RefreshView is called.
        /// </summary>
        public override void OnStepEnter()
        {
            _logger.Info("Enter into ComponentConfiguration Step");

            base.OnStepEnter();

            InitializeControls();
        }

        /// <summary>
        /// Detaches exactly the handlers that InitializeControls attached, then runs the handler's
        /// exit commands before the base exit.
        /// </summary>
        public override void OnStepExit()
        {
            _logger.Info("Exit from ComponentConfiguration Step");
            controlServerConfig.TurnOnOffClicked -= ControlServerConfig_TurnOnOffClicked;
            controlServerConfig.SaveSettings -= ControlServerConfig_SaveSettings;
            controlServerConfig.UpdateNow -= ControlComponentConfig_UpdateNow;

            controlProxyConfig.SaveSettings -= ControlProxyConfig_SaveSettings;
            controlProxyConfig.TestConnection -= ControlProxyConfig_TestConnection;
            controlProxyConfig.TurnOnOffClicked -= ControlProxyConfig_TurnOnOffClicked;
            controlProxyConfig.UpdateNow -= ControlComponentConfig_UpdateNow;

            controlGatewayConfig.SaveSettings -= ControlGatewayConfig_SaveSettings;
            controlGatewayConfig.TestConnection -= ControlGatewayConfig_TestConnection;
            controlGatewayConfig.TurnOnOffClicked -= ControlGatewayConfig_TurnOnOffClicked;
            controlGatewayConfig.UpdateNow -= ControlComponentConfig_UpdateNow;

            controlServerConfig.EditDetails -= ControlServerConfig_EditDetails;
            controlProxyConfig.EditDetails -= ControlProxyConfig_EditDetails;
            controlGatewayConfig.EditDetails -= ControlGatewayConfig_EditDetails;

            ExecuteExitCommands();
            base.OnStepExit();
        }

        /// <summary>
        /// The central server has no Connected state: reachable shows TurnedOn, enabled but
        /// unreachable shows Disconnected, and anything else shows TurnedOff.
        /// </summary>
        private void RefreshServerConfigControlState()
        {
            if (IsCentralServerReachable)
            {
                controlServerConfig.State = RoleState.TurnedOn;
            }
            else if (IsCentralServerEnabled)
            {
                controlServerConfig.State = RoleState.Disconnected; // Is stopped
            }
            else
            {
                controlServerConfig.State = RoleState.TurnedOff;
            }
        }

        /// <summary>
        /// Reachable with a remote configuration gives Connected, and reachable when local gives
        /// TurnedOn. Unreachable but remote or enabled gives Disconnected, and otherwise TurnedOff.
        /// Each state except TurnedOff has a UrlCheckSkipped variant, used when
        /// ProxySessionUrlVerified is false. For example, a reachable, local proxy with an
        /// unverified URL shows TurnedOnUrlCheckSkipped.
        /// </summary>
        private void RefreshProxyConfigControlState()
        {
            if (IsInternetProxyReachable)
            {
                if (IsInternetProxyRemotelyConfigured)
                {
                    controlProxyConfig.State = ProxySessionUrlVerified ? RoleState.Connected : RoleState.ConnectedUrlCheckSkipped;
                }
                else
                {
                    controlProxyConfig.State = ProxySessionUrlVerified ? RoleState.TurnedOn : RoleState.TurnedOnUrlCheckSkipped;
                }
            }
            else
            {
                if ((IsInternetProxyRemotelyConfigured || IsInternetProxyEnabled))
                {
                    controlProxyConfig.State = ProxySessionUrlVerified ? RoleState.Disconnected : RoleState.DisconnectedUrlCheckSkipped;
                }
                else
                {
                    controlProxyConfig.State = RoleState.TurnedOff;
                }
            }
        }

        /// <summary>
        /// Same mapping as the proxy, without the URL-check variants.
        /// </summary>
        private void RefreshGatewayConfigControlState()
        {
            if (IsMobileGatewayReachable)
            {
                controlGatewayConfig.State = IsMobileGatewayRemotelyConfigured ? RoleState.Connected : RoleState.TurnedOn;
            }
            else
            {
                controlGatewayConfig.State = IsMobileGatewayRemotelyConfigured || IsMobileGatewayEnabled ?
                                                RoleState.Disconnected :
                                                RoleState.TurnedOff;
            }
        }

        /// <summary>
        /// The link's name is the text the base step shows for this step's help link.
        /// </summary>
        protected override LinkLabel.Link OnGetNavigationLink()
        {
            return new LinkLabel.Link() {Name = Resources.DWGUICODE_YO0_28};
        }

        protected override void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), HelpGuideTopicsHelper.GetIwouldLikeKnowMoreHelpTopic());
        }

        /// <summary>
        /// Works out the requested state from the control's current state: Connected goes to
        /// Disconnected, TurnedOff goes to TurnedOn, and any other state, Disconnected or the
        /// UrlCheckSkipped variants for example, goes to TurnedOff. Nothing happens without a
        /// subscriber.
        /// </summary>
        private void SwitchTargetRole(string targetTypeName, RoleState currentState)
        {
            if (ExecuteSwitchRoleState != null)
            {
                RoleState targetState = RoleState.TurnedOff;

                if (currentState == RoleState.Connected)
                {
                    targetState = RoleState.Disconnected;
                }
                else if (currentState == RoleState.TurnedOff)
                {
                    targetState = RoleState.TurnedOn;
                }
                else
                {
                    targetState = RoleState.TurnedOff;
                }

                // A single-entry map keyed by the component type name, so each click switches
                // exactly one role.
                ExecuteSwitchRoleState(new Dictionary<string, RoleState>
                {
                    {targetTypeName, targetState}
                });
            }
        }

        /// <summary>
        /// True when at least one component is both enabled and reachable. Otherwise every restart
        /// prompt in this class is skipped.
        /// </summary>
        private bool AllowToAskForServiceRestart()
        {
            var locallyRunningComponents = GetLocallyRunningComponents();
            var result = locallyRunningComponents.Count() > 0;

            return result;
        }

        /// <summary>
        /// A component counts only if it is both enabled and reachable. For example, a server that
        /// is enabled and reachable and a gateway that is enabled but unreachable give a list
        /// holding just the central server type name.
        /// </summary>
        private IList<string> GetLocallyRunningComponents()
        {
            var locallyRunningComponents = new List<string>();
            if (IsCentralServerEnabled && IsCentralServerReachable)
            {
                locallyRunningComponents.Add(CommonConstants.CentralServerTypeName);
            }
            if (IsInternetProxyEnabled && IsInternetProxyReachable)
            {
                locallyRunningComponents.Add(CommonConstants.OtiProxyTypeName);
            }
            if (IsMobileGatewayEnabled && IsMobileGatewayReachable)
            {
                locallyRunningComponents.Add(CommonConstants.MobileGateWayTypeName);
            }
            return locallyRunningComponents;
        }

        /// <summary>
        /// With nothing running locally this returns true without a prompt. Otherwise it returns
        /// false only when the user cancels.
        /// </summary>
        private bool AskToRestartAction()
        {
            return AllowToAskForServiceRestart() ?
                ShowContinueAndRestartServiceMessage(GetLocallyRunningComponents()) != DialogResult.Cancel : true;
        }

        #endregion

        #region Events
        /// <summary>
        /// Reloads state first so the confirmation and error checks below see current flags.
        /// Turning off a running server whose proxy or gateway is remotely configured needs an
        /// extra confirmation before the restart prompt.
        /// </summary>
        private void ControlServerConfig_TurnOnOffClicked(object sender, EventArgs e)
        {
            if (ReloadState != null)
            {
                ReloadState(); // Reload the state in order to display an accurate information on TurnOffConfirmationFrom
            }

            // Stop feature for Proxy and Gateway in case of Central Server stop
            if (controlServerConfig.State == RoleState.TurnedOn)
            {
                if (IsInternetProxyRemotelyConfigured || IsMobileGatewayRemotelyConfigured)
                {
                    if (!controlServerConfig.ConfirmTurnOff())
                    {
                        return;
                    }
                }
            }

            if (AllowToAskForServiceRestart())
            {
                if (ShowContinueAndRestartServiceMessage(GetLocallyRunningComponents()) == DialogResult.Cancel)
                {
                    return;
                }
            }

            // From TurnedOff, the switch is refused while a local proxy or gateway is connected to
            // the central server. The error names the proxy when both are connected.
            if (controlServerConfig.State == RoleState.TurnedOff)
            {
                if (IsLocalProxyConnectedToCentralServer || IsLocalGatewayConnectedToCentralServer)
                {
                    var proxyOrGatewayName = GetDisplayRoleName(IsLocalProxyConnectedToCentralServer ? CommonConstants.OtiProxyTypeName : CommonConstants.MobileGateWayTypeName);
                    var errorDesc = string.Format(Resources.DWGUICODE_PZ0_15, proxyOrGatewayName);
                    var caption = Resources.DWGUICODE_PZ0_17;
                    ShowErrorMessage(caption, errorDesc, null);

                    return;
                }
            }

            SwitchTargetRole(CommonConstants.CentralServerTypeName, controlServerConfig.State);
        }

        /// <summary>
        /// After the switch, the handler's updated flags are checked. Only when the proxy is then
        /// both enabled and reachable is the user asked about the unverified session URL.
        /// </summary>
        private void ControlProxyConfig_TurnOnOffClicked(object sender, EventArgs e)
        {
            if (AllowToAskForServiceRestart())
            {
                if (ShowContinueAndRestartServiceMessage(GetLocallyRunningComponents()) == DialogResult.Cancel)
                {
                    return;
                }
            }

            SwitchTargetRole(CommonConstants.OtiProxyTypeName, controlProxyConfig.State);


            if ((IsInternetProxyEnabled && IsInternetProxyReachable) == false)
            {
                return;
            }

            // Inform user that the web url is not verified
            AskUserToVerifyInternetProxyUrl();
        }

        /// <summary>
        /// OK in the notice opens the proxy's edit dialog, exactly as if its edit link had been
        /// clicked.
        /// </summary>
        private void AskUserToVerifyInternetProxyUrl()
        {
            using (var dlg = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.InternetSessionUrlNotVerifiedDlg())
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                var res = dlg.ShowDialog(this);
                if (res == DialogResult.OK)
                {
                    ControlProxyConfig_EditDetails(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// No extra checks beyond the restart prompt before switching the gateway role.
        /// </summary>
        private void ControlGatewayConfig_TurnOnOffClicked(object sender, EventArgs e)
        {
            if (AllowToAskForServiceRestart())
            {
                if (ShowContinueAndRestartServiceMessage(GetLocallyRunningComponents()) == DialogResult.Cancel)
                {
                    return;
                }
            }

            SwitchTargetRole(CommonConstants.MobileGateWayTypeName, controlGatewayConfig.State);
        }

        /// <summary>
        /// Builds a new progress form for each show and wires its Cancel again. A bounded bar takes
        /// its maximum from ActionsCount, so ActionsCount must be set before
        /// ShowProgressBar(false). ShowDialog blocks the calling thread until the form closes.
        /// </summary>
        private void OpenProgressBarForm(bool limitlessBar)
        {
            _progressBarForm = new ProgressBarForm();
            _progressBarForm.Cancel += CancelAction;
            _progressBarForm.UseLimitlessProgressbar = limitlessBar;
            if (!limitlessBar)
            {
                _progressBarForm.ProgressbarMaximum = ActionsCount;
            }
            _progressBarForm.ShowDialog();
        }

        private void CloseProgressBarForm()
        {
            // Looking the form up in Application.OpenForms makes a hide without a matching show,
            // or a second hide, do nothing.
            var forms = Application.OpenForms.Cast<Form>();
            var formFound = forms.Contains(_progressBarForm);

            if (formFound)
            {
                // Close is marshalled to the thread that owns the form, which is blocked in its
                // ShowDialog.
                _progressBarForm.Invoke(new Action(_progressBarForm.Close));
            }            
        }

        /// <summary>
        /// Connected to each progress form's Cancel event, and it does nothing when the handler has
        /// not set CancelCurrentAction.
        /// </summary>
        private void CancelAction()
        {
            if(CancelCurrentAction != null)
            {
                CancelCurrentAction();
            }
        }

        /// <summary>
        /// GetErrorMessage receives a HelpInfo by reference and can replace it, so the box may
        /// offer a help topic that fits the exception.
        /// </summary>
        private void OnExceptionOccured(Exception ex)
        {
            var helpInfo = new HelpInfo(string.Empty);
            var errDescr = GetErrorMessage(ex, ref helpInfo);

            var caption = Resources.DWGUICODE_PZ0_14;
            ShowErrorMessage(caption, errDescr, helpInfo);
        }

        /// <summary>
        /// Yes/No with No as the default button. Both callers map Yes to CentralServer forwarding
        /// and any other answer to OTIProxy.
        /// </summary>
        private DialogResult AskForIpv6Install()
        {
            HelpInfo helpInfo = new HelpInfo(HelpGuideTopicsHelper.GetHelperGuidePath(), HelpGuideTopicsHelper.GetIpV6HelpTopic());
            return ShowMessage(Resources.DWGUICODE_PZ0_19, Resources.DWGUICODE_PZ0_20, MessageBoxIcon.Question, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2, helpInfo);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised before the controls are filled, so the handler can refresh the properties below.
        /// </summary>
        public event Action GetComponentsState;

        public event Action UpdateNow;

        public event Action SaveCentralServerSettings;

        /// <summary>
        /// The flag is true for saves from the component control and false for saves from the edit
        /// dialog.
        /// </summary>
        public event Action<bool> SaveInternetProxySettings;

        public event Action<bool> SaveMobileGatewaySettings;

        /// <summary>
        /// Receives host, port and pairing password, and its result is passed straight back to the
        /// control.
        /// </summary>
        public event Func<string, int, string, ConnectionResult> TestInternetProxyConnection;

        public event Func<string, int, string, ConnectionResult> TestMobileGatewayConnection;

        /// <summary>
        /// Receives one component type name mapped to the state requested by SwitchTargetRole.
        /// </summary>
        public event Action<IDictionary<string, RoleState>> ExecuteSwitchRoleState;

        #endregion

        #region Properties

        /// <summary>
        /// Run when the user cancels the progress form.
        /// </summary>
        public Action CancelCurrentAction { get; set; }

        /// <summary>
        /// Run by OnStepExit after the control handlers are detached.
        /// </summary>
        public Action ExecuteExitCommands { get; set; }

        /// <summary>
        /// Set in the constructor. The handler calls it after changing the properties.
        /// </summary>
        public Action RefreshView { get; set; }

        public Action<int> ReportProgress { get; set; }

        public Action<Exception> ReportException { get; set; }

        public Action DisplayIPv6Error { get; set; }

        public Action<bool> ShowProgressBar { get; set; }

        public Action HideProgressBar { get; set; }

        /// <summary>
        /// Called at the start of the server's turn on/off handling, before any flag is read.
        /// </summary>
        public Action ReloadState { get; set; }

        public Func<int, System.Security.Cryptography.X509Certificates.X509Certificate2, UnknownCertificateUsageState> NotifyAboutUnknownCerificate { get; set; }

        public Func<bool> AskToRestart { get; set; }

        /// <summary>
        /// Indicates if Central Server is configured on this computer.
        /// </summary>
        public bool IsCentralServerEnabled { get; set; }

        /// <summary>
        /// Indicates if Internet Proxy is configured on this computer.
        /// </summary>
        public bool IsInternetProxyEnabled { get; set; }

        /// <summary>
        /// Indicates if Mobile Gateway is configured on this computer.
        /// </summary>
        public bool IsMobileGatewayEnabled { get; set; }

        /// <summary>
        /// Reachability feeds both the state shown on each control and the list of locally running
        /// components that decides whether the restart prompt appears.
        /// </summary>
        public bool IsCentralServerReachable { get; set; }

        public bool IsInternetProxyReachable { get; set; }

        public bool IsMobileGatewayReachable { get; set; }

        /// <summary>
        /// When false, the control shows the central server's host and port in place of the
        /// component's own.
        /// </summary>
        public bool IsInternetProxyRemotelyConfigured { get; set; }

        public bool IsMobileGatewayRemotelyConfigured { get; set; }

        /// <summary>
        /// While either flag is set, turning the central server on is refused with an error.
        /// </summary>
        public bool IsLocalProxyConnectedToCentralServer { get; set; }

        public bool IsLocalGatewayConnectedToCentralServer { get; set; }

        /// <summary>
        /// Also serves as the address shown for a proxy or gateway that is not remotely configured.
        /// </summary>
        public string CentalServerHost { get; set; }

        public int CentalServerPort { get; set; }

        /// <summary>
        /// The proxy's communication port, shown on the proxy control and edited in its dialog.
        /// </summary>
        public int CommunicationPort { get; set; }

        /// <summary>
        /// Shown as the central server's communication port.
        /// </summary>
        public int MrcListeningPort { get; set; }

        /// <summary>
        /// Set from the IPv6 prompt during proxy saves and central server edits.
        /// </summary>
        public MrcForwardingType MrcForwardingType { get; set; }

        public string InternetProxyHost { get; set; }

        public int InternetProxyPort { get; set; }

        public string InternetProxyPairingPassword { get; set; }

        /// <summary>
        /// Chooses between each proxy state and its UrlCheckSkipped variant.
        /// </summary>
        public bool ProxySessionUrlVerified { get; set; }

        public string MobileGatewayHost { get; set; }

        public int MobileGatewayPort { get; set; }

        public string MobileGatewayPairingPassword { get; set; }

        /// <summary>
        /// Shown as the proxy's internet session URL, and replaced by the edit dialog's URL on
        /// save.
        /// </summary>
        public string WebConnectionBaseUrl { get; set; }

        public int MobileGatewayCommunicationPort { get; set; }

        /// <summary>
        /// Maximum of a bounded progress bar.
        /// </summary>
        public int ActionsCount { get; set; }

        /// <summary>
        /// Given to the proxy edit model as its overridden session URL.
        /// </summary>
        public string OverridenInternetProxyUrl { get; set; }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes the designer container's components before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDescription = new System.Windows.Forms.Label();
            this.controlProxyConfig = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.ComponentConfiguration();
            this.controlGatewayConfig = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.ComponentConfiguration();
            this.controlServerConfig = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.ComponentConfiguration();
            this.roundedInformationPanelWithExclamation1 = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.RoundedInformationPanelWithExclamation();
            this.panelContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.roundedInformationPanelWithExclamation1);
            this.panelContent.Controls.Add(this.controlServerConfig);
            this.panelContent.Controls.Add(this.controlGatewayConfig);
            this.panelContent.Controls.Add(this.controlProxyConfig);
            this.panelContent.Controls.Add(this.labelDescription);
            this.panelContent.Controls.SetChildIndex(this.labelDescription, 0);
            this.panelContent.Controls.SetChildIndex(this.controlProxyConfig, 0);
            this.panelContent.Controls.SetChildIndex(this.controlGatewayConfig, 0);
            this.panelContent.Controls.SetChildIndex(this.controlServerConfig, 0);
            this.panelContent.Controls.SetChildIndex(this.roundedInformationPanelWithExclamation1, 0);
            // 
            // labelDescription
            // 
            this.labelDescription.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelDescription.Location = new System.Drawing.Point(36, 24);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(824, 32);
            this.labelDescription.TabIndex = 1;
            this.labelDescription.Text = "The LAN-side components that are configured to communicate with each other are dis" +
    "played in a matching color.";
            // 
            // controlProxyConfig
            // 
            this.controlProxyConfig.BackColor = System.Drawing.Color.White;
            this.controlProxyConfig.CommunicationPort = 0;
            this.controlProxyConfig.CommunicationPortVisible = false;
            this.controlProxyConfig.ConfiguredRemotely = false;
            this.controlProxyConfig.ConnectButtonEnabled = false;
            this.controlProxyConfig.ConnectButtonVisible = false;
            this.controlProxyConfig.ConnectionDetailsFormTitle = null;
            this.controlProxyConfig.ConnectionDetailsHeaderInfo = null;
            this.controlProxyConfig.Description1Text = null;
            this.controlProxyConfig.Description2Visible = true;
            this.controlProxyConfig.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.controlProxyConfig.HelpTopicLink = null;
            this.controlProxyConfig.Icon = null;
            this.controlProxyConfig.InfoHelpLink = null;
            this.controlProxyConfig.InternetSessionUrl = "https://0.0.0.0/...";
            this.controlProxyConfig.IpOrHostname = "0.0.0.0";
            this.controlProxyConfig.Location = new System.Drawing.Point(320, 92);
            this.controlProxyConfig.Name = "controlProxyConfig";
            this.controlProxyConfig.PairingPassword = null;
            this.controlProxyConfig.ServicePort = 0;
            this.controlProxyConfig.Size = new System.Drawing.Size(260, 370);
            this.controlProxyConfig.State = TelneLor.Server.ConfigurationWizard.Common.WizardComponents.RoleState.TurnedOff;
            this.controlProxyConfig.TabIndex = 3;
            this.controlProxyConfig.Title = "Central Server";
            this.controlProxyConfig.TurnOnOffButtonEnabled = true;
            this.controlProxyConfig.UrlsVisible = false;
            // 
            // controlGatewayConfig
            // 
            this.controlGatewayConfig.BackColor = System.Drawing.Color.White;
            this.controlGatewayConfig.CommunicationPort = 0;
            this.controlGatewayConfig.CommunicationPortVisible = false;
            this.controlGatewayConfig.ConfiguredRemotely = false;
            this.controlGatewayConfig.ConnectButtonEnabled = false;
            this.controlGatewayConfig.ConnectButtonVisible = false;
            this.controlGatewayConfig.ConnectionDetailsFormTitle = null;
            this.controlGatewayConfig.ConnectionDetailsHeaderInfo = null;
            this.controlGatewayConfig.Description1Text = null;
            this.controlGatewayConfig.Description2Visible = true;
            this.controlGatewayConfig.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.controlGatewayConfig.HelpTopicLink = null;
            this.controlGatewayConfig.Icon = null;
            this.controlGatewayConfig.InfoHelpLink = null;
            this.controlGatewayConfig.InternetSessionUrl = "https://0.0.0.0/...";
            this.controlGatewayConfig.IpOrHostname = "0.0.0.0";
            this.controlGatewayConfig.Location = new System.Drawing.Point(600, 92);
            this.controlGatewayConfig.Name = "controlGatewayConfig";
            this.controlGatewayConfig.PairingPassword = null;
            this.controlGatewayConfig.ServicePort = 0;
            this.controlGatewayConfig.Size = new System.Drawing.Size(260, 370);
            this.controlGatewayConfig.State = TelneLor.Server.ConfigurationWizard.Common.WizardComponents.RoleState.TurnedOff;
            this.controlGatewayConfig.TabIndex = 4;
            this.controlGatewayConfig.Title = "Central Server";
            this.controlGatewayConfig.TurnOnOffButtonEnabled = true;
            this.controlGatewayConfig.UrlsVisible = false;
            // 
            // controlServerConfig
            // 
            this.controlServerConfig.BackColor = System.Drawing.Color.White;
            this.controlServerConfig.CommunicationPort = 0;
            this.controlServerConfig.CommunicationPortVisible = false;
            this.controlServerConfig.ConfiguredRemotely = false;
            this.controlServerConfig.ConnectButtonEnabled = false;
            this.controlServerConfig.ConnectButtonVisible = false;
            this.controlServerConfig.ConnectionDetailsFormTitle = null;
            this.controlServerConfig.ConnectionDetailsHeaderInfo = null;
            this.controlServerConfig.Description1Text = null;
            this.controlServerConfig.Description2Visible = true;
            this.controlServerConfig.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.controlServerConfig.HelpTopicLink = null;
            this.controlServerConfig.Icon = null;
            this.controlServerConfig.InfoHelpLink = null;
            this.controlServerConfig.InternetSessionUrl = "https://0.0.0.0/...";
            this.controlServerConfig.IpOrHostname = "0.0.0.0";
            this.controlServerConfig.Location = new System.Drawing.Point(40, 92);
            this.controlServerConfig.Name = "controlServerConfig";
            this.controlServerConfig.PairingPassword = null;
            this.controlServerConfig.ServicePort = 0;
            this.controlServerConfig.Size = new System.Drawing.Size(260, 370);
            this.controlServerConfig.State = TelneLor.Server.ConfigurationWizard.Common.WizardComponents.RoleState.TurnedOff;
            this.controlServerConfig.TabIndex = 5;
            this.controlServerConfig.Title = "Central Server";
            this.controlServerConfig.TurnOnOffButtonEnabled = true;
            this.controlServerConfig.UrlsVisible = false;
            // 
            // roundedInformationPanelWithExclamation1
            //
            this.roundedInformationPanelWithExclamation1.Location = new System.Drawing.Point(39, 60);
            this.roundedInformationPanelWithExclamation1.Margin = new System.Windows.Forms.Padding(0);
            this.roundedInformationPanelWithExclamation1.Name = "roundedInformationPanelWithExclamation1";
            this.roundedInformationPanelWithExclamation1.Size = new System.Drawing.Size(592, 26);
            this.roundedInformationPanelWithExclamation1.TabIndex = 18;
            // 
            // ComponentConfigurationStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ComponentConfigurationStep";
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label labelDescription;
        /// <summary>
        /// The three component panels. Their text, icons, help links and handlers are set in code,
        /// not by the designer.
        /// </summary>
        private ComponentConfiguration controlServerConfig;
        private ComponentConfiguration controlGatewayConfig;
        private ComponentConfiguration controlProxyConfig;
        /// <summary>
        /// Placed by the designer only. No code here changes its content.
        /// </summary>
        private Controls.RoundedInformationPanelWithExclamation roundedInformationPanelWithExclamation1;



        #endregion

    }
}
