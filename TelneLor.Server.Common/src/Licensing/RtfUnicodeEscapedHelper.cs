using System;
using System.Text;

namespace TelneLor.Server.Common.Licensing
{
    public class RtfUnicodeEscapedHelper
    {
        /// <summary>
        /// Escapes RTF control characters and writes non-ASCII characters as RTF Unicode escapes;
        /// an empty string gives an empty result and a null string throws.
        /// </summary>
        public static string GetRtfUnicodeEscapedString(string str)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var character in str)
            {
                switch (character)
                {
                    // Backslash and braces are RTF syntax, so each one gets a backslash prefix,
                    // e.g. "{" becomes "\{".
                    case '\\':
                        sb.Append(@"\" + character);
                        break;
                    case '{':
                        sb.Append(@"\" + character);
                        break;
                    case '}':
                        sb.Append(@"\" + character);
                        break;
                    default:
                        if (character <= 0x7f)
                        {
                            sb.Append(character);
                        }
                        else
                        {
                            sb.Append(@"\u" + Convert.ToUInt32(character) + "?");
                        }
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
