// Stand-in for Infragistics.Win.UltraWinEditors (text, combo, check, option set, numeric, date/time editors, picture box): written from this product's callers; not the library's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinMaskedEdit;

namespace Infragistics.Win
{
    /// <summary>
    /// Holds the check-editor delegate types.
    /// </summary>
    public class CheckEditor
    {
        /// <summary>
        /// Imitates Infragistics editor controls by subclassing plain Windows Forms controls
        /// (TextBox, ComboBox, CheckBox, Panel, NumericUpDown, DateTimePicker, PictureBox). Each
        /// control maps its Value onto the base control's text, selection, number or date, and
        /// raises its own change and cancel events from the base control's overrides. Appearance
        /// objects are passed to AppearanceApplier in most of the editors. The option set builds
        /// one RadioButton for each ValueListItem and lays them out itself. The numeric and date
        /// editors turn MaskInput into a range and decimal places, or into a DateTimePicker format.
        /// </summary>
        public delegate void BeforeCheckStateChangedHandler(object sender, CancelEventArgs e);

        public delegate void AfterCheckStateChangedHandler(object sender, EventArgs e);
    }

    /// <summary>
    /// Holds the text an editor shows while it is in edit mode.
    /// </summary>
    public class EmbeddableEditorBase
    {
        internal EmbeddableEditorBase(Func<string> currentText)
        {
            this.currentText = currentText;
        }

        private readonly Func<string> currentText;

        public string CurrentEditText
        {
            get { return currentText(); }
        }

        public event CancelEventHandler BeforeEnterEditMode;

        public event CancelEventHandler BeforeExitEditMode;

        public event EventHandler AfterEnterEditMode;

        public event EventHandler AfterExitEditMode;

        internal bool RaiseBeforeEnterEditMode(object sender)
        {
            var e = new CancelEventArgs();
            var handler = BeforeEnterEditMode;
            if (handler != null)
            {
                handler(sender, e);
            }
            return !e.Cancel;
        }

        internal bool RaiseBeforeExitEditMode(object sender)
        {
            var e = new CancelEventArgs();
            var handler = BeforeExitEditMode;
            if (handler != null)
            {
                handler(sender, e);
            }
            return !e.Cancel;
        }

        internal void RaiseAfterEnterEditMode(object sender)
        {
            var handler = AfterEnterEditMode;
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        internal void RaiseAfterExitEditMode(object sender)
        {
            var handler = AfterExitEditMode;
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }
    }
}

namespace Infragistics.Win.UltraWinMaskedEdit
{
    public enum MaskMode
    {
        Raw = 0,
        IncludeLiterals,
        IncludePromptChars,
        IncludeBoth,
        IncludeLiteralsWithPadding
    }

    public enum AutoFillTime
    {
        None = 0,
        CurrentTime,
        Midnight
    }
}

namespace Infragistics.Win.UltraWinEditors
{
    public enum SpinButtonDisplayStyle
    {
        None = 0,
        OnLeft,
        OnRight
    }

    public enum DropDownButtonDisplayStyle
    {
        Always = 0,
        Never,
        OnMouseEnter,
        OnMouseHover,
        OnFocus
    }

    /// <summary>
    /// A button shown inside an editor.
    /// </summary>
    public class EditorButton
    {
        private Appearance appearance;

        public EditorButton()
        {
        }

        public EditorButton(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public string Text { get; set; }

        public object Tag { get; set; }

        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;

        public int Width { get; set; }

        public UIElementButtonStyle ButtonStyle { get; set; }

        public Appearance Appearance
        {
            get { return appearance ?? (appearance = new Appearance()); }
            set { appearance = value; }
        }

        public string ForceApplyResources { get; set; }
    }

    /// <summary>
    /// The buttons on one side of an editor.
    /// </summary>
    public class EditorButtonsCollection : SubObjectsCollectionBase<EditorButton>
    {
        internal event EventHandler Changed;

        public EditorButton Add(EditorButton button)
        {
            Items.Add(button);
            OnChanged();
            return button;
        }

