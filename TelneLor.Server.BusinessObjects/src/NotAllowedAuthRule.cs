/*
 * A CSLA authorization rule that denies its action every time, whatever the user or object.
 */
using Csla.Rules;

namespace TelneLor.Server.BusinessObjects
{
    public class NotAllowedAuthRule : AuthorizationRule
    {
        public NotAllowedAuthRule(AuthorizationActions action)
            : base(action)
        {
        }

        protected override void Execute(AuthorizationContext context)
        {
            context.HasPermission = false;
        }
    }
}
