// Stand-in for Infragistics.Win.UltraWinGrid layout objects (layout, override, bands, columns, headers, rows, cells, selection, filters, events): written from this product's callers; not the library's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.FormattedLinkLabel;

namespace Infragistics.Win.UltraWinGrid
{
    #region Enums

    public enum AutoFitStyle
    {
        None = 0,
        ResizeAllColumns,
        ExtendLastColumn
    }

    public enum AllowAddNew
    {
        Default = 0,
        No,
        Yes,
        TemplateOnBottom,
        TemplateOnTop,
        FixedAddRowOnTop,
        FixedAddRowOnBottom
    }

    public enum CellClickAction
    {
        Default = 0,
        Edit,
        RowSelect,
        CellSelect,
        EditAndSelectText
    }

    public enum SelectType
    {
        Default = 0,
        None,
        Single,
        Extended,
        SingleAutoDrag,
        ExtendedAutoDrag
    }

    public enum ScrollBounds
    {
        ScrollToLastItem = 0,
        ScrollToFill
    }

    public enum ScrollStyle
    {
        Deferred = 0,
        Immediate
    }

    public enum TabNavigation
    {
        NextCell = 0,
        NextControl,
        NextControlOnLastCell
    }

    public enum Activation
    {
        AllowEdit = 0,
        ActivateOnly,
        NoEdit,
        Disabled
    }

    public enum ColumnStyle
    {
        Default = 0,
        Edit,
        EditButton,
        CheckBox,
        TriStateCheckBox,
        DropDown,
        DropDownList,
        DropDownValidate,
        Button,
        DropDownCalendar,
        Date,
        DateTime,
        Time,
        Integer,
        Double,
        Currency,
        Image,
        FormattedTextEditor,
        URL
    }

    public enum HeaderCheckBoxVisibility
    {
        Default = 0,
        Never,
        Always,
        WhenUsingCheckEditor
    }

    public enum HeaderCheckBoxSynchronization
    {
        Default = 0,
        None,
        Band,
        RowsCollection
    }

    public enum HeaderCheckBoxAlignment
    {
        Default = 0,
        Left,
        Right,
        Center,
        Top,
        Bottom
    }

    public enum SortIndicator
    {
        None = 0,
        Ascending,
        Descending,
        Disabled
    }

    public enum SortComparisonType
    {
        Default = 0,
        CaseSensitive,
        CaseInsensitive
    }

    public enum UpdateMode
    {
        OnRowChangeOrLostFocus = 0,
        OnRowChange,
        OnCellChange,
        OnCellChangeOrLostFocus,
        OnUpdate
    }

    public enum ButtonDisplayStyle
    {
        OnMouseEnter = 0,
        Always,
        OnRowActivate,
        OnCellActivate
    }

    public enum HeaderClickAction
    {
        Default = 0,
        Select,
        SortSingle,
        SortMulti,
        ExternalSortSingle,
        ExternalSortMulti
    }

    public enum FilterComparisionOperator
    {
        Equals = 0,
        NotEquals,
        LessThan,
        LessThanOrEqualTo,
        GreaterThan,
        GreaterThanOrEqualTo,
        Like,
        Match,
        NotLike,
        DoesNotMatch,
        StartsWith,
        DoesNotStartWith,
        EndsWith,
        DoesNotEndWith,
        Contains,
        DoesNotContain,
        Custom
    }

    public enum FilterLogicalOperator
    {
        And = 0,
        Or
    }

    public enum RowFilterMode
    {
        Default = 0,
        AllRowsInBand,
        SiblingRowsOnly
    }

    public enum GridItemType
    {
        Row = 0,
        Cell,
        Column,
        Header,
        Band
    }

    #endregion

    /// <summary>
    /// Strings of the grid that an application can replace.
    /// </summary>
    public static class Resources
    {
        private static readonly ResourceCustomizer customizer = new ResourceCustomizer();

        public static ResourceCustomizer Customizer
        {
            get { return customizer; }
        }
    }

    /// <summary>
    /// Behaviour defaults for a layout or a band.
    /// </summary>
    public class UltraGridOverride
    {
        private readonly Action changed;
        private AllowAddNew allowAddNew;
        private DefaultableBoolean allowDelete;
        private DefaultableBoolean allowUpdate;
        private DefaultableBoolean allowRowFiltering;
        private CellClickAction cellClickAction;
        private DefaultableBoolean rowSelectors;
        private SelectType selectTypeRow;
        private SelectType selectTypeCell;
        private SelectType selectTypeCol;
        private HeaderClickAction headerClickAction;
        private IFilterUIProvider filterUIProvider;
        private UIElementBorderStyle borderStyleCell;
        private UIElementBorderStyle borderStyleRow;
        private Appearance rowAppearance;
        private Appearance cellAppearance;
        private Appearance headerAppearance;
        private Appearance selectedRowAppearance;
        private Appearance activeRowAppearance;

        internal UltraGridOverride(Action changed)
        {
            this.changed = changed ?? (() => { });
        }

        public AllowAddNew AllowAddNew
        {
            get { return allowAddNew; }
            set { allowAddNew = value; changed(); }
        }

        public DefaultableBoolean AllowDelete
        {
            get { return allowDelete; }
            set { allowDelete = value; changed(); }
        }

        public DefaultableBoolean AllowUpdate
        {
            get { return allowUpdate; }
            set { allowUpdate = value; changed(); }
        }

        public DefaultableBoolean AllowRowFiltering
        {
            get { return allowRowFiltering; }
            set { allowRowFiltering = value; changed(); }
        }

        public CellClickAction CellClickAction
        {
            get { return cellClickAction; }
            set { cellClickAction = value; changed(); }
        }

        public DefaultableBoolean RowSelectors
        {
            get { return rowSelectors; }
            set { rowSelectors = value; changed(); }
        }

        public SelectType SelectTypeRow
        {
            get { return selectTypeRow; }
            set { selectTypeRow = value; changed(); }
        }

        public SelectType SelectTypeCell
        {
            get { return selectTypeCell; }
            set { selectTypeCell = value; changed(); }
        }

        public SelectType SelectTypeCol
        {
            get { return selectTypeCol; }
            set { selectTypeCol = value; changed(); }
        }

        public HeaderClickAction HeaderClickAction
        {
            get { return headerClickAction; }
            set { headerClickAction = value; changed(); }
        }

        /// <summary>The provider that shows the filter menu of a column.</summary>
        public IFilterUIProvider FilterUIProvider
        {
            get { return filterUIProvider; }
            set { filterUIProvider = value; changed(); }
        }

        public UIElementBorderStyle BorderStyleCell
        {
            get { return borderStyleCell; }
            set { borderStyleCell = value; changed(); }
        }

        public UIElementBorderStyle BorderStyleRow
        {
            get { return borderStyleRow; }
            set { borderStyleRow = value; changed(); }
        }

        public Appearance RowAppearance
        {
            get { return rowAppearance ?? (rowAppearance = new Appearance()); }
            set { rowAppearance = value; changed(); }
        }

        public Appearance CellAppearance
        {
            get { return cellAppearance ?? (cellAppearance = new Appearance()); }
            set { cellAppearance = value; changed(); }
        }

        public Appearance HeaderAppearance
        {
            get { return headerAppearance ?? (headerAppearance = new Appearance()); }
            set { headerAppearance = value; changed(); }
        }

