using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Shows the console's product name, version and copyright, read from its assembly.
    /// </summary>
    public class AboutBoxForm : Form
    {
        private Label labelProductName;
        private Label labelVersion;
        private Label labelCopyright;
        private Button buttonOk;

        public AboutBoxForm()
        {
            // This must run first, because the labels are null until InitializeComponent creates
            // them.
            InitializeComponent();

            Assembly assembly = Assembly.GetExecutingAssembly();
            labelProductName.Text = Application.ProductName;
            labelVersion.Text = assembly.GetName().Version.ToString();
            var copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            labelCopyright.Text = copyright != null ? copyright.Copyright : string.Empty;
        }

        private void InitializeComponent()
        {
            this.labelProductName = new Label();
            this.labelVersion = new Label();
            this.labelCopyright = new Label();
            this.buttonOk = new Button();
            this.SuspendLayout();
            // 
            // labelProductName
            // 
            this.labelProductName.AutoSize = true;
            this.labelProductName.Location = new Point(12, 15);
            this.labelProductName.Name = "labelProductName";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(12, 40);
            this.labelVersion.Name = "labelVersion";
            // 
            // labelCopyright
            // 
            this.labelCopyright.AutoSize = true;
            this.labelCopyright.Location = new Point(12, 65);
            this.labelCopyright.Name = "labelCopyright";
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(233, 95);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = DialogResult.OK.ToString();
            // 
            // AboutBoxForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new Size(320, 130);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBoxForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "AboutBoxForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
