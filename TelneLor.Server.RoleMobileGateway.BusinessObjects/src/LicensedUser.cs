/*
 * Maps one row of the LicensedUsers table to a CSLA business object and runs the reads and writes
 * on that table for Mobile Gateway users. Instances come from the factory methods, which go
 * through the data portal to the DataPortal_ methods, or from FindByLoginName through the reader
 * constructor; Save inserts a new user and updates an old one. Passwords are not stored as text:
 * inserts and ChangePasswordCommand store ComputeHash over the password bytes and a fresh salt,
 * and Authenticate and ChangePasswordCommand check a password with IsPasswordValid against the
 * stored pair. Enabling, password changes, name checks and counts run as nested serializable
 * commands, and each opens its own connection. Database failures in insert, update and delete are
 * logged by Failed and rethrown as ApplicationException.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using Csla;
using Csla.Data;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
	/// <summary>
	/// A Mobile Gateway user: one row of the LicensedUsers table. The password is kept as the SHA-1
	/// hash of its UTF-8 bytes followed by a random 16-byte salt.
	/// </summary>
	[Serializable()]
	[LicenseCheck("DMG")]
	public sealed class LicensedUser : BusinessBase<LicensedUser>, ILicensedUser
	{
		#region Members

		/// <summary>
		/// Diagnostic log shared by the class and its nested commands; user-visible events go to
		/// EventLogger.Instance instead.
		/// </summary>
		[NonSerialized]
		private static readonly ISWLogger _log = new SWLogger();

		/// <summary>
		/// Byte length of a SHA-1 digest, which is what ComputeHash returns. It sizes the Hash
		/// VarBinary parameter, and IsPasswordValid rejects any stored hash of another length.
		/// </summary>
		private const int HashSize = 20;
		/// <summary>
		/// Length of each salt from NewSalt, and the size of the Salt VarBinary parameter.
		/// </summary>
		private const int SaltSize = 16;

		/// <summary>Which users GetUsersCount counts.</summary>
		public enum CountRestriction
		{
			/// <summary>Every user.</summary>
			AllUsers,
			/// <summary>The enabled users: the ones the DMG licence counts.</summary>
			EnabledUsers
		}

		/// <summary>
		/// Outcome of ChangePasswordCommand. UndefinedError is its starting value, and it is also
		/// returned when the final UPDATE touches no row.
		/// </summary>
		public enum ChangePasswordResult
		{
			Success,
			CurrentPasswordIncorrect,
			UserNotFound,
			UndefinedError
		}

		/// <summary>
		/// CSLA property registrations. The lambdas name the public properties, so GetProperty,
		/// SetProperty and LoadProperty all reach the same stored values through these fields.
		/// </summary>
		private static readonly PropertyInfo<Guid> UserIdProp = RegisterProperty<Guid>(c => c.UserId);
		private static readonly PropertyInfo<string> LoginNameProp = RegisterProperty<string>(c => c.LoginName);
		private static readonly PropertyInfo<string> FullNameProp = RegisterProperty<string>(c => c.FullName);
		private static readonly PropertyInfo<string> DescriptionProp = RegisterProperty<string>(c => c.Description);
		private static readonly PropertyInfo<bool> AdminProp = RegisterProperty<bool>(c => c.Admin);
		private static readonly PropertyInfo<bool> UserEnabledProp = RegisterProperty<bool>(c => c.UserEnabled);
		private static readonly PropertyInfo<DateTime> CreatedUtcProp = RegisterProperty<DateTime>(c => c.CreatedUtc);
		private static readonly PropertyInfo<DateTime> LastModifiedUtcProp = RegisterProperty<DateTime>(c => c.LastModifiedUtc);
		private static readonly PropertyInfo<DateTime> PasswordLastModifiedUtcProp = RegisterProperty<DateTime>(c => c.PasswordLastModifiedUtc);

		/// <summary>The password a new user is inserted with; only a new user carries one.</summary>
		private string _password;

		#endregion

		#region Business Methods

		/// <summary>
		/// Read-only: it is given only by DataPortal_Create (a new Guid) or by Fetch (the ID
		/// column).
		/// </summary>
		public Guid UserId
		{
			get { return GetProperty(UserIdProp); }
		}

		/// <summary>
		/// SetProperty marks the object dirty, so a changed name is written by the next Save
		/// through DataPortal_Update.
		/// </summary>
		public string LoginName
		{
			get { return GetProperty(LoginNameProp); }
			set { SetProperty(LoginNameProp, value); }
		}

		public string FullName
		{
			get { return GetProperty(FullNameProp); }
			set { SetProperty(FullNameProp, value); }
		}

		public string Description
		{
			get { return GetProperty(DescriptionProp); }
			set { SetProperty(DescriptionProp, value); }
		}

		public bool Admin
		{
			get { return GetProperty(AdminProp); }
			set { SetProperty(AdminProp, value); }
		}

		/// <summary>
		/// No setter, and DataPortal_Update never writes Enabled, so the flag in the table changes
		/// only through EnableUser. A loaded object keeps the value it was read with.
		/// </summary>
		public bool UserEnabled
		{
			get { return GetProperty(UserEnabledProp); }
		}

		public DateTime CreatedUtc
		{
			get { return GetProperty(CreatedUtcProp); }
		}

		public DateTime LastModifiedUtc
		{
			get { return GetProperty(LastModifiedUtcProp); }
		}

		public DateTime PasswordLastModifiedUtc
		{
			get { return GetProperty(PasswordLastModifiedUtcProp); }
		}

		/// <summary>
		/// Gives the ID, not the login name, so two users with the same name still print
		/// differently.
		/// </summary>
		public override string ToString()
		{
			return UserId.ToString();
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Private so that instances are made only by the data portal, the factories or the reader
		/// constructor.
		/// </summary>
		private LicensedUser()
		{ }

		/// <summary>
		/// A user read from a row of the LicensedUsers table.
		/// </summary>
		internal LicensedUser(SafeDataReader dataReader)
		{
			// Loads the properties straight from the current row. MarkOld then marks the object as
			// not new, so a later Save runs DataPortal_Update instead of inserting a second row.
			Fetch(dataReader);
			MarkOld();
		}

		#endregion

		#region Static Factory Methods

		/// <summary>
		/// A new, enabled user; Save inserts it.
		/// </summary>
		public static LicensedUser NewLicensedUser(string loginName, string fullName, string password, string description)
		{
			// DataPortal.Create runs DataPortal_Create, which gives the ID, the enabled flag and
			// the timestamps. Admin is left false unless the caller sets it afterwards.
			LicensedUser user = DataPortal.Create<LicensedUser>();
			user.LoginName = loginName;
			user.FullName = fullName;
			user.Description = description;
			// The password has no property of its own; it stays in the field until
			// DataPortal_Insert hashes it.
			user._password = password;
			return user;
		}

		/// <summary>
		/// The user with the ID, or null when there is none. The login name is only reported.
		/// </summary>
		public static LicensedUser GetLicensedUser(Guid userId, string loginName)
		{
			try
			{
				// DataPortal_Fetch throws UserNotFoundException when no row matches; the data
				// portal hands it back wrapped in a DataPortalException.
				return DataPortal.Fetch<LicensedUser>(new Criteria(userId));
			}
			catch (DataPortalException ex)
			{
				// BusinessException is the exception thrown inside the data portal method, so only
				// a missing row turns into null. Anything else is rethrown with "throw;", which
				// keeps the stack trace.
				if (ex.BusinessException is UserNotFoundException)
				{
					_log.ErrorFormat("User [{0}] with ID [{1}] not found.", loginName, userId);
					return null;
				}

				throw;
			}
		}

		/// <summary>
		/// Deletes the user with the ID. The login name is only reported.
		/// </summary>
		public static void DeleteLicensedUser(Guid userId, string loginName)
		{
			_log.InfoFormat("Deleting user [{0}] with ID [{1}].", loginName, userId);
			DataPortal.Delete<LicensedUser>(new Criteria(userId));
		}

		/// <summary>
		/// Enables or disables the user; false when there is no user with the ID.
		/// </summary>
		public static bool EnableUser(Guid userId, string loginName, bool enable)
		{
			// The command object is serialized to the data portal and comes back with Succeeded
			// set by its DataPortal_Execute.
			EnableUserCommand result = DataPortal.Execute(new EnableUserCommand(userId, loginName, enable));
			return result.Succeeded;
		}

		/// <summary>
		/// Sets a new password once the current one is confirmed.
		/// </summary>
		public static ChangePasswordResult ChangePassword(Guid userId, string loginName, string currentPassword, string newPassword)
		{
			ChangePasswordCommand result = DataPortal.Execute(new ChangePasswordCommand(userId, loginName, currentPassword, newPassword));
			return result.Result;
		}

		/// <summary>
		/// True when a user other than the one with userId already has the login name (compared
		/// without regard to case).
		/// </summary>
		public static bool IsLoginNameTaken(string loginName, Guid userId = default(Guid))
		{
			// When editing an existing user, pass its ID so that its own row does not count. For
			// example, renaming a user to its own name in other casing does not report the name as
			// taken.
			LoginNameTakenCommand result = DataPortal.Execute(new LoginNameTakenCommand(loginName, userId));
			return result.Taken;
		}

		/// <summary>
		/// How many users there are, or how many are enabled.
		/// </summary>
		public static int GetUsersCount(CountRestriction restriction)
		{
			// Any restriction other than EnabledUsers counts every row (see UsersCountCommand).
			UsersCountCommand result = DataPortal.Execute(new UsersCountCommand(restriction));
			return result.Count;
		}

		#endregion

		#region Server-Side Static Methods

		/// <summary>
		/// Checks the login name and password against the table; runs where the database is.
		/// </summary>
		public static AuthenticationResultCode Authenticate(string loginName, string password)
		{
			using (var cnn = Database.CreateConnection())
			{
				cnn.Open();
				// Reads only the three columns the check needs; the hash and salt never leave this
				// method.
				const string sql = "SELECT [Enabled], [Hash], [Salt] FROM [LicensedUsers] WHERE [LoginName] = @LoginName";
				using (var cmd = Database.CreateCommand(sql, cnn))
				{
					// A null login name is sent as an empty string.
					cmd.Parameters.Add(Database.CreateParameter("LoginName", SqlDbType.NVarChar, loginName ?? string.Empty));
					using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
					{
						// An unknown login name gives the same code as a wrong password, so the
						// caller cannot tell which of the two failed.
						if (!dataReader.Read())
						{
							return AuthenticationResultCode.InvalidCredentials;
						}

						// "as byte[]" gives null for a database NULL, and IsPasswordValid then
						// returns false.
						if (!IsPasswordValid(password, dataReader.GetValue("Hash") as byte[], dataReader.GetValue("Salt") as byte[]))
						{
							return AuthenticationResultCode.InvalidCredentials;
						}

						// Enabled is looked at only after the password matched, so AccountDisabled
						// is returned only to a caller who gave the right password.
						return dataReader.GetBoolean("Enabled") ? AuthenticationResultCode.AccessGranted : AuthenticationResultCode.AccountDisabled;
					}
				}
			}
		}

		/// <summary>
		/// The user with the login name, or null; runs where the database is.
		/// </summary>
		public static LicensedUser FindByLoginName(string loginName)
		{
			using (var cnn = Database.CreateConnection())
			{
				cnn.Open();
				const string sql = "SELECT * FROM [LicensedUsers] WHERE [LoginName] = @LoginName";
				using (var cmd = Database.CreateCommand(sql, cnn))
				{
					cmd.Parameters.Add(Database.CreateParameter("LoginName", SqlDbType.NVarChar, loginName ?? string.Empty));
					using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
					{
						// Only the first row is read; if several rows share the name, whichever
						// the database returns first is used.
						return dataReader.Read() ? new LicensedUser(dataReader) : null;
					}
				}
			}
		}

		/// <summary>
		/// Hashes the candidate password with the stored salt and compares the result with the
		/// stored hash. Missing values or a length other than the computed one give false.
		/// </summary>
		private static bool IsPasswordValid(string password, byte[] hash, byte[] salt)
		{
			if (hash == null || salt == null)
			{
				return false;
			}

			byte[] computed = ComputeHash(password, salt);
			if (computed.Length != hash.Length)
			{
				return false;
			}

			// Every byte is visited and the XOR differences are ORed together, so the loop does
			// not stop at the first mismatch. The result is zero only if all the bytes are equal.
			int difference = 0;
			for (int i = 0; i < computed.Length; i++)
			{
				difference |= computed[i] ^ hash[i];
			}
			return difference == 0;
		}

		/// <summary>
		/// Hashes the UTF-8 password bytes followed by the salt. For example, "ab" gives 2 bytes;
		/// with a 16-byte salt the buffer is 18 bytes, and SHA-1 turns it into 20. A null password
		/// is treated as empty, so only the salt is hashed.
		/// </summary>
		private static byte[] ComputeHash(string password, byte[] salt)
		{
			byte[] passwordBytes = Encoding.UTF8.GetBytes(password ?? string.Empty);
			byte[] salted = new byte[passwordBytes.Length + salt.Length];
			Buffer.BlockCopy(passwordBytes, 0, salted, 0, passwordBytes.Length);
			Buffer.BlockCopy(salt, 0, salted, passwordBytes.Length, salt.Length);
			using (var sha = SHA1.Create())
			{
				return sha.ComputeHash(salted);
			}
		}

		/// <summary>
		/// Fills SaltSize bytes from the cryptographic random generator; the insert and every
		/// password change each take a new salt.
		/// </summary>
		private static byte[] NewSalt()
		{
			byte[] salt = new byte[SaltSize];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(salt);
			}
			return salt;
		}

		#endregion

		#region Server-Side Code

		/// <summary>
		/// Column names differ from property names (DisplayName to FullName, IsAdmin to Admin,
		/// HashLastChanged to PasswordLastModifiedUtc). SpecifyKind marks the stored times as UTC
		/// without shifting them, so the columns are assumed to hold UTC values already.
		/// </summary>
		private void Fetch(SafeDataReader dataReader)
		{
			LoadProperty(UserIdProp, dataReader.GetGuid("ID"));
			LoadProperty(LoginNameProp, dataReader.GetString("LoginName"));
			LoadProperty(FullNameProp, dataReader.GetString("DisplayName"));
			LoadProperty(DescriptionProp, dataReader.GetString("Description"));
			LoadProperty(AdminProp, dataReader.GetBoolean("IsAdmin"));
			LoadProperty(UserEnabledProp, dataReader.GetBoolean("Enabled"));
			LoadProperty(CreatedUtcProp, DateTime.SpecifyKind(dataReader.GetDateTime("CreationDate"), DateTimeKind.Utc));
			LoadProperty(LastModifiedUtcProp, DateTime.SpecifyKind(dataReader.GetDateTime("LastModified"), DateTimeKind.Utc));
			LoadProperty(PasswordLastModifiedUtcProp, DateTime.SpecifyKind(dataReader.GetDateTime("HashLastChanged"), DateTimeKind.Utc));
		}

		/// <summary>
		/// One DateTime.UtcNow value is used for all three timestamps, so a new user starts with
		/// equal creation, modification and password-change times.
		/// </summary>
		protected override void DataPortal_Create()
		{
			DateTime utcNow = DateTime.UtcNow;
			LoadProperty(UserIdProp, Guid.NewGuid());
			LoadProperty(UserEnabledProp, true);
			LoadProperty(CreatedUtcProp, utcNow);
			LoadProperty(LastModifiedUtcProp, utcNow);
			LoadProperty(PasswordLastModifiedUtcProp, utcNow);
		}

		private void DataPortal_Fetch(Criteria criteria)
		{
			_log.DebugFormat("Fetching user with ID [{0}] from the database.", criteria.UserId);
			using (var cnn = Database.CreateConnection())
			{
				cnn.Open();
				const string sql = "SELECT * FROM [LicensedUsers] WHERE [ID] = @ID";
				using (var cmd = Database.CreateCommand(sql, cnn))
				{
					cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, criteria.UserId));
					using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
					{
						if (!dataReader.Read())
						{
							// GetLicensedUser catches this exception through the
							// DataPortalException and returns null.
							throw new UserNotFoundException();
						}
						Fetch(dataReader);
					}
				}
			}
		}

		/// <summary>
		/// Runs when Save is called on a new object. It hashes the password given to
		/// NewLicensedUser and writes every column in a single INSERT.
		/// </summary>
		protected override void DataPortal_Insert()
		{
			_log.DebugFormat("Inserting user [{0}] with ID [{1}].", LoginName, UserId);
			// The salt and hash are made before the connection opens; they are written with the
			// row and are not kept on the object.
			byte[] salt = NewSalt();
			byte[] hash = ComputeHash(_password, salt);
			try
			{
				using (var cnn = Database.CreateConnection())
				{
					cnn.Open();
					const string sql = @"INSERT INTO [LicensedUsers] ([ID], [LoginName], [DisplayName], [CreationDate], [LastModified], [HashLastChanged], [IsAdmin], [Enabled], [Description], [Hash], [Salt])
								VALUES (@ID, @LoginName, @DisplayName, @CreationDate, @LastModified, @HashLastChanged, @IsAdmin, @Enabled, @Description, @Hash, @Salt)";
					using (var cmd = Database.CreateCommand(sql, cnn))
					{
						cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, UserId));
						cmd.Parameters.Add(Database.CreateParameter("LoginName", SqlDbType.NVarChar, LoginName));
						cmd.Parameters.Add(Database.CreateParameter("DisplayName", SqlDbType.NVarChar, FullName));
						cmd.Parameters.Add(Database.CreateParameter("CreationDate", SqlDbType.DateTime, CreatedUtc));
						cmd.Parameters.Add(Database.CreateParameter("LastModified", SqlDbType.DateTime, LastModifiedUtc));
						cmd.Parameters.Add(Database.CreateParameter("HashLastChanged", SqlDbType.DateTime, PasswordLastModifiedUtc));
						cmd.Parameters.Add(Database.CreateParameter("IsAdmin", SqlDbType.Bit, Admin));
						cmd.Parameters.Add(Database.CreateParameter("Enabled", SqlDbType.Bit, UserEnabled));
						cmd.Parameters.Add(Database.CreateParameter("Description", SqlDbType.NVarChar, Description));
						cmd.Parameters.Add(Database.CreateParameter("Hash", SqlDbType.VarBinary, HashSize, hash));
						cmd.Parameters.Add(Database.CreateParameter("Salt", SqlDbType.VarBinary, SaltSize, salt));
						cmd.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex)
			{
				// Failed logs the problem and gives an ApplicationException, which is thrown here
				// so that the success steps below are skipped.
				throw Failed(string.Format("Error adding user [{0}] to the database.", LoginName), ex, EventLogger.EventId.MobileGatewayUsersEvent);
			}
			// Cleared only after the insert succeeded; when the insert fails, the password stays
			// on the object.
			_password = null;
			EventLogger.Instance.LogInfo(string.Format("The user [{0}] has been added.", LoginName), EventLogger.EventId.MobileGatewayUsersEvent);
		}

		/// <summary>
		/// Writes only the editable fields plus LastModified. Enabled, Hash, Salt and the other
		/// timestamps are left as they are in the table.
		/// </summary>
		protected override void DataPortal_Update()
		{
			_log.DebugFormat("Updating user [{0}] with ID [{1}].", LoginName, UserId);
			// Taken once, so the value written to the table and the value loaded into the object
			// after success are equal.
			DateTime utcNow = DateTime.UtcNow;
			try
			{
				using (var cnn = Database.CreateConnection())
				{
					cnn.Open();
					const string sql = @"UPDATE [LicensedUsers] SET [LoginName] = @LoginName, [DisplayName] = @DisplayName, [Description] = @Description, [IsAdmin] = @IsAdmin, [LastModified] = @LastModified
								WHERE [ID] = @ID";
					using (var cmd = Database.CreateCommand(sql, cnn))
					{
						cmd.Parameters.Add(Database.CreateParameter("LoginName", SqlDbType.NVarChar, LoginName));
						cmd.Parameters.Add(Database.CreateParameter("DisplayName", SqlDbType.NVarChar, FullName));
						cmd.Parameters.Add(Database.CreateParameter("Description", SqlDbType.NVarChar, Description));
						cmd.Parameters.Add(Database.CreateParameter("IsAdmin", SqlDbType.Bit, Admin));
						cmd.Parameters.Add(Database.CreateParameter("LastModified", SqlDbType.DateTime, utcNow));
						cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, UserId));
						if (cmd.ExecuteNonQuery() == 0)
						{
							// Zero rows means the ID is gone. This exception is thrown inside the
							// try, so the catch below passes it to Failed and the caller gets an
							// ApplicationException.
							throw new UserNotFoundException();
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw Failed(string.Format("Error updating user [{0}] with ID [{1}].", LoginName, UserId), ex, EventLogger.EventId.MobileGatewayUsersEvent);
			}
			// The object's LastModifiedUtc changes only after the row was written.
			LoadProperty(LastModifiedUtcProp, utcNow);
			EventLogger.Instance.LogInfo(string.Format("The user [{0}] has been updated.", LoginName), EventLogger.EventId.MobileGatewayUsersEvent);
		}

		protected override void DataPortal_DeleteSelf()
		{
			// Deleting through Save on a loaded object reuses the ID-based delete.
			DataPortal_Delete(new Criteria(UserId));
		}

		private void DataPortal_Delete(Criteria criteria)
		{
			try
			{
				using (var cnn = Database.CreateConnection())
				{
					cnn.Open();
					const string sql = "DELETE FROM [LicensedUsers] WHERE [ID] = @ID";
					using (var cmd = Database.CreateCommand(sql, cnn))
					{
						cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, criteria.UserId));
						// The count of removed rows is not looked at, so the info event below is
						// logged whenever the statement runs without an exception.
						cmd.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex)
			{
				throw Failed(string.Format("Error deleting user with ID [{0}].", criteria.UserId), ex, EventLogger.EventId.MobileGatewayUsersEvent);
			}
			EventLogger.Instance.LogInfo(string.Format("The user with ID [{0}] has been deleted.", criteria.UserId), EventLogger.EventId.MobileGatewayUsersEvent);
		}

		/// <summary>
		/// Logs a failed database operation and gives the exception to throw.
		/// </summary>
		private static Exception Failed(string reason, Exception ex, EventLogger.EventId eventId)
		{
			string sExcp = reason + " Exception: " + ex.Message;
			if (ex.InnerException != null)
				sExcp += " Inner Exception: " + ex.InnerException;

			_log.Error(sExcp);
			EventLogger.Instance.LogWarning(sExcp, eventId);
			return new ApplicationException(reason, Database.TransformException(ex));
		}

		#endregion

		#region Criteria and Exceptions

		/// <summary>
		/// Carries the ID across the data portal to DataPortal_Fetch and DataPortal_Delete, so it
		/// must be serializable.
		/// </summary>
		[Serializable]
		private class Criteria
		{
			private readonly Guid _userId;

			public Guid UserId
			{
				get { return _userId; }
			}

			public Criteria(Guid userId)
			{
				_userId = userId;
			}
		}

		/// <summary>
		/// The protected serialization constructor lets this exception cross the data portal, so
		/// that GetLicensedUser can find it as the BusinessException.
		/// </summary>
		[Serializable]
		public class UserNotFoundException : Exception
		{
			public UserNotFoundException() { }

			protected UserNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		}

		#endregion

		#region Commands

		/// <summary>
		/// Built on the caller side with its inputs, run through DataPortal.Execute, and read back
		/// through Succeeded once the serialized command returns.
		/// </summary>
		[Serializable()]
		[LicenseCheck("DMG")]
		private class EnableUserCommand : SecuredCommandBase<EnableUserCommand>
		{
			private readonly Guid _userId;
			private readonly string _loginName;
			private readonly bool _enable;
			private bool _succeeded;

			public EnableUserCommand(Guid userId, string loginName, bool enable)
			{
				_userId = userId;
				_loginName = loginName;
				_enable = enable;
			}

			public bool Succeeded
			{
				get { return _succeeded; }
			}

			protected override void DataPortal_Execute()
			{
				using (var cnn = Database.CreateConnection())
				{
					cnn.Open();
					// LastModified is also set, so enabling or disabling counts as a change to the
					// user.
					const string sql = "UPDATE [LicensedUsers] SET [Enabled] = @Enabled, [LastModified] = @LastModified WHERE [ID] = @ID";
					using (var cmd = Database.CreateCommand(sql, cnn))
					{
						cmd.Parameters.Add(Database.CreateParameter("Enabled", SqlDbType.Bit, _enable));
						cmd.Parameters.Add(Database.CreateParameter("LastModified", SqlDbType.DateTime, DateTime.UtcNow));
						cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, _userId));
						// True when at least one row had the ID; EnableUser returns this value,
						// and it is false for an unknown ID.
						_succeeded = cmd.ExecuteNonQuery() > 0;
					}
				}

				if (_succeeded)
				{
					string message = string.Format("The user [{0}] with ID [{1}] has been {2}.", _loginName, _userId, _enable ? "enabled" : "disabled");
					_log.Info(message);
					EventLogger.Instance.LogInfo(message, EventLogger.EventId.MobileGatewayUsersEvent);
				}
			}
		}

		[Serializable()]
		[LicenseCheck("DMG")]
		private class ChangePasswordCommand : SecuredCommandBase<ChangePasswordCommand>
		{
			private readonly Guid _userId;
			private readonly string _loginName;
			private readonly string _currentPassword;
			private readonly string _newPassword;
			/// <summary>
			/// Starts as UndefinedError; an exception in DataPortal_Execute ends the call before
			/// any other result is set.
			/// </summary>
			private ChangePasswordResult _result = ChangePasswordResult.UndefinedError;

			public ChangePasswordCommand(Guid userId, string loginName, string currentPassword, string newPassword)
			{
				_userId = userId;
				_loginName = loginName;
				_currentPassword = currentPassword;
				_newPassword = newPassword;
			}

			public ChangePasswordResult Result
			{
				get { return _result; }
			}

			protected override void DataPortal_Execute()
			{
				using (var cnn = Database.CreateConnection())
				{
					cnn.Open();
					byte[] hash;
					byte[] salt;
					// Reads the stored hash and salt on the same open connection that the UPDATE
					// below uses.
					using (var cmd = Database.CreateCommand("SELECT [Hash], [Salt] FROM [LicensedUsers] WHERE [ID] = @ID", cnn))
					{
						cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, _userId));
						using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
						{
							if (!dataReader.Read())
							{
								_result = ChangePasswordResult.UserNotFound;
								return;
							}
							hash = dataReader.GetValue("Hash") as byte[];
							salt = dataReader.GetValue("Salt") as byte[];
						}
					}

					// A missing hash or salt also lands here as CurrentPasswordIncorrect, since
					// IsPasswordValid returns false for null.
					if (!IsPasswordValid(_currentPassword, hash, salt))
					{
						_result = ChangePasswordResult.CurrentPasswordIncorrect;
						return;
					}

					// A fresh salt on each change, so the new hash does not depend on the old
					// salt.
					byte[] newSalt = NewSalt();
					const string sql = "UPDATE [LicensedUsers] SET [Hash] = @Hash, [Salt] = @Salt, [HashLastChanged] = @HashLastChanged WHERE [ID] = @ID";
					using (var cmd = Database.CreateCommand(sql, cnn))
					{
						cmd.Parameters.Add(Database.CreateParameter("Hash", SqlDbType.VarBinary, HashSize, ComputeHash(_newPassword, newSalt)));
						cmd.Parameters.Add(Database.CreateParameter("Salt", SqlDbType.VarBinary, SaltSize, newSalt));
						cmd.Parameters.Add(Database.CreateParameter("HashLastChanged", SqlDbType.DateTime, DateTime.UtcNow));
						cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, _userId));
						// Zero rows here means the row was gone by the time of the UPDATE, even
						// though the SELECT found it; that case is reported as UndefinedError.
						_result = cmd.ExecuteNonQuery() > 0 ? ChangePasswordResult.Success : ChangePasswordResult.UndefinedError;
					}
				}

				if (_result == ChangePasswordResult.Success)
				{
					string message = string.Format("The password of user [{0}] with ID [{1}] has been changed.", _loginName, _userId);
					_log.Info(message);
					EventLogger.Instance.LogInfo(message, EventLogger.EventId.MobileGatewayUsersEvent);
				}
			}
		}

		[Serializable()]
		[LicenseCheck("DMG")]
		private class LoginNameTakenCommand : SecuredCommandBase<LoginNameTakenCommand>
		{
			private readonly string _loginName;
			private readonly Guid _userId;
			private bool _taken;

			public LoginNameTakenCommand(string loginName, Guid userId)
			{
				_loginName = loginName;
				_userId = userId;
			}

			public bool Taken
			{
				get { return _taken; }
			}

			protected override void DataPortal_Execute()
			{
				using (var cnn = Database.CreateConnection())
				{
					cnn.Open();
					// LOWER on both sides compares without regard to case. For example, "Admin"
					// against a stored "admin" counts 1, so the name is reported as taken unless
					// that row has the given ID.
					const string sql = "SELECT COUNT(*) FROM [LicensedUsers] WHERE LOWER([LoginName]) = LOWER(@LoginName) AND [ID] <> @ID";
					using (var cmd = Database.CreateCommand(sql, cnn))
					{
						cmd.Parameters.Add(Database.CreateParameter("LoginName", SqlDbType.NVarChar, _loginName ?? string.Empty));
						cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, _userId));
						// Convert.ToInt32 turns the boxed COUNT(*) result into an int; any count
						// above zero means taken.
						_taken = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
					}
				}
			}
		}

		[Serializable()]
		[LicenseCheck("DMG")]
		private class UsersCountCommand : SecuredCommandBase<UsersCountCommand>
		{
			private readonly CountRestriction _restriction;
			private int _count;

			public UsersCountCommand(CountRestriction restriction)
			{
				_restriction = restriction;
			}

			public int Count
			{
				get { return _count; }
			}

			protected override void DataPortal_Execute()
			{
				using (var cnn = Database.CreateConnection())
				{
					cnn.Open();
					// Only EnabledUsers adds the Enabled filter; every other value of the enum
					// counts all rows.
					string sql = _restriction == CountRestriction.EnabledUsers
						? "SELECT COUNT(*) FROM [LicensedUsers] WHERE [Enabled] = 1"
						: "SELECT COUNT(*) FROM [LicensedUsers]";
					using (var cmd = Database.CreateCommand(sql, cnn))
					{
						_count = Convert.ToInt32(cmd.ExecuteScalar());
					}
				}
			}
		}

		#endregion
	}
}
