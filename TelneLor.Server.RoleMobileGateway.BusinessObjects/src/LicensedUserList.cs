/*
 * Loads every row of the LicensedUsers table into a read-only list of LicensedUser items through
 * the CSLA data portal. GetLicensedUsers triggers the private DataPortal_Fetch, which builds one
 * item per row. Any failure is logged and rethrown as an ApplicationException.
 */
using System;
using System.Data;
using System.Linq;
using Csla;
using Csla.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
	[Serializable()]
	[LicenseCheck("DMG")]
	public sealed class LicensedUserList : ReadOnlyListBase<LicensedUserList, LicensedUser>
	{
		[NonSerialized]
		private static readonly ISWLogger _log = new SWLogger();

		/// <summary>
		/// Returns a collection of all the licensed users.
		/// </summary>
		/// <returns></returns>
		public static LicensedUserList GetLicensedUsers()
		{
			LicensedUserList result = DataPortal.Fetch<LicensedUserList>();
			return result;
		}

		#region Constructor

		/// <summary>
		/// Ctor marked as private to force using the factory methods.
		/// </summary>
		private LicensedUserList()
		{ }

		#endregion

		#region Server-Side code

		private void DataPortal_Fetch()
		{
			_log.DebugFormat("Fetching list of all users from the database.");
			try
			{
				using (var cnn = Database.CreateConnection())
				{
					cnn.Open();
					string sql = "SELECT * FROM LicensedUsers";
					_log.DebugFormat("SQL query: {0}", sql);
					using (var cmd = Database.CreateCommand(sql, cnn))
					{
						IDataReader reader = cmd.ExecuteReader();
						using (SafeDataReader dataReader = new SafeDataReader(reader))
						{
							// ReadOnlyListBase rejects Add while IsReadOnly is true, so it is
							// lifted for the load loop. The finally block restores it even when
							// the query throws.
							IsReadOnly = false;
							while (dataReader.Read())
							{
								// Each LicensedUser builds itself from the reader's current row,
								// so one row becomes one item.
								LicensedUser item = new LicensedUser(dataReader);
								Add(item);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				string reason = string.Format("Error fetching users list from the database.");
				string sExcp = reason + " Exception: " + ex.Message;
				if (ex.InnerException != null)
					sExcp += " Inner Exception: " + ex.InnerException;

				_log.Error(sExcp);
				EventLogger.Instance.LogWarning(sExcp, EventLogger.EventId.UserGetFailed);

				// The database-specific exception is passed through Database.TransformException
				// and then attached as the inner exception. The caller gets an
				// ApplicationException that carries only the generic reason text.
				ex = Database.TransformException(ex);
				throw new ApplicationException(reason, ex);
			}
			finally
			{
				IsReadOnly = true;
			}
		}

		#endregion
	}
}
