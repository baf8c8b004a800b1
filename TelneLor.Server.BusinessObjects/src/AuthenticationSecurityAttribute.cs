using System;

namespace TelneLor.Server.BusinessObjects
{
    /// <summary>
    /// Marks an identity type that does its own authentication: the data portal lets a caller
    /// without a signed-in principal fetch it, and only such a type may back a <see cref="ServerIdentity"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AuthenticationSecurityAttribute : Attribute
    {
        public AuthenticationSecurityAttribute() { }
    }
}