        public EditorButton Add(string key)
        {
            return Add(new EditorButton(key));
        }

        public void AddRange(EditorButton[] buttons)
        {
            Items.AddRange(buttons);
            OnChanged();
        }

        public void Clear()
        {
            Items.Clear();
            OnChanged();
        }

        public EditorButton this[string key]
        {
            get { return Items.FirstOrDefault(b => b.Key == key); }
        }

        private void OnChanged()
        {
            var handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class EditorButtonEventArgs : EventArgs
    {
        public EditorButtonEventArgs(EditorButton button, object context)
        {
            Button = button;
            Context = context;
        }

        public EditorButton Button { get; private set; }

        public object Context { get; private set; }
    }

    public delegate void EditorButtonEventHandler(object sender, EditorButtonEventArgs e);

    public class ValidationErrorEventArgs : EventArgs
    {
        public ValidationErrorEventArgs(string invalidText, string errorMessage)
        {
            InvalidText = invalidText;
            ErrorMessage = errorMessage;
            Beep = true;
            RetainFocus = true;
        }

        public string InvalidText { get; private set; }

        public string ErrorMessage { get; set; }

        public bool Beep { get; set; }

        public bool RetainFocus { get; set; }
    }

    public delegate void ValidationErrorEventHandler(object sender, ValidationErrorEventArgs e);

    /// <summary>
    /// A text editor (TextBox) with optional buttons on its right side.
    /// </summary>
    public class UltraTextEditor : TextBox, ISupportInitialize
    {
        private readonly EditorButtonsCollection buttonsRight = new EditorButtonsCollection();
        private readonly EditorButtonsCollection buttonsLeft = new EditorButtonsCollection();
        private readonly List<Button> buttonControls = new List<Button>();
        private Appearance appearance;
        private Font baseFont;

        public event EventHandler ValueChanged;

        public event EditorButtonEventHandler EditorButtonClick;

        public UltraTextEditor()
        {
            buttonsRight.Changed += delegate { CreateButtonControls(); };
            buttonsLeft.Changed += delegate { CreateButtonControls(); };
        }

        public Appearance Appearance
        {
            get
            {
                if (appearance == null)
                {
                    Appearance = new Appearance();
                }
                return appearance;
            }
            set
            {
                if (appearance != null)
                {
                    appearance.Changed -= OnAppearanceChanged;
                }
                appearance = value;
                if (appearance != null)
                {
                    appearance.Changed += OnAppearanceChanged;
                }
                OnAppearanceChanged(this, EventArgs.Empty);
            }
        }

        public EditorButtonsCollection ButtonsRight
        {
            get { return buttonsRight; }
        }

        public EditorButtonsCollection ButtonsLeft
        {
            get { return buttonsLeft; }
        }

        /// <summary>The text, or null when the editor is empty and Nullable.</summary>
        public object Value
        {
            get { return Nullable && Text.Length == 0 ? null : Text; }
            set { Text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture); }
        }

        public bool Nullable { get; set; } = true;

        /// <summary>
        /// NullText is only stored: nothing in this stub draws it, so an empty editor shows blank.
        /// The library's editor shows this text while the value is null.
        /// </summary>
        public string NullText { get; set; }

        public TextRenderingMode TextRenderingMode { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public UIElementBorderStyle DisplayStyle { get; set; }

        public new UIElementBorderStyle BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? UIElementBorderStyle.None : UIElementBorderStyle.Default; }
            set { base.BorderStyle = BorderStyleHelper.ToWinForms(value, System.Windows.Forms.BorderStyle.Fixed3D); }
        }

