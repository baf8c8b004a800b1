/*
 * Marks a model property with the placeholder name that RenderEngine wraps as <!--##name##--> and
 * replaces with the property's value.
 */
using System;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine.Common
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class TemplateStringAttribute : Attribute
    {
        public string TemplateString { get; private set; }

        public TemplateStringAttribute(string value)
        {
            TemplateString = value;
        }
    }
}
