/*
 * Lets the user check the internet proxy's internet session URL, working with a presenter through
 * IInternetProxyVerificationView. The page raises TestConnection and StateUpdated, and it calls
 * GetSavedInternetSessionUrl and SaveUrl, which the presenter assigns. The constructor assigns the
 * certificate question and the progress show and hide callbacks that the presenter calls. A Test
 * click checks the URL's scheme and port, may unbind a certificate from that port, runs
 * TestConnection on a worker behind a progress window, and shows the success or failure panel.
 * _urlVerified is reset on entry and set by each test; together with the chosen option it decides
 * whether Next is offered.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Infragistics.Win.UltraMessageBox;
using TelneLor.Server.Common;
using TelneLor.Server.Common.WinControls;
using TelneLor.Server.Configuration.ConfigurationWizard.Helper;
using TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;
using Resources = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    /// <summary>
    /// Page where the internet session URL of the internet proxy is checked from the internet
    /// before the wizard finishes. The user either tests the URL (Test raises TestConnection, the
    /// presenter saves the URL when it passes) or chooses not to test it, in which case a changed
    /// URL is saved when the page is left. Next is offered once the URL passed or the test was
    /// declined.
    /// </summary>
    public class IntenetProxyVerificationStep : BaseStep, IInternetProxyVerificationView
    {
        private static readonly Font DefaultTextFont = new Font("Arial", 11.5f, FontStyle.Regular, GraphicsUnit.Pixel);
        private static readonly Font BoldTextFont = new Font("Arial", 11.5f, FontStyle.Bold, GraphicsUnit.Pixel);

        /// <summary>
        /// Guards _progressBalance and _progressBarForm. The page's thread sets them when it opens
        /// the window, and the caller of HideProgressBar, possibly a worker, changes them when it
        /// closes it.
        /// </summary>
        private readonly object _progressLock = new object();
        /// <summary>
        /// The progress window that is open or about to open; it is set to null once its close is
        /// arranged, so a later hide finds nothing to close.
        /// </summary>
        private ProgressBarForm _progressBarForm;
        /// <summary>
        /// Shows minus hides asked for. A hide may arrive from the worker before the show it
        /// answers, so a show is skipped when its hide came first.
        /// </summary>
        private int _progressBalance;
        /// <summary>
        /// Set only by a Test click, from its result, and cleared on each entry to the page;
        /// EnabledButtons reads it.
        /// </summary>
        private bool _urlVerified;

        private IContainer components;
        private Label labelDescription;
        private InternetSessionUrlTest internetSessionUrlTest;
        private Button buttonTest;
        private Panel panelTestSuccess;
        private PictureBox iconTestSuccess;
        private Label labelUrlCheckSuccessful;
        private Panel panelTestFailed;
        private PictureBox iconTestFailed;
        private Label labelUrlCheckFailed;
        private Label labelUrlCheckFailedDescription;
        private Label labelFixStepDescription1;
        private LinkLabel linkFixStep1Help;
        private Label labelFixStepDescription2;
        private LinkLabel linkFixStep2Help;

        public IntenetProxyVerificationStep(ISWLogger logger)
            : base(logger)
        {
            InitializeComponent();
            InitializeResources();

            HelpSetInternetSessionUrlLink = HelpGuideTopicsHelper.GetHelpMeSetThisUp();
            WhyTestConnectionLink = HelpGuideTopicsHelper.GetWhyShouldITestConnection();
            HelpFirewallSettings = HelpGuideTopicsHelper.GetHelpMeWithFirewallSettings();

            // The presenter asks about an unknown certificate while the page is entered, so this
            // is in place before then.
            NotifyAboutUnknownCerificate = NotifyAboutUnknownCerificateAction;
            // Only the show is marshalled, because ShowDialog must run on the page's thread and
            // blocks it. The hide only locks and closes through BeginInvoke or the Shown event.
            ShowProgressBar = limitless => this.InvokeControlAction(() => OpenProgressBarForm(limitless));
            HideProgressBar = CloseProgressBarForm;

            internetSessionUrlTest.TestConnectionOptionChanged += InternetSessionUrlTest_TestConnectionOptionChanged;
        }

        private void InitializeResources()
        {
            HeaderText = Resources.DWGUICODE_YO0_6;
            labelDescription.Text = Resources.DWGUICODE_PH0_25;
            labelDescription.Font = DefaultTextFont;

            internetSessionUrlTest.OptionTestText = Resources.DWGUICODE_PH0_33;
            internetSessionUrlTest.OptionTestDescription = Resources.DWGUICODE_PH0_34;
            internetSessionUrlTest.OptionDontTestText = Resources.DWGUICODE_PH0_56;
            internetSessionUrlTest.OptionDontTestDescription = Resources.DWGUICODE_PH0_55;
            internetSessionUrlTest.WhyTestConnectionLinkVisible = true;
            internetSessionUrlTest.InfoIconVisible = true;

            buttonTest.Text = Resources.DWGUICODE_PH0_9;

            iconTestSuccess.Image = Resources.okay_icon16x16;
            labelUrlCheckSuccessful.Text = Resources.DWGUICODE_PH0_51;
            iconTestFailed.Image = Resources.error_icon16x16;
            labelUrlCheckFailed.Text = Resources.DWGUICODE_PH0_41;
            labelUrlCheckFailedDescription.Text = Resources.DWGUICODE_PH0_42;
            labelFixStepDescription1.Text = Resources.DWGUICODE_PH0_43;
            linkFixStep1Help.Text = Resources.DWGUICODE_PH0_44;
            labelFixStepDescription2.Text = Resources.DWGUICODE_PH0_45;
            linkFixStep2Help.Text = Resources.DWGUICODE_PH0_46;
        }

        #region Step

        public override void OnStepEnter()
        {
            Logger.Info("IntenetProxyVerificationStep: Entering Internet Proxy Verification Step.");

            this.InvokeControlAction(() =>
            {
                // Reset on the page's thread so that a result from an earlier visit neither shows
                // nor counts toward Next.
                _urlVerified = false;
                panelTestSuccess.Visible = false;
                panelTestFailed.Visible = false;
            });

            base.OnStepEnter();
        }

        /// <summary>
        /// A URL the user changed without testing it is saved on the way out.
        /// </summary>
        public override void OnStepExit()
        {
            Logger.Info("IntenetProxyVerificationStep: Exiting from Internet Proxy Verification Step.");

            string url = InternetSessionUrl;
            // Null when the presenter gave no getter, which then counts as differing from any URL.
            string savedUrl = GetSavedInternetSessionUrl != null ? GetSavedInternetSessionUrl() : null;

            if (internetSessionUrlTest.TestConnectionOption == TestConnectionOption.DontTest &&
                SaveUrl != null &&
                InternetSessionUrlHelper.CheckBaseUrlShemeChange(Logger, url) &&
                !string.Equals(url.Trim(), savedUrl, StringComparison.InvariantCultureIgnoreCase))
            {
                Logger.InfoFormat("IntenetProxyVerificationStep: saving untested internet session URL [{0}].", url);
                SaveUrl(url.Trim());
            }

            base.OnStepExit();
        }

        /// <summary>
        /// Next is offered when the URL passed its test or the user chose not to test it.
        /// </summary>
        public override ConfigurationWizardButton EnabledButtons
        {
            get
            {
                var buttons = ConfigurationWizardButton.Back | ConfigurationWizardButton.Cancel;

                // Choosing Don't test after a failed test still offers Next, since the option
                // alone is enough.
                if (_urlVerified || internetSessionUrlTest.TestConnectionOption == TestConnectionOption.DontTest)
                {
                    buttons |= ConfigurationWizardButton.Next;
                }

                return buttons;
            }
        }

        #endregion

        #region Actions

        private void ButtonTest_Click(object sender, EventArgs e)
        {
            // Trimmed before every check and before the test, so surrounding spaces never reach
            // the presenter.
            string url = InternetSessionUrl.Trim();

            // If the scheme check rejects the URL, the click ends with an error message, with no
            // test and no change to the result panels.
            if (!InternetSessionUrlHelper.CheckBaseUrlShemeChange(Logger, url))
            {
                ShowErrorMessage(Resources.DWGUICODE_RN0_59, Resources.DWGUICODE_RN0_58);
                return;
            }

            string removeSslCertHash;
            // Gets the parent form so it can ask the user. False means the user will change the
            // URL; the out value names a certificate to unbind, or is null or empty when there is
            // none.
            if (!InternetSessionUrlHelper.CheckBaseUrlPortChange(ParentForm, Logger, url, out removeSslCertHash))
            {
                Logger.Debug("IntenetProxyVerificationStep: test cancelled, the user will change the URL.");
                return;
            }

            if (!string.IsNullOrEmpty(removeSslCertHash))
            {
                // Uri gives the scheme's default port when the URL names none, for example 443 for
                // an https URL without a port.
                var port = new Uri(url).Port;
                Logger.DebugFormat("Remove binded certificate [{0}] from port [{1}]", removeSslCertHash, port);
                CertManagement.RemoveSslBindingByThumbprint(removeSslCertHash, port, Logger);
            }

            // Stays false when TestConnection has no handler or the test throws, so both cases
            // show the failure panel.
            bool passed = false;
            try
            {
                // WrapWithProgressBar runs the test on another thread behind a limitless window
                // and rethrows the test's exception here. With several handlers, the last one's
                // result counts.
                passed = ProgressBarForm.WrapWithProgressBar(() => TestConnection != null && TestConnection(url), Logger);
            }
            catch (Exception ex)
            {
                var helpInfo = new HelpInfo(string.Empty);
                ShowErrorMessage(Resources.DWGUICODE_PZ0_14, GetErrorMessage(ex, ref helpInfo), helpInfo);
            }

            Logger.InfoFormat("IntenetProxyVerificationStep: internet session URL [{0}] test result is [{1}].", url, passed);

            _urlVerified = passed;
            // Both panels sit at the same place, so exactly one of them shows after a test.
            panelTestSuccess.Visible = passed;
            panelTestFailed.Visible = !passed;

            StateUpdated?.Invoke();
        }

        private void InternetSessionUrlTest_TestConnectionOptionChanged(TestConnectionOption option)
        {
            buttonTest.Enabled = option == TestConnectionOption.Test;
            StateUpdated?.Invoke();
        }

        /// <summary>
        /// Same question as on the component page: replace the certificate somebody else bound to
        /// the proxy's port, or keep it and maybe stop asking. May be called off the UI thread.
        /// </summary>
        private UnknownCertificateUsageState NotifyAboutUnknownCerificateAction(int portNumber, X509Certificate2 cert)
        {
            ProceedBindCertificateForm form = null;
            DialogResult dialogResult = DialogResult.None;

            // The dialog is shown through the first open form, since this may run off the UI
            // thread. Because form and dialogResult are read right after, the action must have
            // finished when InvokeControlAction returns.
            var parentForm = Application.OpenForms[0];
            parentForm.InvokeControlAction(() =>
            {
                form = new ProceedBindCertificateForm(portNumber, cert);
                // With Cancel hidden, only a Yes result counts as replacing the certificate; any
                // other result keeps it.
                form.IsCancelVisible = false;
                form.IsDoNotShowMeAgainVisible = true;
                dialogResult = form.ShowDialog(parentForm);
            });

            Logger.DebugFormat("Replace cerificate, user decision is [{0}]", dialogResult == DialogResult.Yes);
            return new UnknownCertificateUsageState(form.IsDoNotShowMeAgainChecked, dialogResult == DialogResult.Yes);
        }

        private void OpenProgressBarForm(bool limitlessBar)
        {
            lock (_progressLock)
            {
                // Example: a hide that came first left the balance at -1, so this show brings it
                // to 0 and opens nothing. In the usual order, the show makes it 1 and the hide
                // brings it back to 0.
                _progressBalance++;
                if (_progressBalance <= 0)
                {
                    // The work already ended.
                    return;
                }

                _progressBarForm = new ProgressBarForm();
                _progressBarForm.IsCancelVisible = false;
                _progressBarForm.UseLimitlessProgressbar = limitlessBar;
                // Only a counting bar needs a maximum. ActionsCount supplies it, and
                // ProgressbarMaximum raises any value below the bar's minimum to that minimum.
                if (!limitlessBar)
                {
                    _progressBarForm.ProgressbarMaximum = ActionsCount;
                }
            }

            // Blocks the page's thread until CloseProgressBarForm closes the window.
            _progressBarForm.ShowDialog(ParentForm);
        }

        private void CloseProgressBarForm()
        {
            lock (_progressLock)
            {
                // Counted even when no window exists, so a show that arrives later knows its hide
                // has already come.
                _progressBalance--;

                var form = _progressBarForm;
                // A window with a handle is closed through BeginInvoke on its own thread, without
                // waiting here under the lock.
                if (form != null && form.IsHandleCreated)
                {
                    _progressBarForm = null;
                    form.BeginInvoke(new Action(form.Close));
                }
                else if (form != null)
                {
                    // Not shown yet: it closes as soon as it is.
                    _progressBarForm = null;
                    // Closing from Shown covers a window created under the lock but not yet shown
                    // by ShowDialog.
                    form.Shown += (sender, e) => form.Close();
                }
            }
        }

        private void LinkFixStep1Help_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), HelpSetInternetSessionUrlLink);
        }

        private void LinkFixStep2Help_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), HelpFirewallSettings);
        }

        protected override LinkLabel.Link OnGetNavigationLink()
        {
            return new LinkLabel.Link { Name = Resources.DWGUICODE_YO0_28 };
        }

        protected override void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), WhyTestConnectionLink);
        }

        #endregion

        #region IInternetProxyVerificationView

        /// <summary>
        /// The presenter's test of the URL, raised on a worker thread; true counts as passed.
        /// </summary>
        public event Func<string, bool> TestConnection;

        public event Action StateUpdated;

        /// <summary>
        /// The presenter sets these from worker threads too, so they run on the page's thread.
        /// </summary>
        public string InternetSessionUrl
        {
            get
            {
                string url = null;
                // The control is read on the page's thread, and a null value comes back as an
                // empty string.
                this.InvokeControlAction(() => url = internetSessionUrlTest.InternetSessionUrl);
                return url ?? string.Empty;
            }
            set { this.InvokeControlAction(() => internetSessionUrlTest.InternetSessionUrl = value); }
        }

        public string OverridenInternetSessionUrl
        {
            get
            {
                string url = null;
                // Unlike InternetSessionUrl, a null value is passed on as null.
                this.InvokeControlAction(() => url = internetSessionUrlTest.InternetSessionUrlOverrideOption);
                return url;
            }
            set { this.InvokeControlAction(() => internetSessionUrlTest.InternetSessionUrlOverrideOption = value); }
        }

        public string HelpSetInternetSessionUrlLink { get; set; }

        public string WhyTestConnectionLink { get; set; }

        public string HelpFirewallSettings { get; set; }

        /// <summary>
        /// Optional; OnStepExit treats a missing getter as no saved URL.
        /// </summary>
        public Func<string> GetSavedInternetSessionUrl { get; set; }

        public Action<string> SaveUrl { get; set; }

        public Action<bool> ShowProgressBar { get; set; }

        public Action HideProgressBar { get; set; }

        public Action ReloadState { get; set; }

        public Func<int, X509Certificate2, UnknownCertificateUsageState> NotifyAboutUnknownCerificate { get; set; }

        public int ActionsCount { get; set; }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout only: the success and failure panels share a location and both start hidden, and
        /// textFont is shared by the failure panel's smaller texts.
        /// </summary>
        private void InitializeComponent()
        {
            var textFont = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelDescription = new System.Windows.Forms.Label();
            this.internetSessionUrlTest = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.InternetSessionUrlTest();
            this.buttonTest = new System.Windows.Forms.Button();
            this.panelTestSuccess = new System.Windows.Forms.Panel();
            this.iconTestSuccess = new System.Windows.Forms.PictureBox();
            this.labelUrlCheckSuccessful = new System.Windows.Forms.Label();
            this.panelTestFailed = new System.Windows.Forms.Panel();
            this.iconTestFailed = new System.Windows.Forms.PictureBox();
            this.labelUrlCheckFailed = new System.Windows.Forms.Label();
            this.labelUrlCheckFailedDescription = new System.Windows.Forms.Label();
            this.labelFixStepDescription1 = new System.Windows.Forms.Label();
            this.linkFixStep1Help = new System.Windows.Forms.LinkLabel();
            this.labelFixStepDescription2 = new System.Windows.Forms.Label();
            this.linkFixStep2Help = new System.Windows.Forms.LinkLabel();
            this.panelContent.SuspendLayout();
            this.panelTestSuccess.SuspendLayout();
            this.panelTestFailed.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconTestSuccess)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconTestFailed)).BeginInit();
            this.SuspendLayout();
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.panelTestFailed);
            this.panelContent.Controls.Add(this.panelTestSuccess);
            this.panelContent.Controls.Add(this.buttonTest);
            this.panelContent.Controls.Add(this.internetSessionUrlTest);
            this.panelContent.Controls.Add(this.labelDescription);
            this.panelContent.Controls.SetChildIndex(this.labelDescription, 0);
            this.panelContent.Controls.SetChildIndex(this.internetSessionUrlTest, 0);
            this.panelContent.Controls.SetChildIndex(this.buttonTest, 0);
            this.panelContent.Controls.SetChildIndex(this.panelTestSuccess, 0);
            this.panelContent.Controls.SetChildIndex(this.panelTestFailed, 0);
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(36, 20);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(824, 32);
            this.labelDescription.TabIndex = 0;
            // 
            // internetSessionUrlTest
            // 
            this.internetSessionUrlTest.Location = new System.Drawing.Point(30, 60);
            this.internetSessionUrlTest.Name = "internetSessionUrlTest";
            this.internetSessionUrlTest.Size = new System.Drawing.Size(380, 253);
            this.internetSessionUrlTest.TabIndex = 1;
            // 
            // buttonTest
            // 
            this.buttonTest.Location = new System.Drawing.Point(43, 322);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(120, 26);
            this.buttonTest.TabIndex = 2;
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new System.EventHandler(this.ButtonTest_Click);
            // 
            // panelTestSuccess
            // 
            this.panelTestSuccess.Controls.Add(this.iconTestSuccess);
            this.panelTestSuccess.Controls.Add(this.labelUrlCheckSuccessful);
            this.panelTestSuccess.Location = new System.Drawing.Point(440, 60);
            this.panelTestSuccess.Name = "panelTestSuccess";
            this.panelTestSuccess.Size = new System.Drawing.Size(420, 30);
            this.panelTestSuccess.TabIndex = 3;
            this.panelTestSuccess.Visible = false;
            // 
            // iconTestSuccess
            // 
            this.iconTestSuccess.Location = new System.Drawing.Point(0, 4);
            this.iconTestSuccess.Name = "iconTestSuccess";
            this.iconTestSuccess.Size = new System.Drawing.Size(16, 16);
            this.iconTestSuccess.TabIndex = 0;
            this.iconTestSuccess.TabStop = false;
            // 
            // labelUrlCheckSuccessful
            // 
            this.labelUrlCheckSuccessful.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.labelUrlCheckSuccessful.ForeColor = System.Drawing.Color.FromArgb(0x77, 0xBB, 0x32);
            this.labelUrlCheckSuccessful.Location = new System.Drawing.Point(22, 4);
            this.labelUrlCheckSuccessful.Name = "labelUrlCheckSuccessful";
            this.labelUrlCheckSuccessful.Size = new System.Drawing.Size(390, 18);
            this.labelUrlCheckSuccessful.TabIndex = 1;
            // 
            // panelTestFailed
            // 
            this.panelTestFailed.Controls.Add(this.iconTestFailed);
            this.panelTestFailed.Controls.Add(this.labelUrlCheckFailed);
            this.panelTestFailed.Controls.Add(this.labelUrlCheckFailedDescription);
            this.panelTestFailed.Controls.Add(this.labelFixStepDescription1);
            this.panelTestFailed.Controls.Add(this.linkFixStep1Help);
            this.panelTestFailed.Controls.Add(this.labelFixStepDescription2);
            this.panelTestFailed.Controls.Add(this.linkFixStep2Help);
            this.panelTestFailed.Location = new System.Drawing.Point(440, 60);
            this.panelTestFailed.Name = "panelTestFailed";
            this.panelTestFailed.Size = new System.Drawing.Size(420, 250);
            this.panelTestFailed.TabIndex = 4;
            this.panelTestFailed.Visible = false;
            // 
            // iconTestFailed
            // 
            this.iconTestFailed.Location = new System.Drawing.Point(0, 4);
            this.iconTestFailed.Name = "iconTestFailed";
            this.iconTestFailed.Size = new System.Drawing.Size(16, 16);
            this.iconTestFailed.TabIndex = 0;
            this.iconTestFailed.TabStop = false;
            // 
            // labelUrlCheckFailed
            // 
            this.labelUrlCheckFailed.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.labelUrlCheckFailed.ForeColor = System.Drawing.Color.FromArgb(0xDC, 0x00, 0x00);
            this.labelUrlCheckFailed.Location = new System.Drawing.Point(22, 4);
            this.labelUrlCheckFailed.Name = "labelUrlCheckFailed";
            this.labelUrlCheckFailed.Size = new System.Drawing.Size(390, 18);
            this.labelUrlCheckFailed.TabIndex = 1;
            // 
            // labelUrlCheckFailedDescription
            // 
            this.labelUrlCheckFailedDescription.Font = textFont;
            this.labelUrlCheckFailedDescription.Location = new System.Drawing.Point(22, 28);
            this.labelUrlCheckFailedDescription.Name = "labelUrlCheckFailedDescription";
            this.labelUrlCheckFailedDescription.Size = new System.Drawing.Size(390, 44);
            this.labelUrlCheckFailedDescription.TabIndex = 2;
            // 
            // labelFixStepDescription1
            // 
            this.labelFixStepDescription1.Font = textFont;
            this.labelFixStepDescription1.Location = new System.Drawing.Point(22, 80);
            this.labelFixStepDescription1.Name = "labelFixStepDescription1";
            this.labelFixStepDescription1.Size = new System.Drawing.Size(390, 44);
            this.labelFixStepDescription1.TabIndex = 3;
            // 
            // linkFixStep1Help
            // 
            this.linkFixStep1Help.Font = textFont;
            this.linkFixStep1Help.LinkColor = System.Drawing.Color.DodgerBlue;
            this.linkFixStep1Help.Location = new System.Drawing.Point(22, 126);
            this.linkFixStep1Help.Name = "linkFixStep1Help";
            this.linkFixStep1Help.Size = new System.Drawing.Size(390, 16);
            this.linkFixStep1Help.TabIndex = 4;
            this.linkFixStep1Help.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkFixStep1Help_LinkClicked);
            // 
            // labelFixStepDescription2
            // 
            this.labelFixStepDescription2.Font = textFont;
            this.labelFixStepDescription2.Location = new System.Drawing.Point(22, 152);
            this.labelFixStepDescription2.Name = "labelFixStepDescription2";
            this.labelFixStepDescription2.Size = new System.Drawing.Size(390, 44);
            this.labelFixStepDescription2.TabIndex = 5;
            // 
            // linkFixStep2Help
            // 
            this.linkFixStep2Help.Font = textFont;
            this.linkFixStep2Help.LinkColor = System.Drawing.Color.DodgerBlue;
            this.linkFixStep2Help.Location = new System.Drawing.Point(22, 198);
            this.linkFixStep2Help.Name = "linkFixStep2Help";
            this.linkFixStep2Help.Size = new System.Drawing.Size(390, 16);
            this.linkFixStep2Help.TabIndex = 6;
            this.linkFixStep2Help.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkFixStep2Help_LinkClicked);
            // 
            // IntenetProxyVerificationStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "IntenetProxyVerificationStep";
            this.panelContent.ResumeLayout(false);
            this.panelTestSuccess.ResumeLayout(false);
            this.panelTestFailed.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.iconTestSuccess)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconTestFailed)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