        public Appearance SelectedRowAppearance
        {
            get { return selectedRowAppearance ?? (selectedRowAppearance = new Appearance()); }
            set { selectedRowAppearance = value; changed(); }
        }

        public Appearance ActiveRowAppearance
        {
            get { return activeRowAppearance ?? (activeRowAppearance = new Appearance()); }
            set { activeRowAppearance = value; changed(); }
        }

        public RowFilterMode RowFilterMode { get; set; }

        public string ForceApplyResources { get; set; }
    }

    /// <summary>
    /// The settings of a grid: bands, defaults, fitting and scrolling.
    /// </summary>
    public class UltraGridLayout
    {
        private readonly UltraGrid grid;
        private readonly BandsCollection bands;
        private readonly BandsSerializer bandsSerializer;
        private readonly UltraGridOverride gridOverride;
        private readonly UltraGridUIElement uiElement;
        private AutoFitStyle autoFitStyle;
        private Appearance appearance;

        internal UltraGridLayout(UltraGrid grid)
        {
            this.grid = grid;
            bands = new BandsCollection(this);
            bandsSerializer = new BandsSerializer(this);
            gridOverride = new UltraGridOverride(OnChanged);
            uiElement = new UltraGridUIElement(grid);
        }

        public UltraGrid Grid
        {
            get { return grid; }
        }

        public BandsCollection Bands
        {
            get { return bands; }
        }

        /// <summary>Where the designer puts the bands it defines.</summary>
        public BandsSerializer BandsSerializer
        {
            get { return bandsSerializer; }
        }

        public UltraGridOverride Override
        {
            get { return gridOverride; }
        }

        public AutoFitStyle AutoFitStyle
        {
            get { return autoFitStyle; }
            set { autoFitStyle = value; OnChanged(); }
        }

        public Appearance Appearance
        {
            get { return appearance ?? (appearance = new Appearance()); }
            set { appearance = value; OnChanged(); }
        }

        public int MaxRowScrollRegions { get; set; }

        public int MaxColScrollRegions { get; set; }

        public ScrollBounds ScrollBounds { get; set; }

        public ScrollStyle ScrollStyle { get; set; }

        public TabNavigation TabNavigation { get; set; }

        public UIElementBorderStyle BorderStyle { get; set; }

        public string ForceApplyResources { get; set; }

        /// <summary>The element for the whole grid; gives the element under a point and the one last entered by the mouse.</summary>
        public UltraGridUIElement UIElement
        {
            get { return uiElement; }
        }

        internal void OnChanged()
        {
            if (grid != null)
            {
                grid.OnLayoutChanged();
            }
        }
    }

    /// <summary>
    /// The bands of a layout.
    /// </summary>
    public class BandsCollection : SubObjectsCollectionBase<UltraGridBand>
    {
        private readonly UltraGridLayout layout;

        internal BandsCollection(UltraGridLayout layout)
        {
            this.layout = layout;
        }

        public new UltraGridBand this[int index]
        {
            get
            {
                if (index == 0 && Items.Count == 0)
                {
                    Add(new UltraGridBand("Band 0", -1));
                }
                return Items[index];
            }
        }

        public UltraGridBand this[string key]
        {
            get { return Items.FirstOrDefault(b => string.Equals(b.Key, key, StringComparison.OrdinalIgnoreCase)); }
        }

        internal void Add(UltraGridBand band)
        {
            band.Layout = layout;
            band.Index = Items.Count;
            Items.Add(band);
            layout.OnChanged();
        }

        internal void Clear()
        {
            Items.Clear();
        }
    }

    /// <summary>
    /// Takes the bands that a designer defines.
    /// </summary>
    public class BandsSerializer
    {
        private readonly UltraGridLayout layout;

        internal BandsSerializer(UltraGridLayout layout)
        {
            this.layout = layout;
        }

        public void Add(UltraGridBand band)
        {
            var existing = layout.Bands.FirstOrDefault(b => b.Index == band.Index || string.Equals(b.Key, band.Key, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                existing.MergeFrom(band);
                return;
            }
            layout.Bands.Add(band);
        }

        public void AddRange(UltraGridBand[] bands)
        {
            foreach (var band in bands)
            {
                Add(band);
            }
        }
    }

    /// <summary>
    /// A band: the columns and sort order of one level of rows.
    /// </summary>
    public class UltraGridBand
    {
        private readonly ColumnsCollection columns;
        private readonly SortedColumnsCollection sortedColumns;
        private readonly UltraGridOverride bandOverride;
        private readonly ColumnFiltersCollection columnFilters;

        public UltraGridBand(string key, int parentIndex)
        {
            Key = key;
            ParentIndex = parentIndex;
            columns = new ColumnsCollection(this);
            sortedColumns = new SortedColumnsCollection(this);
            bandOverride = new UltraGridOverride(OnChanged);
            columnFilters = new ColumnFiltersCollection(this);
        }

        public string Key { get; set; }

        public int Index { get; internal set; }

        internal int ParentIndex { get; private set; }

        public UltraGridLayout Layout { get; internal set; }

        public ColumnsCollection Columns
        {
            get { return columns; }
        }

        public SortedColumnsCollection SortedColumns
        {
            get { return sortedColumns; }
        }

        public bool HasSortedColumns
        {
            get { return sortedColumns.Count > 0; }
        }

        public UltraGridOverride Override
        {
            get { return bandOverride; }
        }

        public ColumnFiltersCollection ColumnFilters
        {
            get { return columnFilters; }
        }

        public bool Hidden { get; set; }

        public string ForceApplyResources { get; set; }

        internal UltraGrid Grid
        {
            get { return Layout == null ? null : Layout.Grid; }
        }

        internal T Resolve<T>(Func<UltraGridOverride, T> getter, T defaultValue)
        {
            var value = getter(bandOverride);
            if (!Equals(value, default(T)))
            {
                return value;
            }
            if (Layout != null)
            {
                value = getter(Layout.Override);
                if (!Equals(value, default(T)))
                {
                    return value;
                }
            }
            return defaultValue;
        }

        internal void MergeFrom(UltraGridBand other)
        {
            foreach (var column in other.Columns.ToList())
            {
                if (!columns.Exists(column.Key))
                {
                    columns.Add(column);
                }
            }
            foreach (var pair in other.SortedColumns.Entries)
            {
                var column = columns[pair.Key.Key];
                sortedColumns.Add(column, pair.Value);
            }
        }

        internal void OnChanged()
        {
            if (Layout != null)
            {
                Layout.OnChanged();
            }
        }

        internal void OnSortChanged()
        {
            var grid = Grid;
            if (grid != null)
            {
                grid.OnSortChanged();
            }
        }
    }

    /// <summary>
    /// The columns of a band, found by key or index.
    /// </summary>
    public class ColumnsCollection : SubObjectsCollectionBase<UltraGridColumn>
    {
        private readonly UltraGridBand band;

        internal ColumnsCollection(UltraGridBand band)
        {
            this.band = band;
        }

        public UltraGridColumn this[string key]
        {
            get
            {
                var column = Items.FirstOrDefault(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
                if (column == null)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Key not found: '{0}'", key), "key");
                }
                return column;
            }
        }

        public new UltraGridColumn this[int index]
        {
            get { return Items[index]; }
        }

