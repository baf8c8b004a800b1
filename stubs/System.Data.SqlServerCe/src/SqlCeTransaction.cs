// Stand-in for SQL Server Compact's SqlCeTransaction: written from this product's callers; not the library's code.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A transaction on one connection. SQLite runs every command of the connection inside it,
    /// whether or not the command names it.
    /// </summary>
    public sealed class SqlCeTransaction : DbTransaction
    {
        private SqlCeConnection connection;
        private SqliteTransaction inner;
        private readonly IsolationLevel isolationLevel;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.inner = inner;
            this.isolationLevel = isolationLevel;
        }

        public new SqlCeConnection Connection
        {
            get { return connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return isolationLevel; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        internal SqliteTransaction Inner
        {
            get { return inner; }
        }

        public override void Commit()
        {
            End(true);
        }

        public override void Rollback()
        {
            End(false);
        }

        private void End(bool commit)
        {
            if (inner == null)
            {
                throw new InvalidOperationException("This transaction has already been committed or rolled back.");
            }
            try
            {
                if (commit)
                {
                    inner.Commit();
                }
                else
                {
                    inner.Rollback();
                }
            }
            catch (Exception ex)
            {
                throw SqlCeException.From(ex);
            }
            finally
            {
                inner.Dispose();
                inner = null;
                connection.EndTransaction(this);
            }
        }

        /// <summary>
        /// A transaction disposed before Commit is rolled back.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && inner != null)
            {
                try
                {
                    inner.Rollback();
                }
                catch (SqliteException)
                {
                    // The connection may already be gone; SQLite then has rolled back itself.
                }
                inner.Dispose();
                inner = null;
                connection.EndTransaction(this);
            }
            base.Dispose(disposing);
        }
    }
}