        public bool AlwaysInEditMode { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            var handler = ValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnEditorButtonClick(EditorButtonEventArgs e)
        {
            var handler = EditorButtonClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            if (appearance == null)
            {
                return;
            }
            if (baseFont == null)
            {
                baseFont = Font;
            }
            AppearanceApplier.Apply(this, appearance, baseFont);
            switch (appearance.TextHAlign)
            {
                case HAlign.Center:
                    TextAlign = HorizontalAlignment.Center;
                    break;
                case HAlign.Right:
                    TextAlign = HorizontalAlignment.Right;
                    break;
                case HAlign.Left:
                    TextAlign = HorizontalAlignment.Left;
                    break;
            }
        }

        private void CreateButtonControls()
        {
            foreach (var control in buttonControls)
            {
                Controls.Remove(control);
                control.Dispose();
            }
            buttonControls.Clear();
            foreach (var editorButton in buttonsRight.Where(b => b.Visible))
            {
                AddButtonControl(editorButton, DockStyle.Right);
            }
            foreach (var editorButton in buttonsLeft.Where(b => b.Visible))
            {
                AddButtonControl(editorButton, DockStyle.Left);
            }
        }

        private void AddButtonControl(EditorButton editorButton, DockStyle dock)
        {
            var button = new Button();
            button.Dock = dock;
            button.Width = editorButton.Width > 0 ? editorButton.Width : 20;
            button.Text = editorButton.Text ?? string.Empty;
            button.Cursor = Cursors.Default;
            button.TabStop = false;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            var image = editorButton.Appearance.GetImage(null);
            if (image != null)
            {
                button.Image = image;
            }
            button.Enabled = editorButton.Enabled;
            button.Click += delegate { OnEditorButtonClick(new EditorButtonEventArgs(editorButton, this)); };
            buttonControls.Add(button);
            Controls.Add(button);
        }
    }

    /// <summary>
    /// A drop-down editor (ComboBox) over ValueListItems.
    /// </summary>
    public class UltraComboEditor : ComboBox, ISupportInitialize
    {
        private readonly ValueListItemsCollection items = new ValueListItemsCollection();
        private DropDownStyle dropDownStyle;
        private bool synchronizing;
        private Appearance appearance;

        public event EventHandler ValueChanged;

        public UltraComboEditor()
        {
            items.CollectionChanged += delegate { SynchronizeItems(); };
            items.ItemChanged += delegate { SynchronizeItems(); };
        }

        public new ValueListItemsCollection Items
        {
            get { return items; }
        }

        public new ValueListItem SelectedItem
        {
            get
            {
                int index = SelectedIndex;
                return index >= 0 && index < VisibleItems.Count ? VisibleItems[index] : null;
            }
            set
            {
                SelectedIndex = value == null ? -1 : VisibleItems.IndexOf(value);
            }
        }

        /// <summary>The data value of the selected item, or the typed text when nothing matches.</summary>
        public object Value
        {
            get
            {
                var item = SelectedItem;
                if (item != null)
                {
                    return item.DataValue;
                }
                return dropDownStyle == DropDownStyle.DropDownList || Text.Length == 0 ? null : Text;
            }
            set
            {
                var item = items.FindByDataValue(value);
                if (item != null && item.Visible)
                {
                    SelectedItem = item;
                }
                else
                {
                    SelectedIndex = -1;
                    if (dropDownStyle != DropDownStyle.DropDownList)
                    {
                        Text = value == null ? string.Empty : value.ToString();
                    }
                }
            }
        }

        public new DropDownStyle DropDownStyle
        {
            get { return dropDownStyle; }
            set
            {
                dropDownStyle = value;
                base.DropDownStyle = value == DropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            }
        }

        public Appearance Appearance
        {
            get { return appearance ?? (Appearance = new Appearance()); }
            set
            {
                appearance = value;
                AppearanceApplier.Apply(this, appearance, Font);
            }
        }

        public new bool Sorted { get; set; }

