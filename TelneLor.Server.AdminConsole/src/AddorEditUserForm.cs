/*
 * A dialog for adding a new user or editing an existing one: it collects login name, full name,
 * description, password and administrator flag. The parameterless constructor sets up add mode,
 * while the other constructor fills the editors from an existing user, keeps its id and disables
 * both password boxes. Load applies the title and OK caption chosen by the constructor and shows
 * the hint for the current mode. On OK the login name is checked, and in add mode the passwords
 * too; any failure sets DialogResult to None so the dialog stays open.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;

namespace TelneLor.Server.AdminConsole
{
    public partial class AddorEditUserForm : System.Windows.Forms.Form
    {
        private readonly string _title = String.Empty;
        private readonly string _buttonOkCaption = String.Empty;
        private readonly string _messageBoxTitle = String.Empty;
        /// <summary>
        /// Guid.Empty marks add mode and any other value marks edit mode; the id is also passed
        /// with the name to IsLoginNameTaken.
        /// </summary>
        private readonly Guid _userId = Guid.Empty;

        /// <summary>
        /// Trimmed to match the value validated in buttonOk_Click, so "  bob " yields "bob"; the
        /// other properties return the raw text.
        /// </summary>
        public string LoginName { get { return textEditorLoginName.Text.Trim(); } }
        public string FullName { get { return textEditorFullName.Text; } }
        public string Password { get { return textEditorPassword.Text; } }
        public string Description { get { return textEditorDescription.Text; } }
        public bool IsAdministrator { get { return checkEditorAdministrator.Checked; } }

        public AddorEditUserForm()
        {
            this.InitializeComponent();

            // In add mode the title, OK caption and message box title all share one resource
            // string.
            string str = Resources.DWGUICODE_OK0_15;

            _title = str;
            _buttonOkCaption = str;
            _messageBoxTitle = str;
        }

        public AddorEditUserForm(Guid userId, string loginName, string fullName, bool userEnabled, string description,
            bool isAdmin)
        {
            this.InitializeComponent();

            string str = Resources.DWGUICODE_OK0_16;

            _title = str;
            _messageBoxTitle = str;

            _buttonOkCaption = Resources.DWGUICODE_OK0_17;
            _userId = userId;
            textEditorLoginName.Text = loginName;
            textEditorFullName.Text = fullName;
            textEditorDescription.Text = description;
            checkEditorAdministrator.Checked = isAdmin;

            // Passwords cannot be changed in edit mode, which is why buttonOk_Click checks them
            // only when _userId is empty.
            textEditorPassword.Enabled = false;
            textEditorConfirmPassword.Enabled = false;
        }

        private void AddorEditUserForm_Load(object sender, EventArgs e)
        {
            // Replaces the text that InitializeComponent loaded from resources with the
            // mode-specific title and caption.
            Text = _title;
            buttonOk.Text = _buttonOkCaption;

            labelHintNewUser.Visible = (_userId == Guid.Empty);
            labelHintExistingUser.Visible = (_userId != Guid.Empty);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            string loginName = textEditorLoginName.Text;
            loginName = loginName.Trim();

            bool valid = ValidateLoginName(loginName, _messageBoxTitle);

            if (!valid)
            {
                textEditorLoginName.SelectAll();
                this.ActiveControl = textEditorLoginName;
                // The designer gives the OK button DialogResult.OK, so resetting it to None here
                // keeps the dialog open after the error.
                this.DialogResult = DialogResult.None;
                return;
            }

            if (_userId == Guid.Empty)
            {
                // validate passwords
                string password = this.textEditorPassword.Text;
                string confirmPassword = this.textEditorConfirmPassword.Text;

                bool success = CredentialsValidation.ValidatePasswords(password, confirmPassword, _messageBoxTitle);

                if (!success)
                {
                    // Both boxes are cleared so the user retypes the pair, and focus returns to
                    // the first one.
                    textEditorPassword.Text = String.Empty;
                    textEditorConfirmPassword.Text = String.Empty;

                    this.ActiveControl = textEditorPassword;
                    this.DialogResult = DialogResult.None;
                }
            }
        }

        private bool ValidateLoginName(string loginName, string messageBoxTitle)
        {
            // first check to see if the login name has only valid characters
            RuleArgs args = new RuleArgs("LoginName");
            // The rule fills args.Description with the reason on failure, and that text is what is
            // shown next.
            bool valid = CredentialsValidation.CheckLoginNameRule(loginName, args);

            if (!valid)
            {
                Utils.ShowErrorMessage(args.Description, messageBoxTitle);
                return false;
            }

            // next, check to see if the login name is already taken
            bool nameTaken = LicensedUser.IsLoginNameTaken(loginName, _userId);
            // A taken name gets a fixed resource message rather than a rule description.
            if (nameTaken)
            {
                Utils.ShowErrorMessage(Resources.DWGUICODE_OK0_18, messageBoxTitle);
                return false;
            }

            return true;
        }
    }
}
