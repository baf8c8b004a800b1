using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Csla;
using Csla.Core;
using Csla.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
	/// <summary>
	/// Generic <see cref="UnattendedCertificate"/> that represents unattended certificate
	/// </summary>
	[Serializable]
    public class UnattendedCertificate : BusinessBase<UnattendedCertificate>
    {
		#region Criteria Class
        /// <summary>
        /// The criteria subclass is used as a parameter to DataPortal.Fetch
        /// when loading a read-write object.
        /// </summary>
        [Serializable]
        public class Criteria
        {
            /// <summary>
            /// The constructors set exactly one of ID or Type and leave the other null.
            /// DataPortal_Fetch relies on this to pick the lookup.
            /// </summary>
            public Guid? ID { get; private set; }
            public CertificateTypes? Type { get; private set; }

            public Criteria(Guid id)
            {
                ID = id;
                Type = null;
            }

            public Criteria(CertificateTypes type)
            {
                ID = null;
                Type = type;
            }
		}
		#endregion

		#region Properties

		/// <summary>
		/// Maintains metadata about child <see cref="ID"/> property.
		/// </summary>
		private static readonly PropertyInfo<Guid> IDProp =
			RegisterProperty<Guid>(c => c.ID);

		/// <summary>
		/// Gets or sets the object id.
		/// </summary>
		/// <value>
		/// A <see cref="System.Guid"/> value representing object <see cref="ID"/>
		/// </value>
        public Guid ID
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetProperty(IDProp); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetProperty(IDProp, value); }
		}

		/// <summary>
		/// Maintains metadata about child <see cref="CertificateType"/> property.
		/// </summary>
		private static readonly PropertyInfo<CertificateTypes> CertificateTypeProp =
			RegisterProperty<CertificateTypes>(c => c.CertificateType);

		/// <summary>
		/// Gets the type of certificate.
		/// </summary>
		/// <value>
		/// A <see cref="CertificateTypes"/> value representing certificate type
		/// </value>
		public CertificateTypes CertificateType
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetProperty(CertificateTypeProp); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetProperty(CertificateTypeProp, value); }
		}

		/// <summary>
		/// Maintains metadata about child <see cref="CertificateBytes"/> property.
		/// </summary>
		private static readonly PropertyInfo<byte[]> CertificateBytesProp =
			RegisterProperty<byte[]>(c => c.CertificateBytes);

		/// <summary>
		/// Gets or sets the certificate in bytes.
		/// </summary>
		/// <value>
		/// A <see cref="byte"/> array representing <see cref="CertificateBytes"/>
		/// </value>
		public byte[] CertificateBytes
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetProperty(CertificateBytesProp); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetProperty(CertificateBytesProp, value); }
		}

		#endregion

		#region Extra Properties

		/// <summary>
		/// Gets a value indicating whether the business object has been populated
		/// by database data.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is initialized from reader.
		/// </value>
		private bool IsInitializedFromReader { get; set; }

		#endregion

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			string toReturn;
			using (BypassPropertyChecks)
			{
				toReturn = ID + CertificateType.ToString() + CertificateBytes;
			}
			return toReturn;
		}

		/// <summary>
		/// The table name in central server DB.
		/// </summary>
		[NonSerialized]
		private const string TableName = "CentralServer_UnattendedCertificates";

		[NonSerialized]
		private static readonly ISWLogger _log = new SWLogger();

		/// <summary>
		/// Needed by Microsoft serializer to create stub objects.
		/// </summary>
		private UnattendedCertificate()
		{ }

		/// <summary>
		/// Used by the list fetch. It calls InitializeFrom without includePK, so each list item
		/// keeps only the raw certificate data.
		/// </summary>
		internal UnattendedCertificate(SafeDataReader dataReader)
		{
			InitializeFrom(dataReader);
		}

        /// <summary>
        /// Gets the unattended-certificate by id.
        /// </summary>
        /// <param name="id">The unattended-certificate id.</param>
		/// <param name="includePK">if set to <c>true</c> DAL will fetch the Primary Key record</param>
        /// <returns>
        /// A <see cref="UnattendedCertificate" /> object that represents unattended certificate.
        /// </returns>
        public static UnattendedCertificate GeUnattendedCertificatetByID(Guid id, bool includePK = false)
        {
			// With includePK the object is filled directly in this process, not through the data
			// portal, and the full stored bytes are kept.
			if (includePK)
			{
				_log.DebugFormat("Fetching UnattendedCertificate locally with ID [{0}]", id);
				IUnattendedCertificateDAL dal = ServiceProvider.GetOrRegisterObject<IUnattendedCertificateDAL, UnattendedCertificateDAL>();

				UnattendedCertificate cert = new UnattendedCertificate();
				// If the DAL finds no row, the callback never runs. IsInitializedFromReader then
				// stays false and the method returns null.
				dal.GetById(id, reader => cert.InitializeFrom(reader, true));

				if (cert.IsInitializedFromReader)
				{
					return cert;
				}
			}
			else
			{
				// DataPortal.Fetch returns an object even when no row matched, so the flag check
				// below decides between returning the object and returning null.
				UnattendedCertificate cert = DataPortal.Fetch<UnattendedCertificate>(new Criteria(id));
				if (cert.IsInitializedFromReader)
				{
					return cert;
				}
			}
            _log.WarnFormat("UnattendedCertificate with ID [{0}] not found.", id);
            return null;
        }

        /// <summary>
        /// Gets the unattended-certificate by type.
        /// </summary>
        /// <param name="type">The unattended-certificate type.</param>
		/// <param name="includePK">if set to <c>true</c> DAL will fetch the Primary Key record</param>
		/// <returns>
		/// A <see cref="UnattendedCertificate" /> object that represents unattended certificate.
		/// </returns>
        public static UnattendedCertificate GetUnattendedCertificateByType(CertificateTypes type, bool includePK = false)
        {
			if (includePK)
			{
				_log.DebugFormat("Fetching UnattendedCertificate locally with Type [{0}]", Enum.GetName(typeof (CertificateTypes), type));
				IUnattendedCertificateDAL dal = ServiceProvider.GetOrRegisterObject<IUnattendedCertificateDAL, UnattendedCertificateDAL>();

				UnattendedCertificate cert = new UnattendedCertificate();
				// The enum is passed as its int value, which is the same number InitializeFrom
				// reads back and checks.
				dal.GetByType((int)type, reader => cert.InitializeFrom(reader, true));

				if (cert.IsInitializedFromReader)
				{
					return cert;
				}
			}
			else
			{
				// The data portal returns an empty object when no row has this type, so only
				// IsInitializedFromReader shows whether a record was loaded.
				UnattendedCertificate cert = DataPortal.Fetch<UnattendedCertificate>(new Criteria(type));
				if (cert.IsInitializedFromReader)
				{
					return cert;
				}
			}
            _log.WarnFormat("UnattendedCertificate with Type [{0}] not found.", type);
			return null;
        }

		/// <summary>
		/// Creates the new UnattendedCertificate object.
		/// </summary>
		/// <param name="type">The certificate type.</param>
		/// <param name="certificateBytes">The certificate bytes.</param>
		/// <returns>A reference to the <see cref="UnattendedCertificate"/> that represents a new unattended-certificate.</returns>
        public static UnattendedCertificate NewUnattendedCertificate(CertificateTypes type, byte[] certificateBytes = null)
        {
            _log.DebugFormat("Central Server: NewUnattendedCertificate () type: [{0}] certificateBytes: [{1}]", type, certificateBytes);
			// DataPortal_Create runs locally and assigns a fresh Guid as the ID.
			UnattendedCertificate toReturn = DataPortal.Create<UnattendedCertificate>();
            // Marks the object as new so that a later Save runs DataPortal_Insert rather than
            // DataPortal_Update.
            toReturn.MarkNew();
			// Values are assigned with checks bypassed, so no authorization or validation rules
			// run here.
			using (toReturn.BypassPropertyChecks)
			{
				toReturn.CertificateType = type;
				toReturn.CertificateBytes = certificateBytes;
			}
            return toReturn;
        }

        private void InitializeFrom(SafeDataReader safeReader)
        {
            InitializeFrom(safeReader, false);
        }

        /// <summary>
        /// Initializes the object data from a SafeDataReader
        /// that contains a record from the database.
        /// </summary>
        /// <param name="safeReader">A SafeDataReader object.</param>
		/// <param name="includePK">if set to <c>true</c> PK will be also initialized</param>		
        private void InitializeFrom(SafeDataReader safeReader, bool includePK)
        {
            // A loaded record already exists in the database and matches it. Marking it old and
            // clean makes Save call Update, and only after a change.
            MarkOld();
			MarkClean();
            // use BypassPropertyChecks to avoid access control and
            // validation rule checks at this low level
			using (BypassPropertyChecks)
			{
				// copy the safeReader into the business object properties
				ID = safeReader.GetGuid("ID");
				int certificateType = safeReader.GetInt32("CertificateType");
				// Rejects any stored integer outside CertificateTypes. This stops an undefined
				// value from being cast silently into the enum.
				if (!Enum.IsDefined(typeof (CertificateTypes), certificateType))
				{
					throw new InvalidEnumArgumentException(string.Format("Invalid CertificateType value: {0}", certificateType));
				}
				CertificateType = (CertificateTypes) certificateType;

				int cbIndex = safeReader.GetOrdinal("CertificateBytes");
				// With a null buffer, GetBytes returns the length of the column. That length sizes
				// the array for the real read below.
				int cbBytes = (int) safeReader.GetBytes(cbIndex, 0, null, 0, 0);
				byte[] encryptedBytes = new byte[cbBytes];
				safeReader.GetBytes(cbIndex, 0, encryptedBytes, 0, cbBytes);

				// Stored bytes are decrypted only when the global switch is on. The switch must
				// match how the rows were written, otherwise decryption fails or ciphertext is
				// treated as a certificate.
				CertificateBytes = ProtectedByDPAPI ? Decrypt(encryptedBytes) : encryptedBytes;
				// Without includePK, the stored blob is parsed as a certificate and reduced to its
				// raw certificate data. This raises if the bytes are not a certificate. With
				// includePK, the full stored bytes are kept unchanged.
				if(!includePK)
				{
					CertificateBytes = new X509Certificate2(CertificateBytes).GetRawCertData();
				}
				// Set only after every field has been read. An exception above leaves it false.
				IsInitializedFromReader = true;

				_log.DebugFormat("Central Server: InitializeFrom() UnattendedCertificate ID: [{0}] CertificateType: [{1}] CertificateBytes: [{2}]", ID, CertificateType, CertificateBytes);
			}
		}

        /// <summary>
        /// Loads default values for the <see cref="UnattendedCertificate"/> object properties.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Each new certificate gets a fresh Guid before the caller sets type and bytes.
            LoadProperty<Guid>(IDProp, Guid.NewGuid());
        }

        /// <summary>
		/// Loads a <see cref="UnattendedCertificate"/> object from the database based on the given criteria.
        /// </summary>
        /// <param name="criteria">The fetch criteria.</param>
        private void DataPortal_Fetch(Criteria criteria)
        {
            _log.DebugFormat("Fetching UnattendedCertificate with ID [{0}]", criteria.ID);

            IUnattendedCertificateDAL dal = ServiceProvider.GetOrRegisterObject<IUnattendedCertificateDAL, UnattendedCertificateDAL>();
            // ID takes precedence. Type is used only when no ID is given, and a criteria with
            // neither is rejected.
            if (criteria.ID != null)
            {
                dal.GetById(criteria.ID.Value, InitializeFrom);
            }
            else if(criteria.Type != null)
            {
                dal.GetByType((int)criteria.Type.Value, InitializeFrom);
            }
            else
            {
                throw new ArgumentNullException("Provided criteria was not in correct format. Use either ID or Type.", "criteria");
            }
        }

        /// <summary>
        /// Inserts the new <see cref="UnattendedCertificate"/> object into the database.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            _log.DebugFormat("Inserting UnattendedCertificate with ID [{0}]", ID);

            IUnattendedCertificateDAL dal = ServiceProvider.GetOrRegisterObject<IUnattendedCertificateDAL, UnattendedCertificateDAL>();
			// The bytes are encrypted at write time when the global switch is on, so the database
			// never holds plaintext in that mode. A null CertificateBytes is passed through as
			// null.
			bool cloningResult = dal.Create(ID, (int)CertificateType,
				   ProtectedByDPAPI ? Encrypt(CertificateBytes) : CertificateBytes);

			// A false result from the DAL is logged, and the insert then fails with an exception.
			LogDalResult("Inserting new", ID, cloningResult);
			if (!cloningResult)
			{
				throw new InvalidOperationException(string.Format("Inserting UnattendedCertificate with ID [{0}] to database failed.", ID));
			}
        }

        /// <summary>
        /// Updates in the database all changes made to the <see cref="UnattendedCertificate"/> object.
        /// </summary>
        protected override void DataPortal_Update()
        {
            _log.DebugFormat("Updating UnattendedCertificate with ID [{0}]", ID);

			IUnattendedCertificateDAL dal = ServiceProvider.GetOrRegisterObject<IUnattendedCertificateDAL, UnattendedCertificateDAL>();
			// This uses the same encryption rule as insert, so a later fetch can decrypt the row
			// with the same switch setting.
			bool updatingResult = dal.Update(ID, (int)CertificateType,
				   ProtectedByDPAPI ? Encrypt(CertificateBytes) : CertificateBytes);

			LogDalResult("Updating", ID, updatingResult);
        }

        private void DataPortal_Delete(Criteria criteria)
        {
            _log.DebugFormat("Deleting UnattendedCertificate with ID [{0}]", criteria.ID);

            IUnattendedCertificateDAL dal = ServiceProvider.GetOrRegisterObject<IUnattendedCertificateDAL, UnattendedCertificateDAL>();
			// A type-based Criteria is rejected here. Delete works only by ID.
			if (criteria.ID == null)
			{
                throw new ArgumentNullException("Provided criteria was not in correct format. Only ID criteria is supported for Delete", "criteria");
			}
			// A false result from the DAL is logged, and no exception is thrown to the caller.
			bool deletingResult = dal.Delete(criteria.ID.Value);
			LogDalResult("Deleting", criteria.ID.Value, deletingResult);
        }

        #region Delete object methods

        /// <summary>
        /// Deletes the unattended-certificate with the specified ID.
        /// </summary>
        /// <param name="id">A <see cref="Guid"/> that has the same value as the unattended-certificate that needs to be deleted.</param>
        public static void DeleteUnattendedCertificateById(Guid id)
        {
            _log.DebugFormat("Deleting UnattendedCertificate with ID [{0}]", id);

            // The call goes through the data portal and ends in DataPortal_Delete with an ID
            // criteria.
            DataPortal.Delete<UnattendedCertificate>(new Criteria(id));
        }

        #endregion

		#region Helper Methods

        private void LogDalResult(string operationName, Guid id, bool operationSucceeded)
		{
			// Success is written only to the debug log.
			if (operationSucceeded)
			{
				string tempMessage = string.Format("{0} UnattendedCertificate with ID [{1}] to database has been successfull.",
				                                   operationName, id);
				_log.Debug(tempMessage);
			}
			else
			{
				string tempMessage = string.Format("Error {0} UnattendedCertificate [{1}] to database.", operationName,
				                                   id);
				_log.WarnFormat(tempMessage);
				// Failures are also written to the event log under the database error id, so they
				// can be seen outside the debug log.
				EventLogger.Instance.LogWarning(tempMessage, EventLogger.EventId.SW_ERROR_DATABASE);
			}
		}				

		#endregion
		#region DPAPI

        /// <summary>
        /// The field represents additional entropy
		/// </summary>
		[NonSerialized]
        private static readonly byte[] Entropy = new byte[] { 0x50, 0x4C, 0x41, 0x43, 0x45, 0x48, 0x4F, 0x4C, 0x44, 0x45, 0x52 };
		/// <summary>
		/// This member is used as a "global switch" for DPAPI encryption/decryption 
		/// </summary>
		[NonSerialized] 
		public static bool ProtectedByDPAPI=true;
		/// <summary>
		/// Encrypts the specified plain bytes using the DPAPI.
		/// </summary>
		/// <param name="plainBytes">The plain bytes.</param>
		/// <returns>encrypted bytes</returns>
		public byte[] Encrypt(byte[] plainBytes)
		{
			if (plainBytes == null)
				return null;
			
			// CurrentUser scope ties the ciphertext to the account that runs this code. Another
			// account cannot unprotect it, and the same Entropy bytes must be given again to
			// Unprotect.
			return ProtectedData.Protect(plainBytes, Entropy, DataProtectionScope.CurrentUser);
		}

		/// <summary>
		/// Decrypts the specified encryptedValue using the DPAPI.
		/// </summary>
		/// <param name="encryptedBytes">The encrypted bytes.</param>
		/// <returns>decrypted bytes</returns>
		public byte[] Decrypt(byte[] encryptedBytes)
		{
			// A null input gives a null result and does not throw.
			if (encryptedBytes == null)
				return null;

			// This throws a CryptographicException if the data was protected under another user or
			// with different entropy.
			return ProtectedData.Unprotect(encryptedBytes, Entropy, DataProtectionScope.CurrentUser);
		}
		/// <summary>
        /// An enumerator for unattended certificate types.
        /// </summary>
        [Serializable]
        public enum CertificateTypes
        {
			/// <summary>
			/// Represents a root certificate type.
			/// </summary>
			[XmlEnum("0")]
            Root = 0,

			/// <summary>
			/// Represents a master certificate type.
			/// </summary>
			[XmlEnum("1")]
            Master = 1,

			/// <summary>
			/// Represents an installer certificate type.
			/// </summary>
			[XmlEnum("2")]
            Install = 2,

			/// <summary>
			/// Represents a unique certificate type.
			/// </summary>
			[XmlEnum("3")]
            Unique = 3,
        }
		#endregion
	}
}
