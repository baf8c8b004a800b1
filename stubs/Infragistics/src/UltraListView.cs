// Stand-in for Infragistics.Win.UltraWinListView (UltraListView over ListView, items, sub-items, columns, selection, label editing): written from this product's callers; not the library's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinListView
{
    /// <summary>
    /// Mirrors the list view's model onto a WinForms ListView. Each UltraListViewItem owns a
    /// ListViewItem whose Tag points back to it, and UpdateView copies the item's text, sub-item
    /// texts and appearance across. Any column change rebuilds all ListView columns and refreshes
    /// every item; sub-item columns hidden from details view get zero width. A comparer sorts by
    /// the sorting sub-item columns, then the main column, then insertion order, and re-sorting
    /// after adds and value changes waits for the outermost EndUpdate. Text editing starts only
    /// through BeginEdit, and a finished edit raises ItemExitingEditMode before the value is
    /// changed.
    /// </summary>
    public enum Sorting
    {
        None = 0,
        Ascending,
        Descending
    }

    public enum UltraListViewStyle
    {
        Details = 0,
        List,
        Icons,
        Tiles,
        Thumbnails
    }

    /// <summary>
    /// A column of an UltraListView.
    /// </summary>
    public class UltraListViewColumnBase
    {
        private Sorting sorting;
        private string text;
        private int width = 120;

        internal event EventHandler Changed;

        protected UltraListViewColumnBase(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public string Text
        {
            get { return text ?? string.Empty; }
            set { text = value; OnChanged(); }
        }

        public int Width
        {
            get { return width; }
            set { width = value; OnChanged(); }
        }

        public Sorting Sorting
        {
            get { return sorting; }
            set { sorting = value; OnChanged(); }
        }

        public object Tag { get; set; }

        public Type DataType { get; set; }

        internal void OnChanged()
        {
            var handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>The column that shows the item values.</summary>
    public class UltraListViewMainColumn : UltraListViewColumnBase
    {
        internal UltraListViewMainColumn() : base(null)
        {
        }
    }

    /// <summary>A column that shows one sub-item of each item.</summary>
    public class UltraListViewSubItemColumn : UltraListViewColumnBase
    {
        public UltraListViewSubItemColumn() : base(null)
        {
        }

        public UltraListViewSubItemColumn(string key) : base(key)
        {
        }

        public DefaultableBoolean VisibleInDetailsView { get; set; }

        public int Index { get; internal set; } = -1;
    }

    /// <summary>
    /// The sub-item columns of a list view, found by key or index.
    /// </summary>
    public class UltraListViewSubItemColumnsCollection : SubObjectsCollectionBase<UltraListViewSubItemColumn>
    {
        private readonly UltraListView owner;

        internal UltraListViewSubItemColumnsCollection(UltraListView owner)
        {
            this.owner = owner;
        }

        public UltraListViewSubItemColumn this[string key]
        {
            get
            {
                return ItemWithKey(c => c.Key == key, key);
            }
        }

        public new UltraListViewSubItemColumn this[int index]
        {
            get { return Items[index]; }
        }

        public bool Exists(string key)
        {
            return Items.Any(c => c.Key == key);
        }

        public UltraListViewSubItemColumn Add(string key)
        {
            var column = new UltraListViewSubItemColumn(key);
            AddRange(new[] { column });
            return column;
        }

        public void AddRange(UltraListViewSubItemColumn[] columns)
        {
            foreach (var column in columns)
            {
                column.Index = Items.Count;
                column.Changed += owner.OnColumnChanged;
                Items.Add(column);
            }
            owner.OnColumnsChanged();
        }

        internal int IndexOfKey(string key)
        {
            return Items.FindIndex(c => c.Key == key);
        }
    }

    /// <summary>
    /// A value shown in a sub-item column.
    /// </summary>
    public class UltraListViewSubItem
    {
        private object value;

        public UltraListViewSubItem()
        {
        }

        public UltraListViewSubItem(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                if (Item != null)
                {
                    Item.UpdateView();
                    if (Item.Control != null)
                    {
                        Item.Control.OnItemValuesChanged();
                    }
                }
            }
        }

        public string Text
        {
            get { return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture); }
        }

        public object Tag { get; set; }

        internal UltraListViewItem Item { get; set; }
    }

    /// <summary>
    /// The sub-items of an item, found by column key or index.
    /// </summary>
    public class UltraListViewSubItemsCollection : IEnumerable<UltraListViewSubItem>
    {
        private readonly UltraListViewItem item;
        private readonly List<UltraListViewSubItem> subItems = new List<UltraListViewSubItem>();

        internal UltraListViewSubItemsCollection(UltraListViewItem item, IEnumerable<UltraListViewSubItem> initial)
        {
            this.item = item;
            if (initial != null)
            {
                foreach (var subItem in initial)
                {
                    subItem.Item = item;
                    subItems.Add(subItem);
                }
            }
        }

        internal List<UltraListViewSubItem> List
        {
            get { return subItems; }
        }

        public int Count
        {
            get { return subItems.Count; }
        }

        public UltraListViewSubItem this[int index]
        {
            get
            {
                EnsureCount(index + 1);
                return subItems[index];
            }
        }

        /// <summary>The sub-item of the column with the key.</summary>
        public UltraListViewSubItem this[string columnKey]
        {
            get
            {
                if (item.Control == null)
                {
                    throw new InvalidOperationException("The item is not in a list view.");
                }
                int index = item.Control.SubItemColumns.IndexOfKey(columnKey);
                if (index < 0)
                {
                    throw new ArgumentException("Key not found: " + columnKey, "columnKey");
                }
                return this[index];
            }
        }

        public UltraListViewSubItem this[UltraListViewSubItemColumn column]
        {
            get { return this[column.Index]; }
        }

        internal void EnsureCount(int count)
        {
            while (subItems.Count < count)
            {
                subItems.Add(new UltraListViewSubItem { Item = item });
            }
        }

        public IEnumerator<UltraListViewSubItem> GetEnumerator()
        {
            return subItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// An item of an UltraListView: a value, sub-items, a key and a tag.
    /// </summary>
    public class UltraListViewItem
    {
        private readonly ListViewItem viewItem;
        private readonly UltraListViewSubItemsCollection subItems;
        private object value;
        private Appearance appearance;

        public UltraListViewItem() : this(null, null)
        {
        }

        public UltraListViewItem(object value, UltraListViewSubItem[] subItems)
        {
            viewItem = new ListViewItem { Tag = this };
            this.subItems = new UltraListViewSubItemsCollection(this, subItems);
            Value = value;
        }

        public UltraListViewItem(object value, object[] subItemValues, object tag)
            : this(value, subItemValues == null ? null : subItemValues.Select(v => new UltraListViewSubItem(v)).ToArray())
        {
            Tag = tag;
        }

        public string Key { get; set; }

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                UpdateView();
            }
        }

        public string Text
        {
            get { return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture); }
        }

        public object Tag { get; set; }

        public UltraListViewSubItemsCollection SubItems
        {
            get { return subItems; }
        }

        public Appearance Appearance
        {
            get
            {
                if (appearance == null)
                {
                    appearance = new Appearance();
                    appearance.Changed += delegate { UpdateView(); };
                }
                return appearance;
            }
            set
            {
                appearance = value;
                UpdateView();
            }
        }

        public UltraListView Control { get; internal set; }

        public int Index
        {
            get { return Control == null ? -1 : Control.Items.IndexOf(this); }
        }

        public bool IsSelected
        {
            get { return viewItem.Selected; }
        }

        public bool IsActive
        {
            get { return Control != null && Control.ActiveItem == this; }
        }

        /// <summary>
        /// Visible is only stored in this stub: the ListViewItem stays shown whatever its value,
        /// whereas the library hides an item whose Visible is false.
        /// </summary>
        public bool Visible { get; set; } = true;

        internal ListViewItem ViewItem
        {
            get { return viewItem; }
        }

        /// <summary>Starts editing the item's text.</summary>
        public void BeginEdit()
        {
            if (Control != null)
            {
                Control.BeginItemEdit(this);
            }
        }

        public void BringIntoView()
        {
            if (viewItem.ListView != null)
            {
                viewItem.EnsureVisible();
            }
        }

        internal void UpdateView()
        {
            viewItem.Text = Text;
            if (Control != null)
            {
                subItems.EnsureCount(Control.SubItemColumns.Count);
            }
            while (viewItem.SubItems.Count > subItems.Count + 1)
            {
                viewItem.SubItems.RemoveAt(viewItem.SubItems.Count - 1);
            }
            for (int i = 0; i < subItems.Count; i++)
            {
                if (viewItem.SubItems.Count <= i + 1)
                {
                    viewItem.SubItems.Add(subItems.List[i].Text);
                }
                else
                {
                    viewItem.SubItems[i + 1].Text = subItems.List[i].Text;
                }
            }
            if (appearance != null)
            {
                if (appearance.Image is int)
                {
                    viewItem.ImageIndex = (int)appearance.Image;
                }
                else if (appearance.Image is string)
                {
                    viewItem.ImageKey = (string)appearance.Image;
                }
                if (!appearance.ForeColor.IsEmpty)
                {
                    viewItem.ForeColor = appearance.ForeColor;
                }
                if (!appearance.BackColor.IsEmpty)
                {
                    viewItem.BackColor = appearance.BackColor;
                }
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The items of a list view.
    /// </summary>
    public class UltraListViewItemsCollection : SubObjectsCollectionBase<UltraListViewItem>
    {
        private readonly UltraListView owner;

        internal UltraListViewItemsCollection(UltraListView owner)
        {
            this.owner = owner;
        }

        public new UltraListViewItem this[int index]
        {
            get { return Items[index]; }
        }

        public UltraListViewItem this[string key]
        {
            get { return Items.FirstOrDefault(i => i.Key == key); }
        }

        public bool Exists(string key)
        {
            return Items.Any(i => i.Key == key);
        }

        public UltraListViewItem Add(UltraListViewItem item)
        {
            AddRange(new[] { item });
            return item;
        }

        public UltraListViewItem Add(string key, object value)
        {
            return Add(new UltraListViewItem(value, null) { Key = key });
        }

        public void AddRange(UltraListViewItem[] items)
        {
            foreach (var item in items)
            {
                item.Control = owner;
                Items.Add(item);
                item.UpdateView();
            }
            owner.AddViewItems(items);
        }

        public void Remove(UltraListViewItem item)
        {
            if (Items.Remove(item))
            {
                owner.RemoveViewItem(item);
                item.Control = null;
            }
        }

        public void Clear()
        {
            foreach (var item in Items)
            {
                item.Control = null;
            }
            Items.Clear();
            owner.ClearViewItems();
        }
    }

    /// <summary>
    /// The selected items of a list view.
    /// </summary>
    public class UltraListViewSelectedItemsCollection : IEnumerable<UltraListViewItem>
    {
        private readonly UltraListView owner;

        internal UltraListViewSelectedItemsCollection(UltraListView owner)
        {
            this.owner = owner;
        }

        private List<UltraListViewItem> Current
        {
            get { return owner.Items.Where(i => i.ViewItem.Selected).ToList(); }
        }

        public int Count
        {
            get { return Current.Count; }
        }

        public UltraListViewItem this[int index]
        {
            get { return Current[index]; }
        }

        public object[] All
        {
            get { return Current.ToArray(); }
        }

        public void Add(UltraListViewItem item)
        {
            Add(item, false);
        }

        /// <summary>Selects the item; with clearExistingSelection, only this item stays selected.</summary>
        public void Add(UltraListViewItem item, bool clearExistingSelection)
        {
            if (clearExistingSelection)
            {
                foreach (var other in Current.Where(i => i != item))
                {
                    other.ViewItem.Selected = false;
                }
            }
            item.ViewItem.Selected = true;
        }

        public void AddRange(UltraListViewItem[] items)
        {
            foreach (var item in items)
            {
                item.ViewItem.Selected = true;
            }
        }

        public void Remove(UltraListViewItem item)
        {
            item.ViewItem.Selected = false;
        }

        public void Clear()
        {
            foreach (var item in Current)
            {
                item.ViewItem.Selected = false;
            }
        }

        public bool Contains(UltraListViewItem item)
        {
            return item.ViewItem.Selected;
        }

        public IEnumerator<UltraListViewItem> GetEnumerator()
        {
            return Current.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Image settings of one view style.</summary>
    public class UltraListViewViewSettings
    {
        private readonly Action<ImageList> apply;
        private ImageList imageList;

        internal UltraListViewViewSettings(Action<ImageList> apply)
        {
            this.apply = apply;
        }

        public ImageList ImageList
        {
            get { return imageList; }
            set
            {
                imageList = value;
                apply(value);
            }
        }

        /// <summary>
        /// ImageSize, AllowColumnSorting and FullRowSelect are only stored in this stub. The image
        /// size is never applied, and clicking a column header never sorts, whereas the library
        /// applies these settings to the view.
        /// </summary>
        public Size ImageSize { get; set; }

        public bool AllowColumnSorting { get; set; } = true;

        public bool FullRowSelect { get; set; } = true;
    }

    public class ItemDoubleClickEventArgs : EventArgs
    {
        public ItemDoubleClickEventArgs(UltraListViewItem item)
        {
            Item = item;
        }

        public UltraListViewItem Item { get; private set; }
    }

    public delegate void ItemDoubleClickEventHandler(object sender, ItemDoubleClickEventArgs e);

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public ItemSelectionChangedEventArgs(UltraListViewSelectedItemsCollection selectedItems)
        {
            SelectedItems = selectedItems;
        }

        public UltraListViewSelectedItemsCollection SelectedItems { get; private set; }
    }

    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

    /// <summary>
    /// Reports the end of an item's text editing; Cancel or clearing ApplyChanges keeps the old text.
    /// </summary>
    public class ItemExitingEditModeEventArgs : CancelEventArgs
    {
        public ItemExitingEditModeEventArgs(UltraListViewItem item, EmbeddableEditorBase editor, bool applyChanges)
        {
            Item = item;
            Editor = editor;
            ApplyChanges = applyChanges;
        }

        public UltraListViewItem Item { get; private set; }

        public EmbeddableEditorBase Editor { get; private set; }

        public bool ApplyChanges { get; set; }
    }

    public delegate void ItemExitingEditModeEventHandler(object sender, ItemExitingEditModeEventArgs e);

    /// <summary>
    /// A list view (ListView) of UltraListViewItems with sub-item columns, sorting by column and label editing.
    /// </summary>
    public class UltraListView : ListView, ISupportInitialize
    {
        private readonly UltraListViewItemsCollection items;
        private readonly UltraListViewSelectedItemsCollection selectedItems;
        private readonly UltraListViewSubItemColumnsCollection subItemColumns;
        private readonly UltraListViewMainColumn mainColumn = new UltraListViewMainColumn();
        private readonly UltraListViewViewSettings viewSettingsDetails;
        private readonly UltraListViewViewSettings viewSettingsIcons;
        private readonly UltraListViewViewSettings viewSettingsList;
        private UltraListViewStyle view;
        private int updateCount;
        private string editText;
        private bool editingAllowed;

        public new event ItemSelectionChangedEventHandler ItemSelectionChanged;

        public event ItemDoubleClickEventHandler ItemDoubleClick;

        public event ItemExitingEditModeEventHandler ItemExitingEditMode;

        public UltraListView()
        {
            items = new UltraListViewItemsCollection(this);
            selectedItems = new UltraListViewSelectedItemsCollection(this);
            subItemColumns = new UltraListViewSubItemColumnsCollection(this);
            viewSettingsDetails = new UltraListViewViewSettings(list => SmallImageList = list);
            viewSettingsIcons = new UltraListViewViewSettings(list => LargeImageList = list);
            viewSettingsList = new UltraListViewViewSettings(list =>
            {
                if (SmallImageList == null)
                {
                    SmallImageList = list;
                }
            });
            mainColumn.Changed += OnColumnChanged;
            FullRowSelect = true;
            HideSelection = false;
            MultiSelect = true;
            View = UltraListViewStyle.Details;
            ListViewItemSorter = new ItemComparer(this);
            OnColumnsChanged();
        }

        public new UltraListViewItemsCollection Items
        {
            get { return items; }
        }

        public new UltraListViewSelectedItemsCollection SelectedItems
        {
            get { return selectedItems; }
        }

        public UltraListViewSubItemColumnsCollection SubItemColumns
        {
            get { return subItemColumns; }
        }

        public UltraListViewMainColumn MainColumn
        {
            get { return mainColumn; }
        }

        /// <summary>The item with the focus, or null.</summary>
        public UltraListViewItem ActiveItem
        {
            get
            {
                var focused = FocusedItem;
                return focused == null ? null : focused.Tag as UltraListViewItem;
            }
            set
            {
                FocusedItem = value == null ? null : value.ViewItem;
            }
        }

        public new UltraListViewStyle View
        {
            get { return view; }
            set
            {
                view = value;
                switch (value)
                {
                    case UltraListViewStyle.List:
                        base.View = System.Windows.Forms.View.List;
                        break;
                    case UltraListViewStyle.Icons:
                    case UltraListViewStyle.Thumbnails:
                        base.View = System.Windows.Forms.View.LargeIcon;
                        break;
                    case UltraListViewStyle.Tiles:
                        base.View = System.Windows.Forms.View.Tile;
                        break;
                    default:
                        base.View = System.Windows.Forms.View.Details;
                        break;
                }
            }
        }

        public UltraListViewViewSettings ViewSettingsDetails
        {
            get { return viewSettingsDetails; }
        }

        public UltraListViewViewSettings ViewSettingsIcons
        {
            get { return viewSettingsIcons; }
        }

        public UltraListViewViewSettings ViewSettingsList
        {
            get { return viewSettingsList; }
        }

        /// <summary>
        /// These four settings are only stored in this stub and do not change how the control is
        /// drawn, whereas in the library they control lasso drawing, application styling, OS themes
        /// and the control's appearance.
        /// </summary>
        public bool ForceShowLassoSelectionRectangle { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public Appearance Appearance { get; set; }

        /// <summary>The item at a point in client coordinates, or null.</summary>
        public UltraListViewItem ItemFromPoint(Point point)
        {
            var viewItem = GetItemAt(point.X, point.Y);
            return viewItem == null ? null : viewItem.Tag as UltraListViewItem;
        }

        public UltraListViewItem ItemFromPoint(int x, int y)
        {
            return ItemFromPoint(new Point(x, y));
        }

        public new void BeginUpdate()
        {
            updateCount++;
            base.BeginUpdate();
        }

        public new void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0)
            {
                ApplySort();
            }
            base.EndUpdate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            OnColumnsChanged();
        }

        internal void OnColumnChanged(object sender, EventArgs e)
        {
            OnColumnsChanged();
        }

        internal void OnColumnsChanged()
        {
            base.Columns.Clear();
            var header = base.Columns.Add(mainColumn.Text);
            header.Width = mainColumn.Width;
            foreach (var column in subItemColumns)
            {
                if (column.VisibleInDetailsView != DefaultableBoolean.False)
                {
                    base.Columns.Add(column.Text).Width = column.Width;
                }
                else
                {
                    base.Columns.Add(column.Text).Width = 0;
                }
            }
            foreach (var item in items)
            {
                item.UpdateView();
            }
            ApplySort();
        }

        internal void OnItemValuesChanged()
        {
            if (updateCount == 0)
            {
                ApplySort();
            }
        }

        internal void AddViewItems(UltraListViewItem[] added)
        {
            base.Items.AddRange(added.Select(i => i.ViewItem).ToArray());
            if (updateCount == 0)
            {
                ApplySort();
            }
        }

        internal void RemoveViewItem(UltraListViewItem item)
        {
            base.Items.Remove(item.ViewItem);
        }

        internal void ClearViewItems()
        {
            base.Items.Clear();
        }

        internal void BeginItemEdit(UltraListViewItem item)
        {
            if (item.ViewItem.ListView != this)
            {
                return;
            }
            editingAllowed = true;
            LabelEdit = true;
            item.ViewItem.BeginEdit();
        }

        private void ApplySort()
        {
            if (subItemColumns.Any(c => c.Sorting != Infragistics.Win.UltraWinListView.Sorting.None) || mainColumn.Sorting != Infragistics.Win.UltraWinListView.Sorting.None)
            {
                Sort();
            }
        }

        protected override void OnBeforeLabelEdit(LabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            if (!editingAllowed)
            {
                e.CancelEdit = true;
            }
            editingAllowed = false;
        }

        protected override void OnAfterLabelEdit(LabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            LabelEdit = false;
            if (e.Item < 0 || e.Item >= base.Items.Count)
            {
                return;
            }
            var item = base.Items[e.Item].Tag as UltraListViewItem;
            if (item == null)
            {
                return;
            }
            editText = e.Label ?? item.Text;
            var args = new ItemExitingEditModeEventArgs(item, new EmbeddableEditorBase(() => editText), e.Label != null);
            var handler = ItemExitingEditMode;
            if (handler != null)
            {
                handler(this, args);
            }
            e.CancelEdit = true;
            if (!args.Cancel && args.ApplyChanges && e.Label != null)
            {
                item.Value = e.Label;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            var handler = ItemSelectionChanged;
            if (handler != null)
            {
                handler(this, new ItemSelectionChangedEventArgs(selectedItems));
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var item = ItemFromPoint(e.Location);
            var handler = ItemDoubleClick;
            if (item != null && handler != null)
            {
                handler(this, new ItemDoubleClickEventArgs(item));
            }
        }

        /// <summary>
        /// Orders items by the sub-item columns that sort (in column order), then by the main column.
        /// </summary>
        private sealed class ItemComparer : IComparer
        {
            private readonly UltraListView owner;

            internal ItemComparer(UltraListView owner)
            {
                this.owner = owner;
            }

            public int Compare(object x, object y)
            {
                var a = ((ListViewItem)x).Tag as UltraListViewItem;
                var b = ((ListViewItem)y).Tag as UltraListViewItem;
                if (a == null || b == null)
                {
                    return 0;
                }
                foreach (var column in owner.subItemColumns.Where(c => c.Sorting != Infragistics.Win.UltraWinListView.Sorting.None))
                {
                    int result = CompareValues(a.SubItems[column.Index].Value, b.SubItems[column.Index].Value);
                    if (result != 0)
                    {
                        return column.Sorting == Infragistics.Win.UltraWinListView.Sorting.Descending ? -result : result;
                    }
                }
                if (owner.mainColumn.Sorting != Infragistics.Win.UltraWinListView.Sorting.None)
                {
                    int result = CompareValues(a.Value, b.Value);
                    return owner.mainColumn.Sorting == Infragistics.Win.UltraWinListView.Sorting.Descending ? -result : result;
                }
                return owner.items.IndexOf(a).CompareTo(owner.items.IndexOf(b));
            }

            private static int CompareValues(object a, object b)
            {
                if (a == null)
                {
                    return b == null ? 0 : -1;
                }
                if (b == null)
                {
                    return 1;
                }
                if (a is string || b is string)
                {
                    return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
                }
                if (a.GetType() == b.GetType() && a is IComparable)
                {
                    return ((IComparable)a).CompareTo(b);
                }
                return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
            }
        }
    }
}
