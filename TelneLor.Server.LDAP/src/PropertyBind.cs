/*
 * Pairs a source attribute name with a setter delegate; SetTarget only invokes that setter on the
 * given object and value, so a null setter throws NullReferenceException.
 */
namespace TelneLor.Server.LDAP
{
    using System;

    public class PropertyBind<T>
    {
        public string SourceProperty { get; set; }

        public Action<T, object> TargetPropertySetter { get; set; }

        public PropertyBind(string sourceProperty, Action<T, object> targetSetter)
        {
            SourceProperty = sourceProperty;
            TargetPropertySetter = targetSetter;
        }

        public void SetTarget(T obj, object value)
        {
            TargetPropertySetter(obj, value);
        }
    }
}
