/*
 * Describes a directory group as a typed object: the static constructor registers, per LDAP
 * attribute name, a setter that turns the raw byte[] value into a property, and Initialize sets
 * the category name that LDAPObject<DirectoryGroup> keeps for this type. Calling Initialize also
 * runs the static constructor, so the mappings exist before they are read.
 */
using System;
using System.Text;

namespace TelneLor.Server.LDAP
{
	[Serializable]
	public class DirectoryGroup : LDAPObject<DirectoryGroup>, IDirectoryGroup
	{
		public string CanonicalName { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string SID { get; set; }

		public string GUID { get; set; }

		static DirectoryGroup()
		{
			// Each setter casts the value to byte[], so a value of any other type throws
			// InvalidCastException.
			RegisterMapping("distinguishedName", (me, value) => me.DistinguishedName = Encoding.UTF8.GetString((byte[])value));
			RegisterMapping("canonicalName", (me, value) => me.CanonicalName = Encoding.UTF8.GetString((byte[])value));
			RegisterMapping("name", (me, value) => me.Name = Encoding.UTF8.GetString((byte[])value));
			RegisterMapping("description", (me, value) => me.Description = Encoding.UTF8.GetString((byte[])value));
			RegisterMapping("objectSid", (me, value) => me.SID = FormatHelper.SIDBinaryToString((byte[])value));
			RegisterMapping("objectGuid", (me, value) => me.GUID = FormatHelper.GUIDBinaryToString((byte[])value));
		}
		public static void Initialize()
		{
			ObjectCategoryName = "Group";
			ObjectClassName = null;
		}
	}
}
