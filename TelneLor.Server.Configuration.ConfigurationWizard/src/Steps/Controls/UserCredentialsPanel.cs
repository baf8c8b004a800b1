/*
 * Shows a chosen account's user name and password read-only, with the wording for its user type.
 * Setup stores the type and credential in fields, then InitResources sets fonts, localized text
 * and the component list from the type, and SetupControls fills the disabled editors from the
 * credential. The link opens a help topic in the parent form's help file.
 */
using TelneLor.Server.Configuration.ConfigurationWizard.Helper;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls
{
    public partial class UserCredentialsPanel : UserControl
    {
        public UserCredentialsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setup must run before the panel shows anything useful. The fields are assigned first
        /// because InitResources reads _userType and SetupControls reads _userCredential. A null
        /// credential makes SetupControls throw.
        /// </summary>
        public void Setup(UserType userType, NetworkCredential userCredential)
        {
            this.Visible = true;
            _userType = userType;
            _userCredential = userCredential;
            InitResources();
            SetupControls();
        }

        /// <summary>
        /// Localizes the strings used by the user credentials panel
        /// </summary>
        private void InitResources()
        {
            this.userNameLabel.Font = this.passLabel.Font = userNameLabel.Font = DefaultTextFont;
            this.userTypeLabel.Font = DefaultBoldedFont;
            this.userNameLabel.Text = Properties.Resources.DWGUICODE_OH0_1;
            this.passLabel.Text = Properties.Resources.DWGUICODE_OH0_2;
            // The list is cleared first so that calling Setup again replaces the items rather than
            // appending a second set.
            this.listComponents.Items.Clear();
            this.learnMoreLinkLabel.Text = Properties.Resources.DWGUICODE_OH0_21;

            // AdminConsole lists one component and MrcConsole lists two. Any other value leaves
            // both type labels with their existing text and the list empty.
            switch (_userType)
            {
                case UserType.AdminConsole:
                    {
                        this.userTypeLabel.Text = Properties.Resources.DWGUICODE_OH0_16;
                        this.userTypeDetailsLabel.Text = Properties.Resources.DWGUICODE_OH0_18;
                        this.listComponents.Items.Add(Properties.Resources.DWGUICODE_YO0_45);
                        break;
                    }

                case UserType.MrcConsole:
                    {
                        this.userTypeLabel.Text = Properties.Resources.DWGUICODE_OH0_17;
                        this.userTypeDetailsLabel.Text = Properties.Resources.DWGUICODE_OH0_19;
                        this.listComponents.Items.Add(Properties.Resources.DWGUICODE_YO0_43);
                        this.listComponents.Items.Add(Properties.Resources.DWGUICODE_YO0_44);
                        break;
                    }
            }
        }

        /// <summary>
        /// Both editors are made read-only and disabled, so the values can be seen but not edited
        /// or focused.
        /// </summary>
        private void SetupControls()
        {
            this.userTextEditor.ReadOnly = true;
            this.userTextEditor.Enabled = false;
            this.userTextEditor.Appearance.BackColor = System.Drawing.Color.White;

            this.passTextEditor.ReadOnly = true;
            this.passTextEditor.Enabled = false;
            this.passTextEditor.Appearance.BackColor = System.Drawing.Color.White;

            // Credential values are copied as they are now, so later changes to the
            // NetworkCredential are not shown until Setup runs again.
            this.userTextEditor.Text = _userCredential.UserName;
            this.passTextEditor.Text = _userCredential.Password;

            this.hostPanel.Appearance.BackColor = System.Drawing.Color.White;
            this.hostPanel.Appearance.BorderColor = System.Drawing.Color.FromArgb(192, 192, 192);
        }

        private void LearnMoreLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The help file path and the topic both come from HelpGuideTopicsHelper. ParentForm
            // becomes the owner of the help window.
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), HelpGuideTopicsHelper.GetAboultDefaultAccount());
        }

        #region - Fields -

        private UserType _userType;
        private System.Net.NetworkCredential _userCredential;
        #endregion
    }
}