        public bool Exists(string key)
        {
            return Items.Any(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public UltraGridColumn Add(string key)
        {
            return Add(new UltraGridColumn(key));
        }

        public UltraGridColumn Add(string key, string caption)
        {
            var column = new UltraGridColumn(key);
            column.Header.Caption = caption;
            return Add(column);
        }

        public UltraGridColumn Add(UltraGridColumn column)
        {
            column.Band = band;
            column.Index = Items.Count;
            Items.Add(column);
            if (column.PendingSortIndicator != SortIndicator.None && column.PendingSortIndicator != SortIndicator.Disabled)
            {
                band.SortedColumns.Add(column, column.PendingSortIndicator == SortIndicator.Descending);
            }
            band.OnChanged();
            return column;
        }

        /// <summary>Adds columns given as UltraGridColumn objects.</summary>
        public void AddRange(object[] columns)
        {
            foreach (var column in columns.Cast<UltraGridColumn>())
            {
                Add(column);
            }
        }

        public void Remove(UltraGridColumn column)
        {
            if (Items.Remove(column))
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    Items[i].Index = i;
                }
                band.OnChanged();
            }
        }

        internal void Clear()
        {
            Items.Clear();
        }
    }

    /// <summary>
    /// The columns a band sorts by, in order, each ascending or descending.
    /// </summary>
    public class SortedColumnsCollection : SubObjectsCollectionBase<UltraGridColumn>
    {
        private readonly UltraGridBand band;
        private readonly Dictionary<UltraGridColumn, bool> descending = new Dictionary<UltraGridColumn, bool>();

        internal SortedColumnsCollection(UltraGridBand band)
        {
            this.band = band;
        }

        internal IEnumerable<KeyValuePair<UltraGridColumn, bool>> Entries
        {
            get { return Items.Select(c => new KeyValuePair<UltraGridColumn, bool>(c, descending[c])); }
        }

        public int Add(UltraGridColumn column, bool descending)
        {
            return Add(column, descending, false);
        }

        /// <summary>
        /// The groupBy argument is ignored in this stub, which only sorts; in Infragistics, true
        /// also groups the band's rows by the column.
        /// </summary>
        public int Add(UltraGridColumn column, bool descending, bool groupBy)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            if (!Items.Contains(column))
            {
                Items.Add(column);
            }
            this.descending[column] = descending;
            column.SetSortIndicatorFromBand(descending ? SortIndicator.Descending : SortIndicator.Ascending);
            band.OnSortChanged();
            return Items.IndexOf(column);
        }

        public void Remove(UltraGridColumn column)
        {
            if (Items.Remove(column))
            {
                descending.Remove(column);
                column.SetSortIndicatorFromBand(SortIndicator.None);
                band.OnSortChanged();
            }
        }

        public void Clear()
        {
            foreach (var column in Items)
            {
                column.SetSortIndicatorFromBand(SortIndicator.None);
            }
            Items.Clear();
            descending.Clear();
            band.OnSortChanged();
        }

        internal bool IsDescending(UltraGridColumn column)
        {
            bool value;
            return descending.TryGetValue(column, out value) && value;
        }
    }

    /// <summary>
    /// The header of a column: caption, position and its optional check box.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ColumnHeader
    {
        private readonly UltraGridColumn column;
        private string caption;
        private int visiblePosition = -1;
        private HeaderCheckBoxVisibility checkBoxVisibility;
        private HeaderCheckBoxSynchronization checkBoxSynchronization;
        private HeaderCheckBoxAlignment checkBoxAlignment;
        private Appearance appearance;

        internal ColumnHeader(UltraGridColumn column)
        {
            this.column = column;
        }

        public UltraGridColumn Column
        {
            get { return column; }
        }

        public string Caption
        {
            get { return caption ?? column.Key; }
            set { caption = value; column.OnChanged(); }
        }

        public int VisiblePosition
        {
            get { return visiblePosition; }
            set { visiblePosition = value; column.OnChanged(); }
        }

        public Appearance Appearance
        {
            get { return appearance ?? (appearance = new Appearance()); }
            set { appearance = value; column.OnChanged(); }
        }

        public string ToolTipText { get; set; }

        public HeaderCheckBoxVisibility CheckBoxVisibility
        {
            get { return checkBoxVisibility; }
            set { checkBoxVisibility = value; column.OnChanged(); }
        }

        /// <summary>
        /// With Band or RowsCollection the header check state follows the cell values and checking the header sets them;
        /// setting it again makes the header read its state from the cells anew.
        /// </summary>
        public HeaderCheckBoxSynchronization CheckBoxSynchronization
        {
            get { return checkBoxSynchronization; }
            set
            {
                checkBoxSynchronization = value;
                column.InvalidateHeader();
            }
        }

        public HeaderCheckBoxAlignment CheckBoxAlignment
        {
            get { return checkBoxAlignment; }
            set { checkBoxAlignment = value; column.InvalidateHeader(); }
        }

        public bool Hidden { get; set; }

        public bool Enabled { get; set; } = true;

        public string ForceApplyResources { get; set; }

        internal bool ShowsCheckBox
        {
            get { return checkBoxVisibility == HeaderCheckBoxVisibility.Always || (checkBoxVisibility == HeaderCheckBoxVisibility.WhenUsingCheckEditor && column.ShowsCheckBoxCells); }
        }

        internal bool IsSynchronized
        {
            get { return checkBoxSynchronization == HeaderCheckBoxSynchronization.Band || checkBoxSynchronization == HeaderCheckBoxSynchronization.RowsCollection || checkBoxSynchronization == HeaderCheckBoxSynchronization.Default; }
        }

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>
    /// A column of a band: key, header, width, editing and display settings, bound to a property of the list items.
    /// </summary>
    public class UltraGridColumn
    {
        private readonly ColumnHeader header;
        private string key;
        private bool hidden;
        private int width = 100;
        private int minWidth;
        private int maxWidth;
        private bool lockedWidth;
        private Activation cellActivation;
        private CellClickAction cellClickAction;
        private ColumnStyle style;
        private string format;
        private IValueList valueList;
        private IComparer sortComparer;
        private SortIndicator sortIndicator;
        private ButtonDisplayStyle buttonDisplayStyle;
        private Appearance cellAppearance;
        private Appearance cellButtonAppearance;
        private Type dataType;
        private DefaultableBoolean allowRowFiltering;
        private EmbeddableEditorBase editor;
        private CheckState headerCheckState = CheckState.Unchecked;

        public UltraGridColumn(string key)
        {
            this.key = key;
            header = new ColumnHeader(this);
        }

        /// <summary>A designer column at a position of its band.</summary>
        public UltraGridColumn(string key, int index) : this(key)
        {
            Index = index;
        }

        /// <summary>A designer column with its sort settings; a sort indicator of Ascending or Descending sorts the band by it.</summary>
        public UltraGridColumn(string key, int index, object valueList, int sortIndex, SortIndicator sortIndicator, bool hidden) : this(key)
        {
            this.valueList = valueList as IValueList;
            this.sortIndicator = sortIndicator;
            this.hidden = hidden;
            PendingSortIndicator = sortIndicator;
        }

        internal SortIndicator PendingSortIndicator { get; private set; }

        public string Key
        {
            get { return key; }
            set { key = value; OnChanged(); }
        }

        public int Index { get; internal set; }

        public UltraGridBand Band { get; internal set; }

        public ColumnHeader Header
        {
            get { return header; }
        }

        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; OnChanged(); }
        }

