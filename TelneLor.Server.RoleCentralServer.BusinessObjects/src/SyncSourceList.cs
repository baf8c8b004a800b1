using System;
using Csla;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
	/// <summary>
	/// Read-only list of sync sources.
	/// </summary>
	[Serializable]
	[LicenseCheck("DMRCC", false, false, false, false, false)]
	[LicenseCheck("DRSC", false, false, false, false, false)]
	public sealed class SyncSourceList : ReadOnlyListBase<SyncSourceList, SyncSource>
	{
		#region Factory methods

		/// <summary>
		/// Retrieves a read only list of sync sources from the central server
		/// </summary>
		public static SyncSourceList GetSyncSources()
		{
			SyncSourceList sources = DataPortal.Fetch<SyncSourceList>();
			return sources;
		}

		#endregion // Factory methods

		#region Constructors

		/// <summary>
		/// Factory methods can create objects
		/// </summary>
		private SyncSourceList()
		{
		}

		#endregion // Constructors

		#region DataPortal

		/// <summary>
		/// Called when getting a list of sync sources
		/// </summary>
		private void DataPortal_Fetch()
		{
			_log.DebugFormat("Fetching list of all sync sources from the Central Server.");
			try
			{
				// ReadOnlyListBase rejects Add while IsReadOnly is true, so it is lifted only for
				// the fill.
				IsReadOnly = false;
                var provider = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();
				// The callback runs once per row, adding one SyncSource for each.
				provider.GetAllSources(reader => Add(new SyncSource(reader)));
			}
			finally
			{
				// Restored in finally so the list is read-only again even when fetching throws
				// part way through.
				IsReadOnly = true;
			}
		}

		#endregion // DataPortal

        #region Private Fields
        [NonSerialized]
        private static readonly ISWLogger _log = new SWLogger();
        #endregion
	}
}
