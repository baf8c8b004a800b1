/*
 * Dialog that asks for a host list folder name under a read-only destination shown to the user.
 * Clicking OK validates the trimmed name through RoleHelper.GlobalHostLists and keeps the dialog
 * open with a warning when the name is rejected.
 */
using System;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public partial class AddOrEditHostListFolderForm : Form
    {
        /// <summary>
        /// Trimmed, so surrounding spaces never reach validation or the caller.
        /// </summary>
        public string FolderName
        {
            get
            {
                return textEditorFolderName.Text.Trim();
            }
        }

        public AddOrEditHostListFolderForm(string destination)
        {
            InitializeComponent();

            this.textEditorDestination.Text = destination;

            this.buttonOk.Click += new EventHandler(buttonOk_Click);
        }

        void buttonOk_Click(object sender, System.EventArgs e)
        {
            string newFolderName = this.FolderName; // validated from the textboxcontol it will never be null.
            string reason = string.Empty;

            if (!RoleHelper.GlobalHostLists.ValidateFolderName(newFolderName, out reason))
            {
                Utils.ShowWarningMessage(reason, this.Text);
                // The OK button closes the dialog through its DialogResult; resetting it to None
                // keeps the dialog open so the user can correct the name.
                this.DialogResult = DialogResult.None;
                this.textEditorFolderName.Focus();
                return;
            }
        }
    }
}
