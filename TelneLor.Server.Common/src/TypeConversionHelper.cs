/*
 * Converts an IConvertible value to R via Convert.ChangeType, then casts the result.
 */
using System;

namespace TelneLor.Server.Common
{
    public static class TypeConversionHelper
    {
        public static R ConvertValue<I, R>(I value) where I : IConvertible
        {
            return (R)Convert.ChangeType(value, typeof(R));
        }
    }
}
