// Stand-in for Infragistics.Win core types (appearances, enums, value lists, UI elements, filters, styling): written from this product's callers; not the library's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win
{
    public enum DefaultableBoolean
    {
        Default = 0,
        True = 1,
        False = 2
    }

    public enum UIElementBorderStyle
    {
        Default = 0,
        None,
        Solid,
        Dashed,
        Dotted,
        Inset,
        Raised,
        InsetSoft,
        RaisedSoft,
        Etched,
        Rounded1,
        Rounded4,
        WindowsVista,
        TwoColor
    }

    public enum UIElementButtonStyle
    {
        Default = 0,
        Button,
        Button3D,
        Flat,
        Borderless,
        ButtonSoft,
        Office2007RibbonButton,
        WindowsVistaButton
    }

    public enum ScaleImage
    {
        OnlyWhenNeeded = 0,
        Never,
        Always
    }

    public enum TextRenderingMode
    {
        Default = 0,
        GDI,
        GDIPlus
    }

    public enum HAlign
    {
        Default = 0,
        Left,
        Center,
        Right
    }

    public enum VAlign
    {
        Default = 0,
        Top,
        Middle,
        Bottom
    }

    public enum Alpha
    {
        Default = 0,
        Opaque,
        Transparent,
        UseAlphaLevel
    }

    public enum DropDownStyle
    {
        Default = 0,
        DropDown,
        DropDownList
    }

    public enum ButtonDisplayStyle
    {
        Always = 0,
        OnMouseEnter,
        OnMouseHover,
        OnFocus,
        OnMouseEnterOrFocus,
        Never
    }

    [Flags]
    public enum DrawPhase
    {
        None = 0,
        BeforeDrawElement = 0x1,
        BeforeDrawBackColor = 0x2,
        BeforeDrawImageBackground = 0x4,
        BeforeDrawBorders = 0x8,
        BeforeDrawForeground = 0x10,
        BeforeDrawImage = 0x20,
        BeforeDrawChildElements = 0x40,
        BeforeDrawFocus = 0x80,
        AfterDrawElement = 0x100
    }

    internal static class DefaultableBooleanExtensions
    {
        /// <summary>The value of a defaultable boolean, the default standing for the given value.</summary>
        internal static bool Resolve(this DefaultableBoolean value, bool defaultValue)
        {
            switch (value)
            {
                case DefaultableBoolean.True:
                    return true;
                case DefaultableBoolean.False:
                    return false;
                default:
                    return defaultValue;
            }
        }
    }

    /// <summary>
    /// Font settings of an appearance.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FontData
    {
        public event EventHandler Changed;

        private DefaultableBoolean bold;
        private DefaultableBoolean italic;
        private DefaultableBoolean underline;
        private DefaultableBoolean strikeout;
        private string name;
        private float sizeInPoints;

        public DefaultableBoolean Bold
        {
            get { return bold; }
            set { bold = value; OnChanged(); }
        }

        public DefaultableBoolean Italic
        {
            get { return italic; }
            set { italic = value; OnChanged(); }
        }

        public DefaultableBoolean Underline
        {
            get { return underline; }
            set { underline = value; OnChanged(); }
        }

        public DefaultableBoolean Strikeout
        {
            get { return strikeout; }
            set { strikeout = value; OnChanged(); }
        }

        public string Name
        {
            get { return name; }
            set { name = value; OnChanged(); }
        }

        public float SizeInPoints
        {
            get { return sizeInPoints; }
            set { sizeInPoints = value; OnChanged(); }
        }

        public string BoldAsString
        {
            get { return bold.ToString(); }
            set { Bold = ParseDefaultable(value); }
        }

        public string ItalicAsString
        {
            get { return italic.ToString(); }
            set { Italic = ParseDefaultable(value); }
        }

        public string UnderlineAsString
        {
            get { return underline.ToString(); }
            set { Underline = ParseDefaultable(value); }
        }

        public string StrikeoutAsString
        {
            get { return strikeout.ToString(); }
            set { Strikeout = ParseDefaultable(value); }
        }

        internal bool HasSettings
        {
            get
            {
                return bold != DefaultableBoolean.Default || italic != DefaultableBoolean.Default ||
                       underline != DefaultableBoolean.Default || strikeout != DefaultableBoolean.Default ||
                       !string.IsNullOrEmpty(name) || sizeInPoints > 0;
            }
        }

        /// <summary>
        /// The font that results from applying these settings to a base font.
        /// </summary>
        internal Font CreateFont(Font baseFont)
        {
            if (!HasSettings || baseFont == null)
            {
                return baseFont;
            }
            FontStyle style = baseFont.Style;
            style = ApplyStyle(style, FontStyle.Bold, bold);
            style = ApplyStyle(style, FontStyle.Italic, italic);
            style = ApplyStyle(style, FontStyle.Underline, underline);
            style = ApplyStyle(style, FontStyle.Strikeout, strikeout);
            string family = string.IsNullOrEmpty(name) ? baseFont.FontFamily.Name : name;
            float size = sizeInPoints > 0 ? sizeInPoints : baseFont.SizeInPoints;
            try
            {
                return new Font(family, size, style, GraphicsUnit.Point);
            }
            catch (ArgumentException)
            {
                return new Font(baseFont, style);
            }
        }

        private static FontStyle ApplyStyle(FontStyle style, FontStyle flag, DefaultableBoolean value)
        {
            if (value == DefaultableBoolean.True)
            {
                return style | flag;
            }
            if (value == DefaultableBoolean.False)
            {
                return style & ~flag;
            }
            return style;
        }

        private static DefaultableBoolean ParseDefaultable(string value)
        {
            DefaultableBoolean result;
            return Enum.TryParse(value, true, out result) ? result : DefaultableBoolean.Default;
        }

        private void OnChanged()
        {
            var handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Colours, font, image and alignment of an element.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Appearance
    {
        private Color backColor = Color.Empty;
        private Color backColor2 = Color.Empty;
        private Color backColorDisabled = Color.Empty;
        private Color foreColor = Color.Empty;
        private Color foreColorDisabled = Color.Empty;
        private Color borderColor = Color.Empty;
        private object image;
        private readonly FontData fontData = new FontData();

        public event EventHandler Changed;

        public Appearance()
        {
            fontData.Changed += delegate { OnChanged(); };
        }

        public Appearance(string key) : this()
        {
            Key = key;
        }

        public string Key { get; set; }

        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; OnChanged(); }
        }

        public Color BackColor2
        {
            get { return backColor2; }
            set { backColor2 = value; OnChanged(); }
        }

        public Color BackColorDisabled
        {
            get { return backColorDisabled; }
            set { backColorDisabled = value; OnChanged(); }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; OnChanged(); }
        }

        public Color ForeColorDisabled
        {
            get { return foreColorDisabled; }
            set { foreColorDisabled = value; OnChanged(); }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; OnChanged(); }
        }

        /// <summary>
        /// An Image, or an index or key into the owning control's image list.
        /// </summary>
        public object Image
        {
            get { return image; }
            set { image = value; OnChanged(); }
        }

        public HAlign ImageHAlign { get; set; }

        public VAlign ImageVAlign { get; set; }

        public HAlign TextHAlign { get; set; }

        public VAlign TextVAlign { get; set; }

        public string TextHAlignAsString
        {
            get { return TextHAlign.ToString(); }
            set
            {
                HAlign result;
                TextHAlign = Enum.TryParse(value, true, out result) ? result : HAlign.Default;
                OnChanged();
            }
        }

        public string TextVAlignAsString
        {
            get { return TextVAlign.ToString(); }
            set
            {
                VAlign result;
                TextVAlign = Enum.TryParse(value, true, out result) ? result : VAlign.Default;
                OnChanged();
            }
        }

        public string ImageHAlignAsString
        {
            get { return ImageHAlign.ToString(); }
            set
            {
                HAlign result;
                ImageHAlign = Enum.TryParse(value, true, out result) ? result : HAlign.Default;
            }
        }

        public string ImageVAlignAsString
        {
            get { return ImageVAlign.ToString(); }
            set
            {
                VAlign result;
                ImageVAlign = Enum.TryParse(value, true, out result) ? result : VAlign.Default;
            }
        }

        public Alpha ThemedElementAlpha { get; set; }

        public UIElementBorderStyle BorderStyle { get; set; }

        public FontData FontData
        {
            get { return fontData; }
        }

        /// <summary>
        /// Names the sub-objects whose resources the designer applied; kept for the designer code.
        /// </summary>
        public string ForceApplyResources { get; set; }

        /// <summary>
        /// The image this appearance shows, looked up in the image list when it is an index or key.
        /// </summary>
        internal Image GetImage(ImageList imageList)
        {
            var direct = image as Image;
            if (direct != null)
            {
                return direct;
            }
            if (imageList != null)
            {
                if (image is int)
                {
                    int index = (int)image;
                    return index >= 0 && index < imageList.Images.Count ? imageList.Images[index] : null;
                }
                var key = image as string;
                if (key != null && imageList.Images.ContainsKey(key))
                {
                    return imageList.Images[key];
                }
            }
            return null;
        }

        internal ContentAlignment GetTextAlignment(ContentAlignment defaultAlignment)
        {
            return AlignmentHelper.ToContentAlignment(TextHAlign, TextVAlign, defaultAlignment);
        }

        internal ContentAlignment GetImageAlignment(ContentAlignment defaultAlignment)
        {
            return AlignmentHelper.ToContentAlignment(ImageHAlign, ImageVAlign, defaultAlignment);
        }

        private void OnChanged()
        {
            var handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return Key ?? string.Empty;
        }
    }

    internal static class AlignmentHelper
    {
        internal static ContentAlignment ToContentAlignment(HAlign horizontal, VAlign vertical, ContentAlignment defaultAlignment)
        {
            int column;
            switch (horizontal)
            {
                case HAlign.Left:
                    column = 0;
                    break;
                case HAlign.Center:
                    column = 1;
                    break;
                case HAlign.Right:
                    column = 2;
                    break;
                default:
                    column = ColumnOf(defaultAlignment);
                    break;
            }
            int row;
            switch (vertical)
            {
                case VAlign.Top:
                    row = 0;
                    break;
                case VAlign.Middle:
                    row = 1;
                    break;
                case VAlign.Bottom:
                    row = 2;
                    break;
                default:
                    row = RowOf(defaultAlignment);
                    break;
            }
            return (ContentAlignment)(1 << (row * 4 + column));
        }

        private static int ColumnOf(ContentAlignment alignment)
        {
            int bit = (int)Math.Log((int)alignment, 2);
            return bit % 4;
        }

        private static int RowOf(ContentAlignment alignment)
        {
            int bit = (int)Math.Log((int)alignment, 2);
            return bit / 4;
        }
    }

    /// <summary>
    /// Puts the settings of an appearance onto a plain control.
    /// </summary>
    internal static class AppearanceApplier
    {
        internal static void Apply(Control control, Appearance appearance, Font baseFont)
        {
            if (control == null || appearance == null)
            {
                return;
            }
            if (!appearance.ForeColor.IsEmpty)
            {
                control.ForeColor = appearance.ForeColor;
            }
            if (!appearance.BackColor.IsEmpty)
            {
                control.BackColor = appearance.BackColor;
            }
            if (appearance.FontData.HasSettings)
            {
                control.Font = appearance.FontData.CreateFont(baseFont ?? control.Font);
            }
        }
    }

    /// <summary>
    /// An item of a value list: a value with its display text.
    /// </summary>
    public class ValueListItem
    {
        private object dataValue;
        private string displayText;
        private CheckState checkState;
        private bool visible = true;
        private Appearance appearance;

        internal event EventHandler Changed;

        public ValueListItem()
        {
        }

        public ValueListItem(object dataValue)
        {
            this.dataValue = dataValue;
        }

        public ValueListItem(object dataValue, string displayText)
        {
            this.dataValue = dataValue;
            this.displayText = displayText;
        }

        public object DataValue
        {
            get { return dataValue; }
            set { dataValue = value; OnChanged(); }
        }

        public string DisplayText
        {
            get { return displayText ?? (dataValue == null ? string.Empty : dataValue.ToString()); }
            set { displayText = value; OnChanged(); }
        }

        public CheckState CheckState
        {
            get { return checkState; }
            set { checkState = value; OnChanged(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; OnChanged(); }
        }

        public bool Enabled { get; set; } = true;

        public Appearance Appearance
        {
            get { return appearance ?? (appearance = new Appearance()); }
            set { appearance = value; OnChanged(); }
        }

        public bool HasAppearance
        {
            get { return appearance != null; }
        }

        public object Tag { get; set; }

        public int Index { get; internal set; } = -1;

        public string ForceApplyResources { get; set; }

        private void OnChanged()
        {
            var handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return DisplayText;
        }
    }

    /// <summary>
    /// The items of a value list, an option set or a combo editor.
    /// </summary>
    public class ValueListItemsCollection : SubObjectsCollectionBase<ValueListItem>
    {
        internal event EventHandler CollectionChanged;

        internal event EventHandler ItemChanged;

        public new ValueListItem this[int index]
        {
            get { return Items[index]; }
        }

        public ValueListItem Add(ValueListItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            Items.Add(item);
            item.Changed += OnItemChanged;
            Reindex();
            OnCollectionChanged();
            return item;
        }

        public ValueListItem Add(object dataValue)
        {
            return Add(new ValueListItem(dataValue));
        }

        public ValueListItem Add(object dataValue, string displayText)
        {
            return Add(new ValueListItem(dataValue, displayText));
        }

        public void AddRange(ValueListItem[] items)
        {
            foreach (var item in items)
            {
                Items.Add(item);
                item.Changed += OnItemChanged;
            }
            Reindex();
            OnCollectionChanged();
        }

        public void Insert(int index, ValueListItem item)
        {
            Items.Insert(index, item);
            item.Changed += OnItemChanged;
            Reindex();
            OnCollectionChanged();
        }

        public void Remove(ValueListItem item)
        {
            if (Items.Remove(item))
            {
                item.Changed -= OnItemChanged;
                item.Index = -1;
                Reindex();
                OnCollectionChanged();
            }
        }

        public void RemoveAt(int index)
        {
            Remove(Items[index]);
        }

        public void Clear()
        {
            foreach (var item in Items)
            {
                item.Changed -= OnItemChanged;
                item.Index = -1;
            }
            Items.Clear();
            OnCollectionChanged();
        }

        /// <summary>The first item whose data value equals the given value.</summary>
        internal ValueListItem FindByDataValue(object value)
        {
            foreach (var item in Items)
            {
                if (Equals(item.DataValue, value))
                {
                    return item;
                }
            }
            return null;
        }

        private void Reindex()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Index = i;
            }
        }

        private void OnItemChanged(object sender, EventArgs e)
        {
            var handler = ItemChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void OnCollectionChanged()
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A list of values with display texts, used by grid columns to show and pick values.
    /// </summary>
    public class ValueList : IValueList
    {
        private readonly ValueListItemsCollection valueListItems = new ValueListItemsCollection();

        public ValueList()
        {
        }

        public ValueList(int key)
        {
            Key = key.ToString();
        }

        public string Key { get; set; }

        public ValueListItemsCollection ValueListItems
        {
            get { return valueListItems; }
        }

        public string GetText(object dataValue)
        {
            var item = valueListItems.FindByDataValue(dataValue);
            return item != null ? item.DisplayText : null;
        }
    }

    /// <summary>
    /// A source of display texts for values.
    /// </summary>
    public interface IValueList
    {
        string GetText(object dataValue);
    }

    /// <summary>
    /// Drawing parameters handed to a draw filter.
    /// </summary>
    public struct UIElementDrawParams
    {
        private static readonly GlyphInfoBase standardRadioButtonGlyphInfo = new GlyphInfoBase(true);
        private static readonly GlyphInfoBase standardCheckBoxGlyphInfo = new GlyphInfoBase(false);

        public UIElement Element { get; internal set; }

        public Graphics Graphics { get; internal set; }

        public Rectangle ElementDrawingRect { get; internal set; }

        public AppearanceData AppearanceData { get; internal set; }

        /// <summary>A glyph set that draws check editors as radio buttons.</summary>
        public static GlyphInfoBase StandardRadioButtonGlyphInfo
        {
            get { return standardRadioButtonGlyphInfo; }
        }

        public static GlyphInfoBase StandardCheckBoxGlyphInfo
        {
            get { return standardCheckBoxGlyphInfo; }
        }
    }

    /// <summary>
    /// Resolved appearance values of an element.
    /// </summary>
    public struct AppearanceData
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }
    }

    /// <summary>
    /// The glyphs a check editor draws.
    /// </summary>
    public class GlyphInfoBase
    {
        internal GlyphInfoBase(bool isRadioButton)
        {
            IsRadioButton = isRadioButton;
        }

        internal bool IsRadioButton { get; private set; }
    }

    /// <summary>
    /// A filter that can take over parts of an element's drawing.
    /// </summary>
    public interface IUIElementDrawFilter
    {
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);

        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
    }

    /// <summary>
    /// A filter asked before an element creates its child elements.
    /// </summary>
    public interface IUIElementCreationFilter
    {
        /// <summary>
        /// Only BeforeCreateChildElements is declared here. The Infragistics interface also has
        /// AfterCreateChildElements, so a filter written against this stub need not implement it.
        /// </summary>
        bool BeforeCreateChildElements(UIElement parent);
    }

    internal static class DrawFilterHelper
    {
        /// <summary>
        /// True when the draw filter takes over the focus drawing (which the stand-in controls then leave out).
        /// </summary>
        internal static bool SuppressesFocus(IUIElementDrawFilter filter, UIElement element)
        {
            if (filter == null)
            {
                return false;
            }
            // Only Element is filled in, so the filter gets a null Graphics, an empty
            // ElementDrawingRect and default AppearanceData. Infragistics, by contrast, gives a
            // draw filter the graphics and bounds of the element it is painting.
            var drawParams = new UIElementDrawParams { Element = element };
            // The filter is asked only about the BeforeDrawFocus phase, and only to decide whether
            // focus is drawn. The other phases it requests are never passed to it, unlike
            // Infragistics, which calls DrawElement for each phase the filter returns while
            // painting.
            if ((filter.GetPhasesToFilter(ref drawParams) & DrawPhase.BeforeDrawFocus) == 0)
            {
                return false;
            }
            return filter.DrawElement(DrawPhase.BeforeDrawFocus, ref drawParams);
        }
    }

    /// <summary>
    /// A part of a control's surface: the element under the mouse, with its parent and the objects it shows.
    /// </summary>
    public abstract class UIElement
    {
        private readonly Dictionary<Type, object> contexts = new Dictionary<Type, object>();

        protected UIElement(UIElement parent)
        {
            Parent = parent;
        }

        public UIElement Parent { get; private set; }

        public Rectangle Rect { get; internal set; }

        public Control Control { get; internal set; }

        internal void AddContext(object context)
        {
            if (context != null)
            {
                contexts[context.GetType()] = context;
            }
        }

        /// <summary>
        /// The object of the given type that this element or one of its parents shows, or null.
        /// </summary>
        public object GetContext(Type type)
        {
            for (UIElement element = this; element != null; element = element.Parent)
            {
                foreach (var pair in element.contexts)
                {
                    if (type.IsAssignableFrom(pair.Key))
                    {
                        return pair.Value;
                    }
                }
            }
            return null;
        }

        public object GetContext()
        {
            foreach (var pair in contexts)
            {
                return pair.Value;
            }
            return null;
        }

        /// <summary>
        /// The nearest element of the given type among this element and its parents, or null.
        /// </summary>
        public UIElement GetAncestor(Type type)
        {
            for (UIElement element = this; element != null; element = element.Parent)
            {
                if (type.IsInstanceOfType(element))
                {
                    return element;
                }
            }
            return null;
        }
    }

    /// <summary>An element that shows text.</summary>
    public class TextUIElement : UIElement
    {
        public TextUIElement(UIElement parent, string text) : base(parent)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    /// <summary>The check mark part of a check box.</summary>
    public class CheckIndicatorUIElement : UIElement
    {
        public CheckIndicatorUIElement(UIElement parent) : base(parent)
        {
        }
    }

    /// <summary>The check box of a check editor shown inside another control.</summary>
    public class CheckEditorCheckBoxUIElement : UIElement
    {
        public CheckEditorCheckBoxUIElement(UIElement parent) : base(parent)
        {
        }
    }

    /// <summary>The element that stands for a whole control.</summary>
    public class ControlUIElementBase : UIElement
    {
        public ControlUIElementBase(Control control) : base(null)
        {
            Control = control;
        }
    }

    /// <summary>Element used where the stand-in has no finer element.</summary>
    public class EmptyUIElement : UIElement
    {
        public EmptyUIElement(UIElement parent) : base(parent)
        {
        }
    }
}

