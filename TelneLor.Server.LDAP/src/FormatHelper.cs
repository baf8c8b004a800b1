/*
 * Converts Windows security identifiers and GUIDs between binary and text form, and escapes text
 * for use in LDAP search filters.
 */
using System.Text;
using System.Security.Principal;
using System;

namespace TelneLor.Server.LDAP
{
	public static class FormatHelper
	{
		public static string SIDBinaryToString(byte[] binarySID)
		{
			// Reads the binary SID from offset 0; ToString gives the S-1-... text form.
			var sid = new SecurityIdentifier(binarySID, 0);
			return sid.ToString();
		}
		public static byte[] SIDStringToBinary(string stringSID)
		{
			var sid = new SecurityIdentifier(stringSID);
			// BinaryLength sizes the buffer exactly, so GetBinaryForm fills it from index 0 to the
			// end.
			var binarySid = new byte[sid.BinaryLength];
			sid.GetBinaryForm(binarySid, 0);
			return binarySid;
		}

		public static string BinaryToOctetString(byte[] binary)
		{
			var hexEncoded = new StringBuilder();
			// Each byte becomes a backslash and two uppercase hex digits; {0x01, 0xAB} gives
			// \01\AB, and an empty array gives an empty string.
			for (int i = 0; i < binary.Length; i++)
			{
				hexEncoded.Append("\\");
				hexEncoded.Append(binary[i].ToString("X2"));
			}
			return hexEncoded.ToString();
		}
		public static string GUIDBinaryToString(byte[] binaryGUID)
		{
			// Guid needs exactly 16 bytes, otherwise it throws ArgumentException; ToByteArray uses
			// the same byte order, so the two methods round-trip.
			var guid = new Guid(binaryGUID);
			return guid.ToString();
		}
		public static byte[] GUIDStringToBinary(string stringGUID)
		{
			var guid = new Guid(stringGUID);
			return guid.ToByteArray();
		}

		public static string EscapeStringForLDAPFilter(string input)
		{
			// Backslash is replaced first: if it were replaced later, it would also rewrite the
			// backslashes the other replacements insert. Example: a*(b) becomes a\2a\28b\29.
			input = input.Replace(@"\", @"\5c");
			input = input.Replace(@"*", @"\2a");
			input = input.Replace(@"(", @"\28");
			input = input.Replace(@")", @"\29");
			input = input.Replace(@"/", @"\2f");
			return input;
		}
	}
}
