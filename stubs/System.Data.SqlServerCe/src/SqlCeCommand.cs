// Stand-in for SQL Server Compact's SqlCeCommand: written from this product's callers; not the library's code.
// Translates the command's SQL CE text (SqlCeTranslator) and runs it on SQLite with the parameters
// converted to their stored form (SqlCeValues).
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;
        private string commandText = string.Empty;

        public SqlCeCommand()
        {
            CommandTimeout = 30;
            CommandType = CommandType.Text;
            UpdatedRowSource = UpdateRowSource.None;
        }

        public SqlCeCommand(string commandText)
            : this()
        {
            CommandText = commandText;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
            : this(commandText)
        {
            this.connection = connection;
        }

        public override string CommandText
        {
            get { return commandText; }
            set { commandText = value ?? string.Empty; }
        }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        public new SqlCeParameterCollection Parameters
        {
            get { return parameters; }
        }

        public new SqlCeTransaction Transaction
        {
            get { return transaction; }
            set { transaction = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (SqlCeTransaction)value; }
        }

        public new SqlCeParameter CreateParameter()
        {
            return new SqlCeParameter();
        }

        protected override DbParameter CreateDbParameter()
        {
            return CreateParameter();
        }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        public override int ExecuteNonQuery()
        {
            var statements = Translate();
            int result = 0;
            foreach (var statement in statements)
            {
                int affected = Run(statement);
                result = statements.Count == 1 ? affected : result + Math.Max(affected, 0);
            }
            return result;
        }

        public new SqlCeDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            var statements = Translate();
            for (int i = 0; i < statements.Count - 1; i++)
            {
                Run(statements[i]);
            }
            var last = statements.LastOrDefault();
            if (last == null || last.Change != null)
            {
                if (last != null)
                {
                    Run(last);
                }
                // Nothing to read: a reader without rows, as for any statement that returns none.
                last = new SqlCeStatement("SELECT NULL WHERE 0", Enumerable.Empty<string>());
            }
            var command = CreateSqliteCommand(last);
            try
            {
                var reader = command.ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
                return new SqlCeDataReader(command, reader, (behavior & CommandBehavior.CloseConnection) != 0 ? connection : null);
            }
            catch (Exception ex)
            {
                command.Dispose();
                throw SqlCeException.From(ex);
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// The first column of the first row, typed as the reader types it; null without rows.
        /// </summary>
        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        private List<SqlCeStatement> Translate()
        {
            if (connection == null)
            {
                throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
            }
            if (connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is Closed.");
            }
            // SQL Server Compact's own command also runs CommandType.TableDirect. This stub
            // accepts only CommandType.Text and throws ArgumentException for any other type.
            if (CommandType != CommandType.Text)
            {
                throw new ArgumentException("Only CommandType.Text is supported.");
            }
            return SqlCeTranslator.Translate(commandText, name =>
            {
                var parameter = parameters.Find(name);
                return parameter != null && parameter.IsText;
            });
        }

        private int Run(SqlCeStatement statement)
        {
            try
            {
                if (statement.Change != null)
                {
                    SqlCeTableRebuild.Apply(connection.Inner, CurrentTransaction(), statement.Change);
                    return -1;
                }
                using (var command = CreateSqliteCommand(statement))
                {
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw SqlCeException.From(ex);
            }
        }

        private SqliteTransaction CurrentTransaction()
        {
            var active = transaction ?? connection.ActiveTransaction;
            return active == null ? null : active.Inner;
        }

        private SqliteCommand CreateSqliteCommand(SqlCeStatement statement)
        {
            var command = new SqliteCommand(statement.Sql, connection.Inner, CurrentTransaction());
            command.CommandTimeout = CommandTimeout;
            foreach (var name in statement.ParameterNames)
            {
                var parameter = parameters.Find(name);
                if (parameter == null)
                {
                    command.Dispose();
                    throw new SqlCeException(string.Format("The parameter @{0} was not supplied.", name));
                }
                DbType storageType;
                object value = SqlCeValues.ToStorage(parameter.SqlDbType, parameter.Value, out storageType);
                command.Parameters.Add(new SqliteParameter("@" + name, storageType) { Value = value });
            }
            return command;
        }
    }
}
