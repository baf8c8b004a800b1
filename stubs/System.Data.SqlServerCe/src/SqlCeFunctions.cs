// Stand-in for SQL Server Compact's built-in functions: written from this product's callers; not the library's code.
// The T-SQL functions that the product's SQL calls and SQLite lacks, registered on every SQLite connection.
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeFunctions
    {
        private static readonly object Sync = new object();
        private static bool registered;

        /// <summary>
        /// SQLite binds registered functions to each connection as it opens, so this runs once
        /// before the first connection.
        /// </summary>
        public static void Register()
        {
            lock (Sync)
            {
                if (registered)
                {
                    return;
                }
                SqliteFunction.RegisterFunction(typeof(GetDateFunction));
                SqliteFunction.RegisterFunction(typeof(GetUtcDateFunction));
                SqliteFunction.RegisterFunction(typeof(NewIdFunction));
                SqliteFunction.RegisterFunction(typeof(LenFunction));
                registered = true;
            }
        }
    }

    /// <summary>GETDATE(): the local date and time, stored the way datetime columns are.</summary>
    [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal sealed class GetDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return SqlCeValues.FormatDateTime(DateTime.Now);
        }
    }

    /// <summary>GETUTCDATE(): the UTC date and time.</summary>
    [SqliteFunction(Name = "GETUTCDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal sealed class GetUtcDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return SqlCeValues.FormatDateTime(DateTime.UtcNow);
        }
    }

    /// <summary>NEWID(): a new uniqueidentifier.</summary>
    [SqliteFunction(Name = "NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal sealed class NewIdFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return SqlCeValues.FormatGuid(Guid.NewGuid());
        }
    }

    /// <summary>LEN(text): the number of characters without trailing blanks; NULL stays NULL.</summary>
    [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class LenFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            object value = args[0];
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            string text = value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
            return (long)text.TrimEnd(' ').Length;
        }
    }
}