        /// <summary>
        /// NullText is only stored and never shown here, unlike the library's combo editor, which
        /// displays it when no value is selected.
        /// </summary>
        public string NullText { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public TextRenderingMode TextRenderingMode { get; set; }

        public ButtonDisplayStyle DropDownButtonDisplayStyle { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private List<ValueListItem> VisibleItems
        {
            get { return items.Where(i => i.Visible).ToList(); }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!synchronizing)
            {
                OnValueChanged();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!synchronizing && dropDownStyle != DropDownStyle.DropDownList && SelectedIndex < 0)
            {
                OnValueChanged();
            }
        }

        protected virtual void OnValueChanged()
        {
            var handler = ValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void SynchronizeItems()
        {
            var selected = SelectedItem;
            synchronizing = true;
            try
            {
                BeginUpdate();
                base.Items.Clear();
                foreach (var item in VisibleItems)
                {
                    base.Items.Add(item);
                }
                EndUpdate();
                if (selected != null && selected.Visible && items.Contains(selected))
                {
                    SelectedIndex = VisibleItems.IndexOf(selected);
                }
            }
            finally
            {
                synchronizing = false;
            }
            if (selected != null && SelectedItem != selected)
            {
                OnValueChanged();
            }
        }
    }

    public enum CheckStyle
    {
        Default = 0,
        CheckBox,
        RadioButton
    }

    /// <summary>
    /// A check box (CheckBox) that asks before its check state changes.
    /// </summary>
    public class UltraCheckEditor : CheckBox, ISupportInitialize
    {
        private Appearance appearance;
        private GlyphInfoBase glyphInfo;

        public event CheckEditor.BeforeCheckStateChangedHandler BeforeCheckStateChanged;

        public event CheckEditor.AfterCheckStateChangedHandler AfterCheckStateChanged;

        public new bool Checked
        {
            get { return base.Checked; }
            set
            {
                if (value != base.Checked && AllowChange())
                {
                    base.Checked = value;
                }
            }
        }

        public new CheckState CheckState
        {
            get { return base.CheckState; }
            set
            {
                if (value != base.CheckState && AllowChange())
                {
                    base.CheckState = value;
                }
            }
        }

        public Appearance Appearance
        {
            get { return appearance ?? (Appearance = new Appearance()); }
            set
            {
                appearance = value;
                AppearanceApplier.Apply(this, appearance, Font);
            }
        }

        /// <summary>Radio-button glyphs make the editor draw a round check mark.</summary>
        public GlyphInfoBase GlyphInfo
        {
            get { return glyphInfo; }
            set
            {
                glyphInfo = value;
                Invalidate();
            }
        }

        public CheckStyle Style { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public TextRenderingMode TextRenderingMode { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnClick(EventArgs e)
        {
            if (AutoCheck && !AllowChange())
            {
                return;
            }
            base.OnClick(e);
        }

        protected override void OnCheckStateChanged(EventArgs e)
        {
            base.OnCheckStateChanged(e);
            var handler = AfterCheckStateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (glyphInfo != null && glyphInfo.IsRadioButton)
            {
                pevent.Graphics.Clear(BackColor);
                var glyphSize = RadioButtonRenderer.GetGlyphSize(pevent.Graphics, System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal);
                var glyphLocation = new Point(0, (Height - glyphSize.Height) / 2);
                var state = base.Checked
                    ? (Enabled ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal : System.Windows.Forms.VisualStyles.RadioButtonState.CheckedDisabled)
                    : (Enabled ? System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedNormal : System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedDisabled);
                RadioButtonRenderer.DrawRadioButton(pevent.Graphics, glyphLocation, state);
                var textBounds = new Rectangle(glyphSize.Width + 3, 0, Width - glyphSize.Width - 3, Height);
                TextRenderer.DrawText(pevent.Graphics, Text, Font, textBounds, Enabled ? ForeColor : SystemColors.GrayText,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.WordBreak);
                return;
            }
            base.OnPaint(pevent);
        }

        private bool AllowChange()
        {
            var handler = BeforeCheckStateChanged;
            if (handler == null)
            {
                return true;
            }
            var args = new CancelEventArgs();
            handler(this, args);
            return !args.Cancel;
        }
    }

    /// <summary>
    /// A set of radio buttons, one for each ValueListItem; CheckedIndex names the checked one (-1 for none).
    /// </summary>
    public class UltraOptionSet : Panel, ISupportInitialize
    {
        private readonly ValueListItemsCollection items = new ValueListItemsCollection();
        private readonly List<RadioButton> buttons = new List<RadioButton>();
        private int checkedIndex = -1;
        private int focusedIndex = -1;
        private int itemSpacingVertical;
        private int itemSpacingHorizontal;
        private int minColumnWidth;
        private int textIndentation;
        private UIElementBorderStyle borderStyle;
        private Appearance appearance;
        private Appearance itemAppearance;
        private bool initializing;

        public event EventHandler ValueChanged;

        public UltraOptionSet()
        {
            items.CollectionChanged += delegate { CreateButtons(); };
            items.ItemChanged += delegate { UpdateButtons(); };
        }

        public ValueListItemsCollection Items
        {
            get { return items; }
        }

        public int CheckedIndex
        {
            get { return checkedIndex; }
            set
            {
                if (value < -1 || value >= items.Count)
                {
                    if (initializing || items.Count == 0)
                    {
                        checkedIndex = value;
                        return;
                    }
                    throw new ArgumentOutOfRangeException("value");
                }
                if (value == checkedIndex)
                {
                    return;
                }
                checkedIndex = value;
                UpdateChecks();
                OnValueChanged();
            }
        }

        public ValueListItem CheckedItem
        {
            get { return checkedIndex >= 0 && checkedIndex < items.Count ? items[checkedIndex] : null; }
            set { CheckedIndex = value == null ? -1 : items.IndexOf(value); }
        }

        /// <summary>The data value of the checked item.</summary>
        public object Value
        {
            get
            {
                var item = CheckedItem;
                return item == null ? null : item.DataValue;
            }
            set
            {
                var item = items.FindByDataValue(value);
                CheckedIndex = item == null ? -1 : items.IndexOf(item);
            }
        }

        public int FocusedIndex
        {
            get { return focusedIndex; }
            set
            {
                focusedIndex = value;
                if (value >= 0 && value < buttons.Count && buttons[value].CanFocus)
                {
                    buttons[value].Focus();
                }
            }
        }

        public int ItemSpacingVertical
        {
            get { return itemSpacingVertical; }
            set { itemSpacingVertical = value; PerformLayout(); }
        }

        public int ItemSpacingHorizontal
        {
            get { return itemSpacingHorizontal; }
            set { itemSpacingHorizontal = value; PerformLayout(); }
        }

        public int MinColumnWidth
        {
            get { return minColumnWidth; }
            set { minColumnWidth = value; PerformLayout(); }
        }

        public int TextIndentation
        {
            get { return textIndentation; }
            set { textIndentation = value; PerformLayout(); }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = BorderStyleHelper.ToWinForms(value, System.Windows.Forms.BorderStyle.Fixed3D);
            }
        }

        public Appearance Appearance
        {
            get { return appearance ?? (Appearance = new Appearance()); }
            set
            {
                appearance = value;
                AppearanceApplier.Apply(this, appearance, Font);
            }
        }

        public Appearance ItemAppearance
        {
            get { return itemAppearance ?? (itemAppearance = new Appearance()); }
            set { itemAppearance = value; UpdateButtons(); }
        }

        /// <summary>
        /// This stub never calls the filter, so a creation filter assigned here changes nothing on
        /// screen. The library invokes it as the control's UI elements are created.
        /// </summary>
        public IUIElementCreationFilter CreationFilter { get; set; }

        public GlyphInfoBase GlyphInfo { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public TextRenderingMode TextRenderingMode { get; set; }

        public bool ItemOrigin { get; set; }

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            if (checkedIndex >= items.Count)
            {
                checkedIndex = -1;
            }
            UpdateChecks();
        }

        protected virtual void OnValueChanged()
        {
            var handler = ValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void CreateButtons()
        {
            SuspendLayout();
            foreach (var button in buttons)
            {
                Controls.Remove(button);
                button.Dispose();
            }
            buttons.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                int index = i;
                var button = new RadioButton();
                button.AutoCheck = false;
                button.AutoSize = false;
                button.TabStop = i == 0;
                button.Click += delegate
                {
                    if (Enabled)
                    {
                        CheckedIndex = index;
                        focusedIndex = index;
                    }
                };
                button.Enter += delegate { focusedIndex = index; };
                buttons.Add(button);
                Controls.Add(button);
            }
            if (checkedIndex >= items.Count && !initializing)
            {
                checkedIndex = -1;
            }
            UpdateButtons();
            ResumeLayout(true);
        }

        private void UpdateButtons()
        {
            for (int i = 0; i < buttons.Count && i < items.Count; i++)
            {
                var item = items[i];
                var button = buttons[i];
                button.Text = item.DisplayText;
                button.Visible = item.Visible;
                button.Enabled = item.Enabled;
                if (item.HasAppearance)
                {
                    AppearanceApplier.Apply(button, item.Appearance, Font);
                    var image = item.Appearance.GetImage(null);
                    if (image != null)
                    {
                        button.Image = image;
                        button.TextImageRelation = TextImageRelation.ImageBeforeText;
                    }
                }
            }
            UpdateChecks();
            PerformLayout();
        }

        private void UpdateChecks()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].Checked = i == checkedIndex;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            var area = DisplayRectangle;
            int x = area.Left;
            int y = area.Top;
            int columnWidth = Math.Max(minColumnWidth, 0);
            foreach (var button in buttons)
            {
                if (!button.Visible && IsHandleCreated)
                {
                    continue;
                }
                var preferred = button.GetPreferredSize(Size.Empty);
                int width = Math.Max(columnWidth, preferred.Width + textIndentation);
                if (area.Width > 0)
                {
                    width = Math.Min(width, Math.Max(preferred.Width, area.Right - x));
                }
                int height = preferred.Height;
                if (y > area.Top && y + height > area.Bottom && columnWidth > 0 && x + 2 * columnWidth <= area.Right)
                {
                    x += columnWidth + itemSpacingHorizontal;
                    y = area.Top;
                }
                button.Bounds = new Rectangle(x, y, width, height);
                y += Math.Max(height, itemSpacingVertical > 0 ? itemSpacingVertical : height);
            }
        }
    }

