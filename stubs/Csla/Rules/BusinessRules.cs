// Stand-in for CSLA .NET's BusinessRules: written from this product's callers; not the library's code.
namespace Csla.Rules
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using Csla.Core;

    /// <summary>
    /// Runs the validation rules of one business object and keeps its broken rules; also holds
    /// the object-level authorization rules of every type.
    /// </summary>
    [Serializable]
    public class BusinessRules
    {
        private const string AddObjectAuthorizationRulesMethod = "AddObjectAuthorizationRules";

        private static readonly Dictionary<Type, TypeRules> validationRules = new Dictionary<Type, TypeRules>();
        private static readonly Dictionary<Type, List<IAuthorizationRule>> authorizationRules = new Dictionary<Type, List<IAuthorizationRule>>();
        private static readonly HashSet<Type> authorizationInitialized = new HashSet<Type>();

        private readonly IRuleTarget target;
        private readonly List<BrokenRule> brokenRules = new List<BrokenRule>();

        [NonSerialized]
        private bool suppressRuleChecking;

        [NonSerialized]
        private TypeRules registering;

        private sealed class TypeRules
        {
            public readonly List<IBusinessRule> Rules = new List<IBusinessRule>();
        }

        internal BusinessRules(IRuleTarget target)
        {
            this.target = target;
        }

        /// <summary>
        /// Gets or sets whether rules are skipped (while properties are loaded in bulk).
        /// </summary>
        public bool SuppressRuleChecking
        {
            get { return suppressRuleChecking; }
            set { suppressRuleChecking = value; }
        }

        /// <summary>
        /// Gets the rules the object currently breaks.
        /// </summary>
        internal IList<BrokenRule> BrokenRules
        {
            get { return brokenRules.AsReadOnly(); }
        }

        /// <summary>
        /// Gets whether the object breaks no rule.
        /// </summary>
        internal bool IsValid
        {
            get { return brokenRules.Count == 0; }
        }

        #region Validation rules

        /// <summary>
        /// Adds a validation rule to the object's type. Called from AddBusinessRules.
        /// </summary>
        /// <param name="rule">The rule.</param>
        public void AddRule(IBusinessRule rule)
        {
            if (rule == null)
            {
                throw new ArgumentNullException("rule");
            }

            lock (validationRules)
            {
                var rules = registering ?? GetTypeRules();
                rules.Rules.Add(rule);
            }
        }

        /// <summary>
        /// Runs every rule of the object and replaces its broken rules with the results.
        /// </summary>
        public void CheckRules()
        {
            if (suppressRuleChecking)
            {
                return;
            }

            brokenRules.Clear();
            foreach (var rule in GetRules())
            {
                RunRule(rule);
            }
        }

        /// <summary>
        /// Runs the rules of one property (after the property was changed).
        /// </summary>
        internal void CheckRules(IPropertyInfo property)
        {
            if (suppressRuleChecking)
            {
                return;
            }

            foreach (var rule in GetRules())
            {
                if (rule.PrimaryProperty != null && rule.PrimaryProperty.Name == property.Name)
                {
                    RunRule(rule);
                }
            }
        }

        private void RunRule(IBusinessRule rule)
        {
            var ruleName = rule.GetType().FullName;
            var propertyName = rule.PrimaryProperty == null ? null : rule.PrimaryProperty.Name;
            brokenRules.RemoveAll(b => b.RuleName == ruleName && b.Property == propertyName);

            var inputs = new Dictionary<IPropertyInfo, object>();
            if (rule.InputProperties != null)
            {
                foreach (var input in rule.InputProperties)
                {
                    inputs[input] = target.ReadPropertyValue(input);
                }
            }

            var context = new RuleContext(target, rule, inputs);
            rule.Execute(context);
            foreach (var result in context.Results)
            {
                brokenRules.Add(new BrokenRule(ruleName, propertyName, result.Description));
            }
        }

        private List<IBusinessRule> GetRules()
        {
            lock (validationRules)
            {
                return new List<IBusinessRule>(GetTypeRules().Rules);
            }
        }

        /// <summary>
        /// Gets the rules of the target's type, letting the target add them on first use.
        /// </summary>
        private TypeRules GetTypeRules()
        {
            var type = target.GetType();
            TypeRules rules;
            if (!validationRules.TryGetValue(type, out rules))
            {
                rules = new TypeRules();
                validationRules.Add(type, rules);
                registering = rules;
                try
                {
                    target.AddRules();
                }
                catch
                {
                    validationRules.Remove(type);
                    throw;
                }
                finally
                {
                    registering = null;
                }
            }

            return rules;
        }

        #endregion

        #region Authorization rules

        /// <summary>
        /// Adds an object-level authorization rule to a type. Called from the type's static
        /// AddObjectAuthorizationRules method.
        /// </summary>
        /// <param name="objectType">The business object type.</param>
        /// <param name="rule">The rule.</param>
        public static void AddRule(Type objectType, IAuthorizationRule rule)
        {
            if (objectType == null)
            {
                throw new ArgumentNullException("objectType");
            }

            if (rule == null)
            {
                throw new ArgumentNullException("rule");
            }

            lock (authorizationRules)
            {
                List<IAuthorizationRule> rules;
                if (!authorizationRules.TryGetValue(objectType, out rules))
                {
                    rules = new List<IAuthorizationRule>();
                    authorizationRules.Add(objectType, rules);
                }

                rules.Add(rule);
            }
        }

        /// <summary>
        /// Gets whether the current user may perform an action on a type: every rule of the
        /// type for that action must allow it.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="objectType">The business object type.</param>
        /// <returns>True when allowed.</returns>
        public static bool HasPermission(AuthorizationActions action, Type objectType)
        {
            return HasPermission(action, objectType, null);
        }

        internal static bool HasPermission(AuthorizationActions action, Type objectType, object target)
        {
            EnsureObjectAuthorizationRules(objectType);

            List<IAuthorizationRule> rules;
            lock (authorizationRules)
            {
                List<IAuthorizationRule> registered;
                if (!authorizationRules.TryGetValue(objectType, out registered))
                {
                    return true;
                }

                rules = registered.FindAll(r => r.Action == action);
            }

            foreach (var rule in rules)
            {
                var context = new AuthorizationContext(rule, target, objectType);
                rule.Execute(context);
                if (!context.HasPermission)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the type's static AddObjectAuthorizationRules method once.
        /// </summary>
        private static void EnsureObjectAuthorizationRules(Type objectType)
        {
            lock (authorizationInitialized)
            {
                if (authorizationInitialized.Contains(objectType))
                {
                    return;
                }

                var method = objectType.GetMethod(
                    AddObjectAuthorizationRulesMethod,
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null,
                    Type.EmptyTypes,
                    null);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(null, null);
                    }
                    catch (TargetInvocationException ex)
                    {
                        throw ex.InnerException ?? ex;
                    }
                }

                authorizationInitialized.Add(objectType);
            }
        }

        #endregion
    }

    /// <summary>
    /// The side of a business object that its rules need.
    /// </summary>
    internal interface IRuleTarget
    {
        object ReadPropertyValue(IPropertyInfo property);

        void AddRules();
    }
}
