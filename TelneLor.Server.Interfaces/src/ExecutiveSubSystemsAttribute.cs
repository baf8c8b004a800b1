using System;

namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// Marks a class as a role executive that the server may instantiate and register.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExecutiveSubSystemsAttribute : Attribute
    {
        public ExecutiveSubSystemsAttribute(bool isSecureClass)
        {
            this.IsSecureClass = isSecureClass;
        }

        public bool IsSecureClass { get; private set; }
    }
}
