/*
 * Shows how many of the selected users are administrators. Callers read IsAdministrator for the
 * box's state when OK is pressed.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    /// <summary>
    /// Sets or clears administrator rights for the selected users. The box starts checked when
    /// every selected user is an administrator already.
    /// </summary>
    public class ChangePermissionsForUsersForm : Form
    {
        private Label labelUsersCount;
        private CheckBox checkBoxAdministrator;
        private Button buttonOk;
        private Button buttonCancel;

        public ChangePermissionsForUsersForm(int usersCount, int administratorsCount)
        {
            InitializeComponent();

            // Shows administrators over users; for example, 2 administrators among 5 users shows
            // "2 / 5".
            labelUsersCount.Text = string.Format(CultureInfo.CurrentCulture, "{0} / {1}", administratorsCount, usersCount);
            // With 3 of 3 the box starts checked, with 2 of 3 unchecked; zero users never starts
            // checked.
            checkBoxAdministrator.Checked = usersCount > 0 && administratorsCount == usersCount;
        }

        /// <summary>
        /// Whether the users are to be administrators.
        /// </summary>
        public bool IsAdministrator
        {
            get { return checkBoxAdministrator.Checked; }
        }

        private void InitializeComponent()
        {
            this.labelUsersCount = new Label();
            this.checkBoxAdministrator = new CheckBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelUsersCount
            // 
            this.labelUsersCount.AutoSize = true;
            this.labelUsersCount.Location = new Point(12, 12);
            this.labelUsersCount.Name = "labelUsersCount";
            // 
            // checkBoxAdministrator
            // 
            this.checkBoxAdministrator.AutoSize = true;
            this.checkBoxAdministrator.Location = new Point(12, 40);
            this.checkBoxAdministrator.Name = "checkBoxAdministrator";
            this.checkBoxAdministrator.Text = "checkBoxAdministrator.Text";
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(134, 75);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = DialogResult.OK.ToString();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(215, 75);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = DialogResult.Cancel.ToString();
            // 
            // ChangePermissionsForUsersForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(305, 110);
            this.Controls.Add(this.labelUsersCount);
            this.Controls.Add(this.checkBoxAdministrator);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangePermissionsForUsersForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ChangePermissionsForUsersForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
