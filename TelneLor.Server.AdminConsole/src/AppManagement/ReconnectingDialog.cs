/*
 * Shows a lost-connection message in a topmost fixed dialog, and ShowDialogWithMessage returns the
 * user's choice. The reconnect button (captioned Retry) answers OK and also takes the Enter key,
 * Abort answers Abort, and closing the window answers Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole.AppManagement
{
    /// <summary>
    /// Tells the user the connection to the server was lost. OK tries to reconnect, Abort gives
    /// up; closing the dialog counts as Cancel.
    /// </summary>
    public class ReconnectingDialog : Form
    {
        private Label labelMessage;
        private Button buttonReconnect;
        private Button buttonAbort;
        private FlowLayoutPanel panelButtons;

        public ReconnectingDialog(string message)
        {
            InitializeComponent();
            labelMessage.Text = message;
        }

        /// <summary>
        /// Shows the message and returns the user's answer.
        /// </summary>
        public static DialogResult ShowDialogWithMessage(string message)
        {
            using (var dialog = new ReconnectingDialog(message))
            {
                // The using block disposes the form, because a form shown modally is only hidden
                // when it closes.
                return dialog.ShowDialog();
            }
        }

        private void InitializeComponent()
        {
            this.labelMessage = new Label();
            this.buttonReconnect = new Button();
            this.buttonAbort = new Button();
            this.panelButtons = new FlowLayoutPanel();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Dock = DockStyle.Fill;
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Padding = new Padding(12);
            // 
            // buttonReconnect
            // 
            this.buttonReconnect.DialogResult = DialogResult.OK;
            this.buttonReconnect.Name = "buttonReconnect";
            this.buttonReconnect.Text = DialogResult.Retry.ToString();
            // 
            // buttonAbort
            // 
            this.buttonAbort.DialogResult = DialogResult.Abort;
            this.buttonAbort.Name = "buttonAbort";
            this.buttonAbort.Text = DialogResult.Abort.ToString();
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonAbort);
            this.panelButtons.Controls.Add(this.buttonReconnect);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.FlowDirection = FlowDirection.RightToLeft;
            this.panelButtons.Height = 35;
            this.panelButtons.Name = "panelButtons";
            // 
            // ReconnectingDialog
            // 
            this.AcceptButton = this.buttonReconnect;
            this.ClientSize = new Size(420, 160);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.panelButtons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReconnectingDialog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Properties.Resources.DWGUICODE_OK0_10;
            this.TopMost = true;
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
