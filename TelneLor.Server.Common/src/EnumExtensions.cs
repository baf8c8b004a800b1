/*
 * Reads the DescriptionAttribute text from an enum value's field and gives an empty string when
 * there is none.
 */
using System;
using System.ComponentModel;

namespace TelneLor.Server.Common
{
    public static class EnumExtensions
    {
        public static string ToDescription(this Enum val)
        {
            try
            {
                // Flag combinations and undefined numbers match no field, and the exception that
                // follows is caught below.
                DescriptionAttribute[] attributes = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                return attributes.Length > 0 ? attributes[0].Description : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
