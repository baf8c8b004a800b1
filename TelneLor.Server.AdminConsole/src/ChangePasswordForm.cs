/*
 * Collects the current password and a new one typed twice, all in masked text boxes, and hands the
 * entries back through CurrentPassword and NewPassword for the caller to read once the dialog
 * closes. buttonOk has no DialogResult of its own: its click handler sets OK only when
 * PasswordsMatch holds, and otherwise keeps the form open with the confirmation box focused and
 * selected. Cancel closes at once with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Asks for a user's current password and a new one typed twice. OK is taken only when both
    /// new entries match; the caller sends the change to the server.
    /// </summary>
    public class ChangePasswordForm : Form
    {
        private Label labelUser;
        private Label labelCurrentPassword;
        private TextBox textBoxCurrentPassword;
        private Label labelNewPassword;
        private TextBox textBoxNewPassword;
        private Label labelConfirmPassword;
        private TextBox textBoxConfirmPassword;
        private Button buttonOk;
        private Button buttonCancel;

        public ChangePasswordForm(string loginName, string fullName, bool isAdminMode)
        {
            InitializeComponent();

            LoginName = loginName;
            IsAdminMode = isAdminMode;
            // With a null or empty full name only the login name shows; otherwise the label reads
            // "Full Name (login)".
            labelUser.Text = string.IsNullOrEmpty(fullName) ? loginName : string.Format("{0} ({1})", fullName, loginName);
        }

        public string LoginName { get; private set; }

        /// <summary>
        /// Whether the signed-in user is an administrator.
        /// </summary>
        public bool IsAdminMode { get; private set; }

        public string CurrentPassword
        {
            // Read from the text box at call time, so it returns whatever the box holds, also
            // after Cancel.
            get { return textBoxCurrentPassword.Text; }
        }

        public string NewPassword
        {
            get { return textBoxNewPassword.Text; }
        }

        /// <summary>
        /// The two entries of the new password are the same.
        /// </summary>
        internal static bool PasswordsMatch(string newPassword, string confirmPassword)
        {
            // Ordinal comparison, so case and culture count: "Abc" and "abc" differ, while two
            // empty strings or two nulls match.
            return string.Equals(newPassword, confirmPassword, StringComparison.Ordinal);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (!PasswordsMatch(textBoxNewPassword.Text, textBoxConfirmPassword.Text))
            {
                // Focusing and selecting the confirmation text lets the user retype it at once;
                // nothing else signals the mismatch.
                textBoxConfirmPassword.Focus();
                textBoxConfirmPassword.SelectAll();
                return;
            }

            // Setting DialogResult on a form shown with ShowDialog closes it with that result.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelUser = new Label();
            this.labelCurrentPassword = new Label();
            this.textBoxCurrentPassword = new TextBox();
            this.labelNewPassword = new Label();
            this.textBoxNewPassword = new TextBox();
            this.labelConfirmPassword = new Label();
            this.textBoxConfirmPassword = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Location = new Point(12, 12);
            this.labelUser.Name = "labelUser";
            // 
            // labelCurrentPassword, textBoxCurrentPassword
            // 
            this.labelCurrentPassword.AutoSize = true;
            this.labelCurrentPassword.Location = new Point(12, 42);
            this.labelCurrentPassword.Name = "labelCurrentPassword";
            this.labelCurrentPassword.Text = "labelCurrentPassword.Text";
            this.textBoxCurrentPassword.Location = new Point(180, 39);
            this.textBoxCurrentPassword.Name = "textBoxCurrentPassword";
            this.textBoxCurrentPassword.Size = new Size(180, 20);
            this.textBoxCurrentPassword.UseSystemPasswordChar = true;
            // 
            // labelNewPassword, textBoxNewPassword
            // 
            this.labelNewPassword.AutoSize = true;
            this.labelNewPassword.Location = new Point(12, 72);
            this.labelNewPassword.Name = "labelNewPassword";
            this.labelNewPassword.Text = "labelNewPassword.Text";
            this.textBoxNewPassword.Location = new Point(180, 69);
            this.textBoxNewPassword.Name = "textBoxNewPassword";
            this.textBoxNewPassword.Size = new Size(180, 20);
            this.textBoxNewPassword.UseSystemPasswordChar = true;
            // 
            // labelConfirmPassword, textBoxConfirmPassword
            // 
            this.labelConfirmPassword.AutoSize = true;
            this.labelConfirmPassword.Location = new Point(12, 102);
            this.labelConfirmPassword.Name = "labelConfirmPassword";
            this.labelConfirmPassword.Text = "labelConfirmPassword.Text";
            this.textBoxConfirmPassword.Location = new Point(180, 99);
            this.textBoxConfirmPassword.Name = "textBoxConfirmPassword";
            this.textBoxConfirmPassword.Size = new Size(180, 20);
            this.textBoxConfirmPassword.UseSystemPasswordChar = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new Point(204, 135);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = DialogResult.OK.ToString();
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(285, 135);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = DialogResult.Cancel.ToString();
            // 
            // ChangePasswordForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(375, 170);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.labelCurrentPassword);
            this.Controls.Add(this.textBoxCurrentPassword);
            this.Controls.Add(this.labelNewPassword);
            this.Controls.Add(this.textBoxNewPassword);
            this.Controls.Add(this.labelConfirmPassword);
            this.Controls.Add(this.textBoxConfirmPassword);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangePasswordForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ChangePasswordForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
