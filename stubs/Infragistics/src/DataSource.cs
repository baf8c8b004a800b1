// Stand-in for Infragistics.Win.UltraWinDataSource (UltraDataSource, its band, columns and rows): written from this product's callers; not the library's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinDataSource
{
    /// <summary>
    /// An in-memory table: a band of typed columns and a bindable list of rows.
    /// </summary>
    public class UltraDataSource : Component, IListSource, ISupportInitialize
    {
        private readonly UltraDataBand band;
        private readonly UltraDataRowsCollection rows;

        public UltraDataSource()
        {
            band = new UltraDataBand("Band 0");
            rows = new UltraDataRowsCollection(band);
            band.ColumnsChanged += delegate { rows.OnSchemaChanged(); };
        }

        public UltraDataSource(IContainer container) : this()
        {
            if (container != null)
            {
                container.Add(this);
            }
        }

        public UltraDataBand Band
        {
            get { return band; }
        }

        public UltraDataRowsCollection Rows
        {
            get { return rows; }
        }

        bool IListSource.ContainsListCollection
        {
            get { return false; }
        }

        IList IListSource.GetList()
        {
            return rows;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// The column layout of an UltraDataSource.
    /// </summary>
    public class UltraDataBand
    {
        private readonly UltraDataColumnsCollection columns;

        internal event EventHandler ColumnsChanged;

        internal UltraDataBand(string key)
        {
            Key = key;
            columns = new UltraDataColumnsCollection(this);
        }

        public string Key { get; set; }

        public UltraDataColumnsCollection Columns
        {
            get { return columns; }
        }

        public DefaultableBoolean ReadOnly { get; set; }

        internal void OnColumnsChanged()
        {
            var handler = ColumnsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A typed column of an UltraDataSource.
    /// </summary>
    public class UltraDataColumn : KeyedSubObjectBase
    {
        private Type dataType = typeof(string);

        public UltraDataColumn(string key) : base(key)
        {
        }

        public Type DataType
        {
            get { return dataType; }
            set { dataType = value ?? typeof(string); }
        }

        public DefaultableBoolean AllowDBNull { get; set; }

        public DefaultableBoolean ReadOnly { get; set; }

        public object DefaultValue { get; set; }

        public int Index { get; internal set; } = -1;

        public UltraDataBand Band { get; internal set; }

        /// <summary>
        /// The value converted to the column's data type where that is possible.
        /// </summary>
        internal object Coerce(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                if (AllowDBNull == DefaultableBoolean.False && dataType.IsValueType)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Column '{0}' does not allow null values.", Key));
                }
                return null;
            }
            if (dataType.IsInstanceOfType(value))
            {
                return value;
            }
            var underlying = Nullable.GetUnderlyingType(dataType) ?? dataType;
            if (underlying.IsInstanceOfType(value))
            {
                return value;
            }
            if (underlying == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            if (underlying == typeof(Guid))
            {
                return new Guid(value.ToString());
            }
            if (underlying.IsEnum)
            {
                return value is string ? Enum.Parse(underlying, (string)value) : Enum.ToObject(underlying, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
            {
                return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
            }
            var converter = TypeDescriptor.GetConverter(underlying);
            if (converter != null && converter.CanConvertFrom(value.GetType()))
            {
                return converter.ConvertFrom(value);
            }
            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot store a {0} in column '{1}' of type {2}.", value.GetType(), Key, dataType));
        }
    }

    /// <summary>
    /// The columns of an UltraDataSource band.
    /// </summary>
    public class UltraDataColumnsCollection : SubObjectsCollectionBase<UltraDataColumn>
    {
        private readonly UltraDataBand band;

        internal UltraDataColumnsCollection(UltraDataBand band)
        {
            this.band = band;
        }

        public UltraDataColumn this[string key]
        {
            get { return Items.FirstOrDefault(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)); }
        }

        public bool Exists(string key)
        {
            return this[key] != null;
        }

        public UltraDataColumn Add(string key)
        {
            return Add(key, typeof(string));
        }

        public UltraDataColumn Add(string key, Type dataType)
        {
            var column = new UltraDataColumn(key);
            column.DataType = dataType;
            Attach(column);
            band.OnColumnsChanged();
            return column;
        }

        /// <summary>Adds columns given as UltraDataColumn objects.</summary>
        public void AddRange(object[] columns)
        {
            foreach (var column in columns.Cast<UltraDataColumn>())
            {
                Attach(column);
            }
            band.OnColumnsChanged();
        }

        public void Clear()
        {
            Items.Clear();
            band.OnColumnsChanged();
        }

        private void Attach(UltraDataColumn column)
        {
            if (this[column.Key] != null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "A column with key '{0}' already exists.", column.Key));
            }
            column.Band = band;
            column.Index = Items.Count;
            Items.Add(column);
        }
    }

    /// <summary>
    /// A row of an UltraDataSource: one value per column and a Tag.
    /// </summary>
    public class UltraDataRow
    {
        private readonly Dictionary<UltraDataColumn, object> values = new Dictionary<UltraDataColumn, object>();
        private readonly UltraDataRowsCollection owner;

        internal UltraDataRow(UltraDataRowsCollection owner)
        {
            this.owner = owner;
        }

        public object Tag { get; set; }

        public UltraDataBand Band
        {
            get { return owner.Band; }
        }

        /// <summary>Position of the row in its collection, or -1 once removed.</summary>
        public int Index
        {
            get { return owner.IndexOf(this); }
        }

        public object this[UltraDataColumn column]
        {
            get { return GetCellValue(column); }
            set { SetCellValue(column, value); }
        }

        public object this[string columnKey]
        {
            get { return GetCellValue(ColumnByKey(columnKey)); }
            set { SetCellValue(ColumnByKey(columnKey), value); }
        }

        public object this[int columnIndex]
        {
            get { return GetCellValue(owner.Band.Columns[columnIndex]); }
            set { SetCellValue(owner.Band.Columns[columnIndex], value); }
        }

        public object GetCellValue(UltraDataColumn column)
        {
            object value;
            if (values.TryGetValue(column, out value))
            {
                return value;
            }
            return column.DefaultValue;
        }

        public void SetCellValue(UltraDataColumn column, object value)
        {
            SetCellValue(column, value, true);
        }

        internal void SetCellValue(UltraDataColumn column, object value, bool notify)
        {
            values[column] = column.Coerce(value);
            if (notify)
            {
                owner.OnRowChanged(this);
            }
        }

        private UltraDataColumn ColumnByKey(string columnKey)
        {
            var column = owner.Band.Columns[columnKey];
            if (column == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Column '{0}' does not exist.", columnKey));
            }
            return column;
        }
    }

    /// <summary>
    /// The rows of an UltraDataSource; a bindable list whose item properties are the band's columns.
    /// </summary>
    public class UltraDataRowsCollection : IBindingList, ITypedList, IEnumerable<UltraDataRow>
    {
        private readonly List<UltraDataRow> rows = new List<UltraDataRow>();
        private readonly UltraDataBand band;

        public event ListChangedEventHandler ListChanged;

        internal UltraDataRowsCollection(UltraDataBand band)
        {
            this.band = band;
        }

        internal UltraDataBand Band
        {
            get { return band; }
        }

        public int Count
        {
            get { return rows.Count; }
        }

        public UltraDataRow this[int index]
        {
            get { return rows[index]; }
        }

        public UltraDataRow Add()
        {
            return Add(new object[0]);
        }

        /// <summary>
        /// Adds a row whose values are given in column order.
        /// </summary>
        public UltraDataRow Add(params object[] cellValues)
        {
            var row = CreateRow(cellValues);
            rows.Add(row);
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, rows.Count - 1));
            return row;
        }

        public UltraDataRow Insert(int index, object[] cellValues)
        {
            var row = CreateRow(cellValues);
            rows.Insert(index, row);
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            return row;
        }

        public void Remove(UltraDataRow row)
        {
            int index = rows.IndexOf(row);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            rows.RemoveAt(index);
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        public void Clear()
        {
            rows.Clear();
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public void SetCount(int count)
        {
            while (rows.Count > count)
            {
                rows.RemoveAt(rows.Count - 1);
            }
            while (rows.Count < count)
            {
                rows.Add(CreateRow(new object[0]));
            }
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public int IndexOf(UltraDataRow row)
        {
            return rows.IndexOf(row);
        }

        internal void OnRowChanged(UltraDataRow row)
        {
            int index = rows.IndexOf(row);
            if (index >= 0)
            {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
            }
        }

        internal void OnSchemaChanged()
        {
            OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, null));
        }

        private UltraDataRow CreateRow(object[] cellValues)
        {
            var row = new UltraDataRow(this);
            if (cellValues != null)
            {
                if (cellValues.Length > band.Columns.Count)
                {
                    throw new ArgumentException("More values than columns.", "cellValues");
                }
                for (int i = 0; i < cellValues.Length; i++)
                {
                    row.SetCellValue(band.Columns[i], cellValues[i], false);
                }
            }
            return row;
        }

        private void OnListChanged(ListChangedEventArgs e)
        {
            var handler = ListChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public IEnumerator<UltraDataRow> GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        #region ITypedList

        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            if (listAccessors != null && listAccessors.Length > 0)
            {
                return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            }
            return new PropertyDescriptorCollection(band.Columns.Select(c => (PropertyDescriptor)new ColumnPropertyDescriptor(c)).ToArray());
        }

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            return band.Key;
        }

        private sealed class ColumnPropertyDescriptor : PropertyDescriptor
        {
            private readonly UltraDataColumn column;

            internal ColumnPropertyDescriptor(UltraDataColumn column) : base(column.Key, null)
            {
                this.column = column;
            }

            public override Type ComponentType
            {
                get { return typeof(UltraDataRow); }
            }

            public override bool IsReadOnly
            {
                get { return column.ReadOnly == DefaultableBoolean.True || column.Band.ReadOnly == DefaultableBoolean.True; }
            }

            public override Type PropertyType
            {
                get { return column.DataType; }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return ((UltraDataRow)component).GetCellValue(column);
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                ((UltraDataRow)component).SetCellValue(column, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }

        #endregion

        #region IBindingList / IList

        bool IBindingList.AllowNew
        {
            get { return true; }
        }

        bool IBindingList.AllowEdit
        {
            get { return band.ReadOnly != DefaultableBoolean.True; }
        }

        bool IBindingList.AllowRemove
        {
            get { return true; }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return false; }
        }

        bool IBindingList.IsSorted
        {
            get { return false; }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { return null; }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { return ListSortDirection.Ascending; }
        }

        object IBindingList.AddNew()
        {
            return Add();
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.RemoveSort()
        {
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get { return rows[index]; }
            set { throw new NotSupportedException(); }
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object value)
        {
            return rows.Contains(value as UltraDataRow);
        }

        int IList.IndexOf(object value)
        {
            return rows.IndexOf(value as UltraDataRow);
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            Remove(value as UltraDataRow);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return rows; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)rows).CopyTo(array, index);
        }

        #endregion
    }
}
