/*
 * One instance of each of seven wizard pages is built around a FakeView and a wizard, and these
 * are handed to a ConfigurationWizardTransitionRuleEngine. The state's mode is set before the
 * engine is created. Tests set the state's current page directly, ask the engine for the Next or
 * Back target, and query the wizard's CanExit, CanCancel and IsFinalStep. The last test writes a
 * role status into the database and calls the initializer's private mode choice by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using TelneLor.Server.Common;
using TelneLor.Server.Configuration.ConfigurationWizard.WizardCreation;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step;
using Xunit;

namespace TelneLor.Server.ConfigurationWizard.Tests
{
    /// <summary>
    /// Which page follows which, in each mode, and which mode the roles in the database choose.
    /// </summary>
    public class RuleEngineTests
    {
        /// <summary>
        /// The engine and the wizard share this state; its Current page is where the engine looks
        /// up the next transition from.
        /// </summary>
        private readonly ConfigurationWizardState _state = new ConfigurationWizardState();
        private readonly Common.WizardComponents.ConfigurationWizard _wizard = new Common.WizardComponents.ConfigurationWizard(WizardDatabase.Log);
        /// <summary>
        /// Keyed by page type, so the types in InlineData can find the same instances the engine
        /// was given.
        /// </summary>
        private readonly Dictionary<Type, ConfigurationWizardUIStep> _steps;
        private readonly FakeView _view = new FakeView();
        /// <summary>
        /// Created in Start rather than here, because the mode must already be in the state.
        /// </summary>
        private ConfigurationWizardTransitionRuleEngine _engine;

        public RuleEngineTests()
        {
            var log = WizardDatabase.Log;
            _steps = new Dictionary<Type, ConfigurationWizardUIStep>
            {
                { typeof(WelcomeStep), new WelcomeStep(_view, _wizard, log) },
                { typeof(InfoStep), new InfoStep(_view, _wizard, log) },
                { typeof(ExpressProgressBarStep), new ExpressProgressBarStep(_view, _wizard, log) },
                { typeof(ComponentConfigurationStep), new ComponentConfigurationStep(_view, _wizard, log) },
                { typeof(ExpressFinishStep), new ExpressFinishStep(_view, _wizard, log) },
                { typeof(InternetProxyVerificationStep), new InternetProxyVerificationStep(_view, _wizard, log) },
                { typeof(AdvancedFinishStep), new AdvancedFinishStep(_view, _wizard, log) }
            };
            foreach (var step in _steps.Values)
            {
                // The wizard window hooks this to refresh its buttons.
                step.OnStepEntered = () => { };
            }
        }

        /// <summary>
        /// The order matters: the mode first, then the engine over it, then Setup. Setup leaves the
        /// state on the mode's first page, as the first test checks with no navigation.
        /// </summary>
        private void Start(ConfigurationWizardMode mode)
        {
            _state.ConfigurationWizardMode = mode;
            _engine = new ConfigurationWizardTransitionRuleEngine(_steps, _state, WizardDatabase.Log);
            _wizard.Setup(_state, _engine);
        }

        [Theory]
        [InlineData(ConfigurationWizardMode.Express, typeof(InfoStep))]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(ComponentConfigurationStep))]
        public void EachModeStartsOnItsOwnPage(ConfigurationWizardMode mode, Type first)
        {
            Start(mode);

            // Express opens on InfoStep and Advanced opens on ComponentConfigurationStep.
            Assert.Same(_steps[first], _state.Current);
        }

        [Theory]
        [InlineData(ConfigurationWizardMode.Express, typeof(InfoStep), TransitionAction.Next, typeof(WelcomeStep))]
        [InlineData(ConfigurationWizardMode.Express, typeof(InfoStep), TransitionAction.Back, null)]
        [InlineData(ConfigurationWizardMode.Express, typeof(WelcomeStep), TransitionAction.Next, typeof(ExpressProgressBarStep))]
        [InlineData(ConfigurationWizardMode.Express, typeof(WelcomeStep), TransitionAction.Back, typeof(InfoStep))]
        [InlineData(ConfigurationWizardMode.Express, typeof(ExpressProgressBarStep), TransitionAction.Next, typeof(InternetProxyVerificationStep))]
        [InlineData(ConfigurationWizardMode.Express, typeof(ExpressProgressBarStep), TransitionAction.Back, typeof(WelcomeStep))]
        [InlineData(ConfigurationWizardMode.Express, typeof(InternetProxyVerificationStep), TransitionAction.Next, typeof(ExpressFinishStep))]
        [InlineData(ConfigurationWizardMode.Express, typeof(InternetProxyVerificationStep), TransitionAction.Back, typeof(WelcomeStep))]
        [InlineData(ConfigurationWizardMode.Express, typeof(ExpressFinishStep), TransitionAction.Next, null)]
        [InlineData(ConfigurationWizardMode.Express, typeof(ExpressFinishStep), TransitionAction.Back, typeof(InternetProxyVerificationStep))]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(WelcomeStep), TransitionAction.Next, typeof(ComponentConfigurationStep))]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(ComponentConfigurationStep), TransitionAction.Next, typeof(AdvancedFinishStep))]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(ComponentConfigurationStep), TransitionAction.Back, typeof(WelcomeStep))]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(InternetProxyVerificationStep), TransitionAction.Next, typeof(AdvancedFinishStep))]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(InternetProxyVerificationStep), TransitionAction.Back, typeof(ComponentConfigurationStep))]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(AdvancedFinishStep), TransitionAction.Next, null)]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(AdvancedFinishStep), TransitionAction.Back, typeof(ComponentConfigurationStep))]
        public void EachPageLeadsToThePageOfItsMode(ConfigurationWizardMode mode, Type from, TransitionAction action, Type expected)
        {
            // A null expected type means there is no transition: found is false and next is null.
            // For example, Back from InfoStep in Express finds nothing. Back from
            // InternetProxyVerificationStep leads to WelcomeStep in Express but to
            // ComponentConfigurationStep in Advanced.
            Start(mode);
            // Current is set directly, so each case starts from the chosen page without passing
            // through the pages before it.
            _state.Current = _steps[from];

            ConfigurationWizardUIStep next;
            bool found = _engine.TryGetTransition(action, out next);

            Assert.Equal(expected != null, found);
            Assert.Same(expected == null ? null : _steps[expected], next);
        }

        [Fact]
        public void TheModeChosenOnTheWelcomePageDecidesWhereNextGoes()
        {
            Start(ConfigurationWizardMode.Express);
            // In Express, GoNext from the first page, InfoStep, lands on WelcomeStep.
            _wizard.GoNext();
            Assert.Same(_steps[typeof(WelcomeStep)], _state.Current);

            // The view's mode change reaches the state, so Next from WelcomeStep now yields
            // ComponentConfigurationStep instead of ExpressProgressBarStep.
            _view.OnConfigurationWizardModeChange(ConfigurationWizardMode.Advanced);
            ConfigurationWizardUIStep next;
            _engine.TryGetTransition(TransitionAction.Next, out next);

            Assert.Same(_steps[typeof(ComponentConfigurationStep)], next);
            Assert.Equal(ConfigurationWizardMode.Advanced, _view.GetConfigurationWizardMode());
        }

        [Fact]
        public void OnlyTheRunningExpressSetupCannotBeExitedAndEveryPageCanBeCancelled()
        {
            // Runs in Express but loops over all seven pages, including those used only in
            // Advanced.
            Start(ConfigurationWizardMode.Express);

            foreach (var step in _steps)
            {
                _state.Current = step.Value;
                // CanExit is expected to be false only on ExpressProgressBarStep and true on every
                // other page.
                Assert.Equal(step.Key != typeof(ExpressProgressBarStep), _wizard.CanExit());
                Assert.True(_wizard.CanCancel());
            }
        }

        /// <summary>
        /// A finish page is final only in its own mode; the other mode's finish page is not.
        /// </summary>
        [Theory]
        [InlineData(ConfigurationWizardMode.Express, typeof(ExpressFinishStep), true)]
        [InlineData(ConfigurationWizardMode.Express, typeof(AdvancedFinishStep), false)]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(AdvancedFinishStep), true)]
        [InlineData(ConfigurationWizardMode.Advanced, typeof(ExpressFinishStep), false)]
        public void OnlyTheFinishPageOfTheModeIsFinal(ConfigurationWizardMode mode, Type step, bool final)
        {
            Start(mode);
            _state.Current = _steps[step];

            Assert.Equal(final, _wizard.IsFinalStep());
        }

        [Theory]
        [InlineData(null, ConfigurationWizardMode.Express)]
        [InlineData(CommonConstants.CentralServerTypeName, ConfigurationWizardMode.Advanced)]
        [InlineData(CommonConstants.OtiProxyTypeName, ConfigurationWizardMode.Advanced)]
        [InlineData(CommonConstants.MobileGateWayTypeName, ConfigurationWizardMode.Advanced)]
        public void AnEnabledRoleMakesTheWizardStartAdvanced(string enabledRole, ConfigurationWizardMode expected)
        {
            using (var database = new WizardDatabase())
            {
                // A null role becomes an empty string parameter, and the test expects Express in
                // that case.
                database.Query("UPDATE [RoleConfiguration] SET [Status] = 1 WHERE [Role] = @p0", enabledRole ?? string.Empty);
                // Whatever the command line asked for, the roles decide.
                var state = new ConfigurationWizardState { ConnectionString = database.ConnectionString, ConfigurationWizardMode = expected == ConfigurationWizardMode.Express ? ConfigurationWizardMode.Advanced : ConfigurationWizardMode.Express };

                // A private instance method, called on an initializer built with an empty argument
                // array.
                typeof(ConfigurationWizardInitializer)
                    .GetMethod("SetConfigurationWizardMode", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(new ConfigurationWizardInitializer(new string[0], WizardDatabase.Log), new object[] { state });

                Assert.Equal(expected, state.ConfigurationWizardMode);
            }
        }
    }
}