        public int Width
        {
            get { return width; }
            set { width = Math.Max(0, value); OnChanged(); }
        }

        public int MinWidth
        {
            get { return minWidth; }
            set { minWidth = value; OnChanged(); }
        }

        public int MaxWidth
        {
            get { return maxWidth; }
            set { maxWidth = value; OnChanged(); }
        }

        public bool LockedWidth
        {
            get { return lockedWidth; }
            set { lockedWidth = value; OnChanged(); }
        }

        public Activation CellActivation
        {
            get { return cellActivation; }
            set { cellActivation = value; OnChanged(); }
        }

        public CellClickAction CellClickAction
        {
            get { return cellClickAction; }
            set { cellClickAction = value; OnChanged(); }
        }

        public ColumnStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                editor = null;
                OnChanged();
            }
        }

        /// <summary>A .NET format string for the cell values.</summary>
        public string Format
        {
            get { return format; }
            set { format = value; OnChanged(); }
        }

        public IFormatProvider FormatInfo { get; set; }

        public IValueList ValueList
        {
            get { return valueList; }
            set { valueList = value; OnChanged(); }
        }

        /// <summary>Compares two UltraGridCell objects of this column when the band sorts by it.</summary>
        public IComparer SortComparer
        {
            get { return sortComparer; }
            set { sortComparer = value; OnSortChanged(); }
        }

        public SortComparisonType SortComparisonType { get; set; }

        /// <summary>
        /// Ascending or Descending sort the band by this column alone; None removes the sort; Disabled keeps header clicks from sorting.
        /// </summary>
        public SortIndicator SortIndicator
        {
            get { return sortIndicator; }
            set
            {
                sortIndicator = value;
                if (Band == null)
                {
                    PendingSortIndicator = value;
                    return;
                }
                if (value == SortIndicator.Ascending || value == SortIndicator.Descending)
                {
                    Band.SortedColumns.Clear();
                    Band.SortedColumns.Add(this, value == SortIndicator.Descending);
                }
                else if (Band.SortedColumns.Contains(this))
                {
                    Band.SortedColumns.Remove(this);
                    sortIndicator = value;
                }
                OnChanged();
            }
        }

        public ButtonDisplayStyle ButtonDisplayStyle
        {
            get { return buttonDisplayStyle; }
            set { buttonDisplayStyle = value; OnChanged(); }
        }

        public Appearance CellAppearance
        {
            get { return cellAppearance ?? (cellAppearance = new Appearance()); }
            set { cellAppearance = value; OnChanged(); }
        }

        public Appearance CellButtonAppearance
        {
            get { return cellButtonAppearance ?? (cellButtonAppearance = new Appearance()); }
            set { cellButtonAppearance = value; OnChanged(); }
        }

        internal bool HasCellAppearance
        {
            get { return cellAppearance != null; }
        }

        internal bool HasCellButtonAppearance
        {
            get { return cellButtonAppearance != null; }
        }

        /// <summary>The type of the values; from the bound property unless set.</summary>
        public Type DataType
        {
            get
            {
                if (dataType != null)
                {
                    return dataType;
                }
                return PropertyDescriptor != null ? PropertyDescriptor.PropertyType : typeof(string);
            }
            set { dataType = value; OnChanged(); }
        }

        public DefaultableBoolean AllowRowFiltering
        {
            get { return allowRowFiltering; }
            set { allowRowFiltering = value; OnChanged(); }
        }

        public DefaultableBoolean AllowGroupBy { get; set; }

        public string NullText { get; set; }

        public int VertScrollBar { get; set; }

        public bool IsBound
        {
            get { return PropertyDescriptor != null; }
        }

        public string ForceApplyResources { get; set; }

        public object Tag { get; set; }

        /// <summary>The editor of the cells; FormattedTextEditor columns have a FormattedLinkEditor whose LinkClicked reports link clicks.</summary>
        public EmbeddableEditorBase Editor
        {
            get
            {
                if (editor == null)
                {
                    if (style == ColumnStyle.FormattedTextEditor || style == ColumnStyle.URL)
                    {
                        editor = new FormattedLinkEditor();
                    }
                    else
                    {
                        editor = new EmbeddableEditorBase(() => Band != null && Band.Grid != null ? Band.Grid.CurrentEditText : null);
                    }
                }
                return editor;
            }
        }

        internal PropertyDescriptor PropertyDescriptor { get; set; }

        internal bool ShowsCheckBoxCells
        {
            get
            {
                if (style == ColumnStyle.CheckBox || style == ColumnStyle.TriStateCheckBox)
                {
                    return true;
                }
                if (style != ColumnStyle.Default)
                {
                    return false;
                }
                var type = Nullable.GetUnderlyingType(DataType) ?? DataType;
                return type == typeof(bool) || type == typeof(CheckState);
            }
        }

        internal bool ShowsImageCells
        {
            get { return style == ColumnStyle.Image || typeof(Image).IsAssignableFrom(DataType); }
        }

        internal bool IsFilteringAllowed
        {
            get
            {
                if (allowRowFiltering != DefaultableBoolean.Default)
                {
                    return allowRowFiltering == DefaultableBoolean.True;
                }
                return Band != null && Band.Resolve(o => o.AllowRowFiltering, DefaultableBoolean.False) == DefaultableBoolean.True;
            }
        }

        internal CellClickAction ResolvedCellClickAction
        {
            get
            {
                if (cellClickAction != CellClickAction.Default)
                {
                    return cellClickAction;
                }
                return Band == null ? CellClickAction.Edit : Band.Resolve(o => o.CellClickAction, CellClickAction.Edit);
            }
        }

        /// <summary>True when the user may change the cell values of this column.</summary>
        internal bool IsEditable
        {
            get
            {
                if (cellActivation != Activation.AllowEdit)
                {
                    return false;
                }
                if (Band != null && Band.Resolve(o => o.AllowUpdate, DefaultableBoolean.True) == DefaultableBoolean.False)
                {
                    return false;
                }
                return PropertyDescriptor == null || !PropertyDescriptor.IsReadOnly;
            }
        }

        /// <summary>
        /// The check state of the header box: taken from the cells of the given rows when the header is synchronized.
        /// </summary>
        public CheckState GetHeaderCheckedState(RowsCollection rows)
        {
            if (!header.IsSynchronized || rows == null)
            {
                return headerCheckState;
            }
            bool anyChecked = false;
            bool anyUnchecked = false;
            foreach (var row in rows.Where(r => !r.IsFilteredOut && !r.Hidden))
            {
                if (IsChecked(row.Cells[this].Value))
                {
                    anyChecked = true;
                }
                else
                {
                    anyUnchecked = true;
                }
            }
            if (anyChecked && anyUnchecked)
            {
                return CheckState.Indeterminate;
            }
            if (anyChecked)
            {
                return CheckState.Checked;
            }
            if (anyUnchecked)
            {
                return CheckState.Unchecked;
            }
            return headerCheckState;
        }

        /// <summary>
        /// Sets the header box; when the header is synchronized the cells of the rows take the value too.
        /// </summary>
        public void SetHeaderCheckedState(RowsCollection rows, CheckState state)
        {
            headerCheckState = state;
            if (header.IsSynchronized && rows != null && state != CheckState.Indeterminate)
            {
                bool value = state == CheckState.Checked;
                foreach (var row in rows.Where(r => !r.IsFilteredOut && !r.Hidden).ToList())
                {
                    row.Cells[this].SetValueInternal(value, false);
                }
                var grid = Band == null ? null : Band.Grid;
                if (grid != null)
                {
                    grid.OnCellValuesChanged();
                }
            }
            InvalidateHeader();
        }

        internal void SetSortIndicatorFromBand(SortIndicator indicator)
        {
            if (sortIndicator != SortIndicator.Disabled || indicator != SortIndicator.None)
            {
                sortIndicator = indicator;
            }
            InvalidateHeader();
        }

        internal static bool IsChecked(object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }
            if (value is CheckState)
            {
                return (CheckState)value == CheckState.Checked;
            }
            return false;
        }

        internal void OnChanged()
        {
            if (Band != null)
            {
                Band.OnChanged();
            }
        }

        internal void OnSortChanged()
        {
            if (Band != null)
            {
                Band.OnSortChanged();
            }
        }

        internal void InvalidateHeader()
        {
            var grid = Band == null ? null : Band.Grid;
            if (grid != null)
            {
                grid.InvalidateColumnHeader(this);
            }
        }

        public override string ToString()
        {
            return key;
        }
    }

    /// <summary>
    /// What rows have in common: they can be selected.
    /// </summary>
    public abstract class GridItemBase
    {
        public abstract bool Selected { get; set; }
    }

    /// <summary>
    /// A row of the grid, standing for one item of the bound list.
    /// </summary>
    public class UltraGridRow : GridItemBase
    {
        private readonly UltraGrid grid;
        private readonly CellsCollection cells;
        private Appearance appearance;
        private bool hidden;

        internal UltraGridRow(UltraGrid grid, UltraGridBand band, object listObject, int listIndex)
        {
            this.grid = grid;
            Band = band;
            ListObject = listObject;
            ListIndex = listIndex;
            cells = new CellsCollection(this);
        }

        public UltraGridBand Band { get; private set; }

        /// <summary>The list item the row shows.</summary>
        public object ListObject { get; internal set; }

        /// <summary>Position of the item in the bound list.</summary>
        public int ListIndex { get; internal set; }

        /// <summary>Position of the row among the grid's rows, in their shown order.</summary>
        public int Index
        {
            get { return grid.RowsInternal.IndexOf(this); }
        }

        public int VisibleIndex
        {
            get { return grid.DisplayIndexOf(this); }
        }

        public CellsCollection Cells
        {
            get { return cells; }
        }

        public override bool Selected
        {
            get { return grid.SelectedInternal.Rows.Contains(this); }
            set
            {
                if (value)
                {
                    grid.SelectedInternal.Rows.Add(this);
                }
                else
                {
                    grid.SelectedInternal.Rows.Remove(this);
                }
            }
        }

        public bool IsActiveRow
        {
            get { return grid.ActiveRow == this; }
        }

        public bool Hidden
        {
            get { return hidden; }
            set
            {
                hidden = value;
                grid.OnRowVisibilityChanged();
            }
        }

        public bool IsFilteredOut { get; internal set; }

        /// <summary>
        /// Always true in this stub, which makes no special rows; in Infragistics it is false for
        /// group-by rows.
        /// </summary>
        public bool IsDataRow
        {
            get { return true; }
        }

        /// <summary>
        /// Always false here because this stub never creates group-by rows; in Infragistics it is
        /// true for the rows the grid makes when a band is grouped by a column.
        /// </summary>
        public bool IsGroupByRow
        {
            get { return false; }
        }

        /// <summary>
        /// Stored only: the column's IsEditable check reads CellActivation, the overrides and the
        /// property descriptor, never this value, while in Infragistics a row's Activation also
        /// limits activating and editing its cells.
        /// </summary>
        public Activation Activation { get; set; }

        public string ToolTipText { get; set; }

        public object Tag { get; set; }

        public Appearance Appearance
        {
            get { return appearance ?? (appearance = new Appearance()); }
            set { appearance = value; grid.InvalidateRowView(this); }
        }

        internal bool HasAppearance
        {
            get { return appearance != null; }
        }

        public object GetCellValue(string columnKey)
        {
            return cells[columnKey].Value;
        }

        public object GetCellValue(UltraGridColumn column)
        {
            return cells[column].Value;
        }

        public string GetCellText(UltraGridColumn column)
        {
            return cells[column].Text;
        }

        /// <summary>Makes this the active row.</summary>
        public bool Activate()
        {
            grid.ActiveRow = this;
            return grid.ActiveRow == this;
        }

        /// <summary>Reads the values again from the list item.</summary>
        public void Refresh()
        {
            grid.InvalidateRowView(this);
        }

        public void Refresh(RefreshRow action)
        {
            if (action == RefreshRow.FireInitializeRow || action == RefreshRow.ReloadData)
            {
                grid.RaiseInitializeRow(this, true);
            }
            Refresh();
        }

        public void Delete()
        {
            Delete(false);
        }

        /// <summary>
        /// The displayPrompt argument is ignored in this stub and no confirmation is shown; in
        /// Infragistics, true makes the grid ask the user before the row is deleted.
        /// </summary>
        public bool Delete(bool displayPrompt)
        {
            var list = grid.BoundList;
            if (list == null || list.IsReadOnly || list.IsFixedSize)
            {
                return false;
            }
            list.Remove(ListObject);
            grid.OnListChangedWithoutNotification();
            return true;
        }
    }

    public enum RefreshRow
    {
        RefreshDisplay = 0,
        FireInitializeRow,
        ReloadData
    }

    /// <summary>
    /// The rows of the grid in shown order, including the rows a filter hides.
    /// </summary>
    public class RowsCollection : SubObjectsCollectionBase<UltraGridRow>
    {
        private readonly UltraGrid grid;

        internal RowsCollection(UltraGrid grid)
        {
            this.grid = grid;
        }

        internal List<UltraGridRow> List
        {
            get { return Items; }
        }

        public UltraGridBand Band
        {
            get { return grid.DisplayLayout.Bands.Count > 0 ? grid.DisplayLayout.Bands[0] : null; }
        }

        /// <summary>The first row that is neither hidden nor filtered out, or null.</summary>
        public UltraGridRow FirstVisibleCardRow
        {
            get { return Items.FirstOrDefault(r => !r.Hidden && !r.IsFilteredOut); }
        }

        public UltraGridRow GetRowWithListIndex(int listIndex)
        {
            return Items.FirstOrDefault(r => r.ListIndex == listIndex);
        }

        /// <summary>The rows that no filter hides.</summary>
        public UltraGridRow[] GetFilteredInNonGroupByRows()
        {
            return Items.Where(r => !r.IsFilteredOut).ToArray();
        }

        public UltraGridRow[] GetFilteredOutNonGroupByRows()
        {
            return Items.Where(r => r.IsFilteredOut).ToArray();
        }

        public int FilteredInRowCount
        {
            get { return Items.Count(r => !r.IsFilteredOut); }
        }

        public int VisibleRowCount
        {
            get { return Items.Count(r => !r.IsFilteredOut && !r.Hidden); }
        }

        /// <summary>Reads all values again from the list items.</summary>
        public void Refresh(RefreshRow action)
        {
            foreach (var row in Items.ToList())
            {
                row.Refresh(action);
            }
        }
    }

    /// <summary>
    /// The cells of a row, found by column key, column or index.
    /// </summary>
    public class CellsCollection : SubObjectsCollectionBase<UltraGridCell>
    {
        private readonly UltraGridRow row;
        private readonly Dictionary<UltraGridColumn, UltraGridCell> cells = new Dictionary<UltraGridColumn, UltraGridCell>();

        internal CellsCollection(UltraGridRow row)
        {
            this.row = row;
        }

        protected override IList InnerItems
        {
            get { return row.Band.Columns.Select(c => this[c]).ToList(); }
        }

        public UltraGridCell this[UltraGridColumn column]
        {
            get
            {
                UltraGridCell cell;
                if (!cells.TryGetValue(column, out cell))
                {
                    cell = new UltraGridCell(row, column);
                    cells[column] = cell;
                }
                return cell;
            }
        }

        public UltraGridCell this[string columnKey]
        {
            get { return this[row.Band.Columns[columnKey]]; }
        }

        public new UltraGridCell this[int index]
        {
            get { return this[row.Band.Columns[index]]; }
        }

        public bool Exists(string columnKey)
        {
            return row.Band.Columns.Exists(columnKey);
        }

        internal bool HasCell(UltraGridColumn column)
        {
            return cells.ContainsKey(column);
        }

        internal UltraGridCell Peek(UltraGridColumn column)
        {
            UltraGridCell cell;
            cells.TryGetValue(column, out cell);
            return cell;
        }
    }

    /// <summary>
    /// A cell: the value of one column for one row, read from and written to the list item.
    /// </summary>
    public class UltraGridCell
    {
        private object unboundValue;
        private Appearance appearance;
        private string toolTipText;

        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public UltraGridRow Row { get; private set; }

        public UltraGridColumn Column { get; private set; }

        public UltraGridBand Band
        {
            get { return Column.Band; }
        }

        public object Value
        {
            get
            {
                var descriptor = Column.PropertyDescriptor;
                if (descriptor != null && Row.ListObject != null)
                {
                    return descriptor.GetValue(Row.ListObject);
                }
                return unboundValue;
            }
            set { SetValueInternal(value, true); }
        }

        /// <summary>The value as shown, after the column's value list and format.</summary>
        public string Text
        {
            get { return GridText.Format(Column, Value); }
        }

        public Appearance Appearance
        {
            get
            {
                if (appearance == null)
                {
                    appearance = new Appearance();
                    appearance.Changed += delegate { Invalidate(); };
                }
                return appearance;
            }
            set
            {
                appearance = value;
                Invalidate();
            }
        }

        internal bool HasAppearance
        {
            get { return appearance != null; }
        }

        public string ToolTipText
        {
            get { return toolTipText; }
            set { toolTipText = value; }
        }

        /// <summary>
        /// Stored only, as with the row's Activation: nothing in this stub reads it, while in
        /// Infragistics a cell's Activation decides whether that cell can be activated or edited.
        /// </summary>
        public Activation Activation { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Only a flag in this stub: setting it leaves the grid's Selected.Cells unchanged, whereas
        /// in Infragistics selecting a cell adds it to that collection.
        /// </summary>
        public bool Selected { get; set; }

        public bool IsActiveCell
        {
            get { return Column.Band.Grid != null && Column.Band.Grid.ActiveCell == this; }
        }

        public void Activate()
        {
            var grid = Column.Band.Grid;
            if (grid != null)
            {
                grid.ActiveCell = this;
            }
        }

        public void Refresh()
        {
            Invalidate();
        }

        internal void SetValueInternal(object value, bool notifyGrid)
        {
            var descriptor = Column.PropertyDescriptor;
            if (descriptor != null && Row.ListObject != null)
            {
                descriptor.SetValue(Row.ListObject, GridText.ConvertTo(value, descriptor.PropertyType));
            }
            else
            {
                unboundValue = value;
            }
            if (notifyGrid)
            {
                var grid = Column.Band.Grid;
                if (grid != null)
                {
                    grid.OnCellValueChanged(this);
                }
            }
        }

        private void Invalidate()
        {
            var grid = Column.Band.Grid;
            if (grid != null)
            {
                grid.InvalidateRowView(Row);
            }
        }
    }

    internal static class GridText
    {
        internal static string Format(UltraGridColumn column, object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return column.NullText ?? string.Empty;
            }
            if (column.ValueList != null)
            {
                var text = column.ValueList.GetText(value);
                if (text != null)
                {
                    return text;
                }
            }
            if (column.Style == ColumnStyle.FormattedTextEditor || column.Style == ColumnStyle.URL)
            {
                return FormattedText.Parse(value.ToString()).PlainText;
            }
            var formattable = value as IFormattable;
            if (formattable != null && !string.IsNullOrEmpty(column.Format))
            {
                return formattable.ToString(column.Format, column.FormatInfo ?? CultureInfo.CurrentCulture);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value))
            {
                return value;
            }
            try
            {
                if (underlying.IsEnum)
                {
                    return value is string ? Enum.Parse(underlying, (string)value) : Enum.ToObject(underlying, value);
                }
                if (underlying == typeof(Guid))
                {
                    return new Guid(value.ToString());
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                {
                    return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
                }
                var converter = TypeDescriptor.GetConverter(underlying);
                if (converter.CanConvertFrom(value.GetType()))
                {
                    return converter.ConvertFrom(value);
                }
            }
            catch (FormatException)
            {
            }
            return value;
        }
    }

    /// <summary>
    /// The selected items of the grid.
    /// </summary>
    public class Selected
    {
        private readonly SelectedRowsCollection rows;
        private readonly SelectedCellsCollection cells = new SelectedCellsCollection();

        internal Selected(UltraGrid grid)
        {
            rows = new SelectedRowsCollection(grid);
        }

        public SelectedRowsCollection Rows
        {
            get { return rows; }
        }

        public SelectedCellsCollection Cells
        {
            get { return cells; }
        }
    }

    /// <summary>
    /// The selected cells (cell selection is not offered, so this stays empty).
    /// </summary>
    public class SelectedCellsCollection : SubObjectsCollectionBase<UltraGridCell>
    {
        public void Clear()
        {
            Items.Clear();
        }
    }

    /// <summary>
    /// The selected rows, in the order they were selected; changing them raises AfterSelectChange.
    /// </summary>
    public class SelectedRowsCollection : SubObjectsCollectionBase<UltraGridRow>
    {
        private readonly UltraGrid grid;

        internal SelectedRowsCollection(UltraGrid grid)
        {
            this.grid = grid;
        }

        internal List<UltraGridRow> List
        {
            get { return Items; }
        }

        public new UltraGridRow this[int index]
        {
            get { return Items[index]; }
        }

        public void Add(UltraGridRow row)
        {
            if (row == null || Items.Contains(row))
            {
                return;
            }
            if (grid.SelectTypeRow == SelectType.Single || grid.SelectTypeRow == SelectType.SingleAutoDrag)
            {
                Items.Clear();
            }
            else if (grid.SelectTypeRow == SelectType.None)
            {
                return;
            }
            Items.Add(row);
            grid.OnSelectionChangedByCode();
        }

        public void AddRange(UltraGridRow[] rows)
        {
            AddRange(rows, true);
        }

        public void AddRange(UltraGridRow[] rows, bool ensureRowsOrdered)
        {
            if (rows == null || grid.SelectTypeRow == SelectType.None)
            {
                return;
            }
            bool changed = false;
            foreach (var row in rows)
            {
                if (row != null && !Items.Contains(row))
                {
                    if (grid.SelectTypeRow == SelectType.Single || grid.SelectTypeRow == SelectType.SingleAutoDrag)
                    {
                        Items.Clear();
                    }
                    Items.Add(row);
                    changed = true;
                }
            }
            if (ensureRowsOrdered)
            {
                var positions = new Dictionary<UltraGridRow, int>();
                int position = 0;
                foreach (var row in grid.RowsInternal)
                {
                    positions[row] = position++;
                }
                Items.Sort((a, b) => Position(positions, a).CompareTo(Position(positions, b)));
            }
            if (changed)
            {
                grid.OnSelectionChangedByCode();
            }
        }

        public void Remove(UltraGridRow row)
        {
            if (Items.Remove(row))
            {
                grid.OnSelectionChangedByCode();
            }
        }

        private static int Position(Dictionary<UltraGridRow, int> positions, UltraGridRow row)
        {
            int position;
            return positions.TryGetValue(row, out position) ? position : int.MaxValue;
        }

        public void Clear()
        {
            if (Items.Count > 0)
            {
                Items.Clear();
                grid.OnSelectionChangedByCode();
            }
        }

        internal void SetWithoutNotification(IEnumerable<UltraGridRow> rows)
        {
            Items.Clear();
            Items.AddRange(rows);
        }
    }

    /// <summary>
    /// The scrolling region of the rows.
    /// </summary>
    public class RowScrollRegion
    {
        private readonly UltraGrid grid;

        internal RowScrollRegion(UltraGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>Scrolls so that the row can be seen.</summary>
        public void ScrollRowIntoView(UltraGridRow row)
        {
            grid.ScrollRowIntoView(row);
        }

        public UltraGridRow FirstRow
        {
            get { return grid.FirstDisplayedRow; }
            set { grid.ScrollRowIntoView(value); }
        }
    }

    #region Filtering

    /// <summary>
    /// A condition of a column filter.
    /// </summary>
    public class FilterCondition
    {
        public FilterCondition(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            ComparisionOperator = comparisionOperator;
            CompareValue = compareValue;
        }

        public FilterComparisionOperator ComparisionOperator { get; set; }

        public object CompareValue { get; set; }

        public UltraGridColumn Column { get; internal set; }

        internal virtual bool Matches(UltraGridColumn column, object value)
        {
            string text = GridText.Format(column, value);
            string operand = Convert.ToString(CompareValue, CultureInfo.CurrentCulture) ?? string.Empty;
            var comparison = StringComparison.CurrentCultureIgnoreCase;
            switch (ComparisionOperator)
            {
                case FilterComparisionOperator.Equals:
                    return CompareValues(value, text, CompareValue) == 0;
                case FilterComparisionOperator.NotEquals:
                    return CompareValues(value, text, CompareValue) != 0;
                case FilterComparisionOperator.LessThan:
                    return CompareValues(value, text, CompareValue) < 0;
                case FilterComparisionOperator.LessThanOrEqualTo:
                    return CompareValues(value, text, CompareValue) <= 0;
                case FilterComparisionOperator.GreaterThan:
                    return CompareValues(value, text, CompareValue) > 0;
                case FilterComparisionOperator.GreaterThanOrEqualTo:
                    return CompareValues(value, text, CompareValue) >= 0;
                case FilterComparisionOperator.StartsWith:
                    return text.StartsWith(operand, comparison);
                case FilterComparisionOperator.DoesNotStartWith:
                    return !text.StartsWith(operand, comparison);
                case FilterComparisionOperator.EndsWith:
                    return text.EndsWith(operand, comparison);
                case FilterComparisionOperator.DoesNotEndWith:
                    return !text.EndsWith(operand, comparison);
                case FilterComparisionOperator.Contains:
                    return text.IndexOf(operand, comparison) >= 0;
                case FilterComparisionOperator.DoesNotContain:
                    return text.IndexOf(operand, comparison) < 0;
                case FilterComparisionOperator.Like:
                    return LikeMatch(text, operand);
                case FilterComparisionOperator.NotLike:
                    return !LikeMatch(text, operand);
                case FilterComparisionOperator.Match:
                    return System.Text.RegularExpressions.Regex.IsMatch(text, operand);
                case FilterComparisionOperator.DoesNotMatch:
                    return !System.Text.RegularExpressions.Regex.IsMatch(text, operand);
                default:
                    return true;
            }
        }

        private static int CompareValues(object value, string text, object operand)
        {
            if (value != null && operand != null && !(operand is string && !(value is string)))
            {
                var converted = GridText.ConvertTo(operand, value.GetType());
                var comparable = value as IComparable;
                if (comparable != null && converted != null && converted.GetType() == value.GetType())
                {
                    return comparable.CompareTo(converted);
                }
            }
            if (value != null && operand is string && !(value is string))
            {
                var converted = GridText.ConvertTo(operand, value.GetType());
                var comparable = value as IComparable;
                if (comparable != null && converted != null && converted.GetType() == value.GetType())
                {
                    return comparable.CompareTo(converted);
                }
            }
            return string.Compare(text, Convert.ToString(operand, CultureInfo.CurrentCulture) ?? string.Empty, StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool LikeMatch(string text, string pattern)
        {
            string regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(text, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// A condition met by the values whose shown text is one of a set (the value list of the filter menu).
    /// </summary>
    internal sealed class TextSetFilterCondition : FilterCondition
    {
        private readonly HashSet<string> texts;

        internal TextSetFilterCondition(IEnumerable<string> texts) : base(FilterComparisionOperator.Equals, null)
        {
            this.texts = new HashSet<string>(texts);
        }

        internal override bool Matches(UltraGridColumn column, object value)
        {
            return texts.Contains(GridText.Format(column, value));
        }
    }

    /// <summary>
    /// The conditions of a column filter.
    /// </summary>
    public class FilterConditionsCollection : SubObjectsCollectionBase<FilterCondition>
    {
        private readonly ColumnFilter owner;

        internal FilterConditionsCollection(ColumnFilter owner)
        {
            this.owner = owner;
        }

        public FilterCondition Add(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            return Add(new FilterCondition(comparisionOperator, compareValue));
        }

        public FilterCondition Add(FilterCondition condition)
        {
            condition.Column = owner.Column;
            Items.Add(condition);
            owner.OnChanged();
            return condition;
        }

        public void Remove(FilterCondition condition)
        {
            if (Items.Remove(condition))
            {
                owner.OnChanged();
            }
        }

        public void Clear()
        {
            if (Items.Count > 0)
            {
                Items.Clear();
                owner.OnChanged();
            }
        }

        internal void ClearWithoutNotification()
        {
            Items.Clear();
        }

        internal void AddWithoutNotification(FilterCondition condition)
        {
            condition.Column = owner.Column;
            Items.Add(condition);
        }
    }

    /// <summary>
    /// The filter of one column: conditions joined by a logical operator.
    /// </summary>
    public class ColumnFilter
    {
        private readonly FilterConditionsCollection conditions;
        private FilterLogicalOperator logicalOperator;

        internal ColumnFilter(UltraGridColumn column)
        {
            Column = column;
            conditions = new FilterConditionsCollection(this);
        }

        public UltraGridColumn Column { get; private set; }

        public FilterConditionsCollection FilterConditions
        {
            get { return conditions; }
        }

        public FilterLogicalOperator LogicalOperator
        {
            get { return logicalOperator; }
            set { logicalOperator = value; OnChanged(); }
        }

        public void ClearFilterConditions()
        {
            conditions.Clear();
        }

        internal bool IsActive
        {
            get { return conditions.Count > 0; }
        }

        internal bool Matches(UltraGridRow row)
        {
            if (conditions.Count == 0)
            {
                return true;
            }
            var value = row.Cells[Column].Value;
            return logicalOperator == FilterLogicalOperator.And
                ? conditions.All(c => c.Matches(Column, value))
                : conditions.Any(c => c.Matches(Column, value));
        }

        internal void OnChanged()
        {
            var grid = Column.Band == null ? null : Column.Band.Grid;
            if (grid != null)
            {
                grid.OnFilterChanged(this);
            }
        }
    }

    /// <summary>
    /// The column filters of a band, one per column.
    /// </summary>
    public class ColumnFiltersCollection : IEnumerable<ColumnFilter>
    {
        private readonly UltraGridBand band;
        private readonly Dictionary<UltraGridColumn, ColumnFilter> filters = new Dictionary<UltraGridColumn, ColumnFilter>();

        internal ColumnFiltersCollection(UltraGridBand band)
        {
            this.band = band;
        }

        public ColumnFilter this[UltraGridColumn column]
        {
            get
            {
                ColumnFilter filter;
                if (!filters.TryGetValue(column, out filter))
                {
                    filter = new ColumnFilter(column);
                    filters[column] = filter;
                }
                return filter;
            }
        }

        public ColumnFilter this[string columnKey]
        {
            get { return this[band.Columns[columnKey]]; }
        }

        public void ClearAllFilters()
        {
            foreach (var filter in filters.Values)
            {
                filter.FilterConditions.ClearWithoutNotification();
            }
            if (band.Grid != null)
            {
                band.Grid.OnFilterChanged(null);
            }
        }

        internal bool Matches(UltraGridRow row)
        {
            return filters.Values.All(f => f.Matches(row));
        }

        public IEnumerator<ColumnFilter> GetEnumerator()
        {
            return filters.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Shows the filter menu of a column.
    /// </summary>
    public interface IFilterUIProvider
    {
        void Show(ColumnFilter columnFilter, Control owner, Rectangle headerBounds);
    }

    #endregion

    #region UI elements

    /// <summary>
    /// The element for the whole grid.
    /// </summary>
    public class UltraGridUIElement : ControlUIElementBase
    {
        private readonly UltraGrid grid;

        internal UltraGridUIElement(UltraGrid grid) : base(grid)
        {
            this.grid = grid;
        }

        /// <summary>The innermost element the mouse last entered.</summary>
        public UIElement LastElementEntered
        {
            get { return grid == null ? null : grid.LastElementEntered; }
        }

        /// <summary>The innermost element at a point in client coordinates.</summary>
        public UIElement ElementFromPoint(Point point)
        {
            return grid == null ? null : grid.ElementFromPoint(point);
        }
    }

    /// <summary>The element of a column header.</summary>
    public class HeaderUIElement : UIElement
    {
        internal HeaderUIElement(UIElement parent, UltraGridColumn column) : base(parent)
        {
            Column = column;
            AddContext(column);
            AddContext(column.Header);
        }

        public UltraGridColumn Column { get; private set; }

        public ColumnHeader Header
        {
            get { return Column.Header; }
        }
    }

    /// <summary>The check box in a column header.</summary>
    public class HeaderCheckBoxUIElement : UIElement
    {
        internal HeaderCheckBoxUIElement(UIElement parent) : base(parent)
        {
        }
    }

    /// <summary>The element of a row.</summary>
    public class RowUIElement : UIElement
    {
        internal RowUIElement(UIElement parent, UltraGridRow row) : base(parent)
        {
            Row = row;
            AddContext(row);
        }

        public UltraGridRow Row { get; private set; }
    }

    /// <summary>The element of a cell.</summary>
    public class CellUIElement : UIElement
    {
        internal CellUIElement(UIElement parent, UltraGridCell cell) : base(parent)
        {
            Cell = cell;
            AddContext(cell);
            AddContext(cell.Column);
        }

        public UltraGridCell Cell { get; private set; }
    }

    #endregion

    #region Events

    public class InitializeLayoutEventArgs : EventArgs
    {
        internal InitializeLayoutEventArgs(UltraGridLayout layout)
        {
            Layout = layout;
        }

        public UltraGridLayout Layout { get; private set; }
    }

    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);

    public class InitializeRowEventArgs : EventArgs
    {
        internal InitializeRowEventArgs(UltraGridRow row, bool reInitialize)
        {
            Row = row;
            ReInitialize = reInitialize;
        }

        public UltraGridRow Row { get; private set; }

        public bool ReInitialize { get; private set; }
    }

    public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);

    public class AfterSelectChangeEventArgs : EventArgs
    {
        internal AfterSelectChangeEventArgs(Type type)
        {
            Type = type;
        }

        /// <summary>The type of the items whose selection changed.</summary>
        public Type Type { get; private set; }
    }

    public delegate void AfterSelectChangeEventHandler(object sender, AfterSelectChangeEventArgs e);

    public enum RowArea
    {
        Unknown = 0,
        Cells,
        RowSelector
    }

    public class DoubleClickRowEventArgs : EventArgs
    {
        internal DoubleClickRowEventArgs(UltraGridRow row, RowArea rowArea)
        {
            Row = row;
            RowArea = rowArea;
        }

        public UltraGridRow Row { get; private set; }

        public RowArea RowArea { get; private set; }
    }

    public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);

    public class CellEventArgs : EventArgs
    {
        internal CellEventArgs(UltraGridCell cell)
        {
            Cell = cell;
        }

        public UltraGridCell Cell { get; private set; }
    }

    public delegate void CellEventHandler(object sender, CellEventArgs e);

    public class CancelableCellEventArgs : CancelEventArgs
    {
        internal CancelableCellEventArgs(UltraGridCell cell)
        {
            Cell = cell;
        }

        public UltraGridCell Cell { get; private set; }
    }

    public delegate void CancelableCellEventHandler(object sender, CancelableCellEventArgs e);

    public class AfterHeaderCheckStateChangedEventArgs : EventArgs
    {
        internal AfterHeaderCheckStateChangedEventArgs(UltraGridColumn column, RowsCollection rows)
        {
            Column = column;
            Rows = rows;
        }

        public UltraGridColumn Column { get; private set; }

        public RowsCollection Rows { get; private set; }
    }

    public delegate void AfterHeaderCheckStateChangedEventHandler(object sender, AfterHeaderCheckStateChangedEventArgs e);

    public class AfterRowFilterChangedEventArgs : EventArgs
    {
        internal AfterRowFilterChangedEventArgs(UltraGridColumn column, ColumnFilter newColumnFilter)
        {
            Column = column;
            NewColumnFilter = newColumnFilter;
        }

        public UltraGridColumn Column { get; private set; }

        public ColumnFilter NewColumnFilter { get; private set; }
    }

    public delegate void AfterRowFilterChangedEventHandler(object sender, AfterRowFilterChangedEventArgs e);

    #endregion
}