    public enum NumericType
    {
        Integer = 0,
        Double,
        Decimal
    }

    /// <summary>
    /// A numeric editor (NumericUpDown) whose range comes from MinValue, MaxValue and the digits of MaskInput.
    /// </summary>
    public class UltraNumericEditor : NumericUpDown, ISupportInitialize
    {
        private string maskInput;
        private object minValue;
        private object maxValue;
        private SpinButtonDisplayStyle spinButtonDisplayStyle = SpinButtonDisplayStyle.OnRight;
        private bool nullValue;

        public event ValidationErrorEventHandler ValidationError;

        public UltraNumericEditor()
        {
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
        }

        /// <summary>The number, or null when the editor is empty and Nullable.</summary>
        public new object Value
        {
            get
            {
                if (Nullable && (nullValue || string.IsNullOrEmpty(Text)))
                {
                    return null;
                }
                return ToNumericType(base.Value);
            }
            set
            {
                if (value == null || value == DBNull.Value)
                {
                    nullValue = true;
                    Text = string.Empty;
                    return;
                }
                nullValue = false;
                var number = Convert.ToDecimal(value, CultureInfo.CurrentCulture);
                base.Value = Math.Min(Maximum, Math.Max(Minimum, number));
                UpdateEditText();
            }
        }

        public object MinValue
        {
            get { return minValue; }
            set
            {
                minValue = value;
                ApplyRange();
            }
        }

