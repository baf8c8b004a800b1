// Stand-in for SQL Server Compact's value handling: written from this product's callers; not the library's code.
// How SQL CE values are stored in SQLite: uniqueidentifier as lower-case text (xxxxxxxx-xxxx-...),
// datetime as text "yyyy-MM-dd HH:mm:ss.fff", bit as 0/1, integers as INTEGER, binary as BLOB.
using System.Globalization;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeValues
    {
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private static readonly string[] DateTimeFormats =
        {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK"
        };

        public static string FormatDateTime(DateTime value)
        {
            return value.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime ParseDateTime(string text)
        {
            DateTime result;
            if (DateTime.TryParseExact(text, DateTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        public static string FormatGuid(Guid value)
        {
            return value.ToString("D");
        }

        public static Guid ToGuid(object value)
        {
            if (value is Guid)
            {
                return (Guid)value;
            }
            var bytes = value as byte[];
            if (bytes != null)
            {
                return new Guid(bytes);
            }
            return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public static bool IsText(SqlDbType type)
        {
            switch (type)
            {
                case SqlDbType.NVarChar:
                case SqlDbType.NChar:
                case SqlDbType.NText:
                case SqlDbType.VarChar:
                case SqlDbType.Char:
                case SqlDbType.Text:
                case SqlDbType.UniqueIdentifier:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The SqlDbType a value of this .NET type is sent as when the parameter names none.
        /// </summary>
        public static SqlDbType InferType(object value)
        {
            if (value == null || value is DBNull || value is string || value is char) return SqlDbType.NVarChar;
            if (value is Guid) return SqlDbType.UniqueIdentifier;
            if (value is bool) return SqlDbType.Bit;
            if (value is DateTime || value is DateTimeOffset) return SqlDbType.DateTime;
            if (value is byte[]) return SqlDbType.VarBinary;
            if (value is long || value is ulong || value is uint) return SqlDbType.BigInt;
            if (value is int || value is ushort || value is Enum) return SqlDbType.Int;
            if (value is short || value is sbyte) return SqlDbType.SmallInt;
            if (value is byte) return SqlDbType.TinyInt;
            if (value is float) return SqlDbType.Real;
            if (value is double) return SqlDbType.Float;
            if (value is decimal) return SqlDbType.Decimal;
            return SqlDbType.NVarChar;
        }

        /// <summary>
        /// Converts a parameter value into what SQLite stores for that SQL CE type.
        /// </summary>
        public static object ToStorage(SqlDbType type, object value, out DbType storageType)
        {
            storageType = DbType.String;
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            switch (type)
            {
                case SqlDbType.UniqueIdentifier:
                    return FormatGuid(ToGuid(value));
                case SqlDbType.Bit:
                    storageType = DbType.Int64;
                    if (value is string)
                    {
                        return bool.Parse((string)value) ? 1L : 0L;
                    }
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0 ? 1L : 0L;
                case SqlDbType.DateTime:
                case SqlDbType.SmallDateTime:
                case SqlDbType.Date:
                case SqlDbType.DateTime2:
                    if (value is DateTimeOffset)
                    {
                        return FormatDateTime(((DateTimeOffset)value).DateTime);
                    }
                    if (value is string)
                    {
                        return FormatDateTime(ParseDateTime((string)value));
                    }
                    return FormatDateTime(Convert.ToDateTime(value, CultureInfo.InvariantCulture));
                case SqlDbType.BigInt:
                case SqlDbType.Int:
                case SqlDbType.SmallInt:
                case SqlDbType.TinyInt:
                    storageType = DbType.Int64;
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case SqlDbType.Float:
                case SqlDbType.Real:
                case SqlDbType.Decimal:
                case SqlDbType.Money:
                case SqlDbType.SmallMoney:
                    storageType = DbType.Double;
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case SqlDbType.VarBinary:
                case SqlDbType.Binary:
                case SqlDbType.Image:
                case SqlDbType.Timestamp:
                    storageType = DbType.Binary;
                    if (value is Guid)
                    {
                        return ((Guid)value).ToByteArray();
                    }
                    return (byte[])value;
                default:
                    if (value is Guid)
                    {
                        return FormatGuid((Guid)value);
                    }
                    if (value is DateTime)
                    {
                        return FormatDateTime((DateTime)value);
                    }
                    if (value is bool)
                    {
                        return (bool)value ? "1" : "0";
                    }
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public static DbType ToDbType(SqlDbType type)
        {
            switch (type)
            {
                case SqlDbType.BigInt: return DbType.Int64;
                case SqlDbType.Binary: return DbType.Binary;
                case SqlDbType.Bit: return DbType.Boolean;
                case SqlDbType.Char: return DbType.AnsiStringFixedLength;
                case SqlDbType.DateTime: return DbType.DateTime;
                case SqlDbType.Decimal: return DbType.Decimal;
                case SqlDbType.Float: return DbType.Double;
                case SqlDbType.Image: return DbType.Binary;
                case SqlDbType.Int: return DbType.Int32;
                case SqlDbType.Money: return DbType.Currency;
                case SqlDbType.NChar: return DbType.StringFixedLength;
                case SqlDbType.NText: return DbType.String;
                case SqlDbType.NVarChar: return DbType.String;
                case SqlDbType.Real: return DbType.Single;
                case SqlDbType.UniqueIdentifier: return DbType.Guid;
                case SqlDbType.SmallDateTime: return DbType.DateTime;
                case SqlDbType.SmallInt: return DbType.Int16;
                case SqlDbType.SmallMoney: return DbType.Currency;
                case SqlDbType.Text: return DbType.AnsiString;
                case SqlDbType.Timestamp: return DbType.Binary;
                case SqlDbType.TinyInt: return DbType.Byte;
                case SqlDbType.VarBinary: return DbType.Binary;
                case SqlDbType.VarChar: return DbType.AnsiString;
                default: return DbType.Object;
            }
        }

        public static SqlDbType ToSqlDbType(DbType type)
        {
            switch (type)
            {
                case DbType.Int64: return SqlDbType.BigInt;
                case DbType.Binary: return SqlDbType.VarBinary;
                case DbType.Boolean: return SqlDbType.Bit;
                case DbType.AnsiStringFixedLength: return SqlDbType.Char;
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2: return SqlDbType.DateTime;
                case DbType.Decimal:
                case DbType.VarNumeric: return SqlDbType.Decimal;
                case DbType.Double: return SqlDbType.Float;
                case DbType.Int32:
                case DbType.UInt16: return SqlDbType.Int;
                case DbType.Currency: return SqlDbType.Money;
                case DbType.StringFixedLength: return SqlDbType.NChar;
                case DbType.Single: return SqlDbType.Real;
                case DbType.Guid: return SqlDbType.UniqueIdentifier;
                case DbType.Int16:
                case DbType.SByte: return SqlDbType.SmallInt;
                case DbType.AnsiString: return SqlDbType.VarChar;
                case DbType.Byte: return SqlDbType.TinyInt;
                case DbType.UInt32:
                case DbType.UInt64: return SqlDbType.BigInt;
                default: return SqlDbType.NVarChar;
            }
        }
    }
}
