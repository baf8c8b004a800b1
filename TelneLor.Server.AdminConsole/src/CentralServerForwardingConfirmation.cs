/*
 * Shows a fixed-size question with Yes and No buttons that set the form's DialogResult themselves,
 * so a caller of ShowDialog reads the answer; Enter chooses Yes and Escape chooses No.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Asks whether IPv6 is to be enabled on the central server for forwarding without IP
    /// forwarding. Yes enables it, No leaves it.
    /// </summary>
    public class CentralServerForwardingConfirmation : Form
    {
        private Label labelQuestion;
        private Button buttonYes;
        private Button buttonNo;

        public CentralServerForwardingConfirmation()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelQuestion = new Label();
            this.buttonYes = new Button();
            this.buttonNo = new Button();
            this.SuspendLayout();
            // 
            // labelQuestion
            // 
            this.labelQuestion.Location = new Point(12, 12);
            this.labelQuestion.Name = "labelQuestion";
            this.labelQuestion.Size = new Size(356, 60);
            this.labelQuestion.Text = "labelQuestion.Text";
            // 
            // buttonYes
            // 
            this.buttonYes.DialogResult = DialogResult.Yes;
            this.buttonYes.Location = new Point(212, 80);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Text = DialogResult.Yes.ToString();
            // 
            // buttonNo
            // 
            this.buttonNo.DialogResult = DialogResult.No;
            this.buttonNo.Location = new Point(293, 80);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Text = DialogResult.No.ToString();
            // 
            // CentralServerForwardingConfirmation
            // 
            this.AcceptButton = this.buttonYes;
            this.CancelButton = this.buttonNo;
            this.ClientSize = new Size(380, 115);
            this.Controls.Add(this.labelQuestion);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.buttonNo);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CentralServerForwardingConfirmation";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "CentralServerForwardingConfirmation";
            this.ResumeLayout(false);
        }
    }
}
