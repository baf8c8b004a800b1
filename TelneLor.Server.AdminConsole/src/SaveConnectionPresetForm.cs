/*
 * Saves or deletes a connection preset, depending on which constructor built the dialog. Both
 * constructors hand the combo to the caller's refreshPresets to fill it with existing presets. On
 * OK, the trimmed name becomes a subkey path that goes to StorePreset or DeletePreset. On success,
 * PresetName and DialogResult are set; a failure is logged and shown, and the dialog stays open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Credentials;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Saves the login form's connection under a preset name, or deletes a preset. A preset is a
    /// registry key under PresetsFunctionality.CurrentUserStoragePresetKey named after it, and its
    /// credentials are kept in the credential store under the same name.
    /// </summary>
    public class SaveConnectionPresetForm : Form
    {
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Set only by the delete constructor. In delete mode the connection fields below stay
        /// unset, and only the save branch of the OK handler reads them.
        /// </summary>
        private readonly bool deleteMode;
        private readonly string username;
        /// <summary>
        /// Passed on unevaluated to StorePreset; this form never calls it.
        /// </summary>
        private readonly Func<string> password;
        private readonly string server;
        private readonly string port;
        private readonly PresetsFunctionality.UserAuthenticationType authenticationType;

        private Label labelPresetName;
        private UltraComboEditor comboPresetName;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// Save mode: the connection given is stored under the name the user types or picks.
        /// </summary>
        public SaveConnectionPresetForm(Action<UltraComboEditor, bool> refreshPresets, string username, Func<string> password,
            string server, string port, PresetsFunctionality.UserAuthenticationType authenticationType)
        {
            this.username = username;
            this.password = password;
            this.server = server;
            this.port = port;
            this.authenticationType = authenticationType;

            // The combo only exists after InitializeComponent, so it must run before
            // refreshPresets receives it.
            InitializeComponent();
            refreshPresets(comboPresetName, false);
        }

        /// <summary>
        /// Delete mode: the preset the user picks, selectedPreset at first, is deleted.
        /// </summary>
        public SaveConnectionPresetForm(Action<UltraComboEditor, bool> refreshPresets, string selectedPreset)
        {
            deleteMode = true;

            InitializeComponent();
            // Delete mode takes only a listed preset. Save mode keeps the combo editable so that a
            // new name can be typed.
            comboPresetName.DropDownStyle = DropDownStyle.DropDownList;
            refreshPresets(comboPresetName, false);
            foreach (ValueListItem item in comboPresetName.Items)
            {
                // Compares without case, so a selectedPreset of "office" picks the item "Office".
                // The first match wins; with no match, the selection stays as refreshPresets left
                // it.
                if (item.DisplayText.Equals(selectedPreset, StringComparison.InvariantCultureIgnoreCase))
                {
                    comboPresetName.SelectedItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// The name of the preset saved or deleted.
        /// </summary>
        public string PresetName { get; private set; }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Reads Text rather than the selected item, so a typed name works as well as a picked
            // one.
            var presetName = comboPresetName.Text.Trim();
            if (string.IsNullOrEmpty(presetName))
            {
                // Nothing named, nothing done: the dialog stays open.
                comboPresetName.Focus();
                return;
            }

            // Path.Combine joins the preset root key and the preset name with a backslash, giving
            // the preset's own subkey path.
            var presetKey = Path.Combine(PresetsFunctionality.CurrentUserStoragePresetKey, presetName);
            try
            {
                if (deleteMode)
                {
                    _log.InfoFormat("Deleting connection preset [{0}].", presetName);
                    PresetsFunctionality.DeletePreset(presetKey, presetName);
                }
                else
                {
                    _log.InfoFormat("Saving connection preset [{0}] for server [{1}:{2}].", presetName, server, port);
                    PresetsFunctionality.StorePreset(presetKey, presetName, username, password, server, port, authenticationType);
                }

                // Set only after the store or delete returns, so after Cancel or a failure
                // PresetName stays null.
                PresetName = presetName;
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Exception occured while storing connection preset {0}.", presetName), ex);
                // DialogResult is left unset here, so the dialog stays open and OK can be tried
                // again.
                AppExceptionHandler.ShowThreadExceptionDialog(ex);
            }
        }

        private void InitializeComponent()
        {
            this.labelPresetName = new Label();
            this.comboPresetName = new UltraComboEditor();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelPresetName
            // 
            this.labelPresetName.AutoSize = true;
            this.labelPresetName.Location = new Point(12, 15);
            this.labelPresetName.Name = "labelPresetName";
            this.labelPresetName.Text = "labelPresetName.Text";
            // 
            // comboPresetName
            // 
            this.comboPresetName.Location = new Point(12, 35);
            this.comboPresetName.Name = "comboPresetName";
            this.comboPresetName.Size = new Size(296, 21);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new Point(152, 70);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = DialogResult.OK.ToString();
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(233, 70);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = DialogResult.Cancel.ToString();
            // 
            // SaveConnectionPresetForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(320, 105);
            this.Controls.Add(this.labelPresetName);
            this.Controls.Add(this.comboPresetName);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveConnectionPresetForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "SaveConnectionPresetForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
