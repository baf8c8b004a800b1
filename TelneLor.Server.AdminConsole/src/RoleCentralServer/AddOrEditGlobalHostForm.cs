/*
 * Collects a global host's name, alias and protocol. InitializeComponent fills the protocol list
 * with every HostProtocolType value, so both constructors call it before picking an item. After
 * OK, callers read HostName, Alias, ProtocolType and HostId. The OK handler closes the dialog only
 * when the trimmed host name is non-empty; Cancel closes it through its own DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    /// <summary>
    /// Asks for a global host's name, alias and protocol, empty for a new host or filled with an
    /// existing host's values. OK is taken only with a host name.
    /// </summary>
    public class AddOrEditGlobalHostForm : Form
    {
        private Label labelHostName;
        private TextBox textBoxHostName;
        private Label labelAlias;
        private TextBox textBoxAlias;
        private Label labelProtocol;
        private ComboBox comboBoxProtocol;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// A new host.
        /// </summary>
        public AddOrEditGlobalHostForm()
        {
            InitializeComponent();
            // The list holds boxed enum values, so the selection is the enum value itself; a new
            // host starts on MRC.
            comboBoxProtocol.SelectedItem = HostEntry.HostProtocolType.MRC;
        }

        /// <summary>
        /// An existing host.
        /// </summary>
        public AddOrEditGlobalHostForm(Guid hostId, string hostName, string alias, HostEntry.HostProtocolType protocolType)
        {
            InitializeComponent();
            HostId = hostId;
            textBoxHostName.Text = hostName;
            textBoxAlias.Text = alias;
            comboBoxProtocol.SelectedItem = protocolType;
        }

        /// <summary>
        /// The id of the host edited; empty for a new host.
        /// </summary>
        public Guid HostId { get; private set; }

        public string HostName
        {
            // Trimmed, so "  host1 " returns "host1", and a name of spaces only counts as empty
            // when OK is pressed.
            get { return textBoxHostName.Text.Trim(); }
        }

        public string Alias
        {
            get { return textBoxAlias.Text.Trim(); }
        }

        public HostEntry.HostProtocolType ProtocolType
        {
            // Unboxes the selected item back to the enum stored in the list.
            get { return (HostEntry.HostProtocolType)comboBoxProtocol.SelectedItem; }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(HostName))
            {
                textBoxHostName.Focus();
                return;
            }

            // The OK button has no DialogResult of its own, so both clicking it and pressing Enter
            // pass through the check above. The form closes only once this line sets the result.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelHostName = new Label();
            this.textBoxHostName = new TextBox();
            this.labelAlias = new Label();
            this.textBoxAlias = new TextBox();
            this.labelProtocol = new Label();
            this.comboBoxProtocol = new ComboBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelHostName, textBoxHostName
            // 
            this.labelHostName.AutoSize = true;
            this.labelHostName.Location = new Point(12, 15);
            this.labelHostName.Name = "labelHostName";
            this.labelHostName.Text = "labelHostName.Text";
            this.textBoxHostName.Location = new Point(140, 12);
            this.textBoxHostName.Name = "textBoxHostName";
            this.textBoxHostName.Size = new Size(220, 20);
            // 
            // labelAlias, textBoxAlias
            // 
            this.labelAlias.AutoSize = true;
            this.labelAlias.Location = new Point(12, 45);
            this.labelAlias.Name = "labelAlias";
            this.labelAlias.Text = "labelAlias.Text";
            this.textBoxAlias.Location = new Point(140, 42);
            this.textBoxAlias.Name = "textBoxAlias";
            this.textBoxAlias.Size = new Size(220, 20);
            // 
            // labelProtocol, comboBoxProtocol
            // 
            this.labelProtocol.AutoSize = true;
            this.labelProtocol.Location = new Point(12, 75);
            this.labelProtocol.Name = "labelProtocol";
            this.labelProtocol.Text = "labelProtocol.Text";
            this.comboBoxProtocol.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxProtocol.Location = new Point(140, 72);
            this.comboBoxProtocol.Name = "comboBoxProtocol";
            this.comboBoxProtocol.Size = new Size(120, 21);
            foreach (HostEntry.HostProtocolType protocolType in Enum.GetValues(typeof(HostEntry.HostProtocolType)))
            {
                this.comboBoxProtocol.Items.Add(protocolType);
            }
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new Point(204, 110);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = DialogResult.OK.ToString();
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(285, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = DialogResult.Cancel.ToString();
            // 
            // AddOrEditGlobalHostForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(375, 145);
            this.Controls.Add(this.labelHostName);
            this.Controls.Add(this.textBoxHostName);
            this.Controls.Add(this.labelAlias);
            this.Controls.Add(this.textBoxAlias);
            this.Controls.Add(this.labelProtocol);
            this.Controls.Add(this.comboBoxProtocol);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddOrEditGlobalHostForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "AddOrEditGlobalHostForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
