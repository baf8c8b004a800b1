/*
 * Hosts a wizard's steps in a fixed-size form and turns its Back, Next, Cancel and Finish buttons
 * into calls on the shared wizard object. The wizard drives the form back through the controller
 * methods: LoadStep swaps the step control into the placeholder panel and registers a callback
 * that, once the step is entered, shows the panels the wizard permits and enables the buttons the
 * step asks for. OnShown enters the first step by hand. Cancel pauses the wizard around a
 * confirmation prompt, and Finish closes the form and, in express mode, may start an external
 * executable whose folder is read from the registry.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Infragistics.Win;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Configuration.ConfigurationWizard.Interfaces;
using TelneLor.Server.Configuration.Tools.Registry;
using TelneLor.Server.Common.WinControls;
using TelneLor.Server.Configuration.ConfigurationWizard.Steps;
using System.Collections.Generic;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;

namespace TelneLor.Server.Configuration.ConfigurationWizard
{
    public partial class ConfigurationWizardMainForm : Form, IConfigurationWizardController
    {
        /// <summary>
        /// Every handler and controller method reads wizard state through this; only the Next, Back
        /// and GetCurrentStep paths tolerate it being null.
        /// </summary>
        private readonly global::TelneLor.Server.ConfigurationWizard.Common.WizardComponents.ConfigurationWizard _configurationWizard;
        /// <summary>
        /// Maps each single button flag to its control so SetButtonEnabled can look one up.
        /// </summary>
        private IDictionary<ConfigurationWizardButton, Infragistics.Win.Misc.UltraButton> _navigationButtons;
        private readonly Font _buttonFont = new Font("Arial", 11.5f, FontStyle.Regular, GraphicsUnit.Pixel);

        public ConfigurationWizardMainForm(global::TelneLor.Server.ConfigurationWizard.Common.WizardComponents.ConfigurationWizard configurationWizard)
        {
            // InitializeComponent has to run first, because it creates the buttons that the next
            // two calls and the dictionary below use.
            InitializeComponent();
            InitializeResources();
            InitializeControls();
            _navigationButtons =
                new Dictionary<ConfigurationWizardButton, Infragistics.Win.Misc.UltraButton>
                {
                    { ConfigurationWizardButton.Back, buttonBack },
                    { ConfigurationWizardButton.Next, buttonNext },
                    { ConfigurationWizardButton.Cancel, buttonCancel },
                    { ConfigurationWizardButton.Finish, buttonFinish }
                };
            _configurationWizard = configurationWizard;
            // The static property keeps the most recently constructed form as the process-wide
            // controller.
            ConfigurationWizardController = this;
        }

        private void InitializeResources()
        {
            Icon = Resources.wizardIcon;
            buttonBack.Text = Resources.DWGUICODE_YO0_24;
            buttonNext.Text = Resources.DWGUICODE_YO0_25;
            buttonFinish.Text = Resources.DWGUICODE_YO0_26;
            buttonCancel.Text = Resources.DWGUICODE_YO0_27;
        }

        /// <summary>
        /// Back and Cancel share a grey face, and Next and Finish an amber one. The 3D style and
        /// custom colours apply because OS themes are turned off for the buttons.
        /// </summary>
        private void InitializeControls()
        {
            panelStepPlaceHolder.BorderStyle = UIElementBorderStyle.None;

            buttonNext.UseOsThemes = DefaultableBoolean.False;
            buttonBack.UseOsThemes = DefaultableBoolean.False;
            buttonBack.BackColor = Color.FromArgb(221, 221, 221);
            buttonBack.Appearance.BorderColor = Color.FromArgb(184, 184, 184, 184);
            buttonBack.Font = _buttonFont;
            buttonBack.ButtonStyle = UIElementButtonStyle.Button3D;

            buttonFinish.UseOsThemes = DefaultableBoolean.False;
            buttonFinish.BackColor = Color.FromArgb(237, 190, 86);
            buttonFinish.Appearance.BorderColor = Color.FromArgb(220, 150, 86);
            buttonFinish.Font = _buttonFont;
            buttonFinish.ButtonStyle = UIElementButtonStyle.Button3D;

            buttonCancel.UseOsThemes = DefaultableBoolean.False;
            buttonCancel.BackColor = Color.FromArgb(221, 221, 221);
            buttonCancel.Appearance.BorderColor = Color.FromArgb(184, 184, 184, 184);
            buttonCancel.Font = _buttonFont;
            buttonCancel.ButtonStyle = UIElementButtonStyle.Button3D;

            buttonNext.ButtonStyle = UIElementButtonStyle.Button3D;
            buttonNext.BackColor = Color.FromArgb(230, 190, 95);
            buttonNext.Appearance.BorderColor = Color.FromArgb(220, 150, 86);
            buttonNext.Font = _buttonFont;
        }

        /// <summary>
        /// Returns null when there is no wizard or state, or when the current step is not a
        /// ConfigurationWizardUIStep.
        /// </summary>
        private ConfigurationWizardUIStep GetCurrentStep()
        {
            var wizardStep = _configurationWizard != null
                                 ? (_configurationWizard.State != null ? _configurationWizard.State.Current as ConfigurationWizardUIStep : null)
                                 : null;
            return wizardStep;
        }

        private void ButtonNextClick(object sender, EventArgs e)
        {
            if (_configurationWizard != null)
            {
                _configurationWizard.GoNext();
            }
        }

        private void ButtonBackClick(object sender, EventArgs e)
        {
            if (_configurationWizard != null)
            {
                _configurationWizard.GoBack();
            }
        }

        /// <summary>
        /// The form is closed first. Only in express mode is an external program then started, with
        /// the first installed component checked winning, so if both are present only the first
        /// registry path is used.
        /// </summary>
        private void ButtonFinishClick(object sender, EventArgs e)
        {
            CloseApplication();
            if (_configurationWizard.State.ConfigurationWizardMode == ConfigurationWizardMode.Express)
            {
                if (_configurationWizard.State.InstalledComponents.IsMrcInstalled)
                {
                    var registryPath = InstalledComponentsHelper.ReadPathFromRegisty("Software\\ValteMex\\Licensing\\DMRC");
                    RunMrc(registryPath);
                }
                else if (_configurationWizard.State.InstalledComponents.IsDrsInstalled)
                {
                    var registryPath = InstalledComponentsHelper.ReadPathFromRegisty("Software\\ValteMex\\Licensing\\DRS");
                    RunMrc(registryPath);
                }
            }
        }

        /// <summary>
        /// The process starts from the executable name joined to the folder read from the registry,
        /// with no shell and no window.
        /// </summary>
        private void RunMrc(string mrcPath)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(mrcPath, "DWRCC.exe"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            var mrcProcess = new Process { StartInfo = startInfo };
            mrcProcess.Start();
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            // The wizard is paused while the prompt is open. A No answer resumes it. A Yes answer
            // cancels it and closes the form only if CanExit agrees; otherwise the form stays open
            // without a resume.
            _configurationWizard.Pause();
            var dialogResult = DisplayCancelMessageBox();
            if (dialogResult == DialogResult.Yes)
            {
                _configurationWizard.Cancel();
                if (_configurationWizard.CanExit())
                {
                    CloseApplication();
                }
            }
            else
            {
                _configurationWizard.Resume();
            }
        }

        protected virtual DialogResult DisplayCancelMessageBox()
        {
            var currentStep = _configurationWizard.State.Current;
            // The type is compared exactly, so a subclass of ExpressProgressBarStep gets the
            // general message. The default button is No, so pressing Enter declines.
            var cancelMessage = currentStep != null && currentStep.GetType() == typeof(ExpressProgressBarStep)
                                    ? Resources.DWGUICODE_PZ0_5
                                    : Resources.DWGUICODE_OH0_23;
            var dialogResult = MessageBox.Show(this, cancelMessage, Resources.DWGUICODE_PZ0_4,
                             MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            return dialogResult;
        }

        public void ShowNavigationButtons()
        {
            // Visibility is set on the wrapping panels, not the buttons, so a hidden button's slot
            // is hidden with it.
            panelBack.Visible = _configurationWizard.CanGoBack();
            panelNext.Visible = _configurationWizard.CanGoNext();
            panelCancel.Visible = _configurationWizard.CanCancel();
            panelFinish.Visible = _configurationWizard.IsFinalStep();
        }

        /// <summary>
        /// Treats the argument as a bit set: Back|Next enables those two and disables Cancel and
        /// Finish, and zero disables all four.
        /// </summary>
        public void EnableButtons(ConfigurationWizardButton buttons)
        {
            buttonBack.Enabled = (buttons & ConfigurationWizardButton.Back) != 0;
            buttonNext.Enabled = (buttons & ConfigurationWizardButton.Next) != 0;
            buttonCancel.Enabled = (buttons & ConfigurationWizardButton.Cancel) != 0;
            buttonFinish.Enabled = (buttons & ConfigurationWizardButton.Finish) != 0;
        }

        public void LoadStep(BaseStep stepControl)
        {
            panelStepPlaceHolder.SuspendLayout();
            SuspendLayout();

            // The callback goes on whatever step State.Current holds at call time. It captures
            // stepControl, so the enabled buttons come from the loaded control when the step is
            // later entered.
            _configurationWizard.State.Current.OnStepEntered = () =>
            {
                this.InvokeControlAction(() =>
                {
                    ShowNavigationButtons();
                    EnableButtons(stepControl.EnabledButtons);
                });
            };

            // Layout is suspended before this action and resumed inside it, after the old control
            // is cleared and the new one is docked to fill the placeholder.
            panelStepPlaceHolder.InvokeControlAction(() =>
            {
                panelStepPlaceHolder.ClientArea.Controls.Clear();
                panelStepPlaceHolder.ClientArea.Controls.Add(stepControl);
                stepControl.Dock = DockStyle.Fill;
                panelStepPlaceHolder.ResumeLayout(false);
                ResumeLayout(false);
            });
        }

        public void UnloadStep(BaseStep stepControl)
        {
            // nothing here
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // LoadStep only registers the entry callback, so the first step is entered here once
            // the form is visible. Enter runs before OnStepEntered, which sets up the buttons.
            var wizardStep = GetCurrentStep();
            if (wizardStep != null)
            {
                wizardStep.Enter();
                wizardStep.OnStepEntered();
            }

            this.BringToFront();
            this.Activate();
        }

        public Infragistics.Win.Misc.UltraPanel GetNavigationInfoPanel()
        {
            return panelInfo;
        }

        public void CloseApplication()
        {
            Close();
        }

        public void SetButtonEnabled(ConfigurationWizardButton button, bool enabledValue)
        {
            Infragistics.Win.Misc.UltraButton uiButton;
            // Only single flags are keys, so a combined value such as Back|Next matches nothing
            // and changes nothing.
            if (_navigationButtons.TryGetValue(button, out uiButton))
            {
                uiButton.Enabled = enabledValue;
            }
        }

        internal static IConfigurationWizardController ConfigurationWizardController { get; private set; }

        /// <summary>
        /// Releases the designer's component container before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
