// Stand-in for SQL Server Compact's SqlCeConnection: written from this product's callers; not the library's code.
// A connection to the .sdf file named in the connection string, which is an SQLite database here.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string connectionString = string.Empty;
        private SqliteConnection inner;
        private SqlCeTransaction transaction;

        public SqlCeConnection()
        {
            SqlCeFunctions.Register();
        }

        public SqlCeConnection(string connectionString)
            : this()
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                if (State != ConnectionState.Closed)
                {
                    throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
                }
                SqlCeConnectionOptions.Parse(value);
                connectionString = value ?? string.Empty;
            }
        }

        /// <summary>The database file.</summary>
        public override string Database
        {
            get { return DataSource; }
        }

        public override string DataSource
        {
            get
            {
                return string.IsNullOrEmpty(connectionString) ? string.Empty : SqlCeConnectionOptions.Parse(connectionString).DataSource ?? string.Empty;
            }
        }

        public override string ServerVersion
        {
            // This gives the SQLite library's version, whereas SQL Server Compact's own connection
            // reports its own engine's version number.
            get { return "SQLite " + SqliteConnection.SQLiteVersion; }
        }

        public override int ConnectionTimeout
        {
            get { return 0; }
        }

        public override ConnectionState State
        {
            get { return inner == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        internal SqliteConnection Inner
        {
            get { return inner; }
        }

        /// <summary>The transaction begun on this connection and not yet ended.</summary>
        internal SqlCeTransaction ActiveTransaction
        {
            get { return transaction; }
        }

        public override void Open()
        {
            if (inner != null)
            {
                throw new InvalidOperationException("The connection is already open.");
            }
            var options = SqlCeConnectionOptions.Parse(connectionString);
            if (string.IsNullOrEmpty(options.DataSource))
            {
                throw new InvalidOperationException("The ConnectionString property has not been initialized.");
            }
            if (!File.Exists(options.DataSource))
            {
                throw new SqlCeException(string.Format("The database file cannot be found. Check the path to the database. [ Data Source = {0} ]", options.DataSource));
            }
            var connection = new SqliteConnection(options.ToSqliteConnectionString());
            try
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "PRAGMA foreign_keys = ON";
                    command.ExecuteNonQuery();
                    if (options.Exclusive)
                    {
                        command.CommandText = "PRAGMA locking_mode = EXCLUSIVE";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                connection.Dispose();
                throw SqlCeException.From(ex);
            }
            inner = connection;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (inner == null)
            {
                return;
            }
            if (transaction != null)
            {
                transaction.Dispose();
            }
            inner.Dispose();
            inner = null;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException("A connection works on the one database file of its connection string.");
        }

        public new SqlCeTransaction BeginTransaction()
        {
            return (SqlCeTransaction)BeginDbTransaction(IsolationLevel.ReadCommitted);
        }

        public new SqlCeTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return (SqlCeTransaction)BeginDbTransaction(isolationLevel);
        }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(null, this);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (inner == null)
            {
                throw new InvalidOperationException("BeginTransaction requires an open connection.");
            }
            if (transaction != null)
            {
                throw new InvalidOperationException("The connection already has a transaction that has not ended.");
            }
            if (isolationLevel == IsolationLevel.Unspecified)
            {
                isolationLevel = IsolationLevel.ReadCommitted;
            }
            // Whatever level is asked for, SQLite runs the transaction as Serializable here and
            // the requested level is only handed to SqlCeTransaction. SQL Server Compact's own
            // connection applies ReadCommitted, RepeatableRead or Serializable as requested.
            try
            {
                // Every transaction takes SQLite's write lock at its start (BEGIN IMMEDIATE), so
                // two transactions that read and then write cannot block each other.
                transaction = new SqlCeTransaction(this, inner.BeginTransaction(IsolationLevel.Serializable), isolationLevel);
            }
            catch (Exception ex)
            {
                throw SqlCeException.From(ex);
            }
            return transaction;
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        internal void EndTransaction(SqlCeTransaction ended)
        {
            if (transaction == ended)
            {
                transaction = null;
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
    }
}
