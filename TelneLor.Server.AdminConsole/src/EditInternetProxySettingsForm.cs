/*
 * A modal dialog for choosing how sessions are forwarded (central server, proxy or router) and for
 * editing the address and port that go with that choice. The constructor reads the stored type,
 * checks the matching option and calls formRefresh. formRefresh fills and enables the fields for
 * the checked option and records it in currentForwardingType. On OK, buttonOk_Click compares that
 * with the starting type, may offer to enable IPv6 on the central server, writes the new type into
 * the caller's Setting, and saves the option's address and port through saveAdditionnalSettings.
 * The unattended flag picks both the texts shown and the setting keys read and written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.PortForwarding;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Infragistics.Win;
using Infragistics.Win.UltraMessageBox;
using ServerInformation = TelneLor.Server.RoleCentralServer.BusinessObjects.ServerInformation;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Edits the session forwarding type and its address and port. The unattended flag switches
    /// both the texts and the setting keys used.
    /// </summary>
    public class EditInternetProxySettingsForm : Form
    {
        /// <summary>
        /// Used only to log an exception thrown while enabling IPv6.
        /// </summary>
        private static readonly ISWLogger Log = new SWLogger();
        /// <summary>
        /// The lowest and highest accepted port, both inclusive, checked in SavePortSettings.
        /// </summary>
        private const int MinPortValue = 1;
        private const int MaxPortValue = 65535;
        /// <summary>
        /// Fixed at construction. It picks the resource texts, the help link and every setting key,
        /// so one form instance edits one family of settings.
        /// </summary>
        private readonly bool _isUnattendedConfigurationSettings;
        /// <summary>
        /// Owned by the caller. Only its Value is changed here; saving it is left to the caller.
        /// </summary>
        private readonly Setting setting;
        /// <summary>
        /// The type read from the stored value. It is the restore target when the user declines the
        /// IPv6 prompt.
        /// </summary>
        private MrcForwardingType initialForwardingType;
        /// <summary>
        /// Kept up to date by the formRefresh handlers so that a change can be detected on OK.
        /// </summary>
        private MrcForwardingType currentForwardingType;

        private IContainer components;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private Infragistics.Win.Misc.UltraButton buttonOk;
        private Infragistics.Win.Misc.UltraLabel labelAddress;
        private System.Windows.Forms.Label labelSeparator;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBoxForwardType;
        private System.Windows.Forms.GroupBox groupBoxConnectionDetails;
        private Infragistics.Win.Misc.UltraLabel labelPort;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorPort;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorAddress;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionsForwardingType;
        private System.Windows.Forms.LinkLabel linkLabelForwardingHelp;
        private Infragistics.Win.Misc.UltraLabel labelPortDescription;
        private Infragistics.Win.Misc.UltraLabel labelPortHintWarn;

        /// <summary>
        /// The setting passed in holds the forwarding type as an invariant integer string. The form
        /// changes its Value but does not save it.
        /// </summary>
        public EditInternetProxySettingsForm(Setting setting, bool isUnattendedConfigurationSettings)
        {
            InitializeComponent();
            _isUnattendedConfigurationSettings = isUnattendedConfigurationSettings;
            // The help link's Click handler is attached here rather than in InitializeComponent.
            linkLabelForwardingHelp.Click += linkLabelForwardingHelp_Click;

            // Add the options to the option set
            ultraOptionsForwardingType.Items.Add(((int)MrcForwardingType.CentralServer).ToString(CultureInfo.InvariantCulture), _isUnattendedConfigurationSettings ? Properties.Resources.DWGUICODE_YS0_01 : Properties.Resources.DWGUICODE_LK0_55);
            ultraOptionsForwardingType.Items.Add(((int)MrcForwardingType.OTIProxy).ToString(CultureInfo.InvariantCulture), _isUnattendedConfigurationSettings ? Properties.Resources.DWGUICODE_YS0_02 : Properties.Resources.DWGUICODE_LK0_56);
            ultraOptionsForwardingType.Items.Add(((int)MrcForwardingType.Router).ToString(CultureInfo.InvariantCulture), _isUnattendedConfigurationSettings ? Properties.Resources.DWGUICODE_YS0_03 : Properties.Resources.DWGUICODE_LK0_57);

            // Tries to parse the value of the forwarding type. Starts with NoIpForwarding by default
            int forwardingType;
            // A missing or non-numeric value leaves 0, so the first option added is checked.
            Int32.TryParse(setting.Value, out forwardingType);

            // The stored integer is used directly as the option index, and CheckedIndex is cast
            // back to MrcForwardingType in several places. The Add calls above must stay in the
            // enum's numeric order so that index and enum value always match.
            ultraOptionsForwardingType.CheckedIndex = forwardingType;
            initialForwardingType = (MrcForwardingType)forwardingType;
            currentForwardingType = (MrcForwardingType)forwardingType;

            // The port hint label is shown only in unattended mode.
            this.labelPortHintWarn.Visible = _isUnattendedConfigurationSettings;

            if (_isUnattendedConfigurationSettings)
            {
                Text = Properties.Resources.DWGUICODE_YS0_04;
                labelPort.Text = Properties.Resources.DWGUICODE_YS0_05;
                labelTitle.Text = Properties.Resources.DWGUICODE_YS0_06;
            }

            // formRefresh then loads the stored address and port for the checked option, even if a
            // ValueChanged event has already done so.
            this.setting = setting;
            formRefresh();
        }

        private void linkLabelForwardingHelp_Click(object sender, EventArgs e)
        {
            // The help target also depends on the unattended flag.
            Utils.OpenUrlInBrowser(_isUnattendedConfigurationSettings ? Properties.Resources.DWGUICODE_YS0_07 : Properties.Resources.DWGUICODE_AS0_55);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // When the user switches to NoIpForwarding and IPv6 is not
            // enabled on the central server, offer to enable it.
            var canUseCustom = true;
            // The IPv6 prompt appears only when the selection changes to NoIpForwarding, not when
            // that option was already stored.
            if (!initialForwardingType.Equals(currentForwardingType)
                && currentForwardingType.Equals(MrcForwardingType.CentralServer))
            {
                // When no server information is returned, no prompt is shown and canUseCustom
                // stays true.
                var serverInfo = ServerInformation.GetServerInformation();
                if (serverInfo != null && !serverInfo.IsIpv6Enabled)
                {
                    // The using block disposes the confirmation dialog after it closes.
                    using (var dialog = new CentralServerForwardingConfirmation())
                    {
                        dialog.ShowDialog();
                        // Only Yes tries to enable IPv6. Any other result, including closing the
                        // dialog, goes to the decline branch.
                        if (dialog.DialogResult.Equals(DialogResult.Yes))
                        {
                            try
                            {
                                // Cleared before the call so that an exception from EnableIpv6
                                // leaves it false, and the fallback value is stored below.
                                canUseCustom = false;
                                // A false result and a thrown exception both lead to the error box
                                // below.
                                canUseCustom = ServerInformation.EnableIpv6();
                            }
                            catch (Exception ex)
                            {
                                // The exception is logged and then swallowed, so the OK handling
                                // goes on and stores the fallback type.
                                Log.Error("Failed to install IPv6", ex);
                            }

                            // After the error box the method does not return. Saving goes on with
                            // the fallback value.
                            if (!canUseCustom)
                            {
                                var info = new UltraMessageBoxInfo()
                                {
                                    Owner = FindForm(),
                                    Caption = Properties.Resources.DWGUICODE_YO0_3,
                                    TextFormatted = Properties.Resources.DWGUICODE_YO0_4,
                                    Buttons = MessageBoxButtons.OK,
                                    Icon = MessageBoxIcon.Error,
                                    ShowHelpButton = DefaultableBoolean.False
                                };
                                // The message box is shown on the thread that owns the form.
                                if (InvokeRequired)
                                {
                                    Invoke(new Func<UltraMessageBoxInfo, DialogResult>(UltraMessageBoxManager.Show), info);
                                }
                                else
                                {
                                    UltraMessageBoxManager.Show(info);
                                }
                            }
                        }
                        else
                        {
                            // Declining restores the original option instead of saving anything.
                            ultraOptionsForwardingType.CheckedIndex = (int)initialForwardingType;
                            // buttonOk carries DialogResult.OK, so without resetting to None the
                            // form would close after the user declined.
                            DialogResult = DialogResult.None;
                            // Nothing is saved and the dialog stays open. Restoring CheckedIndex
                            // raises ValueChanged, and formRefresh then reloads the original
                            // option's fields.
                            return;
                        }
                    }
                }
            }

            // If user changed the selection, we want to save it
            if (!initialForwardingType.Equals(currentForwardingType))
            {
                // For example, a change to Router stores Router's index as a string. If enabling
                // IPv6 failed, OTIProxy's integer is stored instead.
                setting.Value = canUseCustom ? ultraOptionsForwardingType.CheckedIndex.ToString(CultureInfo.InvariantCulture) :
                    // IPv6 could not be enabled, so UseRemoteOrNull is stored instead
                    ((int)MrcForwardingType.OTIProxy).ToString(CultureInfo.InvariantCulture);
            }

            // The extra fields follow the checked option, not the value stored above. So when the
            // fallback was stored, the central server port is still validated and saved.
            if (saveAdditionnalSettings((MrcForwardingType)ultraOptionsForwardingType.CheckedIndex))
            {
                // Setting DialogResult closes the modal form with OK.
                DialogResult = DialogResult.OK;
            }
            else
            {
                // None keeps the dialog open so the user can correct the port. setting.Value may
                // already have been changed in memory above, but it is not saved here.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Raised whenever the checked option changes, whether by the user or by code setting
        /// CheckedIndex.
        /// </summary>
        private void ultraOptionsForwardingType_ValueChanged(object sender, EventArgs e)
        {
            formRefresh();
        }

        private void formRefresh()
        {
            // The map is rebuilt on every call and has one entry for each of the three options.
            // Each entry sets which fields are enabled, fills them and records the option.
            Dictionary<MrcForwardingType, Action> switchPath = new Dictionary<MrcForwardingType, Action>()
            {
                {MrcForwardingType.CentralServer, () =>
                {
                    // This option has no address field. Only the port can be edited.
                    labelAddress.Enabled = false;
                    textEditorAddress.Enabled = false;

                    labelPort.Enabled = true;
                    textEditorPort.Enabled = true;

                    textEditorAddress.Text = string.Empty;
                    // In unattended mode, this option and the custom option read and write the
                    // same port setting. Otherwise each option has its own port setting.
                    textEditorPort.Text = Setting.GetSetting(_isUnattendedConfigurationSettings ? CommonConstants.CentralServer_UnattendedAgentListeningPort :
                        CommonConstants.CentralServer_MrcListeningPort).Value;

                    currentForwardingType = MrcForwardingType.CentralServer;
                } },
                {MrcForwardingType.Router, () =>
                {
                    labelAddress.Enabled = true;
                    textEditorAddress.Enabled = true;

                    labelPort.Enabled = true;
                    textEditorPort.Enabled = true;

                    // Both fields are reloaded from stored settings on each switch. In unattended
                    // mode the port key is the same one the central server option uses.
                    textEditorAddress.Text = Setting.GetSetting(_isUnattendedConfigurationSettings ? CommonConstants.CentralServer_UnattendedAgentListeningIpAddress : 
                        CommonConstants.CentralServer_TcpServerIpAddress).Value;
                    textEditorPort.Text = Setting.GetSetting(_isUnattendedConfigurationSettings ? CommonConstants.CentralServer_UnattendedAgentListeningPort :
                        CommonConstants.CentralServer_TcpServerPort).Value;

                    currentForwardingType = MrcForwardingType.Router;
                } },
                {MrcForwardingType.OTIProxy, () =>
                {
                    // Disabling controls
                    labelAddress.Enabled = false;
                    textEditorAddress.Enabled = false;

                    labelPort.Enabled = false;
                    textEditorPort.Enabled = false;

                    // Fields are cleared when leaving an option. Switching back reloads the stored
                    // values, so unsaved edits are discarded.
                    textEditorAddress.Text = string.Empty;
                    textEditorPort.Text = string.Empty;

                    currentForwardingType = MrcForwardingType.OTIProxy;
                } }
            };

            // Each handler also updates currentForwardingType, which buttonOk_Click compares with
            // the initial type to detect a change.
            switchPath.GetValue((MrcForwardingType)ultraOptionsForwardingType.CheckedIndex).Invoke();
        }

        /// <summary>
        /// Saves the port only if it is within 1..65535; otherwise it warns the user and returns
        /// false.
        /// </summary>
        private bool SavePortSettings(string settingsConstant)
        {
            // Saving port
            var setting_port = Setting.GetSetting(settingsConstant);
            // Int32.TryParse accepts leading zeros, so "0080" becomes 80 and is saved as "80".
            var port = 0;
            // If parsing fails, port stays 0 and the range check rejects it. Empty, non-numeric
            // and overflowing text are all refused the same way. For example, "abc" gives 0 and
            // "70000" gives 70000; both are refused, while "8080" is saved.
            Int32.TryParse(textEditorPort.Text, out port);

            // A value equal to either bound is accepted.
            if (port > MaxPortValue || port < MinPortValue)
            {
                // The caller turns false into DialogResult.None, so the dialog stays open after
                // this warning.
                Utils.ShowWarningMessage(Properties.Resources.DWGUICODE_LK0_19, Properties.Resources.DWGUICODE_LK0_12);
                return false;
            }

            // The value is normalized through the parsed integer instead of storing the raw text.
            setting_port.Value = port.ToString();
            // The port is saved immediately here, unlike the forwarding type, which is only set in
            // memory.
            setting_port.Save();

            return true;
        }

        /// <summary>
        /// Saves the fields belonging to the given option. Returns false only when the port is
        /// rejected.
        /// </summary>
        private bool saveAdditionnalSettings(MrcForwardingType mrcForwardingType)
        {
            // The value comes from CheckedIndex, cast to the enum.
            switch (mrcForwardingType)
            {
                case MrcForwardingType.CentralServer:
                    return SavePortSettings(_isUnattendedConfigurationSettings ? CommonConstants.CentralServer_UnattendedAgentListeningPort :
                        CommonConstants.CentralServer_MrcListeningPort);

                case MrcForwardingType.Router:
                    // Saving IP
                    var setting_ip = Setting.GetSetting(_isUnattendedConfigurationSettings ? CommonConstants.CentralServer_UnattendedAgentListeningIpAddress :
                        CommonConstants.CentralServer_TcpServerIpAddress);
                    // The address is stored as typed. Its format is not checked.
                    var ip = textEditorAddress.Text;
                    // A blank or whitespace-only address keeps the previously stored address.
                    if (!string.IsNullOrEmpty(ip) && !string.IsNullOrWhiteSpace(ip))
                    {
                        setting_ip.Value = ip;
                        setting_ip.Save();
                    }

                    // The address has already been saved above, so a rejected port still leaves a
                    // new address stored.
                    return SavePortSettings(_isUnattendedConfigurationSettings ? CommonConstants.CentralServer_UnattendedAgentListeningPort :
                        CommonConstants.CentralServer_TcpServerPort);

                // This option has no address or port to save. Unknown values are also accepted
                // without saving anything.
                case MrcForwardingType.OTIProxy:
                // This branch saves nothing and always reports success.
                default:
                    return true;
            }
        }

        /// <summary>
        /// The standard designer dispose pattern. The container is disposed only when disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and wiring. It hooks buttonOk_Click and the option set's ValueChanged
        /// handler, gives buttonOk DialogResult.OK and buttonCancel DialogResult.Cancel, and makes
        /// them the form's accept and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditInternetProxySettingsForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.buttonOk = new Infragistics.Win.Misc.UltraButton();
            this.labelAddress = new Infragistics.Win.Misc.UltraLabel();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBoxForwardType = new System.Windows.Forms.GroupBox();
            this.ultraOptionsForwardingType = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.groupBoxConnectionDetails = new System.Windows.Forms.GroupBox();
            this.labelPortHintWarn = new Infragistics.Win.Misc.UltraLabel();
            this.labelPortDescription = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorPort = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.textEditorAddress = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.labelPort = new Infragistics.Win.Misc.UltraLabel();
            this.linkLabelForwardingHelp = new System.Windows.Forms.LinkLabel();
            this.panel1.SuspendLayout();
            this.groupBoxForwardType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionsForwardingType)).BeginInit();
            this.groupBoxConnectionDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorAddress)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // labelAddress
            // 
            resources.ApplyResources(this.labelAddress, "labelAddress");
            this.labelAddress.Name = "labelAddress";
            // 
            // labelSeparator
            // 
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.BackColor = System.Drawing.Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelSeparator.Name = "labelSeparator";
            // 
            // ultraPictureBox1
            // 
            this.ultraPictureBox1.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureBox1.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraPictureBox1.Image = resources.GetObject("ultraPictureBox1.Image");
            resources.ApplyResources(this.ultraPictureBox1, "ultraPictureBox1");
            this.ultraPictureBox1.Name = "ultraPictureBox1";
            this.ultraPictureBox1.ScaleImage = Infragistics.Win.ScaleImage.Never;
            this.ultraPictureBox1.UseAppStyling = false;
            this.ultraPictureBox1.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ultraPictureBox1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.ultraPictureBox1);
            this.panel1.Controls.Add(this.labelTitle);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // groupBoxForwardType
            // 
            resources.ApplyResources(this.groupBoxForwardType, "groupBoxForwardType");
            this.groupBoxForwardType.Controls.Add(this.ultraOptionsForwardingType);
            this.groupBoxForwardType.Name = "groupBoxForwardType";
            this.groupBoxForwardType.TabStop = false;
            // 
            // ultraOptionsForwardingType
            // 
            resources.ApplyResources(this.ultraOptionsForwardingType, "ultraOptionsForwardingType");
            this.ultraOptionsForwardingType.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraOptionsForwardingType.ItemSpacingVertical = 5;
            this.ultraOptionsForwardingType.MinColumnWidth = 300;
            this.ultraOptionsForwardingType.Name = "ultraOptionsForwardingType";
            this.ultraOptionsForwardingType.TextIndentation = 4;
            this.ultraOptionsForwardingType.ValueChanged += new System.EventHandler(this.ultraOptionsForwardingType_ValueChanged);
            // 
            // groupBoxConnectionDetails
            // 
            resources.ApplyResources(this.groupBoxConnectionDetails, "groupBoxConnectionDetails");
            this.groupBoxConnectionDetails.Controls.Add(this.labelPortHintWarn);
            this.groupBoxConnectionDetails.Controls.Add(this.labelPortDescription);
            this.groupBoxConnectionDetails.Controls.Add(this.textEditorPort);
            this.groupBoxConnectionDetails.Controls.Add(this.textEditorAddress);
            this.groupBoxConnectionDetails.Controls.Add(this.labelPort);
            this.groupBoxConnectionDetails.Controls.Add(this.labelAddress);
            this.groupBoxConnectionDetails.Name = "groupBoxConnectionDetails";
            this.groupBoxConnectionDetails.TabStop = false;
            // 
            // labelPortHintWarn
            // 
            appearance1.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.labelPortHintWarn.Appearance = appearance1;
            resources.ApplyResources(this.labelPortHintWarn, "labelPortHintWarn");
            this.labelPortHintWarn.Name = "labelPortHintWarn";
            // 
            // labelPortDescription
            // 
            appearance2.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this.labelPortDescription.Appearance = appearance2;
            resources.ApplyResources(this.labelPortDescription, "labelPortDescription");
            this.labelPortDescription.Name = "labelPortDescription";
            // 
            // textEditorPort
            // 
            resources.ApplyResources(this.textEditorPort, "textEditorPort");
            this.textEditorPort.Name = "textEditorPort";
            // 
            // textEditorAddress
            // 
            resources.ApplyResources(this.textEditorAddress, "textEditorAddress");
            this.textEditorAddress.Name = "textEditorAddress";
            // 
            // labelPort
            // 
            resources.ApplyResources(this.labelPort, "labelPort");
            this.labelPort.Name = "labelPort";
            // 
            // linkLabelForwardingHelp
            // 
            resources.ApplyResources(this.linkLabelForwardingHelp, "linkLabelForwardingHelp");
            this.linkLabelForwardingHelp.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkLabelForwardingHelp.Name = "linkLabelForwardingHelp";
            this.linkLabelForwardingHelp.TabStop = true;
            // 
            // EditInternetProxySettingsForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.linkLabelForwardingHelp);
            this.Controls.Add(this.groupBoxConnectionDetails);
            this.Controls.Add(this.groupBoxForwardType);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditInternetProxySettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.groupBoxForwardType.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionsForwardingType)).EndInit();
            this.groupBoxConnectionDetails.ResumeLayout(false);
            this.groupBoxConnectionDetails.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorAddress)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
