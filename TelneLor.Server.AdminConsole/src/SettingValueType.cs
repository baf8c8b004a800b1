namespace TelneLor.Server.AdminConsole
{
	using System;
	using System.Resources;
	using System.Windows.Forms;
	using TelneLor.Server.BusinessObjects;
	using TelneLor.Server.Strings;

	/// <summary>
	/// Base class for the value types of advanced settings.
	/// </summary>
	public abstract class SettingValueType : ISettingValueType
	{
		private readonly Setting _setting;

		protected const int ControlRightMargin = 15;

		/// <summary>
		/// Setting texts are used as keys into this resource table. If no entry is found, the raw
		/// text is shown as is.
		/// </summary>
		private static readonly ResourceManager SettingResourceManager =
			new ResourceManager(typeof(Resources).FullName, typeof(Resources).Assembly);

		/// <summary>
		/// Returns a display value for this setting value type.  This display value 
		/// is used as the value component in the property "grid" shown in the Advanced Settings form.
		/// </summary>
		/// <returns> A non-null, possibly empty string containing the display value.</returns>
		public abstract string GetDisplayValue();

		/// <summary>
		/// Initializes the subclass to display a field used for input of the value.
		/// </summary>
		/// <param name="form">The dialog to add the control.</param>
		/// <param name="controlLocation">The location to set for the input control.</param>
		public abstract void InitializeControl(Form form, System.Drawing.Point controlLocation);

		/// <summary>
		/// Derived classes go here to perform verification before updating the value.
		/// The business object Setting is updated.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The arguments.</param>
		public abstract void DoButtonOkClick(object sender, System.EventArgs e);

		/// <summary>
		/// Subclasses go here to perform actions AFTER the setting business object was changed by the user.
		/// Typically the new(changed) setting value should be propagated somewhere.
		/// </summary>
		public abstract void AfterSettingChanged();

		/// <summary>
		/// Returns true if the value entered by the user is acceptable to save, false otherwise.
		/// </summary>
		/// <returns>True of false</returns>
		public abstract bool IsValid();

		protected Setting Setting
		{
			get { return _setting; }
		}

		protected SettingValueType(Setting setting)
		{
			_setting = setting;
		}

		protected string RelatedRoleTypeName
		{
			get
			{
				// Stays null when there is no setting or when none of the role flags is set. The
				// checks run in order, so the first matching flag decides the name.
				string valueTypeName = null;
				if (Setting != null)
				{
					if (Setting.IsMobileGatewaySetting)
					{
						valueTypeName = Properties.Resources.DWGUICODE_PZ0_1;
					}
					else if (Setting.IsCentralServerSetting)
					{
						valueTypeName = Properties.Resources.DWGUICODE_PZ0_2;
					}
					else if (Setting.IsOtiProxySetting)
					{
						valueTypeName = Properties.Resources.DWGUICODE_PZ0_3;
					}
				}
				return valueTypeName;
			}
		}

		/// <summary>
		/// Defaults to the setting's hint. GetValidationMessage resolves it through the resource
		/// table the same way as the other texts.
		/// </summary>
		protected virtual string ValidationMessage
		{
			get { return Setting.ValueDefaultHint; }
		}

		/// <summary>
		/// Builds the type name from the namespace of ISettingValueType plus the setting's
		/// ValueTypeClassname and creates it through a constructor taking the Setting. Any failure,
		/// including the not-found case below, is rethrown wrapped with the setting's name and
		/// class name, so callers only see ApplicationException.
		/// </summary>
		public static ISettingValueType GetSettingValueTypeFrom(Setting setting)
		{
			const string dotDelimiter = ".";
			try
			{
				// The class can exist in an assembly that implements this, so let the framework figure that out.
				// this "class type" is guaranteed to be in the same namespace as the interface.
				string className = typeof (ISettingValueType).Namespace + dotDelimiter + setting.ValueTypeClassname;
				var classType = Type.GetType(className);
				if (classType == null)
				{
					string formatError = string.Format(Properties.Resources.DWGUICODE_OK0_94, className);
					throw new ApplicationException(formatError);
				}

				var advSettingValueType = (ISettingValueType)Activator.CreateInstance(classType, new object[] { setting });
				return advSettingValueType;
			}
			catch (Exception exception)
			{
				string message = string.Format(Properties.Resources.DWGUICODE_OK0_95, setting.Name, setting.ValueTypeClassname);
				throw new ApplicationException(message, exception);
			}
		}

		/// <summary>
		/// Returns the description for the setting
		/// </summary>
		/// <returns>The description is returned, empty string returned if there is no description</returns>
		public string GetDisplayDescription()
		{
			string description = string.Empty;
			// Null or empty descriptions skip the lookup and return an empty string, so the caller
			// never gets null.
			if (!string.IsNullOrEmpty(_setting.Description))
			{
                description = SettingResourceManager.GetString(_setting.Description) ?? _setting.Description;
            }
			return description;
		}

		/// <summary>
		/// Returns the display name for the setting
		/// </summary>
		/// <returns>The display name is returned, empty string returned if there is no display name</returns>
		public string GetDisplayName()
		{
			string displayName = string.Empty;
			// Same rule as the description: the lookup only happens for a non-empty name and falls
			// back to the raw text.
			if (!string.IsNullOrEmpty(_setting.DisplayName))
			{
                displayName = SettingResourceManager.GetString(_setting.DisplayName) ?? _setting.DisplayName;
            }
			return displayName;
		}

		public string GetValueDefaultHint()
		{
			string hint = string.Empty;
			// Same rule again: a non-empty hint is looked up, with the raw text as fallback.
			if (!string.IsNullOrEmpty(_setting.ValueDefaultHint))
			{
                hint = SettingResourceManager.GetString(_setting.ValueDefaultHint) ?? _setting.ValueDefaultHint;
            }
			return hint;
		}

		public void ButtonOkClick(object sender, System.EventArgs e)
		{
			// This order is required. DoButtonOkClick writes the value first, and only then can
			// IsDirty show a change. Follow-up actions run only when the business object reports
			// it is dirty.
			DoButtonOkClick(sender, e);
			if (_setting.IsDirty)
			{
				AfterSettingChanged();
			}
		}

		public string GetValidationMessage()
		{
			string message = ValidationMessage;
			if (string.IsNullOrEmpty(message))
			{
				return string.Empty;
			}
			return SettingResourceManager.GetString(message) ?? message;
		}
	}
}