        public object MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                ApplyRange();
            }
        }

        /// <summary>An input mask such as "nnn" or "-nn.nn"; its digits limit the range.</summary>
        public string MaskInput
        {
            get { return maskInput; }
            set
            {
                maskInput = value;
                if (!string.IsNullOrEmpty(value))
                {
                    int separator = value.IndexOf('.');
                    DecimalPlaces = separator < 0 ? 0 : value.Substring(separator + 1).Count(c => c == 'n' || c == '#' || c == '9');
                }
                ApplyRange();
            }
        }

        public NumericType NumericType { get; set; }

        public MaskMode MaskClipMode { get; set; }

        public MaskMode MaskDisplayMode { get; set; }

        public char PromptChar { get; set; } = '_';

        public bool Nullable { get; set; }

        public string NullText { get; set; }

        /// <summary>
        /// FormatString is only stored: displayed text comes from NumericUpDown and DecimalPlaces
        /// alone. The library uses it to format the value while the editor is not in edit mode.
        /// </summary>
        public string FormatString { get; set; }

        public SpinButtonDisplayStyle SpinButtonDisplayStyle
        {
            get { return spinButtonDisplayStyle; }
            set
            {
                spinButtonDisplayStyle = value;
                UpDownAlign = value == SpinButtonDisplayStyle.OnLeft ? LeftRightAlignment.Left : LeftRightAlignment.Right;
            }
        }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        /// <summary>
        /// A plain auto-property here, unlike the other editors in this stub, which pass their
        /// Appearance to AppearanceApplier. Colours and fonts set on it are not applied, whereas
        /// the library applies them.
        /// </summary>
        public Appearance Appearance { get; set; }

