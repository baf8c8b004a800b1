/*
 * Holds one Central Server user row as a CSLA business object and offers static entry points for
 * reading, creating, authenticating and changing users. Fetches and saves go through the data
 * portal to the DataPortal_ methods, while single-purpose changes (password, enabled state,
 * licence type, administrator flag, sync sources) and bulk queries go through private command
 * objects whose DataPortal_Execute works against the ILicensedUserDAL taken from ServiceProvider.
 * A fetch that finds no row still returns an object, so ReturnIfFound turns it into null by
 * checking IsInitializedFromReader, which only InitializeFrom sets. Passwords are kept as a salted
 * SHA-1 hash, and every path that leaves a user enabled first asks CheckFreeSeat for a free
 * licence seat. Sync source ids travel between the object and the SyncSource_ID column as a
 * ';'-terminated string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Csla;
using Csla.Data;
using ProtoBuf;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// A user of the Central Server (table CentralServer_LicensedUsers): login, password hash,
    /// administrator flag, licence type, enabled state, and the sync sources an Active Directory
    /// user came from. Enabling a user takes a seat of its licence type, so it is refused when the
    /// licence has no free seat.
    /// </summary>
    [Serializable]
    [LicenseCheck("DRSC", true, false, false, false, false)]
    [LicenseCheck("DMRCC", true, false, false, false, false)]
    public sealed class LicensedUser : BusinessBase<LicensedUser>, ILicensedUser
    {
        #region Nested Types

        /// <summary>
        /// Licence type of a user, stored as an int in the LicenseType column. The column default 0
        /// (the default administrator row) is DRS.
        /// </summary>
        public enum UserLicenseType
        {
            /// <summary>
            /// The numbers are stored as they are: DataPortal_Insert, DataPortal_Update and
            /// ChangeUserCommand cast the member to int, and ReadLicenseType casts back, so
            /// renumbering a member changes how existing rows read.
            /// </summary>
            DRS = 0,
            MRC = 1,
            /// <summary>
            /// None needs no seat, because CheckFreeSeat returns at once for it; ReadLicenseType
            /// also falls back to it for a stored number that no member defines.
            /// </summary>
            None = 2
        }

        /// <summary>
        /// Which users GetUsersCount counts; deleted users are never counted.
        /// </summary>
        public enum CountRestriction
        {
            /// <summary>
            /// All counts enabled and disabled users alike; EnabledOnly adds the Enabled column
            /// test in GetUsersCountCommand.
            /// </summary>
            All,
            EnabledOnly
        }

        /// <summary>
        /// Outcome of ChangePasswordCommand: UserNotFound when no row has the id,
        /// WrongCurrentPassword when Authenticate with the stored login name does not return this
        /// user's id, UnknownResult when the DAL reports that the write failed.
        /// </summary>
        public enum ChangePasswordResult
        {
            Success,
            WrongCurrentPassword,
            UserNotFound,
            UnknownResult
        }

        /// <summary>
        /// Result of RemoveSyncSource: NoSourcesFound when the user does not exist or does not
        /// have that source.
        /// </summary>
        public enum RemoveSyncSourceStatus
        {
            /// <summary>
            /// AllSourcesDeleted and MoreSources follow the boolean that the DAL's RemoveSyncSource
            /// returns once the source was found on the user: true gives AllSourcesDeleted, false
            /// gives MoreSources.
            /// </summary>
            AllSourcesDeleted,
            MoreSources,
            NoSourcesFound
        }

        /// <summary>
        /// Result of Authenticate. UserId, LicenseType and IsPasswordChangeRequired are set only
        /// when the user was found and the credentials matched.
        /// </summary>
        [Serializable]
        public sealed class AuthenticationResult
        {
            /// <summary>
            /// InvalidCredentials when no row was found or the hash did not match; otherwise
            /// AccessGranted or AccountDisabled, chosen from the Enabled column.
            /// </summary>
            public AuthenticationResultCode Code { get; private set; }
            /// <summary>
            /// Still filled for AccountDisabled, since CreateAuthenticationResult sets it whenever
            /// the credentials matched; ChangePasswordCommand relies on it being null only when the
            /// credentials failed.
            /// </summary>
            public Guid? UserId { get; private set; }
            public UserLicenseType? LicenseType { get; private set; }
            public bool? IsPasswordChangeRequired { get; private set; }

            /// <summary>
            /// Used for failures, so the nullable details stay null.
            /// </summary>
            internal AuthenticationResult(AuthenticationResultCode code)
            {
                Code = code;
            }

            internal AuthenticationResult(AuthenticationResultCode code, Guid userId, UserLicenseType licenseType, bool isPasswordChangeRequired)
            {
                Code = code;
                UserId = userId;
                LicenseType = licenseType;
                IsPasswordChangeRequired = isPasswordChangeRequired;
            }

            /// <summary>
            /// Log lines print only the code, so the id and licence details of a result do not
            /// appear in them.
            /// </summary>
            public override string ToString()
            {
                return Code.ToString();
            }
        }

        #endregion

        #region Members

        [NonSerialized]
        internal const string TableName = "CentralServer_LicensedUsers";

        /// <summary>
        /// Hash and salt lengths of the Hash and Salt columns.
        /// </summary>
        private const int HashSize = 20;
        /// <summary>
        /// SaltSize is what CreateSalt generates and HashSize is the 20-byte output of SHA-1, so
        /// the fixed buffers in Authenticate take exactly one stored value each.
        /// </summary>
        private const int SaltSize = 16;

        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Password hash and salt of a new user, written by DataPortal_Insert; null for a user
        /// without a password (an Active Directory user).
        /// </summary>
        private byte[] _hash;
        /// <summary>
        /// Both stay null when NewLicensedUser got a null or empty password, and DataPortal_Insert
        /// passes them on as they are; the password form of Authenticate rejects rows whose Hash or
        /// Salt column is null before hashing anything.
        /// </summary>
        private byte[] _salt;

        #endregion

        #region Business Methods

        /// <summary>
        /// Read-only: the id is set once, by DataPortal_Create or InitializeFrom through
        /// LoadProperty, and is the key that every fetch, delete and command uses.
        /// </summary>
        private static readonly PropertyInfo<Guid> UserIdProp = RegisterProperty<Guid>(c => c.UserId);
        public Guid UserId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(UserIdProp); }
        }

        /// <summary>
        /// FindByLoginName, Authenticate and ChangePasswordCommand look users up by this name;
        /// IsLoginNameTaken tells whether another user already holds it.
        /// </summary>
        private static readonly PropertyInfo<string> LoginNameProp = RegisterProperty<string>(c => c.LoginName);
        public string LoginName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(LoginNameProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(LoginNameProp, value); }
        }

        private static readonly PropertyInfo<string> FullNameProp = RegisterProperty<string>(c => c.FullName);
        public string FullName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(FullNameProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(FullNameProp, value); }
        }

        private static readonly PropertyInfo<string> DescriptionProp = RegisterProperty<string>(c => c.Description);
        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(DescriptionProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(DescriptionProp, value); }
        }

        /// <summary>
        /// On a stored user this changes through ChangePermission or through Save, both of which
        /// write it with UpdateUser.
        /// </summary>
        private static readonly PropertyInfo<bool> AdminProp = RegisterProperty<bool>(c => c.Admin);
        public bool Admin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(AdminProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(AdminProp, value); }
        }

        /// <summary>
        /// On a stored user this changes through ChangeLicense, which merges the new type into the
        /// row that ChangeUserCommand reads.
        /// </summary>
        private static readonly PropertyInfo<UserLicenseType> LicenseTypeProp = RegisterProperty<UserLicenseType>(c => c.LicenseType);
        public UserLicenseType LicenseType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(LicenseTypeProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(LicenseTypeProp, value); }
        }

        private static readonly PropertyInfo<bool> UserEnabledProp = RegisterProperty<bool>(c => c.UserEnabled);
        /// <summary>
        /// Written on insert only; an existing user is enabled or disabled with EnableUser.
        /// </summary>
        public bool UserEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(UserEnabledProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(UserEnabledProp, value); }
        }

        /// <summary>
        /// Handed to the caller of Authenticate as IsPasswordChangeRequired.
        /// </summary>
        private static readonly PropertyInfo<bool> RequiredPasswordChangeProp = RegisterProperty<bool>(c => c.RequiredPasswordChange);
        public bool RequiredPasswordChange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(RequiredPasswordChangeProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(RequiredPasswordChangeProp, value); }
        }

        /// <summary>
        /// There is no setter: InitializeFrom loads it from HashLastChanged and DataPortal_Insert
        /// sets it to the insert time; ILicensedUser exposes it so that a changed password can be
        /// noticed.
        /// </summary>
        private static readonly PropertyInfo<DateTime> PasswordLastModifiedUtcProp = RegisterProperty<DateTime>(c => c.PasswordLastModifiedUtc);
        public DateTime PasswordLastModifiedUtc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(PasswordLastModifiedUtcProp); }
        }

        private static readonly PropertyInfo<string> SIDProp = RegisterProperty<string>(c => c.SID);
        /// <summary>
        /// Windows SID of a user imported from Active Directory; empty for other users.
        /// </summary>
        public string SID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(SIDProp); }
        }

        /// <summary>
        /// Loaded with LoadProperty because there is no setter; on a stored user it changes only
        /// through AddSyncSource, RemoveSyncSource and MarkAsDeleted, never by Save, since
        /// DataPortal_Update does not write it.
        /// </summary>
        private static readonly PropertyInfo<List<Guid>> SyncSourceIDsProp = RegisterProperty<List<Guid>>(c => c.SyncSourceIDs);
        /// <summary>
        /// Sync sources the user was imported from; null when the user was never synchronized.
        /// </summary>
        public List<Guid> SyncSourceIDs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(SyncSourceIDsProp); }
        }

        /// <summary>
        /// Saved by DataPortal_Update together with MarkedAsDeletedDate; the static MarkAsDeleted
        /// goes through SyncSourceCommand and the DAL instead of this property.
        /// </summary>
        private static readonly PropertyInfo<bool> MarkedAsDeletedProp = RegisterProperty<bool>(c => c.MarkedAsDeleted);
        public bool MarkedAsDeleted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(MarkedAsDeletedProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(MarkedAsDeletedProp, value); }
        }

        private static readonly PropertyInfo<DateTime?> MarkedAsDeletedDateProp = RegisterProperty<DateTime?>(c => c.MarkedAsDeletedDate);
        public DateTime? MarkedAsDeletedDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(MarkedAsDeletedDateProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetProperty(MarkedAsDeletedDateProp, value); }
        }

        /// <summary>
        /// Set only at the end of InitializeFrom; ReturnIfFound uses it to tell a fetched row from
        /// the empty object the data portal returns when no row matched.
        /// </summary>
        private bool IsInitializedFromReader { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Required to prevent this class from being instantiated without the Factory method.
        /// </summary>
        private LicensedUser()
        { /* Require use of factory methods */ }

        /// <summary>
        /// Used by LicensedUserList to build one item per row; the object comes out already marked
        /// old and clean.
        /// </summary>
        internal LicensedUser(SafeDataReader dataReader)
        {
            // A user built from a list row never goes through DataPortal_Create, so UserId comes
            // from the ID column.
            InitializeFrom(dataReader);
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Creates a new user, saved with Save(). A null or empty password leaves the user without
        /// a password, so it can only log in by its SID.
        /// </summary>
        public static LicensedUser NewLicensedUser(string loginName, string fullName, string password, bool admin,
            UserLicenseType licenseType, string description, string sid = null, Guid? syncSourceId = null)
        {
            // The password is left out of the log line; only the identifying fields are written.
            _log.DebugFormat("Central Server: NewLicensedUser() LoginName: [{0}] FullName: [{1}] Admin: [{2}] LicenseType: [{3}] SID: [{4}] SyncSource_ID: [{5}]",
                loginName, fullName, admin, licenseType, sid, syncSourceId);

            // DataPortal_Create runs locally and only assigns a new UserId; MarkNew makes the
            // later Save take the DataPortal_Insert path.
            var user = DataPortal.Create<LicensedUser>();
            user.MarkNew();
            // BypassPropertyChecks lets the assignments skip business rules; SID and SyncSourceIDs
            // have no setters, so LoadProperty fills them.
            using (user.BypassPropertyChecks)
            {
                user.LoginName = loginName;
                user.FullName = fullName;
                user.Admin = admin;
                user.LicenseType = licenseType;
                user.Description = description;
                user.UserEnabled = true;
                user.LoadProperty(SIDProp, sid);
                // Without a source id the list stays null, which DataPortal_Insert passes on as a
                // null SyncSource_ID; with one, the list holds that single id and is stored as
                // "id;".
                user.LoadProperty(SyncSourceIDsProp, syncSourceId.HasValue ? new List<Guid> { syncSourceId.Value } : null);
            }

            // Each password gets its own 16 random salt bytes, so two users with the same password
            // store different hashes.
            if (!string.IsNullOrEmpty(password))
            {
                user._salt = CreateSalt();
                user._hash = ComputeHash(password, user._salt);
            }

            return user;
        }

        /// <summary>
        /// Returns the user with the given id, or null when there is none or it is marked as
        /// deleted. loginName is used for logging only.
        /// </summary>
        public static LicensedUser GetLicensedUser(Guid userId, string loginName)
        {
            _log.DebugFormat("Calling GetLicensedUser(ID [{0}], LoginName [{1}])", userId, loginName);
            // Fetch dispatches by the criteria type to DataPortal_Fetch(Criteria); the returned
            // object exists even when no row matched, so ReturnIfFound decides between it and
            // null.
            return ReturnIfFound(DataPortal.Fetch<LicensedUser>(new Criteria(userId)));
        }

        /// <summary>
        /// Returns the user with the given Windows SID, or null.
        /// </summary>
        public static LicensedUser GetLicensedUser(string sid)
        {
            _log.DebugFormat("Calling GetLicensedUser(SID [{0}])", sid);
            // SidCriteria selects the SID overload of DataPortal_Fetch; a null or empty SID is
            // passed on to the DAL as it is, unlike Authenticate(sid), which refuses it first.
            return ReturnIfFound(DataPortal.Fetch<LicensedUser>(new SidCriteria(sid)));
        }

        /// <summary>
        /// Returns the user with the given login name, or null.
        /// </summary>
        public static LicensedUser FindByLoginName(string loginName)
        {
            _log.DebugFormat("Calling FindByLoginName([{0}])", loginName);
            // Goes through DataPortal_Fetch(LoginNameCriteria), which resolves the name to an id
            // first and then loads the full row by that id.
            return ReturnIfFound(DataPortal.Fetch<LicensedUser>(new LoginNameCriteria(loginName)));
        }

        private static LicensedUser ReturnIfFound(LicensedUser user)
        {
            // A null user from the portal and an object that read no row both give null.
            return user != null && user.IsInitializedFromReader ? user : null;
        }

        /// <summary>
        /// Returns every user matching the filter as transfer objects.
        /// </summary>
        public static List<LicenseUserDTO> GetUserAsDTO(LicensedUserList.SearchCriteriaEnum filter)
        {
            // The command brings the users back as protocol buffers bytes, which are turned back
            // into a list here on the caller's side of the portal.
            var command = DataPortal.Execute(new GetUsersAsDtoCommand(filter));
            using (var stream = new MemoryStream(command.Users))
            {
                return Serializer.Deserialize<List<LicenseUserDTO>>(stream);
            }
        }

        /// <summary>
        /// Counts the not deleted users of one licence type.
        /// </summary>
        public static int GetUsersCount(CountRestriction restriction, UserLicenseType licenseType)
        {
            // The count is computed on the server by GetUsersCountCommand, which reads the rows of
            // the Active filter and counts them in memory.
            return DataPortal.Execute(new GetUsersCountCommand(restriction, licenseType)).Count;
        }

        /// <summary>
        /// True when a not deleted user other than userId has this login name.
        /// </summary>
        public static bool IsLoginNameTaken(string loginName, Guid userId)
        {
            // Pass the id of the user being edited so that its own row does not count; a new
            // user's fresh UserId matches no stored row.
            return DataPortal.Execute(new IsLoginNameTakenCommand(loginName, userId)).Result;
        }

        #endregion

        #region Authentication

        /// <summary>
        /// Checks a login name and password against the stored hash. Runs where the database is.
        /// </summary>
        public static AuthenticationResult Authenticate(string loginName, string password)
        {
            // Unknown login names and wrong passwords both leave result at InvalidCredentials, so
            // the caller cannot tell them apart.
            _log.DebugFormat("Authenticating user with LoginName [{0}]", loginName);
            AuthenticationResult result = new AuthenticationResult(AuthenticationResultCode.InvalidCredentials);
            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            // The DAL runs the lambda with an open reader, and the lambda assigns result, which is
            // returned after GetByLoginName has run it.
            dal.GetByLoginName(loginName, reader =>
            {
                using (var safeReader = new SafeDataReader(reader))
                {
                    // No row, or a user stored without hash or salt (one created without a
                    // password), fails here; only the first row is looked at.
                    if (!safeReader.Read() || safeReader.IsDBNull("Hash") || safeReader.IsDBNull("Salt"))
                    {
                        return;
                    }

                    // The buffers take exactly HashSize and SaltSize bytes from the columns, the
                    // sizes that ComputeHash and CreateSalt produce.
                    var hash = new byte[HashSize];
                    safeReader.GetBytes("Hash", 0, hash, 0, hash.Length);
                    var salt = new byte[SaltSize];
                    safeReader.GetBytes("Salt", 0, salt, 0, salt.Length);
                    // A null password is hashed as the empty string instead of reaching
                    // Encoding.GetBytes, which throws on null.
                    if (!ComputeHash(password ?? string.Empty, salt).SequenceEqual(hash))
                    {
                        return;
                    }

                    // Reached only when the hashes match byte for byte; the enabled state is
                    // checked after the password, so a disabled user with a wrong password still
                    // gets InvalidCredentials.
                    result = CreateAuthenticationResult(safeReader);
                }
            });

            _log.DebugFormat("Authentication of user with LoginName [{0}] ended with [{1}]", loginName, result);
            return result;
        }

        /// <summary>
        /// Authenticates a Windows user by its SID.
        /// </summary>
        public static AuthenticationResult Authenticate(string sid)
        {
            _log.DebugFormat("Authenticating user with SID [{0}]", sid);
            AuthenticationResult result = new AuthenticationResult(AuthenticationResultCode.InvalidCredentials);
            // Users that are not from Active Directory have an empty SID, so this check stops an
            // empty SID from being looked up at all.
            if (string.IsNullOrEmpty(sid))
            {
                return result;
            }

            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            // No secret is checked here: finding a row with that SID is the whole authentication,
            // and only its Enabled column decides between AccessGranted and AccountDisabled.
            dal.FetchByUserSID(sid, reader =>
            {
                using (var safeReader = new SafeDataReader(reader))
                {
                    if (safeReader.Read())
                    {
                        result = CreateAuthenticationResult(safeReader);
                    }
                }
            });

            _log.DebugFormat("Authentication of user with SID [{0}] ended with [{1}]", sid, result);
            return result;
        }

        private static AuthenticationResult CreateAuthenticationResult(SafeDataReader safeReader)
        {
            // Both codes carry the user's id, licence type and password-change flag.
            var code = safeReader.GetBoolean("Enabled") ? AuthenticationResultCode.AccessGranted : AuthenticationResultCode.AccountDisabled;
            return new AuthenticationResult(code, safeReader.GetGuid("ID"), ReadLicenseType("LicenseType", safeReader), safeReader.GetBoolean("RequiredPasswordChange"));
        }

        /// <summary>
        /// Changes the password after checking the current one.
        /// </summary>
        public static ChangePasswordResult ChangePassword(Guid userId, string loginName, string currentPassword, string newPassword)
        {
            _log.DebugFormat("Changing password of user [{0}] with ID [{1}]", loginName, userId);
            // Runs as ChangePasswordCommand on the server side, where the stored hash can be read.
            return DataPortal.Execute(new ChangePasswordCommand(userId, loginName, currentPassword, newPassword)).Result;
        }

        private static byte[] CreateSalt()
        {
            var salt = new byte[SaltSize];
            // RNGCryptoServiceProvider fills the salt from the cryptographic random number
            // generator and is disposed right after use.
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(salt);
            }
            return salt;
        }

        /// <summary>
        /// SHA-1 of the UTF-8 password followed by the salt.
        /// </summary>
        private static byte[] ComputeHash(string password, byte[] salt)
        {
            // Worked example: a 4-character ASCII password gives 4 bytes, the buffer is 4 + 16 =
            // 20 bytes with the salt at offsets 4 to 19, and SHA-1 returns a 20-byte hash. The
            // same salt is needed to reproduce the hash, which is why the salt is stored beside
            // it.
            var passwordBytes = Encoding.UTF8.GetBytes(password);
            var data = new byte[passwordBytes.Length + salt.Length];
            Buffer.BlockCopy(passwordBytes, 0, data, 0, passwordBytes.Length);
            Buffer.BlockCopy(salt, 0, data, passwordBytes.Length, salt.Length);
            using (var sha = SHA1.Create())
            {
                return sha.ComputeHash(data);
            }
        }

        #endregion

        #region Commands on stored users

        /// <summary>
        /// Enables or disables a user. Enabling needs a free seat of the user's licence type.
        /// </summary>
        public static bool EnableUser(Guid userId, string loginName, bool enable)
        {
            _log.DebugFormat("Setting enabled [{0}] for user [{1}] with ID [{2}]", enable, loginName, userId);
            // The command reads the stored licence type on the server and checks the seat there;
            // an exception from CheckFreeSeat ends it before the row is changed.
            return DataPortal.Execute(new EnableUserCommand(userId, enable)).Result;
        }

        public static bool ChangeLicense(Guid userId, string loginName, UserLicenseType licenseType)
        {
            _log.DebugFormat("Changing license type to [{0}] for user [{1}] with ID [{2}]", licenseType, loginName, userId);
            // A null administrator flag keeps the stored one; only the licence type is replaced.
            return DataPortal.Execute(new ChangeUserCommand(userId, licenseType, null)).Result;
        }

        public static bool ChangePermission(Guid userId, string loginName, bool admin)
        {
            _log.DebugFormat("Changing administrator rights to [{0}] for user [{1}] with ID [{2}]", admin, loginName, userId);
            // A null licence type keeps the stored one; only the administrator flag is replaced.
            return DataPortal.Execute(new ChangeUserCommand(userId, null, admin)).Result;
        }

        /// <summary>
        /// Removes the user row.
        /// </summary>
        public static void DeleteLicensedUser(Guid userId, string loginName)
        {
            _log.DebugFormat("Deleting user [{0}] with ID [{1}]", loginName, userId);
            // Runs DataPortal_Delete(Criteria); a delete that the DAL reports as failed is only
            // logged there, while an exception propagates from here.
            DataPortal.Delete<LicensedUser>(new Criteria(userId));
        }

        /// <summary>
        /// DeleteLicensedUser for bulk operations: false instead of an exception.
        /// </summary>
        public static bool DeleteLicensedUserWrap(Guid userId, string loginName)
        {
            // Any exception, data portal failures included, is logged with the login name and id
            // and turned into false, so one failing user does not stop a loop over many.
            try
            {
                DeleteLicensedUser(userId, loginName);
                return true;
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Deleting user [{0}] with ID [{1}] failed.", loginName, userId), ex);
                return false;
            }
        }

        /// <summary>
        /// Marks the user as deleted: disabled, without sync sources, kept in the table.
        /// </summary>
        public static bool MarkAsDeleted(Guid userId, string loginName)
        {
            _log.DebugFormat("Marking as deleted user [{0}] with ID [{1}]", loginName, userId);
            // Guid.Empty fills the sync source argument, which the MarkAsDeleted branch of the
            // command does not read.
            return DataPortal.Execute(new SyncSourceCommand(SyncSourceCommand.Operation.MarkAsDeleted, userId, Guid.Empty)).Result;
        }

        public static bool AddSyncSource(Guid userId, Guid syncSourceId)
        {
            _log.DebugFormat("Adding sync source [{0}] to user with ID [{1}]", syncSourceId, userId);
            // True when the DAL reports at least one changed row.
            return DataPortal.Execute(new SyncSourceCommand(SyncSourceCommand.Operation.Add, userId, syncSourceId)).Result;
        }

        public static RemoveSyncSourceStatus RemoveSyncSource(Guid userId, Guid syncSourceId)
        {
            _log.DebugFormat("Removing sync source [{0}] from user with ID [{1}]", syncSourceId, userId);
            // Only RemoveStatus is set by the Remove branch; Result stays false for it.
            return DataPortal.Execute(new SyncSourceCommand(SyncSourceCommand.Operation.Remove, userId, syncSourceId)).RemoveStatus;
        }

        #endregion

        #region Reader helpers

        /// <summary>
        /// Reads a licence type column; a value no member defines reads as None.
        /// </summary>
        public static UserLicenseType ReadLicenseType(string columnName, SafeDataReader safeReader)
        {
            // SafeDataReader returns 0 for a DBNull column, which reads as DRS.
            var licenseType = safeReader.GetInt32(columnName);
            // Example: a stored 1 becomes MRC, while a stored 7 is logged as a warning and read as
            // None, so it needs no seat in CheckFreeSeat.
            if (!Enum.IsDefined(typeof(UserLicenseType), licenseType))
            {
                _log.WarnFormat("Invalid LicenseType value: {0}", licenseType);
                return UserLicenseType.None;
            }
            return (UserLicenseType)licenseType;
        }

        /// <summary>
        /// Parses the SyncSource_ID column, a list of ids each ending in ';'.
        /// </summary>
        public static List<Guid> ParseSyncSourcesIds(string syncSourceIds)
        {
            var result = new List<Guid>();
            // Example: "g1;g2;" splits into two items and the empty entry after the last ';' is
            // dropped; an item that is not a GUID is skipped without a warning, and a null or
            // empty column gives an empty list.
            foreach (var item in (syncSourceIds ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Guid id;
                if (Guid.TryParse(item, out id))
                {
                    result.Add(id);
                }
            }
            return result;
        }

        private void InitializeFrom(SafeDataReader safeReader)
        {
            // Marking old and clean first makes a later Save take DataPortal_Update, and
            // LoadProperty does not mark properties dirty, so the loaded object starts unchanged.
            MarkOld();
            MarkClean();
            LoadProperty(UserIdProp, safeReader.GetGuid("ID"));
            LoadProperty(LoginNameProp, safeReader.GetString("LoginName"));
            LoadProperty(FullNameProp, safeReader.GetString("DisplayName"));
            LoadProperty(DescriptionProp, safeReader.GetString("Description"));
            LoadProperty(AdminProp, safeReader.GetBoolean("IsAdmin"));
            LoadProperty(LicenseTypeProp, ReadLicenseType("LicenseType", safeReader));
            LoadProperty(UserEnabledProp, safeReader.GetBoolean("Enabled"));
            LoadProperty(RequiredPasswordChangeProp, safeReader.GetBoolean("RequiredPasswordChange"));
            // PasswordLastModifiedUtc comes from the HashLastChanged column, the value
            // ILicensedUser reports.
            LoadProperty(PasswordLastModifiedUtcProp, safeReader.GetDateTime("HashLastChanged"));
            LoadProperty(SIDProp, safeReader.GetString("SID"));
            // A DBNull column gives a null list (never synchronized), while an empty string or one
            // holding only separators gives an empty list.
            LoadProperty(SyncSourceIDsProp, safeReader.IsDBNull("SyncSource_ID") ? null : ParseSyncSourcesIds(safeReader.GetString("SyncSource_ID")));
            LoadProperty(MarkedAsDeletedProp, safeReader.GetBoolean("MarkedAsDeleted"));
            LoadProperty(MarkedAsDeletedDateProp, safeReader.IsDBNull("MarkedAsDeletedDate") ? (DateTime?)null : safeReader.GetDateTime("MarkedAsDeletedDate"));
            // Set last, after every column has been read.
            IsInitializedFromReader = true;
        }

        /// <summary>
        /// Reads one stored user on the server side, or null.
        /// </summary>
        private static LicensedUser ReadUser(Guid userId)
        {
            // Used by the commands, which already run on the server side, so they read through the
            // DAL directly instead of calling the data portal again.
            LicensedUser user = null;
            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            dal.FetchByUserId(userId, reader =>
            {
                using (var safeReader = new SafeDataReader(reader))
                {
                    if (safeReader.Read())
                    {
                        // The reader constructor marks the user old and clean, so it reflects the
                        // stored row as it is.
                        user = new LicensedUser(safeReader);
                    }
                }
            });
            return user;
        }

        /// <summary>
        /// Throws UsersCountFullLicenseException / UsersCountExceededLicenseException /
        /// LicenseNotFoundException when one more user of this licence type may not be enabled.
        /// </summary>
        private static void CheckFreeSeat(UserLicenseType licenseType)
        {
            // None users take no seat, so creating or enabling them never fails on the licence.
            if (licenseType == UserLicenseType.None)
            {
                return;
            }

            var license = License.GetLicense();
            // Any type other than DRS reads the MRC status, since None has already returned.
            var status = licenseType == UserLicenseType.DRS ? license.LicenseStatusDRS : license.LicenseStatusMRC;
            _log.DebugFormat("License status of {0} license: {1}", licenseType, status);
            // Returns normally when the status allows one more enabled user of this type.
            LicenseExceptionHelper.ThrowOnLicenseViolation(status);
        }

        #endregion

        #region Data Access

        [RunLocal]
        protected override void DataPortal_Create()
        {
            // RunLocal keeps this on the caller's side; nothing is read from the database for a
            // new user, so the id is fixed before Save and stays the same through
            // DataPortal_Insert.
            LoadProperty(UserIdProp, Guid.NewGuid());
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            _log.DebugFormat("Fetching LicensedUser with ID [{0}]", criteria.ID);
            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            // FetchFirstRow fills this instance; when no row matches, the instance stays
            // uninitialized and ReturnIfFound returns null.
            dal.FetchByUserId(criteria.ID, FetchFirstRow);
        }

        private void DataPortal_Fetch(SidCriteria criteria)
        {
            _log.DebugFormat("Fetching LicensedUser with SID [{0}]", criteria.SID);
            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            dal.FetchByUserSID(criteria.SID, FetchFirstRow);
        }

        private void DataPortal_Fetch(LoginNameCriteria criteria)
        {
            _log.DebugFormat("Fetching LicensedUser with LoginName [{0}]", criteria.LoginName);
            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            // Two steps: the login name query yields only the first matching ID, then
            // FetchByUserId loads the row the same way the other fetches do.
            Guid? userId = null;
            dal.GetByLoginName(criteria.LoginName, reader =>
            {
                if (reader.Read())
                {
                    userId = reader.GetGuid(reader.GetOrdinal("ID"));
                }
            });
            // No row for the name means no second query, and the object stays uninitialized.
            if (userId.HasValue)
            {
                dal.FetchByUserId(userId.Value, FetchFirstRow);
            }
        }

        /// <summary>
        /// Shared by all three fetches; only the first row is used.
        /// </summary>
        private void FetchFirstRow(IDataReader reader)
        {
            using (var safeReader = new SafeDataReader(reader))
            {
                if (safeReader.Read())
                {
                    InitializeFrom(safeReader);
                }
            }
        }

        protected override void DataPortal_Insert()
        {
            _log.DebugFormat("Inserting LicensedUser [{0}] with ID [{1}]", LoginName, UserId);
            // The seat check runs before the connection is opened, so a refused licence writes
            // nothing; a new user that is disabled needs no seat.
            if (UserEnabled)
            {
                CheckFreeSeat(LicenseType);
            }

            var now = DateTime.UtcNow;
            // Example: ids g1 and g2 become "g1;g2;", the format ParseSyncSourcesIds reads back; a
            // null list stays null instead of becoming an empty string.
            var syncSourceIds = SyncSourceIDs == null ? null : string.Concat(SyncSourceIDs.Select(id => id + ";"));
            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            bool result;
            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    // The same now fills all three timestamp arguments, and _hash and _salt go in
                    // as NewLicensedUser left them.
                    result = dal.Insert(UserId, LoginName, FullName, now, now, now, Admin, (int)LicenseType, UserEnabled,
                        Description, RequiredPasswordChange, _hash, _salt, SID, syncSourceIds, transaction);
                    // The DAL's boolean result does not decide the commit; it is only logged by
                    // LogDalResult.
                    transaction.Commit();
                }
            }
            // The object takes the UTC time that was written, so PasswordLastModifiedUtc matches
            // the stored row without a re-read.
            LoadProperty(PasswordLastModifiedUtcProp, now);
            // A false result writes a warning to the log and the event log but throws nothing, so
            // Save returns normally.
            LogDalResult("Inserting new", UserId, result);
        }

        protected override void DataPortal_Update()
        {
            _log.DebugFormat("Updating LicensedUser [{0}] with ID [{1}]", LoginName, UserId);
            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            // UpdateUser writes the editable fields and the deletion mark, but not the enabled
            // state, password, SID or sync sources, which have their own commands; the number of
            // changed rows decides success, and 0 means no row had this id.
            var result = dal.UpdateUser(UserId, LoginName, FullName, DateTime.UtcNow, Admin, (int)LicenseType, Description,
                RequiredPasswordChange, MarkedAsDeleted, MarkedAsDeletedDate);
            LogDalResult("Updating", UserId, result > 0);
        }

        private void DataPortal_Delete(Criteria criteria)
        {
            _log.DebugFormat("Deleting LicensedUser with ID [{0}]", criteria.ID);
            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            bool result;
            using (var conn = Database.CreateConnection())
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    // The delete runs in its own transaction and is committed before the result is
                    // logged.
                    result = dal.Delete(criteria.ID, transaction);
                    transaction.Commit();
                }
            }
            LogDalResult("Deleting", criteria.ID, result);
        }

        /// <summary>
        /// Shared result logger for insert, update and delete: success is a debug line, failure a
        /// warning in both the log and the event log under W2010_Db_ConnectionError.
        /// </summary>
        private static void LogDalResult(string operationName, Guid id, bool operationSucceeded)
        {
            if (operationSucceeded)
            {
                _log.DebugFormat("{0} LicensedUser with ID [{1}] to database has been successfull.", operationName, id);
                return;
            }
            var msgError = string.Format("Error {0} LicensedUser [{1}] to database.", operationName, id);
            _log.Warn(msgError);
            EventLogger.Instance.LogWarning(msgError, EventLogger.EventId.W2010_Db_ConnectionError);
        }

        #endregion

        #region Criteria

        /// <summary>
        /// Criteria objects cross the data portal, so they are serializable, and the data portal
        /// picks the DataPortal_Fetch or DataPortal_Delete overload by the criteria's type.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            public Guid ID { get; private set; }
            public Criteria(Guid id)
            {
                this.ID = id;
            }
        }

        /// <summary>
        /// A separate type gives the SID lookup its own DataPortal_Fetch overload.
        /// </summary>
        [Serializable]
        private class SidCriteria
        {
            public string SID { get; private set; }
            public SidCriteria(string sid)
            {
                this.SID = sid;
            }
        }

        /// <summary>
        /// A separate type gives the login name lookup its own DataPortal_Fetch overload.
        /// </summary>
        [Serializable]
        private class LoginNameCriteria
        {
            public string LoginName { get; private set; }
            public LoginNameCriteria(string loginName)
            {
                this.LoginName = loginName;
            }
        }

        #endregion

        #region Command Objects

        /// <summary>
        /// Unlike the class, whose fetch is exempt from the licence check, every command here is
        /// marked with all skip flags false, so executing it is subject to the licence check for
        /// these product codes.
        /// </summary>
        [Serializable]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        private sealed class GetUsersAsDtoCommand : SecuredCommandBase<GetUsersAsDtoCommand>
        {
            /// <summary>
            /// Sent to the DAL as its int value.
            /// </summary>
            private readonly LicensedUserList.SearchCriteriaEnum filter;

            /// <summary>
            /// The users as protocol buffers bytes (LicenseUserDTO is a ProtoContract).
            /// </summary>
            public byte[] Users { get; private set; }

            public GetUsersAsDtoCommand(LicensedUserList.SearchCriteriaEnum filter)
            {
                this.filter = filter;
            }

            protected override void DataPortal_Execute()
            {
                var users = new List<LicenseUserDTO>();
                var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
                // The DAL calls the lambda once per row, and each row becomes one LicenseUserDTO.
                dal.FetchByFilter((int)filter, r => users.Add(new LicenseUserDTO(r)));
                using (var stream = new MemoryStream())
                {
                    // Protocol buffers bytes are what cross the data portal in Users; GetUserAsDTO
                    // reverses this.
                    Serializer.Serialize(stream, users);
                    Users = stream.ToArray();
                }
            }
        }

        [Serializable]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        private sealed class GetUsersCountCommand : SecuredCommandBase<GetUsersCountCommand>
        {
            private readonly CountRestriction restriction;
            private readonly UserLicenseType licenseType;

            public int Count { get; private set; }

            public GetUsersCountCommand(CountRestriction restriction, UserLicenseType licenseType)
            {
                this.restriction = restriction;
                this.licenseType = licenseType;
            }

            protected override void DataPortal_Execute()
            {
                var count = 0;
                var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
                // Always reads the Active filter and narrows in memory, so neither the licence
                // type nor the enabled state is passed to the DAL. Example: 3 MRC rows of which
                // one is disabled count 3 for All and 2 for EnabledOnly.
                dal.FetchByFilter((int)LicensedUserList.SearchCriteriaEnum.Active, r =>
                {
                    // ReadLicenseType maps an undefined stored number to None, so such rows count
                    // when None is asked for.
                    if (ReadLicenseType("LicenseType", r) == licenseType
                        && (restriction == CountRestriction.All || r.GetBoolean("Enabled")))
                    {
                        count++;
                    }
                });
                Count = count;
            }
        }

        [Serializable]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        private sealed class IsLoginNameTakenCommand : SecuredCommandBase<IsLoginNameTakenCommand>
        {
            private readonly string loginName;
            private readonly Guid userId;

            public bool Result { get; private set; }

            public IsLoginNameTakenCommand(string loginName, Guid userId)
            {
                this.loginName = loginName;
                this.userId = userId;
            }

            protected override void DataPortal_Execute()
            {
                var taken = false;
                var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
                dal.GetByLoginName(loginName, reader =>
                {
                    // Every row with that name is checked, and the name is taken when any row has
                    // another id. Example: only the user's own row gives false, its own row plus
                    // another gives true, no row gives false.
                    while (reader.Read())
                    {
                        taken |= reader.GetGuid(reader.GetOrdinal("ID")) != userId;
                    }
                });
                Result = taken;
            }
        }

        [Serializable]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        private sealed class ChangePasswordCommand : SecuredCommandBase<ChangePasswordCommand>
        {
            private readonly Guid userId;
            private readonly string loginName;
            private readonly string currentPassword;
            private readonly string newPassword;

            public ChangePasswordResult Result { get; private set; }

            public ChangePasswordCommand(Guid userId, string loginName, string currentPassword, string newPassword)
            {
                this.userId = userId;
                this.loginName = loginName;
                this.currentPassword = currentPassword;
                this.newPassword = newPassword;
            }

            protected override void DataPortal_Execute()
            {
                // Reads through ReadUser because this command already runs on the server.
                var user = ReadUser(userId);
                if (user == null)
                {
                    Result = ChangePasswordResult.UserNotFound;
                    return;
                }

                // The current password is checked against the stored login name, not the loginName
                // argument; a failed check leaves UserId null, while a disabled user with the
                // right password still gets its id back, so only a failed credential check stops
                // the change.
                var authentication = Authenticate(user.LoginName, currentPassword);
                if (authentication.UserId != userId)
                {
                    Result = ChangePasswordResult.WrongCurrentPassword;
                    return;
                }

                // Each change gets a fresh salt, and the new hash and salt are written together by
                // the DAL.
                var salt = CreateSalt();
                var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
                // A null new password is hashed as the empty string, the same way Authenticate
                // hashes a null password; the loginName argument is used only in this DAL call.
                Result = dal.ChangePassword(userId, loginName, ComputeHash(newPassword ?? string.Empty, salt), salt)
                    ? ChangePasswordResult.Success
                    : ChangePasswordResult.UnknownResult;
            }
        }

        [Serializable]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        private sealed class EnableUserCommand : SecuredCommandBase<EnableUserCommand>
        {
            private readonly Guid userId;
            private readonly bool enable;

            public bool Result { get; private set; }

            public EnableUserCommand(Guid userId, bool enable)
            {
                this.userId = userId;
                this.enable = enable;
            }

            protected override void DataPortal_Execute()
            {
                var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
                // Disabling never needs a seat; only enabling checks the licence.
                if (enable)
                {
                    // The licence type comes from the stored row, so the seat checked is the one
                    // the user holds now.
                    CheckFreeSeat((UserLicenseType)dal.GetLicenseForUser(userId));
                }
                // A licence exception ends the command before EnableUser runs; otherwise success
                // means at least one changed row.
                Result = dal.EnableUser(userId, enable) > 0;
            }
        }

        /// <summary>
        /// Changes the licence type or the administrator flag of a stored user.
        /// </summary>
        [Serializable]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        private sealed class ChangeUserCommand : SecuredCommandBase<ChangeUserCommand>
        {
            private readonly Guid userId;
            private readonly UserLicenseType? licenseType;
            private readonly bool? admin;

            public bool Result { get; private set; }

            public ChangeUserCommand(Guid userId, UserLicenseType? licenseType, bool? admin)
            {
                this.userId = userId;
                this.licenseType = licenseType;
                this.admin = admin;
            }

            protected override void DataPortal_Execute()
            {
                // The stored row supplies every field the command does not change, because
                // UpdateUser rewrites all of them.
                var user = ReadUser(userId);
                if (user == null)
                {
                    Result = false;
                    return;
                }

                var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
                // Example: ChangePermission(id, name, true) has a null licence type, so the stored
                // LicenseType is written back unchanged and only the administrator flag becomes
                // true; a missing user gives false before any write.
                Result = dal.UpdateUser(userId, user.LoginName, user.FullName, DateTime.UtcNow, admin ?? user.Admin,
                    (int)(licenseType ?? user.LicenseType), user.Description, user.RequiredPasswordChange,
                    user.MarkedAsDeleted, user.MarkedAsDeletedDate) > 0;
            }
        }

        [Serializable]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        private sealed class SyncSourceCommand : SecuredCommandBase<SyncSourceCommand>
        {
            /// <summary>
            /// Selects the DAL call; MarkAsDeleted ignores syncSourceId.
            /// </summary>
            public enum Operation
            {
                Add,
                Remove,
                MarkAsDeleted
            }

            private readonly Operation operation;
            private readonly Guid userId;
            private readonly Guid syncSourceId;

            /// <summary>
            /// Result is set by Add and MarkAsDeleted, RemoveStatus by Remove.
            /// </summary>
            public bool Result { get; private set; }
            public RemoveSyncSourceStatus RemoveStatus { get; private set; }

            public SyncSourceCommand(Operation operation, Guid userId, Guid syncSourceId)
            {
                this.operation = operation;
                this.userId = userId;
                this.syncSourceId = syncSourceId;
            }

            protected override void DataPortal_Execute()
            {
                var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
                switch (operation)
                {
                    case Operation.Add:
                        // True when at least one row changed.
                        Result = dal.AddSyncSource(userId, syncSourceId) > 0;
                        break;
                    case Operation.MarkAsDeleted:
                        Result = dal.MarkAsDeleted(userId);
                        break;
                    case Operation.Remove:
                        // The source must be listed on the stored user before the DAL is asked to
                        // remove it; a user never synchronized has a null list and gets
                        // NoSourcesFound.
                        var user = ReadUser(userId);
                        if (user == null || user.SyncSourceIDs == null || !user.SyncSourceIDs.Contains(syncSourceId))
                        {
                            RemoveStatus = RemoveSyncSourceStatus.NoSourcesFound;
                            break;
                        }
                        // Example: a user with sources g1 and g2 asked to drop g1 gets MoreSources
                        // when the DAL returns false and AllSourcesDeleted when it returns true.
                        RemoveStatus = dal.RemoveSyncSource(userId, syncSourceId)
                            ? RemoveSyncSourceStatus.AllSourcesDeleted
                            : RemoveSyncSourceStatus.MoreSources;
                        break;
                }
            }
        }

        #endregion
    }
}
