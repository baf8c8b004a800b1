// Stand-in for SQL Server Compact's SqlCeDataReader: written from this product's callers; not the library's code.
// Reads SQLite rows with the .NET types SQL CE gives: the column's declared SQL CE type decides
// (uniqueidentifier reads as Guid, datetime as DateTime, bit as Boolean, int as Int32 ...), and a
// computed integer such as COUNT(*) or LEN(..) reads as Int32, as it does in SQL CE.
using System.Collections;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteCommand command;
        private readonly SqliteDataReader inner;
        private readonly SqlCeConnection closeWithReader;
        private bool closed;

        internal SqlCeDataReader(SqliteCommand command, SqliteDataReader inner, SqlCeConnection closeWithReader)
        {
            this.command = command;
            this.inner = inner;
            this.closeWithReader = closeWithReader;
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return inner.FieldCount; }
        }

        public override bool HasRows
        {
            get { return inner.HasRows; }
        }

        public override bool IsClosed
        {
            get { return closed; }
        }

        public override int RecordsAffected
        {
            get { return inner.RecordsAffected; }
        }

        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }

        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public override bool Read()
        {
            try
            {
                return inner.Read();
            }
            catch (Exception ex)
            {
                throw SqlCeException.From(ex);
            }
        }

        public override bool NextResult()
        {
            try
            {
                return inner.NextResult();
            }
            catch (Exception ex)
            {
                throw SqlCeException.From(ex);
            }
        }

        public override void Close()
        {
            if (closed)
            {
                return;
            }
            closed = true;
            inner.Dispose();
            command.Dispose();
            if (closeWithReader != null)
            {
                closeWithReader.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The schema table is SQLite's own, passed on without the Int32 mapping that GetFieldType
        /// and GetValue apply to computed integers.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            return inner.GetSchemaTable();
        }

        public override string GetName(int ordinal)
        {
            return inner.GetName(ordinal);
        }

        /// <summary>
        /// Exact name first, then the name in any case.
        /// </summary>
        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < inner.FieldCount; i++)
            {
                if (string.Equals(inner.GetName(i), name, StringComparison.Ordinal)) return i;
            }
            for (int i = 0; i < inner.FieldCount; i++)
            {
                if (string.Equals(inner.GetName(i), name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            throw new IndexOutOfRangeException(name);
        }

        /// <summary>
        /// The name is SQLite's declared column type, the same one IsComputedInteger reads: it is
        /// empty for an expression such as COUNT(*) and INTEGER for a translated IDENTITY key,
        /// whereas SQL Server Compact names its own type, such as int, for every column.
        /// </summary>
        public override string GetDataTypeName(int ordinal)
        {
            return inner.GetDataTypeName(ordinal);
        }

        public override Type GetFieldType(int ordinal)
        {
            var type = inner.GetFieldType(ordinal);
            return type == typeof(long) && IsComputedInteger(ordinal) ? typeof(int) : type;
        }

        public override object GetValue(int ordinal)
        {
            object value;
            try
            {
                value = inner.GetValue(ordinal);
            }
            catch (Exception ex)
            {
                throw SqlCeException.From(ex);
            }
            if (value is long && IsComputedInteger(ordinal))
            {
                long number = (long)value;
                if (number >= int.MinValue && number <= int.MaxValue)
                {
                    return (int)number;
                }
            }
            return value;
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public override bool IsDBNull(int ordinal)
        {
            return inner.IsDBNull(ordinal);
        }

        public override bool GetBoolean(int ordinal)
        {
            object value = NotNull(ordinal);
            var text = value as string;
            if (text != null)
            {
                return text == "1" || bool.Parse(text);
            }
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public override byte GetByte(int ordinal)
        {
            return Convert.ToByte(NotNull(ordinal), CultureInfo.InvariantCulture);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var bytes = (byte[])NotNull(ordinal);
            if (buffer == null)
            {
                return bytes.Length;
            }
            int count = (int)Math.Max(0, Math.Min(length, bytes.Length - dataOffset));
            Array.Copy(bytes, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override char GetChar(int ordinal)
        {
            return GetString(ordinal)[0];
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string text = GetString(ordinal);
            if (buffer == null)
            {
                return text.Length;
            }
            int count = (int)Math.Max(0, Math.Min(length, text.Length - dataOffset));
            text.CopyTo((int)dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override DateTime GetDateTime(int ordinal)
        {
            object value = NotNull(ordinal);
            var text = value as string;
            return text != null ? SqlCeValues.ParseDateTime(text) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        public override decimal GetDecimal(int ordinal)
        {
            return Convert.ToDecimal(NotNull(ordinal), CultureInfo.InvariantCulture);
        }

        public override double GetDouble(int ordinal)
        {
            return Convert.ToDouble(NotNull(ordinal), CultureInfo.InvariantCulture);
        }

        public override float GetFloat(int ordinal)
        {
            return Convert.ToSingle(NotNull(ordinal), CultureInfo.InvariantCulture);
        }

        public override Guid GetGuid(int ordinal)
        {
            return SqlCeValues.ToGuid(NotNull(ordinal));
        }

        public override short GetInt16(int ordinal)
        {
            return Convert.ToInt16(NotNull(ordinal), CultureInfo.InvariantCulture);
        }

        public override int GetInt32(int ordinal)
        {
            return Convert.ToInt32(NotNull(ordinal), CultureInfo.InvariantCulture);
        }

        public override long GetInt64(int ordinal)
        {
            return Convert.ToInt64(NotNull(ordinal), CultureInfo.InvariantCulture);
        }

        public override string GetString(int ordinal)
        {
            object value = NotNull(ordinal);
            if (value is Guid)
            {
                return SqlCeValues.FormatGuid((Guid)value);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        /// <summary>
        /// A column without a declared type is an expression (COUNT(*), LEN(..), @@IDENTITY);
        /// INTEGER is the declared type of a translated IDENTITY key. SQL CE gives Int32 for both.
        /// </summary>
        private bool IsComputedInteger(int ordinal)
        {
            string declared = inner.GetDataTypeName(ordinal);
            return string.IsNullOrEmpty(declared) || string.Equals(declared, "INTEGER", StringComparison.OrdinalIgnoreCase);
        }

        private object NotNull(int ordinal)
        {
            object value = GetValue(ordinal);
            if (value is DBNull)
            {
                throw new SqlNullValueException();
            }
            return value;
        }
    }
}
