/*
 * A WinForms user control for one wizard step that shows an editable Internet Session URL, two
 * radio buttons choosing whether to test it, two help links and info icons with tooltips. The
 * constructor builds the designer controls, replaces texts and images from resources, wires the
 * event handlers and then configures the tooltip and fonts. Checking a radio button stores the
 * choice in TestConnectionOption and raises TestConnectionOptionChanged. Assigning an absolute URL
 * to InternetSessionUrlOverrideOption shows a panel with that URL's scheme, host and port, and
 * makes the paint handler draw a bracket next to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Helper;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.Configuration.Tools;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls
{
    public class InternetSessionUrlTest : UserControl
    {
        /// <summary>
        /// Directory of the executing assembly; it is shown in the override-panel tooltip.
        /// </summary>
        private readonly string _currentDirectoryPath;
        private ToolTip _toolTip;
        /// <summary>
        /// Holds the override string exactly as assigned, even when it is not a valid absolute URI.
        /// </summary>
        private string _overridenInternetUrl;
        /// <summary>
        /// True only while the last override value parsed as an absolute URI; the override setter
        /// and OnPaint both read it.
        /// </summary>
        private bool _showOverridePanel;
        private IContainer components;
        private Label labelDontWantToTest;
        private Label labelWantToTest;
        private RadioButton radioDontWantToTest;
        private RadioButton radioWantToTest;
        private Label labelInternetSessionUrlHint;
        private LinkLabel linkHelpSetUrl;
        private Label labelInternetSessionUrl;
        private LinkLabel linkWhyTestConnection;
        private TextBoxWithWarningOnChange textInternetSessionUrl;
        private PictureBox internetSessionUrlPicture;
        private Panel panelOverrideUrl;
        private Label labelOverrideUrlPanelText;
        private PictureBox iconPanelOverrideUrl;
        private Label labelOverridenUrl;
        private PictureBox iconTip;

        public InternetSessionUrlTest()
        {
            // InitializeComponent must run first because every later step uses the controls it
            // creates; InitializeResources then replaces the designer's placeholder texts.
            InitializeComponent();
            InitializeResources();
            AttachEvents();
            SetupUi();
            // Assigned last, but it is only read when the mouse enters the override icon, which
            // happens after construction.
            _currentDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private void AttachEvents()
        {
            linkHelpSetUrl.LinkClicked += LinkHelpSetUrl_LinkClicked;
            radioDontWantToTest.CheckedChanged += RadioDontWantToTest_CheckedChanged;
            Paint += OnPaint;
            radioWantToTest.CheckedChanged += RadioWantToTest_CheckedChanged;
            linkWhyTestConnection.LinkClicked += LinkWhyTestConnection_LinkClicked;
            internetSessionUrlPicture.MouseEnter += InternetSessionUrlPicture_MouseEnter;
            iconPanelOverrideUrl.MouseEnter += IconPanelOverrideUrl_MouseEnter;
        }

        private void SetupUi()
        {
            // One shared tooltip that appears after 100 ms and hides after 5 seconds, with no
            // animation or fading.
            _toolTip = new ToolTip();
            _toolTip.AutoPopDelay = 5000;
            _toolTip.InitialDelay = 100;
            _toolTip.ReshowDelay = 100;
            _toolTip.UseAnimation = false;
            _toolTip.UseFading = false;

            labelOverrideUrlPanelText.Font = new Font("Arial", 10f, FontStyle.Bold, GraphicsUnit.Pixel);
            labelOverridenUrl.Font = new Font("Arial", 10f, FontStyle.Regular, GraphicsUnit.Pixel);
            labelOverridenUrl.BackColor = labelOverrideUrlPanelText.BackColor = Color.FromArgb(255, 253, 205);
        }

        private void InitializeResources()
        {
            textInternetSessionUrl.WarningText = Resources.DWGUICODE_OF0_01;
            labelInternetSessionUrl.Text = Resources.DWGUICODE_PH0_30;
            linkHelpSetUrl.Text = Resources.DWGUICODE_PH0_31;
            labelInternetSessionUrlHint.Text = Resources.DWGUICODE_PH0_32;
            linkWhyTestConnection.Text = Resources.DWGUICODE_PH0_38;
            labelOverrideUrlPanelText.Text = Resources.DWGUICODE_OH0_34;
            iconTip.Image = Resources.Tip_Icon_12x12_100pct;
            panelOverrideUrl.BackgroundImage = Resources.panelOverrideUrlBackground;
            panelOverrideUrl.BackColor = Color.Transparent;
        }

        private void LinkHelpSetUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), HelpGuideTopicsHelper.GetHelpMeSetRightURL());
        }

        /// <summary>
        /// CheckedChanged fires on both the button being cleared and the one being checked, so the
        /// Checked guard makes each switch raise the event once. The designer checks
        /// radioWantToTest before the handlers are attached, so the property keeps its default
        /// until the user changes a button.
        /// </summary>
        private void RadioDontWantToTest_CheckedChanged(object sender, EventArgs e)
        {
            if (radioDontWantToTest.Checked)
            {
                TestConnectionOption = TestConnectionOption.DontTest;
                TestConnectionOptionChanged?.Invoke(TestConnectionOption);
            }
        }

        private void RadioWantToTest_CheckedChanged(object sender, EventArgs e)
        {
            if (radioWantToTest.Checked)
            {
                TestConnectionOption = TestConnectionOption.Test;
                TestConnectionOptionChanged?.Invoke(TestConnectionOption);
            }
        }

        private void LinkWhyTestConnection_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), HelpGuideTopicsHelper.GetWhyShouldITestConnection());
        }

        private void InternetSessionUrlPicture_MouseEnter(object sender, EventArgs e)
        {
            // The resource is a format string; {0} becomes a line break, and the text is rebuilt
            // on each hover.
            string content = string.Format(Resources.DWGUICODE_RN0_73, Environment.NewLine);
            _toolTip.SetToolTip(internetSessionUrlPicture, content);
        }

        private void IconPanelOverrideUrl_MouseEnter(object sender, EventArgs e)
        {
            // {0} becomes a line break and {1} the assembly directory.
            string content = string.Format(Resources.DWGUICODE_OH0_35, Environment.NewLine, _currentDirectoryPath);
            _toolTip.SetToolTip(iconPanelOverrideUrl, content);
        }

        /// <summary>
        /// Draws a bracket on the control's surface only while the override panel is shown: a tick
        /// at y 38 from x 5 to 10, a vertical line down to y 78 and a tick at y 78. GraphicsPath
        /// joins consecutive lines, so the second segment starts with a link from (10,38) back to
        /// (5,38) that overlaps the first tick.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs args)
        {
            if (_showOverridePanel)
            {
                var pen = new Pen(Color.FromArgb(199, 198, 196), 2);
                var path = new System.Drawing.Drawing2D.GraphicsPath();
                path.AddLine(5, 38, 10, 38);
                path.AddLine(5, 38, 5, 78);
                path.AddLine(5, 78, 10, 78);
                args.Graphics.DrawPath(pen, path);
            }
        }

        public string HelpSetInternetSessionUrlLink { get; set; }

        public string InternetSessionUrl
        {
            // Passes straight through to the text box, with no trimming or validation.
            get { return textInternetSessionUrl.Text; }
            set { textInternetSessionUrl.Text = value; }
        }

        public string InternetSessionUrlOverrideOption
        {
            get { return _overridenInternetUrl; }
            set
            {
                _overridenInternetUrl = value;
                Uri uri;
                // A relative value such as "host/path", an empty string or null makes TryCreate
                // return false, which hides the panel.
                _showOverridePanel = Uri.TryCreate(InternetSessionUrlOverrideOption, UriKind.Absolute, out uri);
                panelOverrideUrl.Visible = _showOverridePanel;

                if (_showOverridePanel)
                {
                    var installationUrl = new UriBuilder(InternetSessionUrlOverrideOption);
                    labelOverridenUrl.Text = string.Format("{0}://{1}:{2}/...", installationUrl.Scheme, installationUrl.Host, installationUrl.Port);
                }
            }
        }

        public string OptionTestText
        {
            get { return radioWantToTest.Text; }
            set { radioWantToTest.Text = value; }
        }

        public string OptionTestDescription
        {
            get { return labelWantToTest.Text; }
            set { labelWantToTest.Text = value; }
        }

        public string OptionDontTestText
        {
            get { return radioDontWantToTest.Text; }
            set { radioDontWantToTest.Text = value; }
        }

        public string OptionDontTestDescription
        {
            get { return labelDontWantToTest.Text; }
            set { labelDontWantToTest.Text = value; }
        }

        public bool WhyTestConnectionLinkVisible
        {
            get { return linkWhyTestConnection.Visible; }
            set { linkWhyTestConnection.Visible = value; }
        }

        public bool InfoIconVisible
        {
            get { return internetSessionUrlPicture.Visible; }
            set { internetSessionUrlPicture.Visible = value; }
        }

        /// <summary>
        /// Set only by the radio handlers; assigning it from outside neither checks a button nor
        /// raises the event.
        /// </summary>
        public TestConnectionOption TestConnectionOption { get; set; }

        /// <summary>
        /// Raised with the newly chosen option each time the user checks a different radio button.
        /// </summary>
        public event Action<TestConnectionOption> TestConnectionOptionChanged;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout that creates and positions all child controls with layout suspended. The
        /// radio and description texts set here stay until the Option* properties replace them,
        /// while several other texts are overwritten by InitializeResources.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDontWantToTest = new System.Windows.Forms.Label();
            this.labelWantToTest = new System.Windows.Forms.Label();
            this.radioDontWantToTest = new System.Windows.Forms.RadioButton();
            this.radioWantToTest = new System.Windows.Forms.RadioButton();
            this.labelInternetSessionUrlHint = new System.Windows.Forms.Label();
            this.linkHelpSetUrl = new System.Windows.Forms.LinkLabel();
            this.labelInternetSessionUrl = new System.Windows.Forms.Label();
            this.linkWhyTestConnection = new System.Windows.Forms.LinkLabel();
            this.internetSessionUrlPicture = new System.Windows.Forms.PictureBox();
            this.panelOverrideUrl = new System.Windows.Forms.Panel();
            this.iconTip = new System.Windows.Forms.PictureBox();
            this.labelOverridenUrl = new System.Windows.Forms.Label();
            this.iconPanelOverrideUrl = new System.Windows.Forms.PictureBox();
            this.labelOverrideUrlPanelText = new System.Windows.Forms.Label();
            this.textInternetSessionUrl = new TextBoxWithWarningOnChange();
            ((System.ComponentModel.ISupportInitialize)(this.internetSessionUrlPicture)).BeginInit();
            this.panelOverrideUrl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconTip)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconPanelOverrideUrl)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDontWantToTest
            // 
            this.labelDontWantToTest.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelDontWantToTest.Location = new System.Drawing.Point(29, 189);
            this.labelDontWantToTest.Name = "labelDontWantToTest";
            this.labelDontWantToTest.Size = new System.Drawing.Size(313, 60);
            this.labelDontWantToTest.TabIndex = 36;
            this.labelDontWantToTest.Text = "I understand the Internet Session URL will not be verified and end users will not" +
    " be able to join the Internet Session. I will run the Configuration Wizard later" +
    ".";
            // 
            // labelWantToTest
            // 
            this.labelWantToTest.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelWantToTest.Location = new System.Drawing.Point(29, 116);
            this.labelWantToTest.Name = "labelWantToTest";
            this.labelWantToTest.Size = new System.Drawing.Size(294, 30);
            this.labelWantToTest.TabIndex = 35;
            this.labelWantToTest.Text = "I understand this will send current URL to an external server to verify the URL i" +
    "s accessible from the Internet.";
            // 
            // radioDontWantToTest
            // 
            this.radioDontWantToTest.AutoSize = true;
            this.radioDontWantToTest.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.radioDontWantToTest.Location = new System.Drawing.Point(13, 167);
            this.radioDontWantToTest.Name = "radioDontWantToTest";
            this.radioDontWantToTest.Size = new System.Drawing.Size(366, 19);
            this.radioDontWantToTest.TabIndex = 34;
            this.radioDontWantToTest.Text = "I do not want to test the Internet Session URL (skip this step)";
            this.radioDontWantToTest.UseVisualStyleBackColor = true;
            // 
            // radioWantToTest
            // 
            this.radioWantToTest.AutoSize = true;
            this.radioWantToTest.Checked = true;
            this.radioWantToTest.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.radioWantToTest.Location = new System.Drawing.Point(13, 94);
            this.radioWantToTest.Name = "radioWantToTest";
            this.radioWantToTest.Size = new System.Drawing.Size(241, 19);
            this.radioWantToTest.TabIndex = 33;
            this.radioWantToTest.TabStop = true;
            this.radioWantToTest.Text = "I want to test the Internet Session URL";
            this.radioWantToTest.UseVisualStyleBackColor = true;
            // 
            // labelInternetSessionUrlHint
            // 
            this.labelInternetSessionUrlHint.AutoSize = true;
            this.labelInternetSessionUrlHint.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelInternetSessionUrlHint.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelInternetSessionUrlHint.Location = new System.Drawing.Point(11, 50);
            this.labelInternetSessionUrlHint.Name = "labelInternetSessionUrlHint";
            this.labelInternetSessionUrlHint.Size = new System.Drawing.Size(358, 14);
            this.labelInternetSessionUrlHint.TabIndex = 32;
            this.labelInternetSessionUrlHint.Text = "E.g.: https://yourdomain.com/custom_path or https://publicIp/custom_path";
            // 
            // linkHelpSetUrl
            // 
            this.linkHelpSetUrl.AutoSize = true;
            this.linkHelpSetUrl.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.linkHelpSetUrl.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkHelpSetUrl.LinkColor = System.Drawing.Color.DodgerBlue;
            this.linkHelpSetUrl.Location = new System.Drawing.Point(230, 10);
            this.linkHelpSetUrl.Name = "linkHelpSetUrl";
            this.linkHelpSetUrl.Size = new System.Drawing.Size(137, 14);
            this.linkHelpSetUrl.TabIndex = 31;
            this.linkHelpSetUrl.TabStop = true;
            this.linkHelpSetUrl.Text = "» Help me set the right URL";
            // 
            // labelInternetSessionUrl
            // 
            this.labelInternetSessionUrl.AutoSize = true;
            this.labelInternetSessionUrl.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelInternetSessionUrl.Location = new System.Drawing.Point(10, 9);
            this.labelInternetSessionUrl.Name = "labelInternetSessionUrl";
            this.labelInternetSessionUrl.Size = new System.Drawing.Size(129, 15);
            this.labelInternetSessionUrl.TabIndex = 29;
            this.labelInternetSessionUrl.Text = "Internet Session URL:";
            // 
            // linkWhyTestConnection
            // 
            this.linkWhyTestConnection.AutoSize = true;
            this.linkWhyTestConnection.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.linkWhyTestConnection.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkWhyTestConnection.LinkColor = System.Drawing.Color.DodgerBlue;
            this.linkWhyTestConnection.Location = new System.Drawing.Point(133, 232);
            this.linkWhyTestConnection.Name = "linkWhyTestConnection";
            this.linkWhyTestConnection.Size = new System.Drawing.Size(174, 14);
            this.linkWhyTestConnection.TabIndex = 37;
            this.linkWhyTestConnection.TabStop = true;
            this.linkWhyTestConnection.Text = "» Why Should I test the connection";
            // 
            // internetSessionUrlPicture
            // 
            this.internetSessionUrlPicture.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.info_icon12x12;
            this.internetSessionUrlPicture.Location = new System.Drawing.Point(145, 12);
            this.internetSessionUrlPicture.Name = "internetSessionUrlPicture";
            this.internetSessionUrlPicture.Size = new System.Drawing.Size(12, 12);
            this.internetSessionUrlPicture.TabIndex = 38;
            this.internetSessionUrlPicture.TabStop = false;
            // 
            // panelOverrideUrl
            // 
            this.panelOverrideUrl.Controls.Add(this.iconTip);
            this.panelOverrideUrl.Controls.Add(this.labelOverridenUrl);
            this.panelOverrideUrl.Controls.Add(this.iconPanelOverrideUrl);
            this.panelOverrideUrl.Controls.Add(this.labelOverrideUrlPanelText);
            this.panelOverrideUrl.Location = new System.Drawing.Point(13, 67);
            this.panelOverrideUrl.Name = "panelOverrideUrl";
            this.panelOverrideUrl.Size = new System.Drawing.Size(354, 21);
            this.panelOverrideUrl.TabIndex = 39;
            // 
            // iconTip
            // 
            this.iconTip.Location = new System.Drawing.Point(3, 5);
            this.iconTip.Name = "iconTip";
            this.iconTip.Size = new System.Drawing.Size(12, 12);
            this.iconTip.TabIndex = 41;
            this.iconTip.TabStop = false;
            // 
            // labelOverridenUrl
            // 
            this.labelOverridenUrl.Location = new System.Drawing.Point(216, 4);
            this.labelOverridenUrl.Name = "labelOverridenUrl";
            this.labelOverridenUrl.Size = new System.Drawing.Size(116, 13);
            this.labelOverridenUrl.TabIndex = 40;
            this.labelOverridenUrl.Text = "labelOverridenUrl";
            // 
            // iconPanelOverrideUrl
            // 
            this.iconPanelOverrideUrl.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.info_icon12x12;
            this.iconPanelOverrideUrl.Location = new System.Drawing.Point(339, 4);
            this.iconPanelOverrideUrl.Name = "iconPanelOverrideUrl";
            this.iconPanelOverrideUrl.Size = new System.Drawing.Size(12, 12);
            this.iconPanelOverrideUrl.TabIndex = 39;
            this.iconPanelOverrideUrl.TabStop = false;
            // 
            // labelOverrideUrlPanelText
            // 
            this.labelOverrideUrlPanelText.Location = new System.Drawing.Point(16, 4);
            this.labelOverrideUrlPanelText.Name = "labelOverrideUrlPanelText";
            this.labelOverrideUrlPanelText.Size = new System.Drawing.Size(204, 13);
            this.labelOverrideUrlPanelText.TabIndex = 0;
            this.labelOverrideUrlPanelText.Text = "labelOverrideUrlPanelText";
            // 
            // textInternetSessionUrl
            // 
            this.textInternetSessionUrl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(173)))), ((int)(((byte)(179)))));
            this.textInternetSessionUrl.Location = new System.Drawing.Point(13, 27);
            this.textInternetSessionUrl.Name = "textInternetSessionUrl";
            this.textInternetSessionUrl.Size = new System.Drawing.Size(354, 20);
            this.textInternetSessionUrl.TabIndex = 30;
            this.textInternetSessionUrl.WarningText = null;
            // 
            // InternetSessionUrlTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.textInternetSessionUrl);
            this.Controls.Add(this.panelOverrideUrl);
            this.Controls.Add(this.internetSessionUrlPicture);
            this.Controls.Add(this.linkWhyTestConnection);
            this.Controls.Add(this.labelDontWantToTest);
            this.Controls.Add(this.labelWantToTest);
            this.Controls.Add(this.radioDontWantToTest);
            this.Controls.Add(this.radioWantToTest);
            this.Controls.Add(this.labelInternetSessionUrlHint);
            this.Controls.Add(this.linkHelpSetUrl);
            this.Controls.Add(this.labelInternetSessionUrl);
            this.Name = "InternetSessionUrlTest";
            this.Size = new System.Drawing.Size(380, 253);
            ((System.ComponentModel.ISupportInitialize)(this.internetSessionUrlPicture)).EndInit();
            this.panelOverrideUrl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.iconTip)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconPanelOverrideUrl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
