using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using Csla;
using Csla.Core;
using Csla.Reflection;
using Csla.Rules;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// Checks a property with a caller-supplied function and turns a false result into one error
    /// message that lists every reason the function added.
    /// </summary>
    public class CustomPropertyValidationRule<TPropertyType>
        : PropertyRule
    {
        private readonly Func<TPropertyType, IList<string>, bool> validationFunc;
        /// <summary>
        /// Creates an instance of the rule.
        /// </summary>
        /// <param name="propertyInfo">Target property.</param>
        /// <param name="validationFunc">Validation function, which takes value of the target property and reports list of reason strings if validation fails; returns true on success.</param>
        public CustomPropertyValidationRule(IPropertyInfo propertyInfo, Func<TPropertyType,IList<string>,bool> validationFunc)
            : base(propertyInfo)
        {
            Debug.Assert(null != validationFunc, "null != validationFunc");
            // A null function trips the assert in debug builds; in release builds it falls back to
            // a function that always passes, so the rule never fails.
            this.validationFunc = validationFunc ?? ((TPropertyType value, IList<string> messages) => true);
            // Declaring the property as an input makes CSLA fill InputPropertyValues with it,
            // which Execute reads by PrimaryProperty.
            InputProperties = new List<IPropertyInfo> { propertyInfo };
        }
        /// <summary>
        /// Executes the rule.
        /// </summary>
        /// <param name="context">
        /// Rule context object.
        /// </param>
        protected override void Execute(RuleContext context)
        {
            // The cast throws if the stored value is not a TPropertyType; a null value reaches the
            // function only when TPropertyType is a reference or nullable type.
            var value = (TPropertyType)context.InputPropertyValues[PrimaryProperty];

            // A fresh list on each run, so reasons from earlier runs never carry over into the
            // message.
            var messages = new List<string>();
            var result = validationFunc(value, messages);

            if (!result)
            {
                // With reasons "too long" and "empty" on property Name of type String, the message
                // is the header line followed by the two reasons, each on its own line.
                var message = string.Format("Value of the '{0}.{1}' property is not valid:{2}{3}", PrimaryProperty.Type.Name, PrimaryProperty.Name, Environment.NewLine, string.Join(Environment.NewLine, messages));
                context.AddErrorResult(PrimaryProperty, message);
            }
        }
    }
}
