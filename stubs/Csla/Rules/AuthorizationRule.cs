// Stand-in for CSLA .NET's authorization rule types (Csla.Rules): written from this product's callers; not the library's code.
namespace Csla.Rules
{
    using System;

    /// <summary>
    /// Actions an authorization rule can allow or refuse.
    /// </summary>
    public enum AuthorizationActions
    {
        /// <summary>Creating an object of the type.</summary>
        CreateObject,

        /// <summary>Fetching an object of the type.</summary>
        GetObject,

        /// <summary>Saving changes to an object of the type.</summary>
        EditObject,

        /// <summary>Deleting an object of the type.</summary>
        DeleteObject
    }

    /// <summary>
    /// A rule that decides whether the current user may perform an action.
    /// </summary>
    public interface IAuthorizationRule
    {
        /// <summary>Gets the action the rule is for.</summary>
        AuthorizationActions Action { get; }

        /// <summary>Runs the rule.</summary>
        void Execute(AuthorizationContext context);
    }

    /// <summary>
    /// Base class of authorization rules.
    /// </summary>
    public abstract class AuthorizationRule : IAuthorizationRule
    {
        /// <summary>
        /// Creates a rule for an object-level action.
        /// </summary>
        /// <param name="action">The action the rule is for.</param>
        protected AuthorizationRule(AuthorizationActions action)
        {
            Action = action;
        }

        /// <summary>Gets the action the rule is for.</summary>
        public AuthorizationActions Action { get; private set; }

        /// <summary>
        /// Runs the rule; it sets <see cref="AuthorizationContext.HasPermission"/>.
        /// </summary>
        protected abstract void Execute(AuthorizationContext context);

        void IAuthorizationRule.Execute(AuthorizationContext context)
        {
            Execute(context);
        }
    }

    /// <summary>
    /// What an authorization rule sees while it runs.
    /// </summary>
    public class AuthorizationContext
    {
        internal AuthorizationContext(IAuthorizationRule rule, object target, Type targetType)
        {
            Rule = rule;
            Target = target;
            TargetType = targetType;
            HasPermission = true;
        }

        /// <summary>Gets the rule being run.</summary>
        public IAuthorizationRule Rule { get; private set; }

        /// <summary>Gets the object the action is on, when there is one.</summary>
        public object Target { get; private set; }

        /// <summary>Gets the type the action is on.</summary>
        public Type TargetType { get; private set; }

        /// <summary>Gets or sets whether the action is allowed.</summary>
        public bool HasPermission { get; set; }
    }
}
