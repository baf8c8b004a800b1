// Stand-in for SQL Server Compact's SqlCeException: written from this product's callers; not the library's code.
using System.Data.Common;
using System.Runtime.Serialization;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Raised for every error of the database engine; the SQLite error, where there is one, is
    /// the inner exception.
    /// </summary>
    [Serializable]
    public class SqlCeException : DbException
    {
        internal SqlCeException(string message)
            : base(message)
        {
        }

        internal SqlCeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SqlCeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Wraps an SQLite error so callers see the engine's own exception type.
        /// </summary>
        internal static Exception From(Exception exception)
        {
            if (exception is Mono.Data.Sqlite.SqliteException)
            {
                return new SqlCeException(exception.Message, exception);
            }
            return exception;
        }
    }
}
