/*
 * Edits a Setting whose Value is a deployment link. The constructor shows the current value in a
 * read-only box, Copy puts the box's text on the clipboard, and Generate asks
 * UnattendedAgentDeployment for a new link and writes it both to the box and straight into the
 * setting. The setting object is therefore changed in place when Generate succeeds, before OK or
 * Cancel is pressed; those buttons only set DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Shows the agents' deployment link. The link can be copied, or replaced by a new one that
    /// the server generates; the new link is put into the setting.
    /// </summary>
    public class EditDeploymentLinkSettingsForm : Form
    {
        private static readonly ISWLogger _log = new SWLogger();

        private readonly Setting setting;

        private TextBox textBoxLink;
        private Button buttonCopy;
        private Button buttonGenerate;
        private Button buttonOk;
        private Button buttonCancel;

        public EditDeploymentLinkSettingsForm(Setting setting)
        {
            // Stored before InitializeComponent, which reads setting for the window title.
            this.setting = setting;
            InitializeComponent();
            // setting is dereferenced here, so a null setting throws NullReferenceException.
            textBoxLink.Text = setting.Value;
        }

        private void buttonCopy_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText refuses an empty string.
            if (!string.IsNullOrEmpty(textBoxLink.Text))
            {
                Clipboard.SetText(textBoxLink.Text);
            }
        }

        private void buttonGenerate_Click(object sender, EventArgs e)
        {
            try
            {
                var link = UnattendedAgentDeployment.GenerateDeploymentLink();
                // A null or empty link leaves both the box and the setting as they were.
                if (!string.IsNullOrEmpty(link))
                {
                    _log.InfoFormat("New deployment link generated: [{0}].", link);
                    textBoxLink.Text = link;
                    // Written to the setting right away, so Cancel afterwards does not restore the
                    // earlier value on this object.
                    setting.Value = link;
                }
            }
            catch (Exception ex)
            {
                // The assignments come after the generation call, so an exception from it leaves
                // the box and the setting unchanged; it is logged, then reported with the Continue
                // action.
                _log.Error("Exception occured while generating a new deployment link.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        private void InitializeComponent()
        {
            this.textBoxLink = new TextBox();
            this.buttonCopy = new Button();
            this.buttonGenerate = new Button();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // textBoxLink
            // 
            this.textBoxLink.Location = new Point(12, 12);
            this.textBoxLink.Name = "textBoxLink";
            this.textBoxLink.ReadOnly = true;
            this.textBoxLink.Size = new Size(456, 20);
            // 
            // buttonCopy
            // 
            this.buttonCopy.AutoSize = true;
            this.buttonCopy.Location = new Point(12, 42);
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Text = "buttonCopy.Text";
            this.buttonCopy.Click += new EventHandler(this.buttonCopy_Click);
            // 
            // buttonGenerate
            // 
            this.buttonGenerate.AutoSize = true;
            this.buttonGenerate.Location = new Point(140, 42);
            this.buttonGenerate.Name = "buttonGenerate";
            this.buttonGenerate.Text = "buttonGenerate.Text";
            this.buttonGenerate.Click += new EventHandler(this.buttonGenerate_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(312, 80);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = DialogResult.OK.ToString();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(393, 80);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = DialogResult.Cancel.ToString();
            // 
            // EditDeploymentLinkSettingsForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(480, 115);
            this.Controls.Add(this.textBoxLink);
            this.Controls.Add(this.buttonCopy);
            this.Controls.Add(this.buttonGenerate);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditDeploymentLinkSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = setting != null ? setting.DisplayName : "EditDeploymentLinkSettingsForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
