// Stand-in for SQL Server Compact's SqlCeParameterCollection: written from this product's callers; not the library's code.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> items = new List<SqlCeParameter>();
        private readonly object syncRoot = new object();

        internal SqlCeParameterCollection()
        {
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override object SyncRoot
        {
            get { return syncRoot; }
        }

        public SqlCeParameter Add(SqlCeParameter value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            items.Add(value);
            return value;
        }

        /// <summary>
        /// Adds a parameter whose SQL type follows from its value.
        /// </summary>
        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqlCeParameter { ParameterName = parameterName, Value = value });
        }

        public override int Add(object value)
        {
            Add(Cast(value));
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
            {
                Add(value);
            }
        }

        public override void Clear()
        {
            items.Clear();
        }

        public override bool Contains(object value)
        {
            return IndexOf(value) >= 0;
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return items.IndexOf(value as SqlCeParameter);
        }

        /// <summary>
        /// Finds a parameter by name, with or without '@', ignoring case.
        /// </summary>
        public override int IndexOf(string parameterName)
        {
            string bare = (parameterName ?? string.Empty).TrimStart('@');
            return items.FindIndex(p => string.Equals(p.BareName, bare, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            items.Insert(index, Cast(value));
        }

        public override void Remove(object value)
        {
            items.Remove(Cast(value));
        }

        public override void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            RemoveAt(CheckedIndex(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return items[CheckedIndex(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            items[index] = Cast(value);
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            items[CheckedIndex(parameterName)] = Cast(value);
        }

        internal SqlCeParameter Find(string parameterName)
        {
            int index = IndexOf(parameterName);
            return index < 0 ? null : items[index];
        }

        private int CheckedIndex(string parameterName)
        {
            int index = IndexOf(parameterName);
            if (index < 0)
            {
                throw new IndexOutOfRangeException(string.Format("The parameter {0} is not in this collection.", parameterName));
            }
            return index;
        }

        private static SqlCeParameter Cast(object value)
        {
            var parameter = value as SqlCeParameter;
            if (parameter == null)
            {
                throw new InvalidCastException("Only SqlCeParameter objects can be added to this collection.");
            }
            return parameter;
        }
    }
}
