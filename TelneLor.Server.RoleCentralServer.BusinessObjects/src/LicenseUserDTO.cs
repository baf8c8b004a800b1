/*
 * Carries a licensed user's account data, either filled through its setters or built from one
 * database row. The row constructor maps column names onto properties and converts nullable
 * columns to null. The password hash and salt are copied into fixed-size byte buffers.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Csla.Data;
using ProtoBuf;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// protobuf-net picks every public property here implicitly rather than by explicit tags, so
    /// renaming or adding a public property can change the serialized layout.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public sealed class LicenseUserDTO
    {
        /// <summary>
        /// The Hash buffer length. GetBytes copies at most this many bytes, and bytes it does not
        /// fill stay zero.
        /// </summary>
        private const int HashSize = 20;
        /// <summary>
        /// The Salt buffer length, with the same copy rule as HashSize.
        /// </summary>
        private const int SaltSize = 16;

        public LicenseUserDTO()
        {
        }

        public LicenseUserDTO(SafeDataReader safeReader)
        {
            this.UserId = safeReader.GetGuid("ID");
            this.LoginName = safeReader.GetString("LoginName");
            this.FullName = safeReader.GetString("DisplayName");
            this.CreatedUtc = safeReader.GetDateTime("CreationDate");
            this.LastModifiedUtc = safeReader.GetDateTime("LastModified");
            this.PasswordLastModifiedUtc = safeReader.GetDateTime("HashLastChanged");
            this.Admin = safeReader.GetBoolean("IsAdmin");
            // The license type is read through LicensedUser's own column reader rather than a
            // plain SafeDataReader getter.
            this.LicenseType = LicensedUser.ReadLicenseType("LicenseType", safeReader);
            this.UserEnabled = safeReader.GetBoolean("Enabled");
            this.Description = safeReader.GetString("Description");

            this.RequiredPasswordChange = safeReader.GetBoolean("RequiredPasswordChange");
            this.SID = safeReader.GetString("SID");

            // A DB null column gives a null list; otherwise the stored string is parsed into GUIDs
            // by LicensedUser.ParseSyncSourcesIds.
            this.SyncSourceIDs = safeReader.IsDBNull("SyncSource_ID") ? null : LicensedUser.ParseSyncSourcesIds(safeReader.GetString("SyncSource_ID"));

            MarkedAsDeleted = safeReader.GetBoolean("MarkedAsDeleted");
            // A DB null column gives null here rather than the reader's default date.
            MarkedAsDeletedDate = !safeReader.IsDBNull("MarkedAsDeletedDate") ? safeReader.GetDateTime("MarkedAsDeletedDate") : (DateTime?)null;

            var passwordHash = new byte[HashSize];
            safeReader.GetBytes("Hash", 0, passwordHash, 0, passwordHash.Length);
            Hash = passwordHash;

            var salt = new byte[SaltSize];
            safeReader.GetBytes("Salt", 0, salt, 0, salt.Length);
            Salt = salt;
        }

        public string LoginName { get; set; }

        public DateTime PasswordLastModifiedUtc { get; set; }

        public bool UserEnabled { get; set; }

        public bool Admin { get; set; }

        public Guid UserId { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// The row constructor never sets this, so a DTO loaded from the database has a null
        /// Password.
        /// </summary>
        public string Password { get; set; }

        public byte[] Hash { get; set; }

        public byte[] Salt { get; set; }

        public string Description { get; set; }

        public DateTime LastModifiedUtc { get; set; }

        public DateTime CreatedUtc { get; set; }

        public LicensedUser.UserLicenseType LicenseType { get; set; }

        public bool RequiredPasswordChange { get; set; }

        public string SID { get; set; }

        public bool MarkedAsDeleted { get; set; }
        public DateTime? MarkedAsDeletedDate { get; set; }

        public List<Guid> SyncSourceIDs { get; set; }
    }
}
