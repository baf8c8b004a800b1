/*
 * Loads, parses and saves one named server setting as a CSLA business object; settings can only be
 * fetched and updated, never created or deleted. GetSetting builds a Criteria and goes through the
 * data portal into DataPortal_Fetch, which either reads the Settings table or, on a central server
 * with forwarding on, pulls an OTIProxy_ setting through FetchOtiSettingCommand. Save runs
 * DataPortal_Update, which writes locally or forwards. For a port-forwarding key, it reads the old
 * listening port before the UPDATE and rebuilds the port forwarding and related settings after it.
 * The static forwarding flag is fixed once, in the static constructor, and every successful update
 * raises the static OnServerSettingChanged event.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Text;
using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.PortForwarding;
using TelneLor.Server.Common.RoleConfiguration;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;

namespace TelneLor.Server.BusinessObjects
{
	/// <summary>
	/// Holds a Setting instance.
	/// </summary>
	[Serializable]
	public sealed class Setting : BusinessBase<Setting>, ISetting
	{
		/// <summary>
		/// Event data for OnServerSettingChanged; it carries only the Name of the setting that was
		/// saved, so handlers that need the new value must fetch it again.
		/// </summary>
		public class ServerSettingChangedEventArgs : EventArgs
		{
			public readonly string SettingName;

			public ServerSettingChangedEventArgs(string settingName)
			{
				this.SettingName = settingName;
			}
		}

        #region Business Methods

		/// <summary>
		/// Name prefixes are compared case-insensitively, so "otiproxy_X" counts as an OTI proxy
		/// setting just as "OTIProxy_X" does.
		/// </summary>
		private const string OtiProxySettingNamePrefix = "OTIProxy_";
		private const string CentralServerSettingNamePrefix = "CentralServer_";
        /// <summary>
        /// Saving a setting whose name is in one of these arrays triggers the matching forwarding
        /// rebuild in DataPortal_Update; other setting names leave the port forwarding untouched.
        /// </summary>
        private static readonly string[] MrcForwardingDependentKeys;
        private static readonly string[] UnattendedForwardingDependentKeys;

		[NonSerialized]
        private static readonly ISWLogger log;

		/// <summary>
		/// Initialised with an empty delegate so DataPortal_Update can invoke the event without a
		/// null check when no handler is attached.
		/// </summary>
		public static event EventHandler<ServerSettingChangedEventArgs> OnServerSettingChanged = delegate {};

		/// <summary>
		/// The numeric values match the integer stored in the Visibility column; InitializeFrom
		/// casts that integer straight to this enum without checking that it is defined.
		/// </summary>
		public enum VisibilityEnum
		{
			Hidden			= 0,
			CentralServer	= 1,
			MobileGateway	= 2,
			OTIProxy		= 3
		}
		
		/// <summary>
		/// Decided once per process in the static constructor and never changed afterwards; it is
		/// read by both DataPortal_Fetch and DataPortal_Update.
		/// </summary>
		private static readonly bool _forwardOti;
		public static bool ForwardOtiSettings
		{
			get
			{
				return _forwardOti;
			}
		}

		#region Property registrations
		
		/// <summary>
		/// Runs before the first use of the class, so the dependent-key arrays and the logger exist
		/// before any fetch or update needs them.
		/// </summary>
		static Setting()
		{
			MrcForwardingDependentKeys = new string[]{ CommonConstants.CentralServer_MrcForwardingType, CommonConstants.CentralServer_MrcListeningPort};
            UnattendedForwardingDependentKeys = new string[] { CommonConstants.CentralServer_UnattendedAgentForwardingType, CommonConstants.CentralServer_UnattendedAgentListeningPort };
            log = new SWLogger();
           // Defaults to no forwarding, so every failure path below leaves OTI settings read and
           // written locally.
           _forwardOti = false;
		    try
		    {
                // Forwarding is only considered when this server has the central role and lacks
                // the OTI role; a server that holds both roles keeps OTI settings in its own
                // database.
                if (RoleConfigurationReader.ServerInCentralRole && !RoleConfigurationReader.ServerInOtiRole)
                {
                    try
                    {
                        // This fetch runs while _forwardOti is still false, so it goes to the
                        // local database. A value that is missing or is not "true"/"false" throws,
                        // and the inner catch keeps forwarding off.
                        _forwardOti = GetSetting(CommonConstants.CentralServer_RemoteProxyConfigured).GetBooleanValue();
                        log.InfoFormat("CSLA forwarding for OTI objects ={0}", _forwardOti);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Error retrieving [CentralServer_RemoteProxyConfigured] setting, CSLA forwarding will be disabled. Error: {0}, StackTrace: {1}",
                            ex.Message, ex.StackTrace);
                    }
                }
		    }
		    catch (Exception)
		    {
		        // Reached when the role lookup itself throws; the flag stays false and the class
		        // is still usable.
		        log.Info("Setting static constructor could not retrieve role configuration from database, assuming execution is client-side and setting _forwardOti to false");
		    }
		}

		/// <summary>
		/// Identifies the <see cref="Name" /> property for reflection and/or data binding purposes.
		/// </summary>
		private static readonly PropertyInfo<string> NameProp = RegisterProperty<string>(c => c.Name);

		/// <summary>
		/// Gets the <see cref="Name" /> of the general setting.
		/// </summary>
		/// <value>The setting's name.</value>
		[DataObjectField(true, true)]
		public string Name
		{
			// Every getter and setter uses ThrowException, so a caller without read or write
			// permission gets an exception rather than a default value.
			get
			{
				return GetProperty<string>(NameProp, Csla.Security.NoAccessBehavior.ThrowException);
			}
		}
		
		/// <summary>
		/// Identifies the <see cref="Description" /> property for reflection and/or data binding purposes.
		/// </summary>
		private static readonly PropertyInfo<string> DescriptionProp = RegisterProperty<string>(c => c.Description);

		/// <summary>
		/// Gets the general setting's english description.
		/// </summary>
		/// <value>A System.String object with the description.</value>
		public string Description
		{
			get
			{
				return GetProperty<string>(DescriptionProp, Csla.Security.NoAccessBehavior.ThrowException);
			}
		}
		
		/// <summary>
		/// Identifies the <see cref="Visibility" /> property for reflection and/or data binding purposes.
		/// </summary>
		private static readonly PropertyInfo<VisibilityEnum> VisibilityProp = RegisterProperty<VisibilityEnum>(c => c.Visibility);

		/// <summary>
		/// Gets the general setting's visibility.
		/// </summary>
		/// <value>A <see cref="VisibilityEnum" /> instance.</value>
		public VisibilityEnum Visibility
		{
			get
			{
				return GetProperty<VisibilityEnum>(VisibilityProp, Csla.Security.NoAccessBehavior.ThrowException);
			}
		}
		
		/// <summary>
		/// Identifies the <see cref="Order" /> property for reflection and/or data binding purposes.
		/// </summary>
		private static readonly PropertyInfo<Int32> OrderProp = RegisterProperty<Int32>(c => c.Order);

		/// <summary>
		/// Gets the general setting's display order.
		/// </summary>
		/// <value>A System.Int32 value.</value>
		public Int32 Order
		{
			get
			{
				return GetProperty<Int32>(OrderProp, Csla.Security.NoAccessBehavior.ThrowException);
			}
		}
		
		/// <summary>
		/// Identifies the <see cref="DisplayName" /> property for reflection and/or data binding purposes.
		/// </summary>
		private static readonly PropertyInfo<string> DisplayNameProp = RegisterProperty<string>(c => c.DisplayName);

		/// <summary>
		/// Gets the display name of the general setting.
		/// </summary>
		/// <value>The setting's display name.</value>
		public string DisplayName
		{
			get
			{
				return GetProperty<string>(DisplayNameProp, Csla.Security.NoAccessBehavior.ThrowException);
			}
			// DisplayName can be changed only from inside this assembly; DataPortal_Update never
			// writes it, so a changed DisplayName is not persisted by Save.
			internal set
			{
				SetProperty<string>(DisplayNameProp, value, Csla.Security.NoAccessBehavior.ThrowException);
			}
		}
		
		/// <summary>
		/// Identifies the <see cref="Value" /> property for reflection and/or data binding purposes.
		/// </summary>
		private static readonly PropertyInfo<string> ValueProp = RegisterProperty<string>(c => c.Value);

		/// <summary>
		/// Gets the general setting's value.
		/// </summary>
		/// <value>A System.String object with the setting's value.</value>
		public string Value
		{
			get
			{
				return GetProperty<string>(ValueProp, Csla.Security.NoAccessBehavior.ThrowException);
			}
			// Value is the only publicly writable property and the only column DataPortal_Update
			// writes back; setting it marks the object dirty so that Save has something to store.
			set
			{
				SetProperty<string>(ValueProp, value, Csla.Security.NoAccessBehavior.ThrowException);
			}
		}
		
		/// <summary>
		/// Identifies the <see cref="ValueTypeClassname" /> property for reflection and/or data binding purposes.
		/// </summary>
		private static readonly PropertyInfo<string> ValueTypeClassnameProp = RegisterProperty<string>(c => c.ValueTypeClassname);

		/// <summary>
		/// Gets the general setting's value type classname.
		/// </summary>
		/// <value>A System.String object with the value type classname.</value>
		public string ValueTypeClassname
		{
			get
			{
				return GetProperty<string>(ValueTypeClassnameProp, Csla.Security.NoAccessBehavior.ThrowException);
			}
		}
		
		/// <summary>
		/// Identifies the <see cref="ValueDefaultHint" /> property for reflection and/or data binding purposes.
		/// </summary>
		private static readonly PropertyInfo<string> ValueDefaultHintProp = RegisterProperty<string>(c => c.ValueDefaultHint);

		/// <summary>
		/// Gets the general setting's value default string representation.
		/// </summary>
		/// <value>A System.String object with the value default string representation.</value>
		public string ValueDefaultHint
		{
			get
			{
				return GetProperty<string>(ValueDefaultHintProp, Csla.Security.NoAccessBehavior.ThrowException);
			}
		}
		
		#endregion
		
		/// <summary>
		/// Is this a central server setting.
		/// </summary>
		public bool IsCentralServerSetting
		{
			get
			{
				// Uses the same null check as IsOtiProxySettingInternal, so an unloaded object
				// with no Name is neither a central server nor an OTI setting.
				return Name != null && Name.StartsWith(CentralServerSettingNamePrefix, StringComparison.InvariantCultureIgnoreCase);
			}
		}
		
		/// <summary>
		/// Is this an OTI proxy setting.
		/// </summary>
		public bool IsOtiProxySetting
		{
			get
			{
				// Delegates to the helper that DataPortal_Fetch also uses, because at fetch time
				// only the criteria name exists and this object's Name is still empty.
				var settingName = Name;
				var result = IsOtiProxySettingInternal(settingName);
				return result;
			}
		}

		/// <summary>
		/// True for all settings which are not central server or OTI Proxy settings.
		/// </summary>
		public bool IsMobileGatewaySetting
		{
			get
			{
				// Defined as the remainder: any name without either prefix is a mobile gateway
				// setting, for example "Foo" or a null Name.
				return !IsCentralServerSetting && !IsOtiProxySetting;
			}
		}

		#region ISetting
			
		/// <summary>
		/// Try to retrieve a integer value assigned in the [Value] property
		/// </summary>
		/// <param name="value">The setting value.</param>
		/// <returns>True if the value parameter is a valid integer number; otherwise, False.</returns>
		public bool TryGetInt32Value(out int value)
		{
			// NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -42 "
			// yields -42 and true. "4.2", "1,000" or a null Value give false and 0.
			return int.TryParse(this.Value, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out value);
		}

		/// <summary>
		/// Try to retrieve a double value assigned in the [Value] property
		/// </summary>
		/// <param name="value">The setting value.</param>
		/// <returns>True if the value parameter is a valid double number; otherwise, False.</returns>
		public bool TryGetDoubleValue(out double value)
		{
			// NumberStyles.Float accepts a decimal point and an exponent but no thousands
			// separator, so "1.5e3" yields 1500, while "1,5" and "1,000.5" return false.
			return double.TryParse(this.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out value);
		}

		/// <summary>
		/// Try to retrieve a boolean value assigned in the [Value] property
		/// </summary>
		/// <param name="value">The setting value.</param>
		/// <returns>True if the value parameter is a valid boolean value; otherwise, False.</returns>
		public bool TryGetBooleanValue(out bool value)
		{
			// bool.TryParse ignores case and surrounding whitespace, so " TRUE " succeeds, while
			// "1", "yes" or null return false.
			return bool.TryParse(this.Value, out value);
		}

		/// <summary>
		/// Get a integer value assigned in the [Value] property
		/// </summary>
		/// <returns>The setting value.</returns>
		/// <exception cref="System.ApplicationException">Thrown when the Value is not a valid Int32 value.</exception>
		public int GetInt32Value()
		{
			// Uses the same invariant rules as TryGetInt32Value, but a bad value is logged with
			// its text and rethrown as ApplicationException, so callers see one exception type for
			// null, format and overflow failures.
			try
			{
				return int.Parse(this.Value, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat);
			}
			catch (Exception ex)
			{
				const string DebugMessage = "Unable to parse Int32 setting from '{0}'. Error: {1}, StackTrace: {2}";
				log.ErrorFormat(DebugMessage,
						Value, ex.Message, ex.StackTrace);

				// The original exception is not attached as InnerException; its message and stack
				// trace survive only in the log line above.
				throw new ApplicationException("Unable to parse Int32 setting value.");
			}
		}

		/// <summary>
		/// Get a double value assigned in the [Value] property
		/// </summary>
		/// <returns>The setting value.</returns>
		/// <exception cref="System.ApplicationException">Thrown when the Value is not a valid Double value.</exception>
		public double GetDoubleValue()
		{
			try
			{
				return double.Parse(this.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat);
			}
			catch (Exception ex)
			{
				const string DebugMessage = "Unable to parse Double setting from '{0}'. Error: {1}, StackTrace: {2}";
				log.ErrorFormat(DebugMessage, Value, ex.Message, ex.StackTrace);

				throw new ApplicationException("Unable to parse Double setting value.");
			}
		}

		/// <summary>
		/// Get a boolean value assigned in the [Value] property
		/// </summary>
		/// <returns>The setting value.</returns>
		/// <exception cref="System.ApplicationException">Thrown when the Value is not a valid Boolean value.</exception>
		public bool GetBooleanValue()
		{
			try
			{
				return bool.Parse(this.Value);
			}
			catch (Exception ex)
			{
				const string DebugMessage = "Unable to parse Boolean setting from '{0}'. Error: {1}, StackTrace: {2}";
				log.ErrorFormat(DebugMessage, Value, ex.Message, ex.StackTrace);

				throw new ApplicationException("Unable to parse Boolean setting value.");
			}
		}

		#endregion

		/// <summary>
		///Returns a string that represents the current setting.
		/// </summary>
		/// <returns>
		/// A string that represents the current setting.
		/// </returns>
		public override string ToString()
		{
			// Returns null for an object whose Name was never loaded.
			return this.Name;
		}

		#endregion

		#region Object authorization rules

		/// <summary>
		/// Adds the object authorization rules.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void AddObjectAuthorizationRules()
		{
			// Deleting and creating are forbidden for all users, so settings rows can only be
			// fetched and updated through this class.
			BusinessRules.AddRule(typeof(Setting), new NotAllowedAuthRule(AuthorizationActions.DeleteObject));

			BusinessRules.AddRule(typeof(Setting), new NotAllowedAuthRule(AuthorizationActions.CreateObject));
		}

		#endregion
		
		#region Factory Methods

		/// <summary>
		/// Gets a setting from the database by its name.
		/// </summary>
		/// <param name="name">Setting's name.</param>
		/// <returns>A Setting object filled with data.</returns>
		public static Setting GetSetting(string name)
		{
			// Criteria rejects a null or empty name before the data portal is reached, so
			// GetSetting("") throws ArgumentNullException rather than SettingNotFoundException.
			var criteria = new Criteria(name);
			return DataPortal.Fetch<Setting>(criteria);
		}

		/// <summary>
		/// The data portal creates instances through this private constructor and then fills them
		/// in DataPortal_Fetch.
		/// </summary>
		private Setting() 
		{}
		/// <summary>
		/// Initializes a new instance of the <see cref="Setting"/> class.
		/// </summary>
		/// <param name="dataReader">A DataReader object to use as a data source.</param>
        internal Setting(SafeDataReader dataReader)
		{
			// Lets list-level code build a Setting from a reader row it has already positioned,
			// reusing the same column mapping as a fetch.
			InitializeFrom(dataReader);
		}

		#endregion
		
		#region Data Access

		[Serializable]
		private class Criteria
		{
			private readonly string name;
			
			public string Name
			{
				get
				{
					return name;
				}
			}

			public Criteria(string name)
			{
				// Empty names are rejected along with null; both are reported as
				// ArgumentNullException.
				if (string.IsNullOrEmpty(name))
				{
					throw new ArgumentNullException("name");
				}

				this.name = name;
			}
		}

		/// <summary>
		/// Thrown by DataPortal_Fetch with the requested name as its message, and passed through
		/// unwrapped so callers can tell a missing row apart from a database error.
		/// </summary>
		[Serializable]
		public class SettingNotFoundException : Exception
		{
			public SettingNotFoundException()
			{ }

			public SettingNotFoundException(string message)
				: base(message)
			{ }

			protected SettingNotFoundException(System.Runtime.Serialization.SerializationInfo info,
												System.Runtime.Serialization.StreamingContext context)
				: base(info, context)
			{ }
		}

		private void InitializeFrom(SafeDataReader dataReader)
		{
			// Loading through BypassPropertyChecks skips authorization and rules, so rows are
			// materialised even for a user who could not read the properties.
			using (BypassPropertyChecks)
			{
				LoadProperty<string>(NameProp, dataReader.GetString("Name"));
				LoadProperty<string>(DisplayNameProp, dataReader.GetString("DisplayName"));
				LoadProperty<string>(ValueProp, dataReader.GetString("Value"));
				LoadProperty<string>(ValueTypeClassnameProp, dataReader.GetString("ValueTypeClass"));
				LoadProperty<string>(ValueDefaultHintProp, dataReader.GetString("ValueDefaultHint"));
				LoadProperty<string>(DescriptionProp, dataReader.GetString("Description"));
				// Visibility and Order are read as integers; a non-integer column type makes
				// GetInt32 throw, which DataPortal_Fetch turns into an ApplicationException.
				LoadProperty<VisibilityEnum>(VisibilityProp, (VisibilityEnum)dataReader.GetInt32("Visibility"));
				LoadProperty<Int32>(OrderProp, dataReader.GetInt32("Order"));

				log.DebugFormat("InitializeFrom() Name: [{0}] DisplayName: [{1}] Value: [{2}] ValueTypeClass: [{3}] ValueDefaultHint: [{4}]",
					Name, DisplayName, Value, ValueTypeClassname, ValueDefaultHint);
			}
		}

		/// <summary>
		/// Takes the name as a parameter so it works on a criteria name before this object's
		/// properties are loaded.
		/// </summary>
		private bool IsOtiProxySettingInternal(string settingName)
		{
			return settingName != null && settingName.StartsWith(OtiProxySettingNamePrefix, StringComparison.InvariantCultureIgnoreCase);
		}

		#region Internal Database and Remoting Operations

		private void DataPortal_Fetch(Criteria criteria)
		{
			try
            {
                // Both conditions must hold: for example "OTIProxy_TcpServerPort" on a forwarding
                // central server goes remote, but the same name with forwarding off, or any other
                // prefix, reads the local table.
                if (IsOtiProxySettingInternal(criteria.Name) && ForwardOtiSettings)
                {
                    log.InfoFormat("Forwarding DataPortal_Fetch operation for OTI setting [{0}] to remote OTI Server", criteria.Name);
                    // The remote copy's fields are loaded one by one into this instance, because
                    // the data portal returns this object rather than the fetched one.
                    Setting s = FetchOtiSettingCommand.FetchOtiSetting(criteria.Name);
                    LoadProperty<string>(NameProp, s.Name);
                    LoadProperty<string>(DisplayNameProp, s.DisplayName);
                    LoadProperty<string>(ValueProp, s.Value);
                    LoadProperty<string>(ValueTypeClassnameProp, s.ValueTypeClassname);
                    LoadProperty<string>(ValueDefaultHintProp, s.ValueDefaultHint);
                    LoadProperty<string>(DescriptionProp, s.Description);
                    LoadProperty<VisibilityEnum>(VisibilityProp, s.Visibility);
                    LoadProperty<Int32>(OrderProp, s.Order);
                    // Marks the loaded object as an existing, unchanged record, so a later Save
                    // runs DataPortal_Update rather than an insert.
                    MarkOld();
                }
                else
                {

				    log.DebugFormat("Fetching setting [{0}] from the database.", criteria.Name);
				    // The connection is scoped to this block, so it is closed whether the row is
				    // found, missing or the query throws.
				    using (var connection = Database.CreateConnection())
				    {
					    connection.Open();

					    const string sql = "SELECT * FROM Settings WHERE Name = @Name";
					    log.DebugFormat("SQL query: {0}", sql);

					    using (var command = Database.CreateCommand(sql, connection))
					    {
						    var param = Database.CreateParameter(
							    "Name",
							    System.Data.SqlDbType.NVarChar,
							    128
						    );
						    param.Value = criteria.Name;
						    command.Parameters.Add(param);

						    log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

						    // Only the first returned row is used; if several rows shared a name,
						    // the later ones would be ignored.
						    var reader = command.ExecuteReader();
						    var settingFound = false;
						    using (var safeReader = new SafeDataReader(reader))
						    {
							    if (safeReader.Read())
							    {
								    this.InitializeFrom(safeReader);
								    settingFound = true;
							    }
						    }

						    if (settingFound)
						    {
							    log.DebugFormat("Setting [{0}] fetched from the database.", criteria.Name);
						    }
						    else
						    {
							    log.ErrorFormat("Setting [{0}] not found.", criteria.Name);

							    // Thrown after the reader is disposed so the connection can still
							    // be cleaned up; the catch below rethrows it unchanged.
							    throw new SettingNotFoundException(criteria.Name);
						    }
					    }
				    }
                }
			}
			catch (SettingNotFoundException)
			{
				// Must come before the general catch; otherwise a missing setting would be wrapped
				// in ApplicationException like any other failure.
				throw;
			}
			catch (Exception ex)
			{
				// The log and event log receive the full details, including any inner exception.
				// The caller receives an ApplicationException whose inner exception is whatever
				// Database.TransformException returns.
				var newMessage = string.Format("Error reading setting [{0}] from database.", criteria.Name);
				string debugMessage = string.Format("{0} Error: {1}, \r\nStackTrace: {2}",
						newMessage, ex.Message, ex.StackTrace);
				if (ex.InnerException != null)
				{
					debugMessage += " Inner Exception: " + ex.InnerException;
				}

				log.Error(debugMessage);
				EventLogger.Instance.LogWarning(debugMessage, EventLogger.EventId.Setting);

				ex = Database.TransformException(ex);
				throw new ApplicationException(newMessage, ex);
			}
		}

		#region UPDATE
		protected override void DataPortal_Update()
		{
			log.DebugFormat("DataPortal_Update executed.");

            // Bypassing property checks lets the update read Name and Value without authorization
            // failures while the save runs.
            using (var dummy = BypassPropertyChecks)
            {
                try
                {
                    // Uses the same routing rule as DataPortal_Fetch, so an OTI setting read
                    // remotely is also written remotely.
                    if (IsOtiProxySetting && ForwardOtiSettings)
                    {
                        log.InfoFormat("Forwarding DataPortal_Update operation for OTI setting [{0}] to remote OTI Server", Name);
                        // The object is marked dirty before it is passed to
                        // UpdateOtiSettingCommand, and MarkOld afterwards returns it to the clean,
                        // existing state.
                        MarkDirty();
                        UpdateOtiSettingCommand.UpdateOtiSetting(this);
                        MarkOld();
                    }
                    else
                    {
                        log.InfoFormat("Saving modified setting [{0}] to the database with value [{1}]", Name, Value);

                        // The connection opened here is shared by the old-port reads, the UPDATE
                        // and the forwarding rebuild, which reopen it only if its state is not
                        // Open.
                        using (var connection = Database.CreateConnection())
                        {
                            connection.Open();
                            // Both old ports are read before the UPDATE runs. The forwarding
                            // helpers need the previous listening port to remove the old
                            // forwarding, and after the UPDATE that value would already be
                            // overwritten.
                            var oldMrcListeningPort = GetCurrentForwardingPort(connection, CommonConstants.CentralServer_MrcListeningPort, MrcForwardingDependentKeys);
                            var oldUnattendedListeningPort = GetCurrentForwardingPort(connection, CommonConstants.CentralServer_UnattendedAgentListeningPort, UnattendedForwardingDependentKeys);

                            // Only Value is written, matched by Name; all other columns keep their
                            // database values whatever this object holds.
                            const string sql = "UPDATE Settings SET Value = @Value WHERE Name = @Name";
                            log.DebugFormat("SQL query: {0}", sql);

                            using (var command = Database.CreateCommand(sql, connection))
                            {
                                var param = Database.CreateParameter(
                                    "Name",
                                    System.Data.SqlDbType.NVarChar,
                                    128
                                    );
                                param.Value = Name;
                                command.Parameters.Add(param);
                                param = Database.CreateParameter(
                                    "Value",
                                    System.Data.SqlDbType.NVarChar,
                                    4000
                                    );
                                param.Value = Value;
                                command.Parameters.Add(param);

                                log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                                var result = command.ExecuteNonQuery();
                                log.DebugFormat("SQL result: {0}", result);

                                // A zero row count means no row had this name; that is logged as a
                                // warning and not thrown, so Save still completes.
                                if (result != 0)
                                {
                                    var logMessage = string.Format("The setting [{0}] has been updated with new value [{1}] to the database.", Name, Value);
                                    log.Info(logMessage);
                                    EventLogger.Instance.LogInfo(logMessage, EventLogger.EventId.Setting);
                                    // The forwarding rebuild runs only after a successful write,
                                    // because it re-reads the new values from the table. Each
                                    // helper returns at once unless this setting's name is one of
                                    // its dependent keys.
                                    SetMrcForwardingIfNeeded(connection, oldMrcListeningPort, MrcForwardingDependentKeys);
                                    SetUnattendedForwardingIfNeeded(connection, oldUnattendedListeningPort, UnattendedForwardingDependentKeys);
                                }
                                else
                                {
                                    var logMessage = string.Format("Update setting [{0}] with new value [{1}] failed - setting not found.", Name, Value);
                                    log.Error(logMessage);
                                    EventLogger.Instance.LogWarning(logMessage, EventLogger.EventId.Setting);
                                }
                            }
                        }
                    }

                    // Raised after both the forwarded and the local path, including the local case
                    // where no row matched. It is skipped only when an exception occurs.
                    OnServerSettingChanged(this, new ServerSettingChangedEventArgs(Name));
                }
                catch (Exception ex)
                {
                    // Any failure, including one raised by an event handler above, is logged and
                    // rethrown as ApplicationException with the transformed original as its inner
                    // exception.
                    var newMessage = string.Format("Error saving setting [{0}] with value [{1}] to the database.", Name, Value);
                    string debugMessage = string.Format("{0} Error: {1}, \r\nStackTrace: {2}",
                            newMessage, ex.Message, ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        debugMessage += " Inner Exception: " + ex.InnerException;
                    }

                    log.Error(debugMessage);
                    EventLogger.Instance.LogWarning(debugMessage, EventLogger.EventId.Setting);

                    ex = Database.TransformException(ex);
                    throw new ApplicationException(newMessage, ex);
                }
            }
		}

		#endregion
        #endregion
        #region Forwarding mrc and unattended ports
        /// <summary>
        /// Vraca trenutni port na kom se vrsi forward porta.
        /// </summary>
        /// <param name="connection">Konekcija</param>
        /// <param name="listeningPortDBKey">Ime opcije u bazi.</param>
        /// <param name="dependentDBKeys">Opcije vezane za ime opcije u bazi.</param>
        /// <returns>Trenutni port</returns>
        private int GetCurrentForwardingPort (IDbConnection connection, string listeningPortDBKey, params string[] dependentDBKeys )
        {
           // Reads the port for listeningPortDBKey only when the setting being saved is one of
           // dependentDBKeys. For example, saving the MRC forwarding type while the stored MRC
           // listening port is "5000" returns 5000, and saving an unrelated setting returns -1
           // without a query.
           if (dependentDBKeys.Any(el => Name.Equals(el, StringComparison.InvariantCultureIgnoreCase))) // Options dependent on mrc fowarding.
            {
                try
                {
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    const string sql = "SELECT Value FROM Settings WHERE Name = @Name";
                    log.DebugFormat("SQL query: {0}", sql);

                    using (var command = Database.CreateCommand(sql, connection))
                    {
                        // The parameter is the listening-port key, not this setting's name, so the
                        // stored port is read even when the setting being saved is the forwarding
                        // type.
                        command.Parameters.Add(Database.CreateParameter<string>("Name", SqlDbType.NVarChar, 128, listeningPortDBKey));
                      
                        log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Convert.ToInt32 throws on a non-numeric value such as "abc"; the
                                // catch below logs it, and the method falls through to -1.
                                return Convert.ToInt32(reader.GetString(0));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Exception occured during reading mrc forwarding port setting. Error: {0}, StackTrace: {1}",
                                    ex.Message, ex.StackTrace);
                }
            }
            // -1 stands for no usable old port: the setting is not dependent, the row is missing,
            // or reading or parsing failed. The helpers pass it on as the string "-1" to
            // RemovePortForwarding.
            return -1;
        }
        /// <summary>
        /// Updates the central server TCP port and address settings and the port forwarding configuration according to the MRC forwarding type.
        /// </summary>
        /// <param name="oldListeningPort"> old MrcListeningPort setting</param>
        private void SetMrcForwardingIfNeeded(IDbConnection connection, int oldListeningPort, params string[] dependentDBKeys)
        {
            // Returns without doing anything unless the setting just saved is the MRC forwarding
            // type or the MRC listening port.
            if (dependentDBKeys.Any(el => Name.Equals(el, StringComparison.InvariantCultureIgnoreCase))) // Options dependent on mrc fowarding.
            {
                try
                {
                    // Collects name-to-value pairs for the three keys. A duplicate name makes Add
                    // throw, and a missing key makes the lookups below throw; both end in the
                    // catch at the bottom.
                    var temp = new Dictionary<string, string>();
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    const string sql = "SELECT Name, Value FROM Settings WHERE Name in (@ListeningPort, @ForwardingType, @OtiHostName)";
                    log.DebugFormat("SQL query: {0}", sql);

                    using (var command = Database.CreateCommand(sql, connection))
                    {
                        command.Parameters.Add(Database.CreateParameter<string>("ForwardingType", SqlDbType.NVarChar, 128, CommonConstants.CentralServer_MrcForwardingType));
                        command.Parameters.Add(Database.CreateParameter<string>("ListeningPort", SqlDbType.NVarChar, 128, CommonConstants.CentralServer_MrcListeningPort));
                        command.Parameters.Add(Database.CreateParameter<string>("OtiHostName", SqlDbType.NVarChar, 128, CommonConstants.CentralServer_OTIProxyCSLAHost));

                        log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                temp.Add(reader.GetString(0), reader.GetString(1));
                            }
                        }
                    }
                    // The stored forwarding type is an integer string, for example "0", cast to
                    // MrcForwardingType. A value that is not one of the three cases handled below
                    // reaches the default branch and throws NotSupportedException.
                    var _type = (MrcForwardingType) Convert.ToInt32(temp[CommonConstants.CentralServer_MrcForwardingType]);
                    var _port = temp[CommonConstants.CentralServer_MrcListeningPort];
                    var _hostname = temp[CommonConstants.CentralServer_OTIProxyCSLAHost];

                    var config = new PortForwardConfiguration();
                    switch (_type)
                    {
                        case MrcForwardingType.CentralServer:
                            {
                                // Each GetSetting call below is a separate fetch. Each Save runs
                                // DataPortal_Update for that setting, which raises its own change
                                // event and may itself trigger a forwarding rebuild if that
                                // setting is a dependent key.
                                var _otiPort = GetSetting(CommonConstants.OTIProxy_TcpServerPort);
                                var _remoteProxy = GetSetting(CommonConstants.CentralServer_RemoteProxyConfigured);
                                bool remoteProx;
                                // A missing or unparsable remote-proxy value counts as false
                                // instead of failing the rebuild.
                                if (!bool.TryParse(_remoteProxy.Value, out remoteProx)) remoteProx = false;
                                var _tcpPort = GetSetting(CommonConstants.CentralServer_TcpServerPort);
                                // In this mode the central server's TCP port and address are set
                                // to the MRC listening port and the configured OTI host name.
                                _tcpPort.Value = _port;
                                _tcpPort.Save();
                                var _tcpAddress = GetSetting(CommonConstants.CentralServer_TcpServerIpAddress);
                                _tcpAddress.Value = _hostname;
                                _tcpAddress.Save();

                                // The old forwarding is removed before a new one is added, so
                                // changing the listening port from 5000 to 6000 removes the 5000
                                // rule first.
                                config.RemovePortForwarding(oldListeningPort.ToString());
                                // Ports are compared as strings. With listening port "5000" and
                                // OTI port "5001", a 5000 to host:5001 rule is added. When both
                                // are "5000" and the remote proxy is off, no rule is added,
                                // because the OTI server already listens on that port.
                                if (_port != _otiPort.Value || remoteProx)
                                {
                                    config.AddPortForwarding(new PortForward()
                                    {
                                        ListenPort = _port,
                                        ConnectAddress = _hostname,
                                        ConnectPort = _otiPort.Value
                                    });
                                }
                            }
                            break;
                        case MrcForwardingType.OTIProxy:
                            {
                                var _otiPort = GetSetting(CommonConstants.OTIProxy_TcpServerPort);
                                var _tcpPort = GetSetting(CommonConstants.CentralServer_TcpServerPort);
                                // In OTI proxy mode no forwarding is added; instead, clients are
                                // pointed straight at the OTI port on the OTI host.
                                _tcpPort.Value = _otiPort.Value;
                                _tcpPort.Save();
                                var _tcpAddress = GetSetting(CommonConstants.CentralServer_TcpServerIpAddress);
                                _tcpAddress.Value = _hostname;
                                _tcpAddress.Save();

                                config.RemovePortForwarding(oldListeningPort.ToString());

                            }
                            break;
                        // In router mode the local forwarding rule is only removed, and the TCP
                        // settings are left unchanged.
                        case MrcForwardingType.Router:
                            {
                                config.RemovePortForwarding(oldListeningPort.ToString());
                            }
                            break;
                        // This exception is also caught below, so an unknown type is only logged
                        // and never reaches Save's caller.
                        default: throw new NotSupportedException("Unsupported 'MrcForwardingType' enum item.");
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, so the setting's own UPDATE stays
                    // committed even if the forwarding rebuild fails partway.
                    log.ErrorFormat("Exception occured during setting mrc forwarding settings. Error: {0}, StackTrace: {1}",
                                    ex.Message, ex.StackTrace);
                }
            }
        }

        private void SetUnattendedForwardingIfNeeded(IDbConnection connection, int oldListeningPort, params string[] dependentDBKeys)
        {
            // Same structure as the MRC rebuild, but triggered by the unattended-agent forwarding
            // type or listening port, and reading those keys instead.
            if (dependentDBKeys.Any(el => Name.Equals(el, StringComparison.InvariantCultureIgnoreCase))) // Options dependent on unattended fowarding.
            {
                try
                {
                    var temp = new Dictionary<string, string>();
                    if (connection.State != ConnectionState.Open)
                    {
                        connection.Open();
                    }
                    const string sql = "SELECT Name, Value FROM Settings WHERE Name in (@ListeningPort, @ForwardingType, @OtiHostName)";
                    log.DebugFormat("SQL query: {0}", sql);

                    using (var command = Database.CreateCommand(sql, connection))
                    {
                        command.Parameters.Add(Database.CreateParameter<string>("ForwardingType", SqlDbType.NVarChar, 128, CommonConstants.CentralServer_UnattendedAgentForwardingType));
                        command.Parameters.Add(Database.CreateParameter<string>("ListeningPort", SqlDbType.NVarChar, 128, CommonConstants.CentralServer_UnattendedAgentListeningPort));
                        command.Parameters.Add(Database.CreateParameter<string>("OtiHostName", SqlDbType.NVarChar, 128, CommonConstants.CentralServer_OTIProxyCSLAHost));

                        log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                temp.Add(reader.GetString(0), reader.GetString(1));
                            }
                        }
                    }
                    // The unattended forwarding type is read with the same MrcForwardingType
                    // values, so the three cases below mirror the MRC rebuild.
                    var _type = (MrcForwardingType)Convert.ToInt32(temp[CommonConstants.CentralServer_UnattendedAgentForwardingType]);
                    var _port = temp[CommonConstants.CentralServer_UnattendedAgentListeningPort];
                    var _hostname = temp[CommonConstants.CentralServer_OTIProxyCSLAHost];

                    var config = new PortForwardConfiguration();
                    switch (_type)
                    {
                        case MrcForwardingType.CentralServer:
                            {
                                var _otiBaseUrl = GetSetting(CommonConstants.OtiProxy_WebConnectivityBaseUrl);
                                string _otiPort = new Uri(_otiBaseUrl.Value).Port.ToString(); // get port from bae url
                                var _remoteProxy = GetSetting(CommonConstants.CentralServer_RemoteProxyConfigured);
                                bool remoteProx;
                                if (!bool.TryParse(_remoteProxy.Value, out remoteProx)) remoteProx = false;
                                var _tcpAddress = GetSetting(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress);
                                // In this mode the unattended listening address is set to this
                                // machine's name instead of the OTI host name.
                                _tcpAddress.Value = Environment.MachineName;
                                _tcpAddress.Save();

                                config.RemovePortForwarding(oldListeningPort.ToString());
                   
                                // As in the MRC case, a rule from the listening port to
                                // host:base-URL port is added only when the two ports differ or a
                                // remote proxy is configured.
                                if (_port != _otiPort || remoteProx)
                                {
                                    config.AddPortForwarding(new PortForward()
                                    {
                                        ListenPort = _port,
                                        ConnectAddress = _hostname,
                                        ConnectPort = _otiPort
                                    });
                                }
                            }
                            break;
                        case MrcForwardingType.OTIProxy:
                            {
                                // In OTI proxy mode only the listening address is updated and the
                                // old rule removed; the listening port setting is left as it is.
                                var _tcpAddress = GetSetting(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress);
                                _tcpAddress.Value = Environment.MachineName;
                                _tcpAddress.Save();

                                config.RemovePortForwarding(oldListeningPort.ToString());

                            }
                            break;
                        // In router mode only the old local forwarding rule is removed.
                        case MrcForwardingType.Router:
                            {
                                config.RemovePortForwarding(oldListeningPort.ToString());
                            }
                            break;
                        default: throw new NotSupportedException("Unsupported 'MrcForwardingType' enum item.");
                    }

                }
                catch (Exception ex)
                {
                    // As with MRC, errors are logged without being rethrown, so the saved value
                    // stays in place.
                    log.ErrorFormat("Exception occured during setting unattended forwarding settings. Error: {0}, StackTrace: {1}",
                                ex.Message, ex.StackTrace);
                }
            }
        }
        #endregion
        /// <summary>
        /// Exposes CSLA's typed Clone through the ISetting interface; the copy comes from GetClone
        /// below.
        /// </summary>
        ISetting ISetting.Clone()
		{
			return Clone();
		}

		protected override object GetClone()
		{
			Setting clone = (Setting)base.GetClone();
			// The clone is marked as existing and clean, so saving it after a Value change runs
			// DataPortal_Update instead of an insert, which the authorization rules forbid.
			clone.MarkOld();

			return clone;
		}

		/// <summary>
		/// Routes the interface call to CSLA's Save, which runs DataPortal_Update only when the
		/// object is dirty. The returned saved instance is discarded.
		/// </summary>
		void ISetting.Save()
		{
			Save();
		}
		#endregion

    }
}
