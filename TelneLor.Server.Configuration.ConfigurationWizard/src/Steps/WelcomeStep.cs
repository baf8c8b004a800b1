/*
 * Welcome page of the wizard, where the user picks express or advanced mode with two radio
 * buttons. The buttons sit in separate panels, so WinForms does not make them exclusive by itself;
 * RadioButtonCheckedChanged keeps them opposite and reports each choice through
 * OnConfigurationWizardModeChange. On entering the step, the mode returned by
 * GetConfigurationWizardMode is pushed into the buttons. Both delegates are assigned from outside
 * and must be set before the step is entered or a button is clicked, because invoking a null
 * delegate throws.
 */
using System;
using System.Windows.Forms;

using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Configuration.ConfigurationWizard.Helper;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    public partial class WelcomeStep : BaseStep, IWelcomeView
    {
        public WelcomeStep(ISWLogger logger) : base(logger)
        {
            InitializeComponent();

            InitializeResourses();
            InitEvents();
        }

        private void InitializeResourses()
        {
            HeaderText = Resources.DWGUICODE_YO0_1;
            labelExpressText.Text = Resources.DWGUICODE_OH0_12;
            labelAdvanced.Text = Resources.DWGUICODE_OH0_14;
            radioButtonExpress.Text = Resources.DWGUICODE_OH0_13;
            radioButtonAdvanced.Text = Resources.DWGUICODE_OH0_15;
        }

        private void InitEvents()
        {
            // The advanced button's handler is wired in the designer; this wires the express one
            // so both buttons reach the same sync logic.
            radioButtonExpress.CheckedChanged += RadioButtonCheckedChanged;
        }

        /// <summary>
        /// Example: express is checked and the user clicks advanced. Advanced turns true, both read
        /// true, so express is cleared and Advanced is reported. Clearing express raises its own
        /// CheckedChanged, but by then the values differ and the guard ends the chain.
        /// </summary>
        void RadioButtonCheckedChanged(object sender, EventArgs eventArgs)
        {
            // only used to sync radion buttons value, when one of the radio button is checked
            if (sender != null && radioButtonAdvanced.Checked == radioButtonExpress.Checked)
            {
                if (sender == radioButtonExpress)
                {
                    radioButtonAdvanced.Checked = !radioButtonAdvanced.Checked;
                    OnConfigurationWizardModeChange(ConfigurationWizardMode.Express);
                }
                else
                {
                    radioButtonExpress.Checked = !radioButtonExpress.Checked;
                    OnConfigurationWizardModeChange(ConfigurationWizardMode.Advanced);
                }
            }
        }

        /// <summary>
        /// Only sets a button to true and relies on the handler to clear the other and report the
        /// mode. If the button is already checked, no event fires and nothing is reported. Mode
        /// values other than these two leave the buttons unchanged.
        /// </summary>
        private void SetRadioButtons(ConfigurationWizardMode mode)
        {
            switch (mode)
            {
                case ConfigurationWizardMode.Express:
                    radioButtonExpress.Checked = true;
                    break;
                case ConfigurationWizardMode.Advanced:
                    radioButtonAdvanced.Checked = true;
                    break;
            }
        }


        public override void OnStepEnter()
        {
            // The radio buttons are synced before the base step logic runs.
            SetRadioButtons(GetConfigurationWizardMode());
            Logger.Info("WelcomeStep: Entering WelcomeStep Step.");
            base.OnStepEnter();
        }

        #region sets properties used by the helpful (“I would like to know more”) functionality

        /// <summary>
        /// LinkData carries the help topic that OnLinkClicked later passes to Help.ShowHelp.
        /// </summary>
        protected override LinkLabel.Link OnGetNavigationLink()
        {
            return new LinkLabel.Link()
            {
                Name = Resources.DWGUICODE_OH0_9,
                LinkData = HelpGuideTopicsHelper.GetIwouldLikeKnowMoreHelpTopic()
            };
        }

        protected override void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Invokes help with the topic stored in the link
            Help.ShowHelp(ParentForm, HelpGuideTopicsHelper.GetHelperGuidePath(), e.Link.LinkData.ToString());
        }
        #endregion

        public override void OnStepExit()
        {
            Logger.Info("WelcomeStep: Exiting from WelcomeStep Step.");
            base.OnStepExit();
        }


        /// <summary>
        /// Called with the newly chosen mode each time the user switches buttons, and also when
        /// SetRadioButtons changes which one is checked.
        /// </summary>
        public Action<ConfigurationWizardMode> OnConfigurationWizardModeChange { get; set; }
        /// <summary>
        /// Supplies the current mode when the step is entered.
        /// </summary>
        public Func<ConfigurationWizardMode> GetConfigurationWizardMode { get; set; }

    }
}