        public TextRenderingMode TextRenderingMode { get; set; }

        protected override void OnTextBoxTextChanged(object source, EventArgs e)
        {
            nullValue = false;
            base.OnTextBoxTextChanged(source, e);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            decimal typed;
            string text = Text;
            if (!(Nullable && string.IsNullOrEmpty(text)))
            {
                bool parsed = decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out typed);
                if (!parsed || typed < Minimum || typed > Maximum)
                {
                    var args = new ValidationErrorEventArgs(text, parsed ? "Value is out of range." : "Value is not a number.");
                    var handler = ValidationError;
                    if (handler != null)
                    {
                        handler(this, args);
                    }
                    if (args.Beep)
                    {
                        System.Media.SystemSounds.Beep.Play();
                    }
                    if (args.RetainFocus)
                    {
                        e.Cancel = true;
                    }
                }
            }
            base.OnValidating(e);
        }

        private void ApplyRange()
        {
            decimal minimum = decimal.MinValue;
            decimal maximum = decimal.MaxValue;
            if (!string.IsNullOrEmpty(maskInput))
            {
                string integerPart = maskInput.Split('.')[0];
                int digits = integerPart.Count(c => c == 'n' || c == '#' || c == '9');
                if (digits > 0 && digits < 28)
                {
                    maximum = (decimal)Math.Pow(10, digits) - 1;
                    minimum = integerPart.Contains('-') ? -maximum : 0;
                }
            }
            if (minValue != null)
            {
                minimum = Math.Max(minimum, Convert.ToDecimal(minValue, CultureInfo.InvariantCulture));
            }
            if (maxValue != null)
            {
                maximum = Math.Min(maximum, Convert.ToDecimal(maxValue, CultureInfo.InvariantCulture));
            }
            if (minimum > maximum)
            {
                minimum = maximum;
            }
            Minimum = decimal.MinValue;
            Maximum = maximum;
            Minimum = minimum;
        }

        private object ToNumericType(decimal value)
        {
            switch (NumericType)
            {
                case NumericType.Double:
                    return (double)value;
                case NumericType.Decimal:
                    return value;
                default:
                    return (int)Math.Round(value);
            }
        }
    }

    /// <summary>
    /// A date and time editor (DateTimePicker); MaskInput "{time}" makes it a time editor.
    /// </summary>
    public class UltraDateTimeEditor : DateTimePicker, ISupportInitialize
    {
        private string maskInput;
        private ButtonDisplayStyle spinButtonDisplayStyle = ButtonDisplayStyle.Never;

        /// <summary>The date and time, or null when Nullable and unchecked.</summary>
        public new object Value
        {
            // The getter always returns the picker's DateTime and never null, and the setter
            // leaves the date unchanged for null or DBNull, so Nullable has no effect in this
            // stub. The library's editor gives null for an empty value when Nullable is set.
            get { return base.Value; }
            set
            {
                if (value == null || value == DBNull.Value)
                {
                    return;
                }
                base.Value = Convert.ToDateTime(value, CultureInfo.CurrentCulture);
            }
        }

