namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.Step;
    using TelneLor.Server.Interfaces;
    using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;

    /// <summary>
    /// Contains all of the rules for Configuration Wizard step transition.  There are two types of rules (next and previous).
    /// Any step transition that occurs either in Advanced or Express Mode is maintained by the Rule Engine.
    /// </summary>
    public class ConfigurationWizardTransitionRuleEngine
    {
        #region members

        /// <summary>
        /// Holds the container of next step rules.
        /// </summary>
        private IDictionary<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>> _nextStepTransitionContainer;
        /// <summary>
        /// Holds the container of previous step rules
        /// </summary>
        private IDictionary<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>> _prevStepTransitionContainer;
        private IDictionary<Type, bool> _cancelTransitionContainer;
        private IDictionary<Type, bool> _exitTransitionContainer;
        /// <summary>
        /// Holds the interface to the logging device.
        /// </summary>
        private ISWLogger _logger;
        /// <summary>
        /// Holds the container maintaining the current state of the ConfigurationWizard
        /// </summary>
        private ConfigurationWizardState _state;
        /// <summary>
        /// Holds the container of steps
        /// </summary>
        private IDictionary<Type, ConfigurationWizardUIStep> _stepContainer;

        #endregion members

        #region ctor

        /// <summary>
        /// ConfigurationWizardTransitionRuleEngine constructor
        /// </summary>
        /// <param name="stepContainer"></param>
        /// <param name="state"></param>
        /// <param name="logger"></param>
        public ConfigurationWizardTransitionRuleEngine(IDictionary<Type, ConfigurationWizardUIStep> stepContainer, ConfigurationWizardState state, ISWLogger logger)
        {
            _stepContainer = stepContainer;
			_state = state;
			_logger = logger;
			_nextStepTransitionContainer = new Dictionary<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>();
            _prevStepTransitionContainer = new Dictionary<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>();
            _cancelTransitionContainer = new Dictionary<Type, bool>();
            _exitTransitionContainer = new Dictionary<Type, bool>();

            // The rules are registered only once, here, and the Setup methods call Dictionary.Add.
            // A second registration for the same step type would throw ArgumentException, so each
            // step type must have exactly one Setup method.
            this.SetupRules();
        }
        #endregion ctor
        /// <summary>
        /// Sets up the rules for the next and previous transitions of the Configuration Wizard.  The transition takes place within the container upon calling the <see cref="TransitionAction"/>.
        /// </summary>
        private void SetupRules()
        {
            SetupWelcomeStepRules();
            SetupInfoStepRules();
            SetupExpressProgressStepRules();
            SetupExpressFinishStepRules();
            SetupComponentConfigurationStepRules();
            SetupInternetProxyVerificationStepRules();
            SetupAdvancedFinishStepRules();
        }

        /// <summary>
        /// Adds the welcome step to the next/prev transition container.
        /// This steps transitions back to the info step when going back, and forward to the component configuration (advanced) or the progress bar (express) when moving forward.
        /// </summary>
        private void SetupWelcomeStepRules()
        {
            Type thisStepType = typeof(WelcomeStep);

            var to_componentconfig = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                // This rule switches on the lambda's own state argument, unlike the proxy
                // verification rules that read _state. Any mode other than the two handled ones
                // falls through to null, which TryGetTransition reports as "no transition".
                switch (state.ConfigurationWizardMode)
                {
                    case ConfigurationWizardMode.Advanced:
                        // The step container is indexed directly, and the lookup runs only when
                        // the rule is invoked. A container without this step type fails with
                        // KeyNotFoundException at navigation time, not during construction.
                        return _stepContainer[typeof(ComponentConfigurationStep)];
                    case ConfigurationWizardMode.Express:
                        return _stepContainer[typeof(ExpressProgressBarStep)];
                }

                return null;
            });

            var to_infostep = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return _stepContainer[typeof(InfoStep)];
            });

            // The value is true, so cancel is allowed from this page. Every Setup method shown
            // here registers true for cancel; only the exit flags differ between steps.
            var to_quitconfigwizard = new KeyValuePair<Type, bool>(thisStepType, true);

            var configWizardAllowedToQuit = new KeyValuePair<Type, bool>(thisStepType, true);


            _exitTransitionContainer.Add(configWizardAllowedToQuit);
            _cancelTransitionContainer.Add(to_quitconfigwizard);
            _prevStepTransitionContainer.Add(to_infostep);
            _nextStepTransitionContainer.Add(to_componentconfig);
        }

        /// <summary>
        /// Adds the info step to the next/prev transition container.
        /// This steps transitions to the welcome step when moving next and terminates the container at moving previous.
        /// </summary>
        private void SetupInfoStepRules()
        {
            Type thisStepType = typeof(InfoStep);

            var to_welcomestep = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return _stepContainer[typeof(WelcomeStep)];
            });

            // Returning null makes TryGetTransition report false, so Back on the info page has
            // nowhere to go.
            var to_end = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return null;
            });

            var to_quitconfigwizard = new KeyValuePair<Type, bool>(thisStepType, true);

            var configWizardAllowedToQuit = new KeyValuePair<Type, bool>(thisStepType, true);
 
            _exitTransitionContainer.Add(configWizardAllowedToQuit);
            _cancelTransitionContainer.Add(to_quitconfigwizard);
            _prevStepTransitionContainer.Add(to_end);
            _nextStepTransitionContainer.Add(to_welcomestep);
        }

        /// <summary>
        /// Adds the express progress bar step to the next/prev transition container.
        /// This steps transitions to the internet proxy verification step when moving next and to the welcome step when moving back.
        /// The wizard is not allowed to be exited from this step.
        /// </summary>
        private void SetupExpressProgressStepRules()
        {
            Type thisStepType = typeof(ExpressProgressBarStep);

            var to_proxyverificationstep = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return _stepContainer[typeof(InternetProxyVerificationStep)];
            });

            var to_welcomestep = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return _stepContainer[typeof(WelcomeStep)];
            });

            var to_quitconfigwizard = new KeyValuePair<Type, bool>(thisStepType, true);

            // Exit is blocked on the express progress page, even though cancel from it is still
            // allowed. This is the only step registered here with a false flag.
            var configWizardAllowedToQuit = new KeyValuePair<Type, bool>(thisStepType, false);
 
            _exitTransitionContainer.Add(configWizardAllowedToQuit);
            _cancelTransitionContainer.Add(to_quitconfigwizard);
            _prevStepTransitionContainer.Add(to_welcomestep);
            _nextStepTransitionContainer.Add(to_proxyverificationstep);
        }

        /// <summary>
        /// Adds the express finish step to the next/prev transition container.
        /// This steps does not move on from this step and 'None' is returned for the next transition.  
        /// Going back returns to the internet proxy verification step.
        /// </summary>
        private void SetupExpressFinishStepRules()
        {
            Type thisStepType = typeof(ExpressFinishStep);

            // Returning null makes Next on this page report false rather than move. IsFinalStep
            // identifies this page as the last one in Express mode.
            var to_none = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return null;
            });

            var to_finalstep = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return _stepContainer[typeof(InternetProxyVerificationStep)];
            });

            var to_quitconfigwizard = new KeyValuePair<Type, bool>(thisStepType, true);

            var configWizardAllowedToQuit = new KeyValuePair<Type, bool>(thisStepType, true);
 
            _exitTransitionContainer.Add(configWizardAllowedToQuit);
            _cancelTransitionContainer.Add(to_quitconfigwizard);
            _prevStepTransitionContainer.Add(to_finalstep);
            _nextStepTransitionContainer.Add(to_none);
        }

        /// <summary>
        /// Adds the advanced finish step to the next/prev transition container.
        /// This steps does not move on from this step and 'None' is returned for the next transition.  
        /// Going back returns to the component configuration step.
        /// </summary>
        private void SetupAdvancedFinishStepRules()
        {
            Type thisStepType = typeof(AdvancedFinishStep);

            // Returning null makes Next on this page report false rather than move. IsFinalStep
            // identifies this page as the last one in Advanced mode.
            var to_none = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return null;
            });

            var to_comp = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return _stepContainer[typeof(ComponentConfigurationStep)];
            });

            var to_quitconfigwizard = new KeyValuePair<Type, bool>(thisStepType, true);

            var configWizardAllowedToQuit = new KeyValuePair<Type, bool>(thisStepType, true);
 
            _exitTransitionContainer.Add(configWizardAllowedToQuit);
            _cancelTransitionContainer.Add(to_quitconfigwizard);
            _prevStepTransitionContainer.Add(to_comp);
            _nextStepTransitionContainer.Add(to_none);
        }

        /// <summary>
        /// Adds the component configuration step to the next/prev transition container.
        /// This steps transitions to the advanced finish step when moving next.  This steps goes back to welcome step.
        /// </summary>
        private void SetupComponentConfigurationStepRules()
        {
            Type thisStepType = typeof(ComponentConfigurationStep);

            var to_advancedfinish = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return _stepContainer[typeof(AdvancedFinishStep)];
            });

            var to_welcome = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                return _stepContainer[typeof(WelcomeStep)];
            });

            var to_quitconfigwizard = new KeyValuePair<Type, bool>(thisStepType, true);

            var configWizardAllowedToQuit = new KeyValuePair<Type, bool>(thisStepType, true);
 
            _exitTransitionContainer.Add(configWizardAllowedToQuit);
            _cancelTransitionContainer.Add(to_quitconfigwizard);
            _prevStepTransitionContainer.Add(to_welcome);
            _nextStepTransitionContainer.Add(to_advancedfinish);
        }

        /// <summary>
        /// Adds the internet proxy verification step to the next/prev transition container.
        /// This steps transitions to the advanced or express finish step when moving next as this step is in both workflows.  
        /// This step goes back to component config step via advanced and welcome in express.
        /// </summary>
        private void SetupInternetProxyVerificationStepRules()
        {
            Type thisStepType = typeof(InternetProxyVerificationStep);

            var to_finish = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                // The rule reads the engine's own _state and ignores the state argument it is
                // given. This gives the same result only while TryGetTransition passes _state in,
                // which is the only call site shown here.
                switch (_state.ConfigurationWizardMode)
                {
                    case ConfigurationWizardMode.Advanced:
                        return _stepContainer[typeof(AdvancedFinishStep)];
                    case ConfigurationWizardMode.Express:
                        return _stepContainer[typeof(ExpressFinishStep)];
                }
                return null;
            });

            var to_component = new KeyValuePair<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>>(thisStepType, (ConfigurationWizardState state) =>
            {
                // This reads _state rather than the argument, as the next rule above does. Going
                // back leads to ComponentConfigurationStep in Advanced mode and to WelcomeStep in
                // Express mode, so the same page has a different predecessor in each workflow.
                switch (_state.ConfigurationWizardMode)
                {
                    case ConfigurationWizardMode.Advanced:
                        return _stepContainer[typeof(ComponentConfigurationStep)];
                    case ConfigurationWizardMode.Express:
                        return _stepContainer[typeof(WelcomeStep)];
                }
                return null;
            });

            var to_quitconfigwizard = new KeyValuePair<Type, bool>(thisStepType, true);

            var configWizardAllowedToQuit = new KeyValuePair<Type, bool>(thisStepType, true);
 
            _exitTransitionContainer.Add(configWizardAllowedToQuit);
            _cancelTransitionContainer.Add(to_quitconfigwizard);
            _prevStepTransitionContainer.Add(to_component);
            _nextStepTransitionContainer.Add(to_finish);
        }

        /// <summary>
        /// Gets the initial step in the configuration wizard based on the mode of either advanced or express
        /// </summary>
        /// <returns><see cref="ConfigurationWizardStepBase"/></returns>
        public ConfigurationWizardStepBase GetInitialStep()
        {
            ConfigurationWizardStepBase initialStep = null;

            // Any mode other than Advanced or Express leaves the result null. Advanced mode starts
            // at ComponentConfigurationStep and skips the info and welcome pages, while Express
            // mode starts at InfoStep.
            switch (_state.ConfigurationWizardMode)
            {
                case ConfigurationWizardMode.Advanced:
                    initialStep = _stepContainer[typeof(ComponentConfigurationStep)];
                    break;
                case ConfigurationWizardMode.Express:
                    initialStep = _stepContainer[typeof(InfoStep)];
                    break;
            }

            return initialStep;
        }

        /// <summary>
        /// Based on the <see cref="TransitionAction"/> the transition step is checked and returned accordingly.
        /// </summary>
        /// <param name="action"><see cref="TransitionAction"/> action being taken on the wizard container, such as previous (back) or next</param>
        /// <param name="transitionStep">If successful, the transition step is assigned and returned </param>
        /// <returns>true if the transition step was found, false if no rule exists for the state and action</returns>
        public bool TryGetTransition(TransitionAction action, out ConfigurationWizardUIStep transitionStep)
        {
            bool foundTransition = false;
            transitionStep = null;

            IDictionary<Type, Func<ConfigurationWizardState, ConfigurationWizardUIStep>> activeContainer = null;
            Type key;
            Func<ConfigurationWizardState, ConfigurationWizardUIStep> activeAction;

            switch (action)
            {
                case TransitionAction.Back:
                    activeContainer = _prevStepTransitionContainer;
                    break;
                case TransitionAction.Next:
                    activeContainer = _nextStepTransitionContainer;
                    break;
            }

            // The rule is chosen by the runtime type of the current step, not by the instance. Two
            // pages of the same type would therefore share one rule.
            key = _state.Current.GetType();

            // When the action is neither Back nor Next, activeContainer stays null and this lookup
            // throws a NullReferenceException rather than returning false. The same exception
            // occurs if _state.Current is null, because key is read from it.
            if (!activeContainer.TryGetValue(key, out activeAction))
            {
                _logger.WarnFormat("ConfigurationWizardTransitionRuleEngine: Could not find rule: {0}, {1}", key, action);
            }
            else
            {
                transitionStep = activeAction(_state);
                // A rule can run and still return null, for example the previous rule on InfoStep,
                // the next rule on either finish step, or a mode that is neither Advanced nor
                // Express. In that case the method reports false exactly as if no rule existed, so
                // callers cannot tell "no rule" apart from "end of the path".
                foundTransition = (transitionStep != null);
            }

            return foundTransition;
        }

        /// <summary>
        /// Determines if the configuration wizard is allowed to be quit.  This is accomplished by stepping through the rules.
        /// </summary>
        /// <returns>true if wizard is allowed to close</returns>
        public bool IsExitAllowed()
        {
            var key = _state.Current.GetType();
            var isExitAllowed = false;

            // TryGetValue sets the out value to the default, false, when the type has no rule. An
            // unregistered step therefore blocks exit, with only a warning logged.
            if (!_exitTransitionContainer.TryGetValue(key, out isExitAllowed))
            {
                _logger.WarnFormat("ConfigurationWizardTransitionRuleEngine: Could not find exit rule: {0}", key);
            }

            return isExitAllowed;
        }

        /// <summary>
        /// Determine if the wizard should be closed, cancelled with fresh install or the user should be warned of cancellation of setup.
        /// </summary>
        /// <returns>a true notifies the view to show a warning that the user will not be allowed to abort or continue</returns>
        public bool IsCancelAllowed()
        {
            var key = _state.Current.GetType();
            var isCancelAllowed = false;

            // An unregistered step type makes TryGetValue return false, so cancel is refused and a
            // warning is logged.
            if (!_cancelTransitionContainer.TryGetValue(key, out isCancelAllowed))
            {
                _logger.WarnFormat("ConfigurationWizardTransitionRuleEngine: Could not find cancel rule: {0}", key);
            }

            return isCancelAllowed;
        }

        /// <summary>
        /// The comparison is by reference, so _state.Current must be the very instance held in
        /// _stepContainer. In any mode other than the two handled ones, the result is false.
        /// </summary>
        public bool IsFinalStep()
        {
            bool success = false;
            switch (_state.ConfigurationWizardMode)
            {
                case ConfigurationWizardMode.Advanced:
                    success = _state.Current == _stepContainer[typeof(AdvancedFinishStep)];
                    break;
                case ConfigurationWizardMode.Express:
                    success = _state.Current == _stepContainer[typeof(ExpressFinishStep)];
                    break;
            }
            return success;
        }
    }
}
