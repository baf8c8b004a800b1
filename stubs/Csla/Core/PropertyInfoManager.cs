// Stand-in for CSLA .NET's property registration: written from this product's callers; not the library's code.
namespace Csla.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    /// <summary>
    /// Keeps the properties registered by each business object type.
    /// </summary>
    internal static class PropertyInfoManager
    {
        private static readonly Dictionary<Type, List<IPropertyInfo>> registered = new Dictionary<Type, List<IPropertyInfo>>();

        /// <summary>
        /// Registers a property named by a lambda such as <c>c =&gt; c.Name</c>.
        /// </summary>
        public static PropertyInfo<P> RegisterProperty<T, P>(Expression<Func<T, object>> propertyLambda)
        {
            return Register<T, P>(new PropertyInfo<P>(GetMemberName(propertyLambda)));
        }

        /// <summary>
        /// Registers a property with a display name and a default value.
        /// </summary>
        public static PropertyInfo<P> RegisterProperty<T, P>(Expression<Func<T, object>> propertyLambda, string friendlyName, P defaultValue)
        {
            return Register<T, P>(new PropertyInfo<P>(GetMemberName(propertyLambda), friendlyName, defaultValue));
        }

        private static PropertyInfo<P> Register<T, P>(PropertyInfo<P> info)
        {
            lock (registered)
            {
                List<IPropertyInfo> list;
                if (!registered.TryGetValue(typeof(T), out list))
                {
                    list = new List<IPropertyInfo>();
                    registered.Add(typeof(T), list);
                }

                list.Add(info);
            }

            return info;
        }

        private static string GetMemberName<T>(Expression<Func<T, object>> propertyLambda)
        {
            if (propertyLambda == null)
            {
                throw new ArgumentNullException("propertyLambda");
            }

            var body = propertyLambda.Body;
            var unary = body as UnaryExpression;
            if (unary != null && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The lambda must name a property, as in c => c.Name.");
            }

            return member.Member.Name;
        }
    }
}
