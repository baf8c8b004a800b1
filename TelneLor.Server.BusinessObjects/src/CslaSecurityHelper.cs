/*
 * Gates CSLA business objects on the caller's principal and gives secured commands the caller's
 * login name and administrator flag. CheckUserAuthorization validates the principal once and
 * stores its identity in ApplicationContext.LocalContext under "CslaIdentity". Later calls on the
 * same context skip the checks because that key is already present. SecuredCommandBase runs the
 * check in its constructor unless a CslaServiceProtection service is registered, in which case it
 * reads the stored identity instead. IsSecuredCommandBase lets callers test whether a type derives
 * from that base.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Csla;
using System.Security.Cryptography;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.ServiceProvider;
using System.Security.AccessControl;
using System.Reflection;
namespace TelneLor.Server.BusinessObjects
{
    /// <summary>
    /// Carries no data; its presence on a class is the whole signal.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CslaOtiObjectAttribute : Attribute
    {
        public CslaOtiObjectAttribute() { }
    }

    /// <summary>
    /// Security helper object for CSLA.
    /// </summary>
    public class CslaSecurityHelper
    {
        // ReSharper disable InconsistentNaming
        private static readonly ISWLogger log = new SWLogger();
        /// <summary>
        /// Serves only as a service key: SecuredCommandBase asks the ServiceProvider for an
        /// instance of this type, and a non-null answer marks the call as a service call.
        /// </summary>
        internal sealed class CslaServiceProtection { }
        // ReSharper restore InconsistentNaming

        /// <summary>
        /// Checks for user authentication and authorization.
        /// </summary>
        /// <param name="principal">Principal object containing Identity object of the user.</param>
        /// <param name="objectType">Type of objec the method is being called on.</param>
        public static void CheckUserAuthorization(IPrincipal principal, Type objectType)
        {
            // Only the presence of the key decides this, not its value. Once any identity is
            // stored, every later call in this local context skips all checks and just logs that
            // access is allowed.
            if (!ApplicationContext.LocalContext.Contains("CslaIdentity"))
            {
                if (principal == null)
                {
                    string s = "BO Authorization: Principal object is not present.";
                    log.Error(s);
                    EventLogger.Instance.LogError(s, EventLogger.EventId.OtiAuthorize);
                    throw new UnauthorizedAccessException( s );
                }

                log.DebugFormat("CheckUserAuthorization, ObjectType: {0}", objectType.FullName);

                //Check if Business Object type has custom authentication authorization.  Use it if it present.
                var csln = from a in Attribute.GetCustomAttributes(objectType)
                           where a is AuthenticationSecurityAttribute
                           select a;

                // Types marked with AuthenticationSecurity, such as the certificate identities,
                // pass after only the null-principal check. The IsAuthenticated, ServerPrincipal
                // and ServerIdentity checks below are not applied to them.
                if (csln.Any()) 
                {
                    /* For this type, custom authentication was used; don't do any default checking. */
                    ApplicationContext.LocalContext["CslaIdentity"] = principal.Identity;
                    return;
                }

                if (principal.Identity == null)
                {
                    string s = "BO Authorization: Identity object is not present.";
                    log.Error(s);
                    EventLogger.Instance.LogError(s, EventLogger.EventId.OtiAuthorize);
                    throw new UnauthorizedAccessException(s);
                }

                // An unauthenticated identity with an empty or null Name gets the shorter "Call
                // identity is not set" message; one with a name gets that name quoted in the
                // message.
                if (principal.Identity.IsAuthenticated == false)
                {
                    string s = string.Format("BO Authorization: User '{0}' is not authenticated.", principal.Identity.Name);
                    if (string.IsNullOrEmpty(principal.Identity.Name))
                    {
                        s = "BO Authorization: Call identity is not set.";
                    }
                    log.Error(s);
                    EventLogger.Instance.LogError(s, EventLogger.EventId.OtiAuthorize);
                    throw new UnauthorizedAccessException(s);
                }

                // Only the server's own principal and identity types pass, so any other IPrincipal
                // is refused even when it is authenticated.
                if ((principal is ServerPrincipal) == false)
                {
                    string s = string.Format(
                        "BO Authorization: Unsecured Principal object. Principal type is '{0}'", principal.GetType().FullName);
  
                    log.Error(s);
                    EventLogger.Instance.LogError(s, EventLogger.EventId.OtiAuthorize);
                    throw new UnauthorizedAccessException(s);
                }

                if ((principal.Identity is ServerIdentity) == false)
                {
                    string s = string.Format(
                        "BO Authorization: Unsecured Identity object. Identity type is '{0}'", principal.Identity.GetType().FullName);

                    log.Error(s);
                    EventLogger.Instance.LogError(s, EventLogger.EventId.OtiAuthorize);
                    throw new UnauthorizedAccessException(s);
                }

                // The cached identity is what SecuredCommandBase reads on service calls, and its
                // presence short-circuits later checks in this context.
                ApplicationContext.LocalContext["CslaIdentity"] = principal.Identity;
            }

            log.Debug("CheckUserAuthorization, Access Allowed");

        }

        /// <summary>
        /// Walks the base-type chain and compares each generic type's open definition with
        /// SecuredCommandBase&lt;&gt;. For example, FetchOtiSettingCommand is not generic, but its
        /// base SecuredCommandBase&lt;FetchOtiSettingCommand&gt; matches on the second step. The
        /// walk stops with false at object or a null base.
        /// </summary>
        public static bool IsSecuredCommandBase(Type type)
        {
            while (type != null && type != typeof(object))
            {
                var cur = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
                if (typeof(SecuredCommandBase<>) == cur)
                {
                    return true;
                }
                type = type.BaseType;
            }
            return false;
        }
    }

    /// <summary>
    /// This is a self-referencing generic base: T is the concrete command, and typeof(T) is the
    /// type CheckUserAuthorization inspects for the AuthenticationSecurity attribute.
    /// </summary>
    [Serializable]
    public abstract class SecuredCommandBase<T> : CommandBase<T> where T : SecuredCommandBase<T>
    {
        protected string LoginName { get; private set; }
        protected bool IsAdministrator { get; private set; }

        /// <summary>
        /// The caller's identity is captured at construction, and the private setters keep
        /// subclasses from changing LoginName or IsAdministrator afterwards.
        /// </summary>
        public SecuredCommandBase()
        {
            var serviceProtection = ServiceProvider.Instance.GetService<CslaSecurityHelper.CslaServiceProtection>();
            bool isServiceCall = serviceProtection != null;
            if (isServiceCall)
            {
                try
                {
                    object contextIdentity = ApplicationContext.LocalContext["CslaIdentity"];
                    // On a service call with no stored identity, the service itself is acting, so
                    // it is treated as an administrator.
                    if (contextIdentity == null)
                    {
                        LoginName = "ServiceAdministrator";
                        IsAdministrator = true;
                    }
                    else
                    {
                        // If the stored identity is of another type, this cast throws, and the
                        // catch turns that into an empty login with no admin rights.
                        var serverIdentity = (ServerIdentity)contextIdentity;
                        LoginName = serverIdentity.LoginName;
                        IsAdministrator = serverIdentity.IsAdministrator;
                    }
                }
                catch (Exception)
                {
                    //slient exception
                    LoginName = string.Empty;
                    IsAdministrator = false;
                }
            }
            else
            {
                // This throws UnauthorizedAccessException before either property is set if the
                // user fails the checks.
                CslaSecurityHelper.CheckUserAuthorization(ApplicationContext.User, typeof(T));
                LoginName = (ApplicationContext.User.Identity as ServerIdentity).LoginName;
                IsAdministrator = (ApplicationContext.User.Identity as ServerIdentity).IsAdministrator;
            }
        }
    }
}
