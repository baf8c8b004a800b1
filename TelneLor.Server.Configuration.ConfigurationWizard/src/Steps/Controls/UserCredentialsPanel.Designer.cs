namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls
{
    using System.Windows.Forms;
    using System.Drawing;

    public partial class UserCredentialsPanel : UserControl
    {
        #region - Declaration -

        private static readonly Font DefaultTextFont = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel);
        private static readonly Font DefaultBoldedFont = new Font("Arial", 11, FontStyle.Bold, GraphicsUnit.Pixel);

        private System.ComponentModel.IContainer components = null;
        private Infragistics.Win.Misc.UltraPanel hostPanel;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor passTextEditor;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor userTextEditor;
        private Infragistics.Win.Misc.UltraLabel passLabel;
        private Infragistics.Win.Misc.UltraLabel userNameLabel;
        private Infragistics.Win.Misc.UltraLabel userTypeDetailsLabel;
        private Infragistics.Win.Misc.UltraLabel userTypeLabel;
        private ListBox listComponents;
        private LinkLabel learnMoreLinkLabel;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.hostPanel = new Infragistics.Win.Misc.UltraPanel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.userTypeLabel = new Infragistics.Win.Misc.UltraLabel();
            this.userTypeDetailsLabel = new Infragistics.Win.Misc.UltraLabel();
            this.listComponents = new ListBox();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.userNameLabel = new Infragistics.Win.Misc.UltraLabel();
            this.learnMoreLinkLabel = new LinkLabel();
            this.passLabel = new Infragistics.Win.Misc.UltraLabel();
            this.passTextEditor = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.userTextEditor = new Infragistics.Win.UltraWinEditors.UltraTextEditor();

            this.hostPanel.ClientArea.SuspendLayout();
            this.hostPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.passTextEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.userTextEditor)).BeginInit();
            this.SuspendLayout();

            // 
            // hostPanel
            // 

            this.hostPanel.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.hostPanel.ClientArea.Controls.Add(this.tableLayoutPanel1);
            this.hostPanel.Dock = DockStyle.Fill;
            this.hostPanel.Location = new Point(0, 0);
            this.hostPanel.Name = "hostPanel";
            this.hostPanel.Size = new Size(350, 182);
            this.hostPanel.TabIndex = 0;

            this.tableLayoutPanel1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.userTypeLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.userTypeDetailsLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.listComponents, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 3);
            this.tableLayoutPanel1.Location = new Point(8, 6);
            this.tableLayoutPanel1.Margin = new Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 16F));
            this.tableLayoutPanel1.Size = new Size(331, 164);
            this.tableLayoutPanel1.TabIndex = 17;

            // 
            // userTypeLabel
            // 
            this.userTypeLabel.Location = new Point(3, 3);
            this.userTypeLabel.Name = "userTypeLabel";
            this.userTypeLabel.Size = new Size(294, 16);
            this.userTypeLabel.TabIndex = 0;
            this.userTypeLabel.Text = "userTypeLabel";

            // 
            // userTypeDetailsLabel
            // 
            this.userTypeDetailsLabel.Location = new Point(3, 25);
            this.userTypeDetailsLabel.Name = "userTypeDetailsLabel";
            this.userTypeDetailsLabel.Size = new Size(321, 25);
            this.userTypeDetailsLabel.TabIndex = 1;
            this.userTypeDetailsLabel.Text = "userTypeDetailsLabel";

            // 
            // listComponents
            // 
            this.listComponents.BackColor = SystemColors.Window;
            this.listComponents.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listComponents.ForeColor = SystemColors.WindowText;
            this.listComponents.FormattingEnabled = true;
            this.listComponents.Location = new Point(34, 56);
            this.listComponents.Margin = new Padding(34, 3, 3, 3);
            this.listComponents.Name = "listComponents";
            this.listComponents.Size = new Size(290, 26);
            this.listComponents.TabIndex = 6;

            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.userNameLabel, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.learnMoreLinkLabel, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this.passLabel, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.passTextEditor, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.userTextEditor, 1, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(0, 85);
            this.tableLayoutPanel2.Margin = new Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.Size = new Size(331, 79);
            this.tableLayoutPanel2.TabIndex = 7;

            // 
            // userNameLabel
            // 
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.Location = new Point(35, 3);
            this.userNameLabel.Margin = new Padding(35, 3, 3, 3);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Size = new Size(84, 14);
            this.userNameLabel.TabIndex = 2;
            this.userNameLabel.Text = "userNameLabel";

            // 
            // learnMoreLinkLabel
            // 
            this.learnMoreLinkLabel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.learnMoreLinkLabel.ImeMode = ImeMode.NoControl;
            this.learnMoreLinkLabel.Location = new Point(238, 33);
            this.learnMoreLinkLabel.Margin = new Padding(10, 6, 3, 0);
            this.learnMoreLinkLabel.Name = "learnMoreLinkLabel";
            this.learnMoreLinkLabel.Size = new Size(93, 46);
            this.learnMoreLinkLabel.TabIndex = 16;
            this.learnMoreLinkLabel.TabStop = true;
            this.learnMoreLinkLabel.Text = "learnMoreLinkLabel";
            this.learnMoreLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(LearnMoreLinkLabel_LinkClicked);

            // 
            // passLabel
            // 
            this.passLabel.AutoSize = true;
            this.passLabel.Location = new Point(35, 30);
            this.passLabel.Margin = new Padding(35, 3, 3, 3);
            this.passLabel.Name = "passLabel";
            this.passLabel.Size = new Size(56, 14);
            this.passLabel.TabIndex = 3;
            this.passLabel.Text = "passLabel";

            // 
            // passTextEditor
            // 
            this.passTextEditor.Location = new Point(125, 30);
            this.passTextEditor.Name = "passTextEditor";
            this.passTextEditor.ReadOnly = true;
            this.passTextEditor.Size = new Size(100, 21);
            this.passTextEditor.TabIndex = 5;

            // 
            // userTextEditor
            // 
            this.userTextEditor.Location = new Point(125, 3);
            this.userTextEditor.Name = "userTextEditor";
            this.userTextEditor.ReadOnly = true;
            this.userTextEditor.Size = new Size(100, 21);
            this.userTextEditor.TabIndex = 4;

            // 
            // UserCredentialsPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.hostPanel);
            this.Name = "UserCredentialsPanel";
            this.Size = new Size(350, 182);

            this.hostPanel.ClientArea.ResumeLayout(false);
            this.hostPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.passTextEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userTextEditor)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
