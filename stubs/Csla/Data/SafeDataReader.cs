// Stand-in for CSLA .NET's SafeDataReader: written from this product's callers; not the library's code.
namespace Csla.Data
{
    using System;
    using System.Data;

    /// <summary>
    /// Wraps a data reader so that NULL column values read as defaults: an empty string, zero,
    /// false, Guid.Empty, DateTime.MinValue, or null for byte arrays and objects. Columns can
    /// be named or numbered.
    /// </summary>
    public class SafeDataReader : IDataReader
    {
        private readonly IDataReader dataReader;

        /// <summary>
        /// Wraps a data reader.
        /// </summary>
        /// <param name="dataReader">The reader to wrap.</param>
        public SafeDataReader(IDataReader dataReader)
        {
            if (dataReader == null)
            {
                throw new ArgumentNullException("dataReader");
            }

            this.dataReader = dataReader;
        }

        /// <summary>Gets the wrapped reader.</summary>
        protected IDataReader DataReader
        {
            get { return dataReader; }
        }

        #region Null-safe getters

        /// <summary>Reads a string; NULL reads as an empty string.</summary>
        public virtual string GetString(int i)
        {
            return dataReader.IsDBNull(i) ? string.Empty : dataReader.GetString(i);
        }

        /// <summary>Reads a string; NULL reads as an empty string.</summary>
        public string GetString(string name)
        {
            return GetString(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads a value; NULL reads as null.</summary>
        public virtual object GetValue(int i)
        {
            return dataReader.IsDBNull(i) ? null : dataReader.GetValue(i);
        }

        /// <summary>Reads a value; NULL reads as null.</summary>
        public object GetValue(string name)
        {
            return GetValue(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads an integer; NULL reads as 0.</summary>
        public virtual int GetInt32(int i)
        {
            return dataReader.IsDBNull(i) ? 0 : dataReader.GetInt32(i);
        }

        /// <summary>Reads an integer; NULL reads as 0.</summary>
        public int GetInt32(string name)
        {
            return GetInt32(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads a short integer; NULL reads as 0.</summary>
        public virtual short GetInt16(int i)
        {
            return dataReader.IsDBNull(i) ? (short)0 : dataReader.GetInt16(i);
        }

        /// <summary>Reads a short integer; NULL reads as 0.</summary>
        public short GetInt16(string name)
        {
            return GetInt16(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads a long integer; NULL reads as 0.</summary>
        public virtual long GetInt64(int i)
        {
            return dataReader.IsDBNull(i) ? 0L : dataReader.GetInt64(i);
        }

        /// <summary>Reads a long integer; NULL reads as 0.</summary>
        public long GetInt64(string name)
        {
            return GetInt64(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads a double; NULL reads as 0.</summary>
        public virtual double GetDouble(int i)
        {
            return dataReader.IsDBNull(i) ? 0d : dataReader.GetDouble(i);
        }

        /// <summary>Reads a double; NULL reads as 0.</summary>
        public double GetDouble(string name)
        {
            return GetDouble(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads a float; NULL reads as 0.</summary>
        public virtual float GetFloat(int i)
        {
            return dataReader.IsDBNull(i) ? 0f : dataReader.GetFloat(i);
        }

        /// <summary>Reads a float; NULL reads as 0.</summary>
        public float GetFloat(string name)
        {
            return GetFloat(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads a decimal; NULL reads as 0.</summary>
        public virtual decimal GetDecimal(int i)
        {
            return dataReader.IsDBNull(i) ? 0m : dataReader.GetDecimal(i);
        }

        /// <summary>Reads a decimal; NULL reads as 0.</summary>
        public decimal GetDecimal(string name)
        {
            return GetDecimal(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads a date; NULL reads as DateTime.MinValue.</summary>
        public virtual DateTime GetDateTime(int i)
        {
            return dataReader.IsDBNull(i) ? DateTime.MinValue : dataReader.GetDateTime(i);
        }

        /// <summary>Reads a date; NULL reads as DateTime.MinValue.</summary>
        public DateTime GetDateTime(string name)
        {
            return GetDateTime(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads a boolean; NULL reads as false.</summary>
        public virtual bool GetBoolean(int i)
        {
            return !dataReader.IsDBNull(i) && dataReader.GetBoolean(i);
        }

        /// <summary>Reads a boolean; NULL reads as false.</summary>
        public bool GetBoolean(string name)
        {
            return GetBoolean(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads a byte; NULL reads as 0.</summary>
        public virtual byte GetByte(int i)
        {
            return dataReader.IsDBNull(i) ? (byte)0 : dataReader.GetByte(i);
        }

        /// <summary>Reads a byte; NULL reads as 0.</summary>
        public byte GetByte(string name)
        {
            return GetByte(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads bytes into a buffer; NULL reads as no bytes.</summary>
        public virtual long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return dataReader.IsDBNull(i) ? 0L : dataReader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        }

        /// <summary>Reads bytes into a buffer; NULL reads as no bytes.</summary>
        public long GetBytes(string name, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return GetBytes(dataReader.GetOrdinal(name), fieldOffset, buffer, bufferoffset, length);
        }

        /// <summary>Reads a character; NULL reads as '\0'.</summary>
        public virtual char GetChar(int i)
        {
            return dataReader.IsDBNull(i) ? char.MinValue : dataReader.GetChar(i);
        }

        /// <summary>Reads a character; NULL reads as '\0'.</summary>
        public char GetChar(string name)
        {
            return GetChar(dataReader.GetOrdinal(name));
        }

        /// <summary>Reads characters into a buffer; NULL reads as no characters.</summary>
        public virtual long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return dataReader.IsDBNull(i) ? 0L : dataReader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
        }

        /// <summary>Reads characters into a buffer; NULL reads as no characters.</summary>
        public long GetChars(string name, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return GetChars(dataReader.GetOrdinal(name), fieldoffset, buffer, bufferoffset, length);
        }

        /// <summary>Reads a Guid; NULL reads as Guid.Empty.</summary>
        public virtual Guid GetGuid(int i)
        {
            return dataReader.IsDBNull(i) ? Guid.Empty : dataReader.GetGuid(i);
        }

        /// <summary>Reads a Guid; NULL reads as Guid.Empty.</summary>
        public Guid GetGuid(string name)
        {
            return GetGuid(dataReader.GetOrdinal(name));
        }

        /// <summary>Gets whether a column holds NULL.</summary>
        public virtual bool IsDBNull(int i)
        {
            return dataReader.IsDBNull(i);
        }

        /// <summary>Gets whether a column holds NULL.</summary>
        public bool IsDBNull(string name)
        {
            return IsDBNull(dataReader.GetOrdinal(name));
        }

        #endregion

        #region Pass-through members

        /// <summary>Gets the value of a column.</summary>
        public object this[string name]
        {
            get { return GetValue(name); }
        }

        /// <summary>Gets the value of a column.</summary>
        public object this[int i]
        {
            get { return GetValue(i); }
        }

        /// <summary>Gets the nesting depth.</summary>
        public int Depth
        {
            get { return dataReader.Depth; }
        }

        /// <summary>Gets the number of columns.</summary>
        public int FieldCount
        {
            get { return dataReader.FieldCount; }
        }

        /// <summary>Gets whether the reader is closed.</summary>
        public bool IsClosed
        {
            get { return dataReader.IsClosed; }
        }

        /// <summary>Gets the number of rows changed.</summary>
        public int RecordsAffected
        {
            get { return dataReader.RecordsAffected; }
        }

        /// <summary>Moves to the next row.</summary>
        public bool Read()
        {
            return dataReader.Read();
        }

        /// <summary>Moves to the next result set.</summary>
        public bool NextResult()
        {
            return dataReader.NextResult();
        }

        /// <summary>Closes the reader.</summary>
        public void Close()
        {
            dataReader.Close();
        }

        /// <summary>Gets the column number of a named column.</summary>
        public int GetOrdinal(string name)
        {
            return dataReader.GetOrdinal(name);
        }

        /// <summary>Gets the name of a column.</summary>
        public string GetName(int i)
        {
            return dataReader.GetName(i);
        }

        /// <summary>Gets the database type name of a column.</summary>
        public string GetDataTypeName(int i)
        {
            return dataReader.GetDataTypeName(i);
        }

        /// <summary>Gets the type of a column.</summary>
        public Type GetFieldType(int i)
        {
            return dataReader.GetFieldType(i);
        }

        /// <summary>Gets the values of the row.</summary>
        public int GetValues(object[] values)
        {
            return dataReader.GetValues(values);
        }

        /// <summary>Gets a nested reader.</summary>
        public IDataReader GetData(int i)
        {
            return dataReader.GetData(i);
        }

        /// <summary>Gets the schema of the result set.</summary>
        public DataTable GetSchemaTable()
        {
            return dataReader.GetSchemaTable();
        }

        /// <summary>Disposes of the wrapped reader.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Disposes of the wrapped reader.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                dataReader.Dispose();
            }
        }

        #endregion
    }
}
