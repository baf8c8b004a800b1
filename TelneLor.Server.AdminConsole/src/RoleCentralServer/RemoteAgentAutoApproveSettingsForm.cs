/*
 * Reads the setting's text into a bool and shows it as two single-item option sets working as a
 * radio pair. The Enabled and Disabled ValueChanged handlers share the optionSetEventEnabled flag,
 * so each can clear the other set without re-entering, and they record the user's choice in
 * newValue. On OK, a changed value may first need confirmation, based on how many unattended
 * agents are pending. Declining restores the pair to the loaded value and saves nothing. Accepted
 * changes go through SetSettings, which saves the setting, approves all agents when enabling, and
 * has the main form refresh its banner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    /// <summary>
    /// Dialog that switches remote-agent auto-approval on or off and persists the choice to the
    /// given setting.
    /// </summary>
    public class RemoteAgentAutoApproveSettingsForm : Form
    {
        static readonly ISWLogger log = new SWLogger();
        /// <summary>
        /// Each option set holds one item, so index 0 selects it and -1 clears it. Together, the
        /// two sets act as one radio pair.
        /// </summary>
        static readonly int Checked = 0;
        static readonly int Unchecked = -1;
        /// <summary>
        /// Enabling with this many pending agents or more asks first. For example, 500 prompts and
        /// 499 does not.
        /// </summary>
        static readonly int noticeableAmountOfHosts = 500;
        /// <summary>
        /// Read in the constructor and written back by SetSettings.
        /// </summary>
        private Setting setting;
        /// <summary>
        /// The value last shown through SetState. OK compares newValue against it to decide whether
        /// anything changed.
        /// </summary>
        private bool currentValue;
        /// <summary>
        /// The user's pending choice. It starts equal to currentValue and is updated only by the
        /// two ValueChanged handlers.
        /// </summary>
        private bool newValue;
        /// <summary>
        /// Cleared while a handler runs, so nested ValueChanged events are ignored until it is set
        /// back.
        /// </summary>
        private bool optionSetEventEnabled = true;

        private IContainer components;
        private Panel panel1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private Label labelTitle;
        private Label labelSeparator;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetEnabled;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetDisabled;
        private Label label1;
        private Label label2;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private Infragistics.Win.Misc.UltraButton buttonOk;

        public RemoteAgentAutoApproveSettingsForm(Setting setting)
        {
            InitializeComponent();

            this.setting = setting;
            // This is an ordinal, case-sensitive match on "True". Any other text, including
            // "true", reads as disabled.
            newValue = Boolean.TrueString == setting.Value;

            // Must follow InitializeComponent, since it writes the option sets' CheckedIndex. It
            // also makes the loaded value currentValue, so OK with no change saves nothing.
            SetState(newValue);
        }

        private void SetSettings(Boolean value)
        {
            // The setting is saved before ApproveAll, and the banner refresh runs last.
            setting.Value = value.ToString();
            setting.Save();   
                     
            if (value)
            {
                log.Info("Calling ApproveAll from Auto-approval.");
                UnattendedAgentList.ApproveAll();
            }

            MainForm.Instance.RefreshAutoApproveBanner();
        }

        /// <summary>
        /// One set gets index 0 and the other gets -1, so exactly one item shows as selected.
        /// </summary>
        private void SetState(Boolean value)
        {
            currentValue = value;
            if (currentValue) // true
            {
                ultraOptionSetEnabled.CheckedIndex = Checked;
                ultraOptionSetDisabled.CheckedIndex = Unchecked;
            }
            else // false
            {
                ultraOptionSetEnabled.CheckedIndex = Unchecked;
                ultraOptionSetDisabled.CheckedIndex = Checked;
            }
        }

        private void ultraOptionSetEnabled_ValueChanged(object sender, EventArgs e)
        {
            if (optionSetEventEnabled)
            {
                // Setting the other set's CheckedIndex raises its ValueChanged. This flag keeps
                // that handler from running again in the middle of this one.
                optionSetEventEnabled = false;
                // Only a selection changes newValue; clearing an item leaves it as is.
                if (ultraOptionSetEnabled.CheckedIndex == Checked)
                {
                    ultraOptionSetDisabled.CheckedIndex = Unchecked;
                    newValue = true;
                }
                optionSetEventEnabled = true;
            }
        }

        /// <summary>
        /// Mirrors the Enabled handler: selecting the Disabled item clears the Enabled set and sets
        /// newValue to false.
        /// </summary>
        private void ultraOptionSetDisabled_ValueChanged(object sender, EventArgs e)
        {
            if (optionSetEventEnabled)
            {
                optionSetEventEnabled = false;
                if (ultraOptionSetDisabled.CheckedIndex == Checked)
                {
                    ultraOptionSetEnabled.CheckedIndex = Unchecked;
                    newValue = false;
                }
                optionSetEventEnabled = true;
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // If nothing changed, the dialog closes without saving or prompting.
            if (newValue != currentValue)
            {
                // Counted once and used by both branches. Only agents with Pending status count.
                int unprocessedHosts = UnattendedAgentList.CountUnattendedAgentsByStatus(UnattendedAgent.AgentStatus.Pending);
                if (newValue) // true
                {
                    if (unprocessedHosts >= noticeableAmountOfHosts)
                    {
                        // Formats the pending count into the resource text of the confirmation
                        // message.
                        String msg = String.Format(Resources.DWGUICODE_OF0_24, unprocessedHosts);
                        DialogResult dialogResult = MessageBox.Show(msg, Resources.DWGUICODE_OF0_25, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                        // No and Cancel both restore the radio pair and keep the dialog open, with
                        // nothing saved.
                        if (dialogResult != DialogResult.Yes)
                        {
                            // The loaded value was false here, since enabling was the change being
                            // declined.
                            SetState(false);
                            return;
                        }
                    }
                }
                else // false
                {
                    // Disabling asks whenever at least one agent is pending.
                    if (unprocessedHosts > 0)
                    {
                        DialogResult dialogResult = MessageBox.Show(Resources.DWGUICODE_OF0_27, Resources.DWGUICODE_OF0_26, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                        if (dialogResult != DialogResult.Yes)
                        {
                            // The loaded value was true here, since disabling was the change being
                            // declined.
                            SetState(true);
                            return;
                        }
                    }
                }

                // Reached only when the value changed and no prompt was declined.
                SetSettings(newValue);
            }

            // Reached both after a save and when the value did not change.
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Leaves the setting untouched, and newValue is discarded with the form.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both option items hold DataValue true; the handlers read CheckedIndex, not the item
        /// value. The Checked state set on valueListItem3 here is overridden by the constructor's
        /// SetState.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RemoteAgentAutoApproveSettingsForm));
            Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            panel1 = new Panel();
            ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            labelTitle = new Label();
            labelSeparator = new Label();
            ultraOptionSetEnabled = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            ultraOptionSetDisabled = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            label1 = new Label();
            label2 = new Label();
            buttonCancel = new Infragistics.Win.Misc.UltraButton();
            buttonOk = new Infragistics.Win.Misc.UltraButton();
            panel1.SuspendLayout();
            ((ISupportInitialize)ultraOptionSetEnabled).BeginInit();
            ((ISupportInitialize)ultraOptionSetDisabled).BeginInit();
            SuspendLayout();
            //
            // panel1
            //
            resources.ApplyResources(panel1, "panel1");
            panel1.BackColor = Color.White;
            panel1.Controls.Add(ultraPictureBox1);
            panel1.Controls.Add(labelTitle);
            panel1.Name = "panel1";
            //
            // ultraPictureBox1
            //
            resources.ApplyResources(ultraPictureBox1, "ultraPictureBox1");
            ultraPictureBox1.BorderShadowColor = Color.Empty;
            ultraPictureBox1.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            ultraPictureBox1.Image = resources.GetObject("ultraPictureBox1.Image");
            ultraPictureBox1.Name = "ultraPictureBox1";
            ultraPictureBox1.ScaleImage = Infragistics.Win.ScaleImage.Never;
            ultraPictureBox1.UseAppStyling = false;
            ultraPictureBox1.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            ultraPictureBox1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            //
            // labelTitle
            //
            resources.ApplyResources(labelTitle, "labelTitle");
            labelTitle.Name = "labelTitle";
            //
            // labelSeparator
            //
            resources.ApplyResources(labelSeparator, "labelSeparator");
            labelSeparator.BackColor = Color.Black;
            labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            labelSeparator.ForeColor = SystemColors.ControlDarkDark;
            labelSeparator.Name = "labelSeparator";
            //
            // ultraOptionSetEnabled
            //
            resources.ApplyResources(ultraOptionSetEnabled, "ultraOptionSetEnabled");
            ultraOptionSetEnabled.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem3.CheckState = CheckState.Checked;
            valueListItem3.DataValue = true;
            resources.ApplyResources(valueListItem3, "valueListItem3");
            valueListItem3.ForceApplyResources = "";
            ultraOptionSetEnabled.Items.AddRange(new Infragistics.Win.ValueListItem[] { valueListItem3 });
            ultraOptionSetEnabled.ItemSpacingVertical = 10;
            ultraOptionSetEnabled.MinColumnWidth = 222;
            ultraOptionSetEnabled.Name = "ultraOptionSetEnabled";
            ultraOptionSetEnabled.TextIndentation = 5;
            ultraOptionSetEnabled.ValueChanged += new EventHandler(ultraOptionSetEnabled_ValueChanged);
            //
            // ultraOptionSetDisabled
            //
            resources.ApplyResources(ultraOptionSetDisabled, "ultraOptionSetDisabled");
            ultraOptionSetDisabled.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem1.DataValue = true;
            resources.ApplyResources(valueListItem1, "valueListItem1");
            valueListItem1.ForceApplyResources = "";
            ultraOptionSetDisabled.Items.AddRange(new Infragistics.Win.ValueListItem[] { valueListItem1 });
            ultraOptionSetDisabled.ItemSpacingVertical = 10;
            ultraOptionSetDisabled.MinColumnWidth = 222;
            ultraOptionSetDisabled.Name = "ultraOptionSetDisabled";
            ultraOptionSetDisabled.TextIndentation = 5;
            ultraOptionSetDisabled.ValueChanged += new EventHandler(ultraOptionSetDisabled_ValueChanged);
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.ForeColor = Color.DimGray;
            label1.Name = "label1";
            //
            // label2
            //
            label2.ForeColor = Color.DimGray;
            label2.Name = "label2";
            resources.ApplyResources(label2, "label2");
            //
            // buttonCancel
            //
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            //
            // buttonOk
            //
            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Name = "buttonOk";
            buttonOk.Click += new EventHandler(buttonOk_Click);
            //
            // RemoteAgentAutoApproveSettingsForm
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(ultraOptionSetDisabled);
            Controls.Add(ultraOptionSetEnabled);
            Controls.Add(labelSeparator);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RemoteAgentAutoApproveSettingsForm";
            panel1.ResumeLayout(false);
            ((ISupportInitialize)ultraOptionSetEnabled).EndInit();
            ((ISupportInitialize)ultraOptionSetDisabled).EndInit();
            ResumeLayout(false);
        }
    }
}
