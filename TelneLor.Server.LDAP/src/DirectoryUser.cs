/*
 * Maps raw directory attribute values onto a user object: a static constructor registers one
 * setter per attribute name, each decoding a byte array, and Initialize sets the category and
 * class names for this type.
 */
using System;
using System.Text;

namespace TelneLor.Server.LDAP
{
    [Serializable()]
    public class DirectoryUser : LDAPObject<DirectoryUser>, IDirectoryUser
    {
        /// <summary>
        /// The Canonical name is not a standard, default property for most 'person' schemes. 
        /// Therefore this is used only if it exists.
        /// </summary>
        public string CanonicalName { get; set; }

        public string SAMAccountName { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string SID { get; set; }

        public string GUID { get; set; }

        #region Custom Property Mappings

        /// <summary>
        /// Each setter casts the incoming value to byte[], so a value of any other type throws
        /// InvalidCastException; text attributes are decoded as UTF-8, while the binary SID and
        /// GUID are turned into strings by FormatHelper.
        /// </summary>
        static DirectoryUser()
        {
            DirectoryUser.RegisterMapping("distinguishedName", (me, value) => { me.DistinguishedName = Encoding.UTF8.GetString((byte[])value); });

            DirectoryUser.RegisterMapping("canonicalName", (me, value) => { me.CanonicalName = Encoding.UTF8.GetString((byte[])value); });
            DirectoryUser.RegisterMapping("sAMAccountName", (me, value) => { me.SAMAccountName = Encoding.UTF8.GetString((byte[])value); });
            DirectoryUser.RegisterMapping("displayName", (me, value) => { me.DisplayName = Encoding.UTF8.GetString((byte[])value); });
            DirectoryUser.RegisterMapping("description", (me, value) => { me.Description = Encoding.UTF8.GetString((byte[])value); });
            DirectoryUser.RegisterMapping("objectSid", (me, value) => { me.SID = FormatHelper.SIDBinaryToString((byte[])value); });
            DirectoryUser.RegisterMapping("objectGuid", (me, value) => { me.GUID = FormatHelper.GUIDBinaryToString((byte[])value); });
        }

        #endregion

        /// <summary>
        /// Declared new, so it hides the base Initialize rather than overriding it and runs only
        /// when called through DirectoryUser.
        /// </summary>
        public new static void Initialize()
        {
            DirectoryUser.ObjectCategoryName = "Person";
            DirectoryUser.ObjectClassName = "User";
        }
    }
}