        public DateTime DateTime
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        /// <summary>An input mask; "{time}", "{LOC}hh:mm" and similar give a time editor, "{date}" a date editor.</summary>
        public string MaskInput
        {
            get { return maskInput; }
            set
            {
                maskInput = value;
                ApplyMask();
            }
        }

        public AutoFillTime AutoFillTime { get; set; }

        public ButtonDisplayStyle DropDownButtonDisplayStyle { get; set; }

        /// <summary>Always shows spin buttons instead of the drop-down calendar.</summary>
        public ButtonDisplayStyle SpinButtonDisplayStyle
        {
            get { return spinButtonDisplayStyle; }
            set
            {
                spinButtonDisplayStyle = value;
                ShowUpDown = value != ButtonDisplayStyle.Never;
            }
        }

        public bool Nullable { get; set; }

        /// <summary>
        /// Only stored: the shown format comes from MaskInput through ApplyMask. The library
        /// formats the displayed date with this string when the editor is not in edit mode.
        /// </summary>
        public string FormatString { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        /// <summary>
        /// Stored without being applied, so colours and fonts set through it do not reach the
        /// picker, unlike the library's editor.
        /// </summary>
        public Appearance Appearance { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void ApplyMask()
        {
            if (string.IsNullOrEmpty(maskInput))
            {
                Format = DateTimePickerFormat.Short;
                return;
            }
            string mask = maskInput.Replace("{LOC}", string.Empty);
            if (mask.Equals("{time}", StringComparison.OrdinalIgnoreCase) || mask.Equals("{longtime}", StringComparison.OrdinalIgnoreCase))
            {
                Format = DateTimePickerFormat.Time;
                ShowUpDown = true;
            }
            else if (mask.Equals("{date}", StringComparison.OrdinalIgnoreCase))
            {
                Format = DateTimePickerFormat.Short;
            }
            else
            {
                Format = DateTimePickerFormat.Custom;
                CustomFormat = mask.Replace("{date}", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)
                                   .Replace("{time}", CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern)
                                   .Replace("tt", "tt");
                if (!mask.Contains("d") && !mask.Contains("y") && !mask.Contains("{date}"))
                {
                    ShowUpDown = true;
                }
            }
        }
    }

    /// <summary>
    /// A picture box (PictureBox) whose image can be given as any object and scaled only when needed.
    /// </summary>
    public class UltraPictureBox : PictureBox, ISupportInitialize
    {
        private object image;
        private ScaleImage scaleImage;
        private UIElementBorderStyle borderStyle;
        private Appearance appearance;

        public UltraPictureBox()
        {
            UpdateSizeMode();
        }

        public new object Image
        {
            get { return image; }
            set
            {
                image = value;
                base.Image = value as Image;
                UpdateSizeMode();
            }
        }

        public ScaleImage ScaleImage
        {
            get { return scaleImage; }
            set
            {
                scaleImage = value;
                UpdateSizeMode();
            }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = BorderStyleHelper.ToWinForms(value, System.Windows.Forms.BorderStyle.None);
            }
        }

        public Color BorderShadowColor { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        public DefaultableBoolean UseFlatMode { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public Appearance Appearance
        {
            get { return appearance ?? (Appearance = new Appearance()); }
            set
            {
                appearance = value;
                if (appearance != null && !appearance.BackColor.IsEmpty)
                {
                    BackColor = appearance.BackColor;
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateSizeMode();
        }

        private void UpdateSizeMode()
        {
            var picture = base.Image;
            switch (scaleImage)
            {
                case ScaleImage.Always:
                    SizeMode = PictureBoxSizeMode.Zoom;
                    break;
                case ScaleImage.Never:
                    SizeMode = PictureBoxSizeMode.CenterImage;
                    break;
                default:
                    SizeMode = picture != null && (picture.Width > ClientSize.Width || picture.Height > ClientSize.Height)
                        ? PictureBoxSizeMode.Zoom
                        : PictureBoxSizeMode.CenterImage;
                    break;
            }
        }
    }
}