namespace Infragistics.Win.AppStyling
{
    /// <summary>
    /// Application styling. The stand-in controls keep their plain look; Load reads the style library so a broken stream still fails.
    /// </summary>
    public static class StyleManager
    {
        public static event EventHandler StyleChanged;

        public static string LoadedStyleLibrary { get; private set; }

        public static bool IsStyleLibraryLoaded { get; private set; }

        public static void Load(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            using (var reader = new StreamReader(stream))
            {
                // The library text is kept as read and is never parsed, so any readable stream
                // counts as loaded and no control changes its look. Infragistics instead reads the
                // stream as a style library and restyles the controls that use it.
                LoadedStyleLibrary = reader.ReadToEnd();
            }
            IsStyleLibraryLoaded = true;
            OnStyleChanged();
        }

        public static void Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                Load(stream);
            }
        }

        public static void Reset()
        {
            LoadedStyleLibrary = null;
            IsStyleLibraryLoaded = false;
            OnStyleChanged();
        }

        private static void OnStyleChanged()
        {
            var handler = StyleChanged;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }
    }
}

namespace Infragistics.Win.Layout
{
    public enum FillType
    {
        None = 0,
        Horizontal,
        Vertical,
        Both
    }

    public enum AnchorType
    {
        Center = 0,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft,
        Left,
        TopLeft
    }

    /// <summary>
    /// Where a control sits in a grid-bag layout: its cell, span, fill, anchor and weights.
    /// </summary>
    public class GridBagConstraint
    {
        public GridBagConstraint()
        {
            SpanX = 1;
            SpanY = 1;
            OriginX = -1;
            OriginY = -1;
        }

        public int OriginX { get; set; }

        public int OriginY { get; set; }

        public int SpanX { get; set; }

        public int SpanY { get; set; }

        public float WeightX { get; set; }

        public float WeightY { get; set; }

        public FillType Fill { get; set; }

        public AnchorType Anchor { get; set; }

        public Padding Insets { get; set; }
    }
}
