using System;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// Represents a list of <see cref="UnattendedCertificate"/>s.
    /// </summary>
    [Serializable]
    public sealed class UnattendedCertificateList : ReadOnlyListBase<UnattendedCertificateList, UnattendedCertificate>
    {
		/// <summary>
		/// Gets the unattendedCertificates collection.
		/// </summary>
		/// <returns>A <see cref="UnattendedCertificateList"/> collection.</returns>
        public static UnattendedCertificateList GetUnattendedCertificates()
        {
            // The fetch runs DataPortal_Fetch below, which loads every stored certificate.
            UnattendedCertificateList toReturn = DataPortal.Fetch<UnattendedCertificateList>();
            return toReturn;
        }

        /// <summary>
        /// Needed by the Csla serializer to create a stub object.
        /// </summary>
        private UnattendedCertificateList()
        { }

		/// <summary>
		/// Loads a <see cref="UnattendedCertificateList"/>.
		/// </summary>
		private void DataPortal_Fetch()
		{
            _log.DebugFormat("Fetching list of all unattended certificates from the Central Server.");

			try
			{
				// The list must be writable while items are added. The finally block makes it
				// read-only again even if the DAL or an item constructor throws.
				IsReadOnly = false;
				IUnattendedCertificateDAL dal = ServiceProvider.GetOrRegisterObject<IUnattendedCertificateDAL, UnattendedCertificateDAL>();
				// Each row becomes an item through the reader constructor. One bad row, such as an
				// undefined type or non-certificate bytes, ends the whole fetch with an exception.
				dal.GetAll(reader => Add(new UnattendedCertificate(reader)));
			}
			finally
			{
				IsReadOnly = true;
			}
		}

        [NonSerialized] 
		private static readonly ISWLogger _log = new SWLogger();
    }
}
