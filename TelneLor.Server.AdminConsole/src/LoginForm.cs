/*
 * Runs the admin console's login dialog. It collects server, port and either typed credentials or
 * the fixed Windows-authentication value, checks them, and authenticates on a background task:
 * first against the central-server identity, then, if access is not granted, against the
 * mobile-gateway identity. Saved connection presets are read from the current user's registry into
 * a combo box. Picking one fills the fields and records a snapshot, and every key-up compares the
 * fields with that snapshot to keep the combo selection or reset it. On success the form exposes
 * Principal and CertificateValidationResult, stores or deletes the last valid preset according to
 * the remember check box, and sets DialogResult to OK. Code that changes the combo or the option
 * set itself detaches their handlers first, so those handlers do not react to it.
 */
#region

using System;
using System.ComponentModel;
using System.Net.Security;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Credentials;
using TelneLor.Server.Common.WinControls;
using TelneLor.Server.Interfaces;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using System.IO;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Threading;

#endregion

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// LoginForm Summary.
    /// </summary>
    public partial class LoginForm : Form
    {
        #region Standard Designer-supplied class declaration area

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// buttonConnect is the form's AcceptButton, so Enter starts a login. buttonClose is the
        /// CancelButton and has DialogResult Cancel, so it closes the dialog without any click
        /// handler.
        /// </summary>
        private UltraButton buttonConnect, buttonClose;
        private LinkLabel linkLabelHowToConnect;
        private Panel panel2;
        private UltraLabel ultraLabelServerConnectionPreset;
        private UltraTextEditor ultraTextUserName;
        private UltraButton ultraButtonSave;
        private UltraCheckEditor checkEditorRemember;
        private UltraButton ultraButtonDelete;
        private UltraComboEditor ultraComboPreset;
        private UltraLabel ultraLabelPort;
        private UltraTextEditor ultraTextPort;
        private UltraLabel ultraLabelServer;
        private UltraTextEditor ultraTextServer;
        private UltraLabel ultraLabelPassword;
        private UltraTextEditor ultraTextPassword;
        private UltraLabel ultraLabelUserName;
        private UltraPictureBox ultraPictureBox1;
        private PictureBox defailtAccountInfoPictureBox;
        private ToolTip formToolTip;
        private UltraLabel ultraLabelConnectionDetails;
        private LinkLabel linkLabelConnectionDetails;
        private ToolTip toolTipConnectionDetails;
        private UltraGroupBox ultraGroupRememberedConnections;
        private UltraGroupBox ultraGroupConnectionSettings;
        private UltraOptionSet ultraOptionUserAuthenticationTypeSet;

        /// <summary>
        /// These hold the Telnelor-mode user name and password while Windows authentication is
        /// selected. UpdateControls saves the boxes here before clearing them and writes them back
        /// when Telnelor mode returns. They are reset to empty on load and on every preset change.
        /// </summary>
        private string _oldUsername = string.Empty;
        private string _oldPassword = string.Empty;

        /// <summary>
        /// Returns the typed name only in Telnelor mode. In Windows mode it returns the shared
        /// WindowsAuthDefaultCredentials constant, so validation, saving and authentication never
        /// read the disabled, cleared box. LoadLastValidPreset turns that constant back into an
        /// empty box.
        /// </summary>
        private string Username
        {
            get
            {
                if (AuthenticationType == PresetsFunctionality.UserAuthenticationType.TelnelorAuthenticationType)
                {
                    return ultraTextUserName.Text;
                }
                else
                {
                    return CommonConstants.WindowsAuthDefaultCredentials;
                }
            }
        }

        /// <summary>
        /// Same rule as Username: the typed password in Telnelor mode, otherwise the
        /// WindowsAuthDefaultCredentials constant.
        /// </summary>
        private string Password
        {
            get
            {
                if (AuthenticationType == PresetsFunctionality.UserAuthenticationType.TelnelorAuthenticationType)
                {
                    return ultraTextPassword.Text;
                }
                else
                {
                    return CommonConstants.WindowsAuthDefaultCredentials;
                }
            }
        }

        /// <summary>
        /// Set only on AccessGranted, from Csla.ApplicationContext.User. It stays null after any
        /// denial, error or cancellation.
        /// </summary>
        public IPrincipal Principal { get; private set; }

        /// <summary>
        /// Set only on success. It is Yes unless the certificate check left a response under
        /// Program.CertificateValidationResponseKey in Csla's LocalContext. buttonConnect_Click
        /// removes that key before each attempt, so an earlier attempt's answer is not reused.
        /// </summary>
        public DialogResult CertificateValidationResult { get; private set; }

        /// <summary>
        /// Maps the option set's checked index to an authentication type. Index 0 gives Windows,
        /// index 1 gives Telnelor, and any other index, including -1 when nothing is checked, also
        /// gives Windows. UpdateUserAuthenticationTypeSilently and LoadLastValidPreset write the
        /// reverse mapping by casting the enum to int, so the enum's numeric values must stay in
        /// step with these item positions.
        /// </summary>
        public PresetsFunctionality.UserAuthenticationType AuthenticationType
        {
            get
            {
                switch (ultraOptionUserAuthenticationTypeSet.CheckedIndex)
                {
                    case 0:
                        return PresetsFunctionality.UserAuthenticationType.WindowsAuthenticationType;
                    case 1:
                        return PresetsFunctionality.UserAuthenticationType.TelnelorAuthenticationType;
                    default:
                        return PresetsFunctionality.UserAuthenticationType.WindowsAuthenticationType;
                }                
            }
        }

        /// <summary>
        /// One logger shared by all instances of the form.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// The port box shows this value on load and whenever a preset is picked, until a preset's
        /// own port replaces it.
        /// </summary>
        private static readonly int defaultPort = 6133;
        /// <summary>
        /// LoadLastValidPreset tries to read the stored credential up to three times and sleeps
        /// 1000 ms after each CredentialsAPIException. Three failures therefore hold the UI thread
        /// for about three seconds during load.
        /// </summary>
        private static readonly int lastValidPresetRetryTimeOut = 1000;
        private static readonly int lastValidPresetRetryCount = 3;

        /// <summary>
        /// Targets of the two link labels. The first is passed to Process.Start and the second to
        /// Utils.OpenUrlInBrowser.
        /// </summary>
        private static readonly string howToConnectToServerLink = Resources.DWGUICODE_AS0_28;
        private static readonly string whatServersICanConectToLinkTarget = Resources.DWGUICODE_AS0_46;
        #endregion

        #region Constructor and Dispose.

        public LoginForm()
        {
            //
            // Required for Windows Form Designer support.
            //
            InitializeComponent();
            // Must run after InitializeComponent, because it overwrites the tool tip title that
            // the designer code set on formToolTip.
            InitializeResources();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The two tool tips were created with this container, so disposing it disposes
                // them as well.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion        

        #region Event handlers

        /// <summary>
        /// Resets every field to its default, attaches the auth-type handler and selects index 0
        /// (Windows), then fills the preset combo. Last, it overlays the connection from the last
        /// successful login, if one was remembered.
        /// </summary>
        private void LoginForm_Load(object sender, EventArgs e)
        {
            _log.Debug("Login form loaded");
            
            try
            {
                // Database assembly initialization is optional here. Any exception is logged at
                // debug level and loading continues.
                Common.Database.InitializeAssembly();
            }
            catch (Exception)
            {
                _log.Debug("Failed to initialize database assembly. Probably not installed.");
            }

            ultraTextUserName.Text = string.Empty;
            ultraTextPassword.Text = string.Empty;
            ultraTextServer.Text = string.Empty;
            ultraTextPort.Text = defaultPort.ToString();
            _oldUsername = string.Empty;
            _oldPassword = string.Empty;
            // Attached here rather than in the designer code, so the item the designer checks
            // during initialization does not run it. UpdateUserAuthenticationTypeSilently detaches
            // and reattaches this same delegate.
            ultraOptionUserAuthenticationTypeSet.ValueChanged += ultraOptionUserAuthenticationTypeSet_ValueChanged;
            ultraOptionUserAuthenticationTypeSet.CheckedIndex = 0;

            // The combo gets its custom first item plus the stored presets. LoadLastValidPreset
            // then writes the text boxes and the auth option directly, without selecting a combo
            // item.
            RefreshPresets(ultraComboPreset, true);
            LoadLastValidPreset();
        }

        /// <summary>
        /// Replaces the designer's literal tool tip title with the resource text.
        /// </summary>
        void InitializeResources()
        {
            formToolTip.ToolTipTitle = Resources.DWGUICODE_YO0_5;
        }

        /// <summary>
        /// Validates first, so an invalid field never reaches the save dialog. After OK the combo
        /// is rebuilt and the new preset is found by case-insensitive name. That selection is not
        /// silent, so ultraComboPreset_ValueChanged reloads the fields from the registry and
        /// credential store and takes a fresh snapshot.
        /// </summary>
        private void ultraButtonSave_Click(object sender, EventArgs e)
        {
            if (ControlsValidation() == false)
            {
                return;
            }

            try
            {
                // The dialog receives RefreshPresets as a callback and the password as a delegate.
                // Username and Password go through the properties, so in Windows mode the dialog
                // gets the constant rather than the box text.
                using (SaveConnectionPresetForm saveConnectionPresetForm =
                    new SaveConnectionPresetForm(RefreshPresets, Username, () => Password, ultraTextServer.Text, ultraTextPort.Text, AuthenticationType))
                {
                    if (saveConnectionPresetForm.ShowDialog() == DialogResult.OK)
                    {
                        RefreshPresets(ultraComboPreset, true);
                        //Select preset which we have just put into the combo
                        foreach (ValueListItem item in ultraComboPreset.Items)
                        {
                            if (item.DisplayText.Equals(saveConnectionPresetForm.PresetName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                ultraComboPreset.SelectedItem = item;
                                break;                                                           
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Exception occured while saving preset and credentials for server {0}.", ultraTextServer.Text), ex);                
                AppExceptionHandler.ShowThreadExceptionDialog(ex);
            }            
        }

        private void ultraButtonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Stays empty when nothing is selected or when the custom first item, whose
                // DataValue is null, is selected. Otherwise it holds the selected preset's display
                // name.
                var selectedPreset = string.Empty;
                if(ultraComboPreset.SelectedItem != null && ultraComboPreset.SelectedItem.DataValue != null)
                {
                    selectedPreset = ultraComboPreset.SelectedItem.DisplayText;
                }                

                using (SaveConnectionPresetForm saveConnectionPresetForm =
                    new SaveConnectionPresetForm(RefreshPresets, selectedPreset))
                {
                    if (saveConnectionPresetForm.ShowDialog() == DialogResult.OK)
                    {
                        RefreshPresets(ultraComboPreset, true);
                        // Items[0] always exists here, because RefreshPresets was just called with
                        // putCustomItem true. It is the custom entry.
                        ultraComboPreset.SelectedItem = ultraComboPreset.Items[0];
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured while deleting preset and credentials", ex);                
                AppExceptionHandler.ShowThreadExceptionDialog(ex);
            }
        }

        /// <summary>
        /// Connect button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonConnect_Click(object sender, EventArgs e)
        {
            // Validates on the UI thread, disables the form, then authenticates on a thread-pool
            // task. Results return to the UI thread through InvokeControlAction, which re-enables
            // the form, sets progress to 100, and either shows a warning or sets DialogResult to
            // OK. The method returns as soon as the tasks are started.
            _log.Debug("User clicked connect button");
            // Reset so the dialog stays open during the attempt. Only the success path later sets
            // OK.
            DialogResult = DialogResult.None;
            if (ControlsValidation() == false)
            {                
                return;
            }

            var progress = new ProgressForm();
            // The progress window's cancel button reaches CancelLogin, which cancels the token
            // below.
            progress.OnCancelProgress += CancelLogin;
            progress.Title = Resources.DWGUICODE_LK0_43;
            progress.ProgressStyle = ProgressBarStyle.Marquee;            
            progress.CancelButtonEnabled = true;
            // Each attempt gets a new token source, and CancelLogin cancels the most recent one.
            // The token is passed to StartNew and also checked between steps of the task.
            autCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = autCancellationTokenSource.Token;
            Enabled = false;
                    
            // Shows the progress window only if authentication has not finished within about 100
            // ms, so a fast result never flashes it. The check runs on the UI thread via Invoke,
            // which is also where the finishing code sets Progress to 100.
            Task.Factory.StartNew(() => 
            {
                Thread.Sleep(100);

                Invoke(new Action(() => 
                {
                    if (progress.Progress != 100)
                    {
                        this.Enabled = false;
                        progress.Show(this);
                    }
                }));                
            });

            _log.Debug("Login progress started");

            Task.Factory.StartNew(() =>
            {
                try
            {
                //Remove any previous certificate validation response
                Csla.ApplicationContext.LocalContext.Remove(Program.CertificateValidationResponseKey);

                // Checked before each network call and before the result is applied. The resulting
                // OperationCanceledException reaches the catch that only re-enables the form.
                cancellationToken.ThrowIfCancellationRequested();

                AuthenticationResultCode authenticationCode;
                try
                {
                // First attempt, against the central-server identity. Any exception causes one
                // identical retry unless cancellation was requested. An exception from the retry
                // goes to the outer handlers.
                authenticationCode = Authenticate<TelneLor.Server.RoleCentralServer.BusinessObjects.Identity>();
                }
                catch (Exception ex)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    _log.Error("Error during authentication", ex);

                    authenticationCode = Authenticate<TelneLor.Server.RoleCentralServer.BusinessObjects.Identity>();

                    _log.Debug("Authentication code is: " + authenticationCode);
                }

                cancellationToken.ThrowIfCancellationRequested();

                // When the central server does not grant access, the mobile-gateway identity is
                // tried. Its code replaces the first one unless it is InvalidCredentials. Example:
                // central AccountIsNotAdministrator with gateway InvalidCredentials keeps
                // AccountIsNotAdministrator; central InvalidCredentials with gateway AccessGranted
                // becomes AccessGranted.
                if (authenticationCode != AuthenticationResultCode.AccessGranted)
                    {
                        _log.Error("Authentication failed");

                        var mobileIdentityAuthenticationCode =
                            Authenticate<TelneLor.Server.RoleMobileGateway.BusinessObjects.Identity>();

                        _log.Debug("Authentication code is: " + mobileIdentityAuthenticationCode);

                        if (mobileIdentityAuthenticationCode != AuthenticationResultCode.InvalidCredentials)
                        {
                            _log.Debug("Authentication code is not InvalidCredentials");

                            authenticationCode = mobileIdentityAuthenticationCode;
                        }
                        else
                        {
                            _log.Debug("Authentication code is InvalidCredentials");
                        }
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    // Everything below touches controls, so it runs on the UI thread.
                    this.InvokeControlAction(
                    () =>
                    {
                        Enabled = true;
                        progress.Progress = 100;

                        _log.Debug("Trying to log authentication code");

                        // Each denial shows a warning, logs the reason and returns from the UI
                        // action. The form stays open with DialogResult None, so the user can edit
                        // the fields and retry. A code not listed here throws
                        // NotImplementedException.
                        switch (authenticationCode)
                        {
                            case AuthenticationResultCode.AccessGranted:
                                Principal = Csla.ApplicationContext.User;
                                CertificateValidationResult = DialogResult.Yes;
                                //Get the result from application
                                if (Csla.ApplicationContext.LocalContext.Contains(Program.CertificateValidationResponseKey))
                                {
                                    CertificateValidationResult = (DialogResult)Csla.ApplicationContext.LocalContext[Program.CertificateValidationResponseKey];
                                }

                                // Logs the user-name box, which is empty in Windows mode because
                                // UpdateControls clears it.
                                _log.InfoFormat("Access granted for user [{0}]", ultraTextUserName.Text);
                                break;
                            case AuthenticationResultCode.AccountIsNotAdministrator:
                                Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_21, Resources.DWGUICODE_LK0_12);
                                LogAccessDeniedReason(AuthenticationResultCode.AccountIsNotAdministrator.ToDescription());
                                return;
                            case AuthenticationResultCode.InvalidCredentials:
                                Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_22, Resources.DWGUICODE_LK0_12);
                                LogAccessDeniedReason(AuthenticationResultCode.InvalidCredentials.ToDescription());
                                return;
                            case AuthenticationResultCode.AccountDisabled:
                                Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_51, Resources.DWGUICODE_LK0_12);
                                LogAccessDeniedReason(AuthenticationResultCode.AccountDisabled.ToDescription());
                                return;
                            case AuthenticationResultCode.CentralServerIsNotEnabled:
                                Utils.ShowWarningMessage(Resources.DWGUIDCODE_OH0_4, Resources.DWGUICODE_LK0_12);
                                LogAccessDeniedReason(AuthenticationResultCode.CentralServerIsNotEnabled.ToDescription());
                                return;
                            default:
                                throw new NotImplementedException(
                                    string.Format(
                                        "AuthenticationResultCode contains not supported value '{0}'",
                                        authenticationCode));
                        }

                        cancellationToken.ThrowIfCancellationRequested();

                        // Runs only after access is granted, so only a connection that worked
                        // becomes the last valid preset. It is deleted instead when the remember
                        // box is cleared.
                        StorePreset();

                        cancellationToken.ThrowIfCancellationRequested();

                        // Setting a non-None DialogResult on the form closes it.
                        DialogResult = DialogResult.OK;
                    });
                }
                catch (EndpointNotFoundException)
                {
                    // This catch comes before the CommunicationException catch because
                    // EndpointNotFoundException derives from CommunicationException. Both show the
                    // same warning and differ only in what they log.
                    this.InvokeControlAction(
                    () =>
                    {
                        Enabled = true;
                        progress.Progress = 100;

                        _log.ErrorFormat(
                            "No endpoint is present on server '{0}:{1}'.", ultraTextServer.Text, ultraTextPort.Text);
                        Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_42, Resources.DWGUICODE_LK0_12);
                    });                    
                }
                catch (CommunicationException)
                {
                    this.InvokeControlAction(
                    () =>
                    {
                        Enabled = true;
                        progress.Progress = 100;

                        _log.ErrorFormat(
                            "Communication exception occured during connecting to the server '{0}:{1}'.",
                            ultraTextServer.Text, ultraTextPort.Text);
                        Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_42, Resources.DWGUICODE_LK0_12);
                    });                    
                }
                catch (OperationCanceledException)
                {
                    // A user cancel shows no message. The form is re-enabled and DialogResult
                    // stays None.
                    this.InvokeControlAction(
                    () =>
                    {
                        Enabled = true;
                        progress.Progress = 100;

                        _log.Error("Autentication operation is cancelled by user");
                    });
                }
                catch (Exception ex)
                {
                    // Any other failure re-enables the form and shows the application's exception
                    // dialog.
                    this.InvokeControlAction(
                    () =>
                    {
                        Enabled = true;
                        progress.Progress = 100;

                        _log.Error("Exception occured during login into the administration console.", ex);
                        AppExceptionHandler.ShowThreadExceptionDialog(ex);
                    });                    
                }
            }, cancellationToken);
            _log.Debug("Authentication finished");
        }        

        /// <summary>
        /// Writes to the info log only. The user-name box is read directly, so in Windows mode the
        /// logged name is empty.
        /// </summary>
        private void LogAccessDeniedReason(string reason)
        {
            _log.InfoFormat(
                "Access denied for user [{0}], beacause of reason: [{1}]",
                ultraTextUserName.Text,
                reason);
        }

        /// <summary>
        /// Authenticate user on the server.
        /// </summary>
        /// <returns></returns>
        private AuthenticationResultCode Authenticate<T>() where T : IdentityBase
        {
            // Runs on the background task, so it copies all control values in one synchronous
            // Invoke onto the UI thread before logging and calling
            // ServerPrincipal.Authenticate<T>. The password is passed as a delegate over the
            // copied string. The port text already passed ControlsValidation, which accepts only
            // an integer from 1 to 65535.
            string textUserName = null, userName = null, password = null, server = null, port = null;
            Invoke(new Action(() =>
            {
                textUserName = ultraTextUserName.Text;
                userName = Username;
                password = Password;
                server = ultraTextServer.Text;
                port = ultraTextPort.Text;
            }));
            var autheticateUserMessage =
                    "User [{0}] from server [{1}], port [{2}] is trying to authenticate.";
            _log.InfoFormat(autheticateUserMessage, textUserName,
                    server, port);
           return ServerPrincipal.Authenticate<T>(
                userName,
                () => password,
                server,
                Convert.ToInt32(port));
        }

        /// <summary>
        /// Stores/removes the data into the registry
        /// </summary>
        private void StorePreset()
        {
            // Saves under the fixed LastValidPreset name in CurrentUserStorageLoginKey. In Windows
            // mode Username and Password supply the constant instead of the empty boxes.
            if (checkEditorRemember.Checked)
            {
                PresetsFunctionality.StorePreset(PresetsFunctionality.CurrentUserStorageLoginKey,
                    PresetsFunctionality.LastValidPreset,
                    Username,
                    () => Password,
                    ultraTextServer.Text,
                    ultraTextPort.Text,
                    AuthenticationType);
            }
            else
            {
                PresetsFunctionality.DeletePreset(PresetsFunctionality.CurrentUserStorageLoginKey, PresetsFunctionality.LastValidPreset);
            }
        }

        /// <summary>
        /// Null until the first Connect click. Replaced on every click.
        /// </summary>
        private CancellationTokenSource autCancellationTokenSource;
        /// <summary>
        /// Processes the click responce of the cancel button on the progress window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelLogin(object sender, EventArgs e)
        {                        
            // Guards against a cancel before any attempt has created a source.
            if (autCancellationTokenSource != null)
                autCancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Checks for the controls data validity
        /// </summary>
        /// <returns></returns>
        private bool ControlsValidation()
        {
            // Trims all four boxes in place first, the password included, so the checked values
            // match what is later sent or saved. The checks run in the order user name, password,
            // server, port, and stop at the first failure with a single warning. User name and
            // password are checked through the properties, so in Windows mode they test the
            // constant rather than the cleared boxes.
            _log.Debug("Controls validation");

            //First, trim user input fields.
            ultraTextUserName.Text = ultraTextUserName.Text.Trim();
            ultraTextPassword.Text = ultraTextPassword.Text.Trim();
            ultraTextServer.Text = ultraTextServer.Text.Trim();
            ultraTextPort.Text = ultraTextPort.Text.Trim();

            if (string.IsNullOrEmpty(Username))
            {
                Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_16, Resources.DWGUICODE_LK0_12);
                _log.Debug("Controls validation failed: Username");
                return false;
            }
            if (string.IsNullOrEmpty(Password))
            {
                Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_17, Resources.DWGUICODE_LK0_12);
                _log.Debug("Controls validation failed: Password");
                return false;
            }
            if (string.IsNullOrEmpty(ultraTextServer.Text))
            {
                Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_18, Resources.DWGUICODE_LK0_12);
                _log.Debug("Controls validation failed: Server name");
                return false;
            }
            int port;
            // Example: "abc" fails parsing here, while "0" or "70000" parse but fail the range
            // check below. The box's MaxLength of 5 limits typed input to five characters.
            if (int.TryParse(ultraTextPort.Text, out port) == false)
            {
                Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_19, Resources.DWGUICODE_LK0_12);
                _log.Debug("Controls validation failed: Port");
                return false;
            }
            if (port <= 0 || port > 65535)
            {
                Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_19, Resources.DWGUICODE_LK0_12);
                _log.Debug("Controls validation failed: Port range");
                return false;
            }

            _log.Debug("Controls validation finished successfully");
            return true;
        }

        #region Presets
        /// <summary>
        /// Last selected (and not modified) preset.
        /// </summary>
        Preset lastSelectedPreset = null;
        /// <summary>
        /// Handles event from combo box selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ultraComboPreset_ValueChanged(object sender, EventArgs e)
        {
            // Clears the snapshot first, so a null selection leaves none behind. Then it resets
            // every field and silently switches to Windows mode, and the custom first item (null
            // DataValue) stops there with blank defaults. A stored preset fills server and port
            // and applies its auth type. In Telnelor mode the user name and password are also read
            // from the ManagedCredential named after the preset. Last, the fields are copied into
            // lastSelectedPreset, which CheckPreset compares against.
            lastSelectedPreset = null;
            if (ultraComboPreset.SelectedItem == null)
            {
                Utils.ShowWarningMessage(Resources.DWGUICODE_LK0_13, Resources.DWGUICODE_LK0_12);
                return;
            }

            ultraTextUserName.Text = string.Empty;
            ultraTextPassword.Text = string.Empty;
            ultraTextServer.Text = string.Empty;
            ultraTextPort.Text = defaultPort.ToString();
            _oldUsername = string.Empty;
            _oldPassword = string.Empty;
            // The silent switch skips CheckPreset but still runs UpdateControls, which disables
            // and clears the credential boxes and saves their now empty text into the old-value
            // fields.
            UpdateUserAuthenticationTypeSilently(PresetsFunctionality.UserAuthenticationType.WindowsAuthenticationType);

            //Put default empty values, in case there is no data for the item
            if (ultraComboPreset.SelectedItem.DataValue == null)
            {
                return;
            }

            //Retrieve preset from selected item and put it into text fields.
            var preset = ultraComboPreset.SelectedItem.DataValue as Preset;
            // Only items built by RefreshPresets carry a Preset. The custom item returned above.
            ultraTextServer.Text = preset.Server;
            ultraTextPort.Text = preset.Port;            
            UpdateUserAuthenticationTypeSilently(preset.AuthType);
            if (preset.AuthType == PresetsFunctionality.UserAuthenticationType.TelnelorAuthenticationType)
            {
                // A credential read failure is logged and reported, but the snapshot below is
                // still taken from whatever the boxes hold.
                var managedCredential = new ManagedCredential(preset.PresetName);
                try
                {
                    managedCredential.Read();
                    ultraTextUserName.Text = managedCredential.UserName;
                    ultraTextPassword.Text = managedCredential.GetPassword();
                }
                catch (Exception ex)
                {
                    _log.Error(string.Format(
                        "Exception occured while getting credentials for preset {0}.", preset.PresetName), ex);                                        
                    AppExceptionHandler.ShowThreadExceptionDialog(ex);
                }                
            }
            // Stores string.GetHashCode of the password, not its text; CheckPreset compares
            // hashes. AuthType is read back from the option set rather than copied from the
            // preset.
            lastSelectedPreset = new Preset()
            {
                Server = ultraTextServer.Text,
                Port = ultraTextPort.Text,
                UserName = ultraTextUserName.Text,
                PasswordHash = ultraTextPassword.Text.GetHashCode(),
                PresetName = ultraComboPreset.SelectedItem.DisplayText,
                AuthType = AuthenticationType,
            };
        }
        /// <summary>
        /// Selects the "last connection" checkbox in case the last valid preset was proccessed
        /// </summary>
        void UpdateRememberLastConnectionDetails()
        {
            // The remember box ends up checked only when the last-login key exists under
            // HKEY_CURRENT_USER.
            checkEditorRemember.Checked = true;

            using (var validPreset = Registry.CurrentUser.OpenSubKey(PresetsFunctionality.CurrentUserStorageLoginKey))
            {
                if (validPreset == null)
                {
                    checkEditorRemember.Checked = false;
                }
            }
        }
        /// <summary>
        /// Loads the last valid preset
        /// </summary>
        private void LoadLastValidPreset()
        {            
            // A value named UserAuthenticationTypeName sets the auth option. That is not silent,
            // so when the index changes, UpdateControls and CheckPreset run. Every value whose
            // name parses as an integer is a port, and its data is the server. Example: a value
            // named "8080" with data "host1" sets the port box to 8080 and the server box to
            // host1, then the stored credential fills the user and password boxes.
            UpdateRememberLastConnectionDetails();

            using (var lastValidPreset = Registry.CurrentUser.OpenSubKey(PresetsFunctionality.CurrentUserStorageLoginKey))
            {
                if (lastValidPreset == null)
                {
                    return;
                }
                try
                {
                    foreach (var itemValueName in lastValidPreset.GetValueNames())
                    {
                        if (itemValueName == PresetsFunctionality.UserAuthenticationTypeName)
                        {
                            // The stored object is unboxed straight to the enum, so it must be an
                            // integer registry value. Any other kind throws, and the outer catch
                            // logs it and ends the scan.
                            var authType = (PresetsFunctionality.UserAuthenticationType)lastValidPreset.GetValue(PresetsFunctionality.UserAuthenticationTypeName, string.Empty);
                            ultraOptionUserAuthenticationTypeSet.CheckedIndex = (int)authType;
                        }
                        else
                        {
                            var targetPortString = itemValueName;
                            if (string.IsNullOrEmpty(targetPortString))
                            {
                                // An empty value name (the key's default value) ends the whole
                                // load, not just this entry.
                                return;
                            }
                            int targetPort;
                            if (int.TryParse(targetPortString, out targetPort))
                            {
                                var targetServer = lastValidPreset.GetValue(targetPortString, string.Empty).ToString();

                                ultraTextServer.Text = targetServer;
                                ultraTextPort.Text = targetPortString;

                                // isSucceded stays true while another attempt is wanted. The loop
                                // ends on success, on any exception other than
                                // CredentialsAPIException, or after lastValidPresetRetryCount
                                // failures. With a count of 3, three failures each sleep once, the
                                // first two log at debug level, and the last logs an error.
                                var isSucceded = true;
                                var retryCount = 0;
                                while (isSucceded && retryCount < lastValidPresetRetryCount)
                                {
                                    try
                                    {
                                        var managedCredential = new ManagedCredential(PresetsFunctionality.LastValidPreset);
                                        managedCredential.Read();
                                        // The Windows-mode constant is shown as an empty box. The
                                        // box and the old-value field get the same text, so a
                                        // later switch to Telnelor mode restores it.
                                        _oldUsername = ultraTextUserName.Text = managedCredential.UserName == CommonConstants.WindowsAuthDefaultCredentials ? string.Empty : managedCredential.UserName;
                                        _oldPassword = ultraTextPassword.Text = managedCredential.GetPassword() == CommonConstants.WindowsAuthDefaultCredentials ? string.Empty : managedCredential.GetPassword();
                                        isSucceded = false;
                                    }
                                    catch (CredentialsAPIException ex)
                                    {
                                        System.Threading.Thread.Sleep(lastValidPresetRetryTimeOut);
                                        isSucceded = true;
                                        retryCount++;

                                        if (retryCount < lastValidPresetRetryCount)
                                        {
                                            _log.Debug("Exception occured while getting credentials. Trying to reload", ex);
                                        }
                                        else
                                        {
                                            _log.Error("Exception occured while getting credentials for last valid connection preset.", ex);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _log.Error("Exception occured while getting credentials for last valid connection preset.", ex);                                        
                                        AppExceptionHandler.ShowThreadExceptionDialog(ex);
                                        isSucceded = false;
                                    }
                                }

                            }
                            else
                            {
                                _log.WarnFormat("Port specified in registry storage '{0}' is not valid for last valid connection preset.", targetPortString);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Exception occured while reading last valid connection preset.", ex);                    
                }
            }
        }
        /// <summary>
        /// Refreshes data in presets combo box
        /// </summary>
        /// <param name="combo"></param>
        private void RefreshPresets(UltraComboEditor combo, bool putCustomItem)
        {
            // Rebuilds the combo from scratch. First comes an optional item with null data, which
            // other handlers expect at index 0, then one item per subkey under
            // CurrentUserStoragePresetKey, named after the subkey. A subkey is added only if a
            // port value parsed, so one with only an auth-type value is left out. A non-numeric
            // value name discards that preset and stops reading it. An error in one subkey is
            // logged and the loop moves to the next.
            _log.Debug("Refreshing presets");

            combo.Items.Clear();

            //Put default item
            if (putCustomItem)
            {
                // Null data marks the custom entry. Delete and ValueChanged both treat null
                // DataValue as "no preset".
                combo.Items.Add(null, Resources.DWGUICODE_LK0_20);
            }

            using (var serversKey = Registry.CurrentUser.OpenSubKey(PresetsFunctionality.CurrentUserStoragePresetKey))
            {
                if (serversKey == null)
                {
                    return;
                }

                foreach (var presetName in serversKey.GetSubKeyNames())
                {
                    try
                    {
                        var preset = new Preset();
                        var isPresetValid = false;

                        //Read preset from the registry
                        using (var presetKey = Registry.CurrentUser.OpenSubKey(Path.Combine(PresetsFunctionality.CurrentUserStoragePresetKey, presetName)))
                        {
                            foreach (string itemValueName in presetKey.GetValueNames())
                            {
                                if (itemValueName == PresetsFunctionality.UserAuthenticationTypeName)
                                {
                                    // The same unboxing rule as in LoadLastValidPreset: a
                                    // non-integer value throws, and the catch below skips this
                                    // preset.
                                    preset.AuthType = (PresetsFunctionality.UserAuthenticationType)presetKey.GetValue(PresetsFunctionality.UserAuthenticationTypeName, string.Empty);
                                }
                                else
                                {
                                    var targetPort = itemValueName;
                                    if (string.IsNullOrEmpty(targetPort))
                                    {
                                        continue;
                                    }
                                    int port;
                                    //Read target server from registry value with specified port
                                    if (int.TryParse(targetPort, out port))
                                    {
                                        preset.Server = presetKey.GetValue(targetPort, string.Empty).ToString();
                                        preset.Port = port.ToString();
                                        isPresetValid = true;
                                    }
                                    else
                                    {
                                        isPresetValid = false;
                                        _log.WarnFormat("Port specified in registry storage '{0}' for connection preset is not valid for targetName: {1}", targetPort, presetName);
                                        break;
                                    }
                                }
                            }
                        }
                        //Add read preset to the list
                        if (isPresetValid)
                        {
                            preset.PresetName = presetName;
                            combo.Items.Add(preset, presetName);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Exception occured while reading connection presets.", ex);                        
                    }
                }
            }
        }

        /// <summary>
        /// Detaches ValueChanged around the assignment, so choosing an item here does not reset and
        /// reload the fields or take a new snapshot.
        /// </summary>
        private void SelectPresetItemSilently(ValueListItem item)
        {
            ultraComboPreset.ValueChanged -= ultraComboPreset_ValueChanged;
            ultraComboPreset.SelectedItem = item;
            ultraComboPreset.ValueChanged += ultraComboPreset_ValueChanged;
        }

        /// <summary>
        /// Checks loaded preset for correctness. This is: if IP, password, server and port 
        /// are valid - preset combobox will be checked. Otherwise it will not.
        /// </summary>
        private void CheckPreset()
        {
            //If current selected preset is not overriden - do not check anything, just return.
            if (lastSelectedPreset == null)
            {
                // With no snapshot (the custom item was chosen, or no preset was loaded) the combo
                // goes back to its first item, if it has one.
                if (ultraComboPreset.Items.Count != 0)
                {
                    SelectPresetItemSilently(ultraComboPreset.Items[0]);
                }
                return;
            }

            //Check for text fields overriden
            if (ultraTextPassword.Text.GetHashCode().Equals(lastSelectedPreset.PasswordHash)
                && ultraTextPort.Text.Equals(lastSelectedPreset.Port.ToString())
                && ultraTextServer.Text.Equals(lastSelectedPreset.Server)
                && ultraTextUserName.Text.Equals(lastSelectedPreset.UserName)
                && AuthenticationType.Equals(lastSelectedPreset.AuthType))
            {
                //If everything is ok - only select found preset
                foreach (ValueListItem item in ultraComboPreset.Items)
                {
                    // Reached only when all five fields match the snapshot, the password by hash.
                    // Example: typing one extra character in the server box fails the comparison
                    // and item 0 is selected. Deleting that character finds the preset again by
                    // case-insensitive name and reselects it, because the snapshot is kept.
                    if (item.DisplayText.Equals(lastSelectedPreset.PresetName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        SelectPresetItemSilently(item);
                        break;
                    }
                }
            }
            else
            {
                //Preset is not valid - preset must be unselected
                //But for some reason event actions are displaying custom value ("Not Used")
                //In order to avoid that - it's required just to select first value. 
                //First value always contains "Not Used" string.
                SelectPresetItemSilently(ultraComboPreset.Items[0]);
            }
        }

        /// <summary>
        /// Every key-up in the four text boxes re-runs CheckPreset, navigation keys included.
        /// Changes not made from the keyboard are not checked here.
        /// </summary>
        private void ultraTextUserName_KeyUp(object sender, KeyEventArgs e)
        {
            CheckPreset();
        }

        private void ultraTextPassword_KeyUp(object sender, KeyEventArgs e)
        {
            CheckPreset();
        }

        private void ultraTextServer_KeyUp(object sender, KeyEventArgs e)
        {
            CheckPreset();
        }

        private void ultraTextPort_KeyUp(object sender, KeyEventArgs e)
        {
            CheckPreset();
        }
        #endregion

        private void linkLabelHowToConnect_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // A failure to start the target is only logged. The user sees nothing.
                Process.Start(howToConnectToServerLink);
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during opening How to connect link", ex);
                
            }
        }

        private void linkLabelConnectionDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)            
        {
            _log.Info("Opening \"What server I can connect to?\" link.");
            // Opens the second link target through the shared browser helper.
            Utils.OpenUrlInBrowser(whatServersICanConectToLinkTarget);
        }
        #endregion

        /// <summary>
        /// A user change of auth type swaps the credential boxes, then rechecks whether the fields
        /// still match the selected preset.
        /// </summary>
        private void ultraOptionUserAuthenticationTypeSet_ValueChanged(object sender, EventArgs e)
        {
            UpdateControls();
            CheckPreset();
        }

        /// <summary>
        /// Swaps the credential boxes with the old-value fields. Entering Telnelor mode enables the
        /// boxes and restores the saved text. Entering Windows mode saves the current text, then
        /// clears and disables them. Example: with "admin" typed, switching to Windows saves
        /// "admin" and empties the box, and switching back restores "admin". Each Windows-mode call
        /// saves whatever the boxes hold at that moment.
        /// </summary>
        private void UpdateControls()
        {
            Action<bool> controlsUpdateAction = enable =>
            {
                ultraLabelUserName.Enabled = enable;
                ultraTextUserName.Enabled = enable;
                ultraLabelPassword.Enabled = enable;
                ultraTextPassword.Enabled = enable;
            };
            if (AuthenticationType == PresetsFunctionality.UserAuthenticationType.TelnelorAuthenticationType)
            {
                controlsUpdateAction(true);
                ultraTextUserName.Text = _oldUsername;
                ultraTextPassword.Text = _oldPassword;
            }
            else
            {
                controlsUpdateAction(false);
                _oldUsername = ultraTextUserName.Text;
                _oldPassword = ultraTextPassword.Text;
                ultraTextUserName.Clear();
                ultraTextPassword.Clear();
            }
        }

        /// <summary>
        /// Changes the option without running CheckPreset, but still applies UpdateControls so the
        /// boxes match the new mode.
        /// </summary>
        private void UpdateUserAuthenticationTypeSilently(PresetsFunctionality.UserAuthenticationType authType)
        {
            ultraOptionUserAuthenticationTypeSet.ValueChanged -= ultraOptionUserAuthenticationTypeSet_ValueChanged;
            ultraOptionUserAuthenticationTypeSet.CheckedIndex = (int)authType;
            ultraOptionUserAuthenticationTypeSet.ValueChanged += ultraOptionUserAuthenticationTypeSet_ValueChanged;
            UpdateControls();
        }

        /// <summary>
        /// Used both for combo items built from the registry and for the lastSelectedPreset
        /// snapshot. UserName and PasswordHash are filled only in the snapshot.
        /// </summary>
        class Preset
        {
            public string PresetName { get; set; }
            public string Server { get; set; }
            public string Port { get; set; }
            public string UserName { get; set; }
            public int PasswordHash { get; set; }            
            public PresetsFunctionality.UserAuthenticationType AuthType { get; set; }
        }
    }
}
