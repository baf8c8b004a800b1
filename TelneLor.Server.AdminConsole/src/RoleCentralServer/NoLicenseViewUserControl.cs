/*
 * Shows a no-license panel whose buttons and links open web targets taken from resource strings.
 * The constructor loads rich text into the main box and stores each buy button's target in its
 * Tag, so one shared click handler serves both buttons. Links clicked in the main text are started
 * from their own link text, while the learn-more label opens the field's target because its own
 * href is empty. A target that fails to start is logged and shown to the user as a warning rather
 * than thrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Interfaces;
using Infragistics.Win.FormattedLinkLabel;
using Infragistics.Win.Misc;
using Environment = System.Environment;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public partial class NoLicenseViewUserControl : UserControl
    {
        private static readonly ISWLogger _log = new Common.SWLogger();
        private readonly string learnMoreLinkTarget = Resources.DWGUICODE_AS0_45;
        private readonly string buyDrsLicenseButtonTarget = Resources.DWGUICODE_AS0_52;
        private readonly string buyMrcLicenseButtonTarget = Resources.DWGUICODE_AS0_54;
        public NoLicenseViewUserControl()
        {
            InitializeComponent();
            learnMoreLinkTarget = Resources.DWGUICODE_AS0_45;
            // This must follow InitializeComponent, which creates the box and wires its resize and
            // link handlers.
            noLicenseMainInfoRichTextBox.Rtf = Resources.DWGUICODE_OK0_115;
            buyDrsLicenseUltraButton.Tag = buyDrsLicenseButtonTarget;
            buyDrsLicenseUltraButton.Click += this.buttonBuyNewLicenseNow_Click;
            buyMrcLicenseUltraButton.Tag = buyMrcLicenseButtonTarget;
            buyMrcLicenseUltraButton.Click += this.buttonBuyNewLicenseNow_Click;
        }

        private void NoLicenseViewUserControl_Load(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
        }

        private void buttonBuyNewLicenseNow_Click(object sender, EventArgs e)
        {
            // Both casts depend on the constructor having set a string Tag, so only UltraButtons
            // set up that way should be wired to this handler.
            var button = (UltraButton) sender;
            var target = (string) button.Tag;
            try
            {
                Process.Start(target);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", target, ex.Message);

                string message = string.Format(Resources.DWGUICODE_OK0_29, target, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(message);
            }
        }

        private void noLicenseViewRichTextBox_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            var richtext = (RichTextBox) sender;
            // The box is sized to its content height plus 5 pixels, so a height of 70 becomes 75;
            // its scroll bars are turned off, so text beyond that height would not be reachable.
            richtext.Height = e.NewRectangle.Height + 5; // hack
        }

        private void noLicenseViewRichTextBox_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
        {
            try
            {
                Process.Start(e.LinkText);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", e.LinkText, ex.Message);

                string message = string.Format(Resources.DWGUICODE_OK0_29, e.LinkText, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(message);
            }
        }

        private void learnMoreUltraFormattedLinkLabel_LinkClicked(object sender, Infragistics.Win.FormattedLinkLabel.LinkClickedEventArgs e)
        {
            // A null or empty target does nothing.
            if (!string.IsNullOrEmpty(learnMoreLinkTarget))
                Utils.OpenUrlInBrowser(learnMoreLinkTarget);
        }
    }
}
