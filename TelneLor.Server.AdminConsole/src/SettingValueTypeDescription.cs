/*
 * Defines the editors for individual settings. Each editor wraps one Setting, builds a single
 * Infragistics control (text box, numeric editor, combo box or check box) on a given form at a
 * given location, and fills it from the stored value. When OK is pressed, it writes the control's
 * content back to Setting.Value as a string. The abstract bases own the control and its layout,
 * while the concrete classes tune it through an Initialize...Editor hook, set bounds or labels, or
 * add checks in IsValid and AfterSettingChanged. InitializeControl must run before DoButtonOkClick
 * or IsValid, because those read the control field, which starts as null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;

using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common.PortForwarding;

namespace TelneLor.Server.AdminConsole
{
   
   /// <summary>
   /// Contract for a setting editor: text for display lists, building the edit control, committing
   /// the value on OK, and validating with a message to show when validation fails.
   /// </summary>
   public interface ISettingValueType
   {
      string GetDisplayValue();
      string GetDisplayDescription();
      
      string GetDisplayName();
      string GetValueDefaultHint();

      void InitializeControl(Form form, Point controlLocation);
      void ButtonOkClick(Object sender, EventArgs e); // Is called by "Ok" button click - should update value

      bool IsValid();
      string GetValidationMessage();
   }

   /// <summary>
   /// Text-box editor base that stores the typed text unchanged; subclasses narrow the input
   /// through InitializeTextEditor.
   /// </summary>
   public abstract class SettingValueTypeStringBase : SettingValueType
   {
      protected UltraTextEditor _textEditor = null;
      public abstract void InitializeTextEditor(UltraTextEditor textEditor);

      protected SettingValueTypeStringBase(Setting setting) : base(setting)
      {
      }

      public override void InitializeControl(Form form, Point controlLocation)
      {
         // The field keeps this editor so that DoButtonOkClick and IsValid later read the same
         // control.
         _textEditor = new UltraTextEditor();

         _textEditor.BeginInit();

         // Layout is suspended while the control is positioned and added, then resumed without an
         // immediate pass, and laid out once by PerformLayout.
         form.SuspendLayout();

         _textEditor.Location = controlLocation;
         _textEditor.Size = new Size(250, 21);
         _textEditor.Margin = new Padding(3, 3, 15, 3);
         _textEditor.TabIndex = 1;
         _textEditor.Name = "textEditor";
         _textEditor.Value = Setting.Value;

         // The hook runs after the default size and the current value are applied, so a subclass
         // can override them or add limits.
         InitializeTextEditor(_textEditor);

         form.Controls.Add(_textEditor);

         _textEditor.EndInit();

         form.ResumeLayout(false);
         form.PerformLayout();
      }

      public override void DoButtonOkClick(Object sender, EventArgs e)
      {
         // A null editor value is stored as an empty string, so this editor never writes null into
         // the setting.
         Object value = _textEditor.Value;
         if (value != null)
         {
            Setting.Value = value.ToString();
         }
         else
         {
            Setting.Value = string.Empty;
         }
      }

      public override string GetDisplayValue()
      {
         return Setting.Value;
      }

      public override bool IsValid()
      {
         return true;
      }
   }

   public class SettingValueTypeString : SettingValueTypeStringBase
   {
      public SettingValueTypeString(Setting setting) : base(setting)
      {
      }

      public override void InitializeTextEditor(UltraTextEditor textEditor)
      {
      }

      public override void AfterSettingChanged()
      {
         
      }
   }

   /// <summary>
   /// Accepts only text that parses as an absolute URI; the editor caps the text at 200 characters.
   /// </summary>
   public class SettingValueTypeUrl : SettingValueTypeStringBase
   {
      public SettingValueTypeUrl(Setting setting) : base(setting)
      {
      }

      public override void InitializeTextEditor(UltraTextEditor textEditor)
      {
         textEditor.MaxLength = 200;
      }

      public override void AfterSettingChanged()
      {
         
      }

      public override bool IsValid()
      {
         Uri absoluteUri;
         // Reads the editor's Text rather than its Value; a relative path such as 'reports/daily'
         // fails the absolute check.
         bool result = Uri.TryCreate(_textEditor.Text, UriKind.Absolute, out absoluteUri);
         return result;
      }
   }

   // URL setting type whose host name and port number must stay the same as in the current value;
   // only an https URL is accepted.

   public class SettingValueTypeUrlImmutableHost : SettingValueTypeUrl
   {
      /// <summary>
      /// Reason for the last failed check; it is cleared at the start of each IsValid, so an
      /// earlier reason never survives a passing check.
      /// </summary>
      private string _validationMessage;

      public SettingValueTypeUrlImmutableHost(TelneLor.Server.BusinessObjects.Setting setting) : base(setting)
      { }

      public override bool IsValid()
      {
         _validationMessage = string.Empty;

         if (base.IsValid() == false)
         {
            return false;
         }

         var oldUri = new Uri(Setting.Value);
         var newUri = new Uri(_textEditor.Text);

         // Host names are compared ignoring case under the current culture.
         if (0 != string.Compare(oldUri.DnsSafeHost, newUri.DnsSafeHost, StringComparison.CurrentCultureIgnoreCase))
         {
            _validationMessage = Properties.Resources.DWGUIDCODE_JK0_2;
            return false;
         }

         // Uri.Port reports the scheme's default port when none is written, so an https value
         // without a port counts as 443. Switching to http on the same host gives 80 and fails
         // here, before the scheme check is reached.
         if (oldUri.Port != newUri.Port)
         {
            _validationMessage = Properties.Resources.DWGUICODE_YS0_14;
            return false;
         }

         // The scheme is checked last, so a URL that changes both port and scheme reports only the
         // port message.
         if (string.Compare(newUri.Scheme, "https", StringComparison.OrdinalIgnoreCase) != 0)
         {
            _validationMessage = Properties.Resources.DWGUICODE_YS0_15;
            return false;
         }

         return true;
      }

      protected override string ValidationMessage
      {
         // Falls back to the base message when no specific reason was recorded, for example when
         // the absolute-URI check in the base class failed.
         get { return string.IsNullOrEmpty(_validationMessage) ? base.ValidationMessage : _validationMessage; }
      }
   }
   
   public class SettingValueTypeStringNeedRestart : SettingValueTypeString
   {
      public SettingValueTypeStringNeedRestart(Setting setting) : base(setting)
      {
      }

      public override void AfterSettingChanged()
      {
         
      }
   }
   
   /// <summary>
   /// Port editor bounded from 0 to ushort.MaxValue (65535), with a five-digit input mask.
   /// </summary>
   public class SettingValueTypeServicePortNumber : SettingValueTypeIntegerBase
   {
      public SettingValueTypeServicePortNumber(Setting setting) : base(setting)
      {
         this.MinValue = 0;
         this.MaxValue = ushort.MaxValue;
      }

      public override void InitializeNumericEditor(UltraNumericEditor numericEditor)
      {
         numericEditor.MaskInput = "nnnnn";
      }

      public override void AfterSettingChanged()
      {

      }
   }

   public class SettingValueTypeServicePortNumberNoRestart : SettingValueTypeServicePortNumber
   {
      public SettingValueTypeServicePortNumberNoRestart(Setting setting)
         : base(setting)
      {
      }

      public override void AfterSettingChanged()
      {
      }
   }
   
   /// <summary>
   /// Combo-box editor base: subclasses fill _labels, mapping each stored value string to its
   /// display text, and the drop-down offers exactly those entries.
   /// </summary>
   public abstract class SettingValueTypeEnumBase : SettingValueType
   {
      private UltraComboEditor _comboEditor = null;

      public abstract void InitializeComboEditor(UltraComboEditor comboEditor);

      protected Dictionary<string, string> _labels = new Dictionary<string, string>();

      protected SettingValueTypeEnumBase(Setting setting) : base(setting)
      {
      }

      public override void InitializeControl(Form form, Point controlLocation)
      {
         _comboEditor = new UltraComboEditor();

         _comboEditor.BeginInit();

         form.SuspendLayout();

         _comboEditor.Location = controlLocation;

         _comboEditor.Size = new Size(100, 21);
         _comboEditor.Margin = new Padding(3, 3, 15, 3);
         _comboEditor.TabIndex = 1;
         _comboEditor.Name = "comboEditor";
         // DropDownList stops the user typing free text, so only listed keys can be picked.
         _comboEditor.DropDownStyle = DropDownStyle.DropDownList;

         // The hook runs before the items are built; the labels come from the subclass
         // constructors, so they are already present here.
         InitializeComboEditor(_comboEditor);

         ValueListItem itemCurrent = null;
         ValueListItem item;
         // Items follow the dictionary's enumeration order. The entry whose key matches the stored
         // value by ordinal comparison becomes the selection; if no entry matches, the combo box
         // starts with nothing selected.
         foreach (KeyValuePair<string, string> label in _labels)
         {
            item = new ValueListItem();
            item.DataValue = label.Key;
            item.DisplayText = label.Value;

            _comboEditor.Items.Add(item);
            if (string.Equals(label.Key, Setting.Value, StringComparison.Ordinal))
            {
               itemCurrent = item;
            }
         }
         _comboEditor.SelectedItem = itemCurrent;

         form.Controls.Add(_comboEditor);

         _comboEditor.EndInit();

         form.ResumeLayout(false);
         form.PerformLayout();
      }

      public override void DoButtonOkClick(Object sender, EventArgs e)
      {
         // With nothing selected, the setting keeps its old value instead of being cleared.
         ValueListItem item = _comboEditor.SelectedItem;
         if (item != null)
         {
            Setting.Value = item.DataValue.ToString();
         }
      }

      public override string GetDisplayValue()
      {
         try
         {
            // A stored value with no label, or a null value, makes the lookup throw; that failure
            // is rethrown as an ApplicationException whose message contains the raw value.
            return _labels[Setting.Value];
         }
         catch (Exception exception)
         {
            string errorMessage = String.Format(Properties.Resources.DWGUICODE_OK0_96, Setting.Value);
            throw new ApplicationException(errorMessage, exception);
         }
      }

      public override bool IsValid()
      {
         return true;
      }
   }

   public class SettingValueTypeMrcForwardingType : SettingValueTypeEnumBase
   {
      public SettingValueTypeMrcForwardingType(Setting setting) : base(setting)
      {
         // Keys are the enum's integer values, formatted with the invariant culture so the stored
         // strings do not depend on the user's locale.
         this._labels.Add(((int)MrcForwardingType.OTIProxy).ToString(CultureInfo.InvariantCulture), Resources.DWGUICODE_LK0_56);
         this._labels.Add(((int)MrcForwardingType.Router).ToString(CultureInfo.InvariantCulture), Resources.DWGUICODE_LK0_57);
         this._labels.Add(((int)MrcForwardingType.CentralServer).ToString(CultureInfo.InvariantCulture), Resources.DWGUICODE_LK0_55);
      }

      public override void InitializeComboEditor(UltraComboEditor comboEditor)
      {
         comboEditor.Width = 200;
      }

      public override void AfterSettingChanged()
      {
         
      }
   }
   
   public class SettingValueTypeUnattendedForwardingType : SettingValueTypeEnumBase
   {
      public SettingValueTypeUnattendedForwardingType(Setting setting) : base(setting)
      {
         // Uses the same enum values as the MRC forwarding type but different label texts, so both
         // settings store identical strings.
         this._labels.Add(((int)MrcForwardingType.OTIProxy).ToString(CultureInfo.InvariantCulture), Resources.DWGUICODE_YS0_02);
         this._labels.Add(((int)MrcForwardingType.Router).ToString(CultureInfo.InvariantCulture), Resources.DWGUICODE_YS0_03);
         this._labels.Add(((int)MrcForwardingType.CentralServer).ToString(CultureInfo.InvariantCulture), Resources.DWGUICODE_YS0_01);
      }

      public override void InitializeComboEditor(UltraComboEditor comboEditor)
      {
         comboEditor.Width = 200;
      }
      
      public override void AfterSettingChanged()
      {

      }
   }
   
   public class SettingValueTypeIdleSessionTimeout : SettingValueTypeIntegerBase
   {
      public SettingValueTypeIdleSessionTimeout(Setting setting) : base(setting)
      {
         // Only a minimum of 1 is set here; the six-digit mask keeps typed input below 1,000,000.
         this.MinValue = 1;
      }

      public override void InitializeNumericEditor(UltraNumericEditor numericEditor)
      {
         numericEditor.MaskInput = "nnnnnn";
      }

      public override void AfterSettingChanged()
      {
         
      }
   }
   
   public class SettingValueTypeMaxThreadPoolSize : SettingValueTypeIntegerBase
   {
      /// <summary>
      /// Value read from the setting when the numeric editor hook runs; it stays 0 if the hook has
      /// not run, and 0 turns the warning off.
      /// </summary>
      int originalValue;

      public SettingValueTypeMaxThreadPoolSize(Setting setting) : base(setting)
      {
         MinValue = 5;
         MaxValue = 250;
      }

      public override void InitializeNumericEditor(UltraNumericEditor numericEditor)
      {
         numericEditor.MaskInput = "nnn";
         Setting.TryGetInt32Value(out originalValue);
      }

      public override void AfterSettingChanged()
      {
         int currentValue = 0;
         bool success = Setting.TryGetInt32Value(out currentValue);
         // Example: going from 100 down to 50 shows the information box, while going from 100 up
         // to 150, or any change while the original is 0, shows nothing.
         if (success && originalValue != 0 && currentValue < originalValue)
         {
            // Thread pool size have been decreased (without restart it will take some time while exceeding threads complete their jobs)
            MessageBox.Show(Resources.DWGUICODE_OK0_93, Resources.DWGUICODE_OK0_89, MessageBoxButtons.OK, MessageBoxIcon.Information);
         }
         // No need to notify users when they are increasing the thread pool size (i.e. thread pool will immediately served more requests now) 
      }
   }
   
   public class SettingValueTypeLicenseSessionIdleTime : SettingValueTypeIntegerBase
   {
      public SettingValueTypeLicenseSessionIdleTime(Setting setting)
         : base(setting)
      {
         MinValue = 1;
         MaxValue = 24;
      }

      public override void InitializeNumericEditor(UltraNumericEditor numericEditor)
      {
         numericEditor.MaskInput = "nn";
      }

      public override void AfterSettingChanged()
      {
         
      }
   }
   
   /// <summary>
   /// Check-box editor base: the box is filled from Setting.GetBooleanValue, and the setting is
   /// stored back as the bool's text, "True" or "False".
   /// </summary>
   public abstract class SettingValueTypeBooleanBase : SettingValueType
   {
      private UltraCheckEditor _checkEditor = null;

      public abstract void InitializeCheckboxEditor(UltraCheckEditor checkboxEditor);
      
      protected SettingValueTypeBooleanBase(Setting setting) : base(setting)
      {
      }

      public override void InitializeControl(Form form, Point controlLocation)
      {
         _checkEditor = new UltraCheckEditor();

         _checkEditor.BeginInit();

         form.SuspendLayout();

         _checkEditor.Location = controlLocation;
         _checkEditor.Size = new Size(100, 21);
         _checkEditor.Margin = new Padding(3, 3, 15, 3);
         _checkEditor.TabIndex = 1;
         _checkEditor.Name = "checkEditor";
         _checkEditor.Checked = Setting.GetBooleanValue();

         InitializeCheckboxEditor(_checkEditor);

         form.Controls.Add(_checkEditor);

         _checkEditor.EndInit();

         form.ResumeLayout(false);
         form.PerformLayout();
      }

      public override void DoButtonOkClick(Object sender, EventArgs e)
      {
         Setting.Value = _checkEditor.Checked.ToString();
      }

      public override string GetDisplayValue()
      {
         return Setting.Value;
      }

      public override bool IsValid()
      {
         bool checkedValue;
         // Checked.ToString() yields "True" or "False", which TryParse accepts; the call also
         // moves focus to the check box.
         bool isValid = Boolean.TryParse(_checkEditor.Checked.ToString(), out checkedValue);
         _checkEditor.Focus();
         return isValid;
      }
   }
   
   public class SettingValueTypeBoolean : SettingValueTypeBooleanBase
   {
      public SettingValueTypeBoolean(Setting setting) : base(setting)
      {
      }

      public override void InitializeCheckboxEditor(UltraCheckEditor checkEditor)
      { 
      }
      
      public override void AfterSettingChanged()
      {
         
      }
   }
   
   public class SettingValueTypeBooleanNeedRestart : SettingValueTypeBoolean
   {
      public SettingValueTypeBooleanNeedRestart(Setting setting) : base(setting)
      {
      }

      public override void AfterSettingChanged()
      {
      }
   }

   /// <summary>
   /// Returns an empty string so the value does not appear in display lists, while the inherited
   /// editor still loads and saves the real value.
   /// </summary>
   public class SettingValueTypeInvisibleString : SettingValueTypeString
   {
      public SettingValueTypeInvisibleString(Setting setting)
         : base(setting)
      {
      }

      public override string GetDisplayValue()
      {
         return string.Empty;
      }
   }
}
