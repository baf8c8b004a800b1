// Stand-in for CSLA .NET's MethodCaller: written from this product's callers; not the library's code.
namespace Csla.Reflection
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Creates objects and calls their (often private) data portal methods by reflection.
    /// </summary>
    public static class MethodCaller
    {
        private const BindingFlags InstanceMembers =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Creates an instance of a type through its parameterless constructor, public or not.
        /// </summary>
        /// <param name="objectType">The type.</param>
        /// <returns>The new instance.</returns>
        public static object CreateInstance(Type objectType)
        {
            if (objectType == null)
            {
                throw new ArgumentNullException("objectType");
            }

            var constructor = objectType.GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (constructor == null)
            {
                throw new NotSupportedException(
                    string.Format("Type '{0}' has no parameterless constructor.", objectType.FullName));
            }

            try
            {
                return constructor.Invoke(null);
            }
            catch (TargetInvocationException ex)
            {
                throw new CallMethodException(objectType.Name + " constructor call failed", ex.InnerException ?? ex);
            }
        }

        /// <summary>
        /// Finds the method of a type (or its bases) with the name whose parameters take the
        /// arguments; the most derived type that has one wins, and among its overloads the one
        /// with the most specific parameter types.
        /// </summary>
        /// <returns>The method, or null when none takes the arguments.</returns>
        public static MethodInfo FindMethod(Type objectType, string methodName, object[] arguments)
        {
            arguments = arguments ?? new object[0];
            for (var type = objectType; type != null; type = type.BaseType)
            {
                MethodInfo best = null;
                foreach (var method in type.GetMethods(InstanceMembers))
                {
                    if (method.Name != methodName || !Accepts(method, arguments))
                    {
                        continue;
                    }

                    if (best == null || IsMoreSpecific(method, best))
                    {
                        best = method;
                    }
                }

                if (best != null)
                {
                    return best;
                }
            }

            return null;
        }

        /// <summary>
        /// Calls a method found by <see cref="FindMethod"/>; an exception thrown by the method
        /// is wrapped in a <see cref="CallMethodException"/>.
        /// </summary>
        /// <returns>The method's return value.</returns>
        public static object CallMethod(object target, string methodName, params object[] arguments)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            arguments = arguments ?? new object[0];
            var method = FindMethod(target.GetType(), methodName, arguments);
            if (method == null)
            {
                throw new CallMethodException(
                    methodName + " method call failed",
                    new MissingMethodException(string.Format(
                        "{0} has no method {1} taking {2} argument(s) of the given types.",
                        target.GetType().FullName,
                        methodName,
                        arguments.Length)));
            }

            return CallMethod(target, method, arguments);
        }

        /// <summary>
        /// Calls a method; an exception thrown by the method is wrapped in a
        /// <see cref="CallMethodException"/>.
        /// </summary>
        public static object CallMethod(object target, MethodInfo method, object[] arguments)
        {
            try
            {
                return method.Invoke(target, PackArguments(method, arguments));
            }
            catch (TargetInvocationException ex)
            {
                throw new CallMethodException(method.Name + " method call failed", ex.InnerException ?? ex);
            }
        }

        private static bool Accepts(MethodInfo method, object[] arguments)
        {
            var parameters = method.GetParameters();
            if (parameters.Length == arguments.Length)
            {
                var fits = true;
                for (var i = 0; i < parameters.Length && fits; i++)
                {
                    fits = Fits(parameters[i].ParameterType, arguments[i]);
                }

                if (fits)
                {
                    return true;
                }
            }

            if (IsParamArray(parameters))
            {
                var last = parameters.Length - 1;
                if (arguments.Length < last)
                {
                    return false;
                }

                for (var i = 0; i < last; i++)
                {
                    if (!Fits(parameters[i].ParameterType, arguments[i]))
                    {
                        return false;
                    }
                }

                var elementType = parameters[last].ParameterType.GetElementType();
                for (var i = last; i < arguments.Length; i++)
                {
                    if (!Fits(elementType, arguments[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        private static object[] PackArguments(MethodInfo method, object[] arguments)
        {
            var parameters = method.GetParameters();
            if (!IsParamArray(parameters))
            {
                return arguments;
            }

            var last = parameters.Length - 1;
            if (arguments.Length == parameters.Length
                && (arguments[last] == null || parameters[last].ParameterType.IsInstanceOfType(arguments[last])))
            {
                return arguments;
            }

            var elementType = parameters[last].ParameterType.GetElementType();
            var rest = Array.CreateInstance(elementType, arguments.Length - last);
            Array.Copy(arguments, last, rest, 0, rest.Length);
            var packed = new object[parameters.Length];
            Array.Copy(arguments, packed, last);
            packed[last] = rest;
            return packed;
        }

        private static bool IsParamArray(ParameterInfo[] parameters)
        {
            return parameters.Length > 0
                && parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
        }

        private static bool Fits(Type parameterType, object argument)
        {
            if (argument == null)
            {
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            }

            return parameterType.IsInstanceOfType(argument);
        }

        private static bool IsMoreSpecific(MethodInfo candidate, MethodInfo current)
        {
            var a = candidate.GetParameters();
            var b = current.GetParameters();
            if (a.Length != b.Length)
            {
                return !IsParamArray(a) && IsParamArray(b);
            }

            var better = false;
            for (var i = 0; i < a.Length; i++)
            {
                if (a[i].ParameterType == b[i].ParameterType)
                {
                    continue;
                }

                if (b[i].ParameterType.IsAssignableFrom(a[i].ParameterType))
                {
                    better = true;
                }
                else
                {
                    return false;
                }
            }

            return better;
        }
    }
}
