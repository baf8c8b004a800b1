// Stand-in for CSLA .NET's validation rule types (Csla.Rules): written from this product's callers; not the library's code.
namespace Csla.Rules
{
    using System;
    using System.Collections.Generic;

    using Csla.Core;

    /// <summary>
    /// A validation rule attached to a business object type.
    /// </summary>
    public interface IBusinessRule
    {
        /// <summary>Gets the property the rule checks (null for an object rule).</summary>
        IPropertyInfo PrimaryProperty { get; }

        /// <summary>Gets the properties whose values the rule reads.</summary>
        List<IPropertyInfo> InputProperties { get; }

        /// <summary>Runs the rule.</summary>
        void Execute(RuleContext context);
    }

    /// <summary>
    /// Base class of validation rules.
    /// </summary>
    public abstract class BusinessRule : IBusinessRule
    {
        /// <summary>
        /// Creates an object-level rule.
        /// </summary>
        protected BusinessRule()
        {
            InputProperties = new List<IPropertyInfo>();
        }

        /// <summary>
        /// Creates a rule for a property.
        /// </summary>
        /// <param name="primaryProperty">The property the rule checks.</param>
        protected BusinessRule(IPropertyInfo primaryProperty)
            : this()
        {
            PrimaryProperty = primaryProperty;
        }

        /// <summary>
        /// Gets or sets the property the rule checks.
        /// </summary>
        public IPropertyInfo PrimaryProperty { get; set; }

        /// <summary>
        /// Gets or sets the properties whose values are handed to the rule in
        /// <see cref="RuleContext.InputPropertyValues"/>.
        /// </summary>
        public List<IPropertyInfo> InputProperties { get; protected set; }

        /// <summary>
        /// Runs the rule against the context's target.
        /// </summary>
        protected abstract void Execute(RuleContext context);

        void IBusinessRule.Execute(RuleContext context)
        {
            Execute(context);
        }
    }

    /// <summary>
    /// Base class of rules that check one property.
    /// </summary>
    public abstract class PropertyRule : BusinessRule
    {
        /// <summary>
        /// Creates a rule for a property.
        /// </summary>
        /// <param name="propertyInfo">The property the rule checks.</param>
        protected PropertyRule(IPropertyInfo propertyInfo)
            : base(propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }
        }
    }

    /// <summary>
    /// What a rule sees while it runs, and where it reports its results.
    /// </summary>
    public class RuleContext
    {
        private readonly List<BrokenRule> results = new List<BrokenRule>();

        internal RuleContext(object target, IBusinessRule rule, Dictionary<IPropertyInfo, object> inputPropertyValues)
        {
            Target = target;
            Rule = rule;
            InputPropertyValues = inputPropertyValues;
        }

        /// <summary>Gets the business object being checked.</summary>
        public object Target { get; private set; }

        /// <summary>Gets the rule being run.</summary>
        public IBusinessRule Rule { get; private set; }

        /// <summary>Gets the values of the rule's input properties.</summary>
        public Dictionary<IPropertyInfo, object> InputPropertyValues { get; private set; }

        internal List<BrokenRule> Results
        {
            get { return results; }
        }

        /// <summary>
        /// Reports a broken rule on the rule's primary property.
        /// </summary>
        /// <param name="description">Message of the broken rule.</param>
        public void AddErrorResult(string description)
        {
            AddErrorResult(Rule.PrimaryProperty, description);
        }

        /// <summary>
        /// Reports a broken rule on a property.
        /// </summary>
        /// <param name="property">The property that is not valid.</param>
        /// <param name="description">Message of the broken rule.</param>
        public void AddErrorResult(IPropertyInfo property, string description)
        {
            results.Add(new BrokenRule(Rule.GetType().FullName, property == null ? null : property.Name, description));
        }
    }

    /// <summary>
    /// A rule that an object currently breaks.
    /// </summary>
    [Serializable]
    public class BrokenRule
    {
        internal BrokenRule(string ruleName, string property, string description)
        {
            RuleName = ruleName;
            Property = property;
            Description = description;
        }

        /// <summary>Gets the type name of the broken rule.</summary>
        public string RuleName { get; private set; }

        /// <summary>Gets the name of the property the rule is on.</summary>
        public string Property { get; private set; }

        /// <summary>Gets the message of the broken rule.</summary>
        public string Description { get; private set; }

        /// <summary>
        /// Returns the message.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// Thrown when an object that breaks rules is saved.
    /// </summary>
    [Serializable]
    public class ValidationException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public ValidationException(string message)
            : base(message)
        {
        }

        /// <summary>Deserializes the exception.</summary>
        protected ValidationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
