namespace TelneLor.Server.AdminConsole
{
	using System;
    using System.Windows.Forms;
    using Infragistics.Win.UltraWinEditors;
	using TelneLor.Server.BusinessObjects;

    /// <summary>
    /// A setting value that is an integer.
    /// </summary>
    public abstract class SettingValueTypeIntegerBase : SettingValueType
	{
		/// <summary>
		/// Created only in InitializeControl. IsValid, DoButtonOkClick and focus handling all
		/// depend on that having run first.
		/// </summary>
		private UltraNumericEditor _numericEditor;

    	/// <summary>
    	/// Derived constructors narrow these limits. They run before InitializeControl, so the
    	/// limits are already set when the editor is configured.
    	/// </summary>
    	protected int MinValue = int.MinValue;
    	protected int MaxValue = int.MaxValue;


    	protected SettingValueTypeIntegerBase(Setting setting)
			: base(setting)
		{
		}

        public override void InitializeControl(Form form, System.Drawing.Point controlLocation)
        {
			_numericEditor = new UltraNumericEditor();

			((System.ComponentModel.ISupportInitialize)(_numericEditor)).BeginInit();
			form.SuspendLayout();

			// 
			// numericEditor
			// 
			_numericEditor.Location = controlLocation;
			_numericEditor.Size = new System.Drawing.Size(100, 21);
			_numericEditor.Margin = new System.Windows.Forms.Padding(3, 3, ControlRightMargin, 3);
			_numericEditor.TabIndex = 1;
			_numericEditor.Name = "numberEditor";
        	// An optional minus sign and up to nine digits. Subclasses may replace this mask in
        	// InitializeNumericEditor, which runs after it.
        	_numericEditor.MaskInput = "-nnnnnnnnn";

			// The stored string value is loaded into the editor. DoButtonOkClick writes it back as
			// a string through ToString.
			_numericEditor.Value = Setting.Value;
			_numericEditor.ValidationError += ultraNumericEditor1_ValidationError;

			// This hook runs after the defaults are set, so a subclass can override the mask or
			// the limits.
			InitializeNumericEditor(_numericEditor);

			form.Controls.Add(_numericEditor);

			((System.ComponentModel.ISupportInitialize)(_numericEditor)).EndInit();
			form.ResumeLayout(false);
			form.PerformLayout();
		}

        public override void DoButtonOkClick(object sender, System.EventArgs e)
        {
			Setting.Value = _numericEditor.Value.ToString();
        }

        /// <summary>
		/// Returns a display value for this setting value type.  This display value 
		/// is used as the value component in the property "grid" shown in the Advanced Settings form.
		/// </summary>
		/// <returns> A non-null, possibly empty string containing the display value.</returns>
		public override string GetDisplayValue()
		{
			return Setting.Value;
		}

		private void ultraNumericEditor1_ValidationError(object sender, ValidationErrorEventArgs e)
		{
			// We handle the error ourselves, cool = turn beeping off
			e.Beep = false;

			// And we will not (need to) take over focus control ourselves.  cool = get control back to the app. 
			e.RetainFocus = false;
		}

		public override bool IsValid()
		{
			int intValue;
			// Text that does not parse returns false without moving focus. Only a parsed number
			// outside MinValue..MaxValue refocuses the editor.
			bool tryParse = Int32.TryParse(_numericEditor.Value.ToString(), out intValue);
			if (tryParse)
			{
				bool valid = intValue >= MinValue && intValue <= MaxValue;

				if (!valid)
				{
					_numericEditor.Focus();
				}

				return valid;
			}

			return false;
		}

		public abstract void InitializeNumericEditor(UltraNumericEditor numericEditor);
    }
}
