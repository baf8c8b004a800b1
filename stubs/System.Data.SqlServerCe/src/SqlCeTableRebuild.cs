// Stand-in for SQL Server Compact's ALTER TABLE: written from this product's callers; not the library's code.
// SQLite's ALTER TABLE only adds, renames and drops columns; any other change rebuilds the table
// the way SQLite documents it: new table, copy of the rows, drop, rename, indexes and triggers again.
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeTableRebuild
    {
        private const string NewTableName = "__sqlce_rebuild";

        public static void Apply(SqliteConnection connection, SqliteTransaction transaction, SqlCeTableChange change)
        {
            string realName;
            string createSql;
            using (var command = new SqliteCommand("SELECT name, sql FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE", connection, transaction))
            {
                command.Parameters.Add(new SqliteParameter("@name", DbType.String) { Value = change.Table });
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new SqlCeException(string.Format("The specified table does not exist. [ {0} ]", change.Table));
                    }
                    realName = reader.GetString(0);
                    createSql = reader.GetString(1);
                }
            }

            var sig = SqlCeToken.Read(createSql).Where(t => t.IsSignificant).ToList();
            int open = sig.FindIndex(t => t.IsSymbol("("));
            int close = SqlCeTranslator.MatchingClose(sig, open);
            var items = SqlCeTranslator.SplitItems(sig, open + 1, close);
            ApplyChange(items, change);
            // SQLite's ADD COLUMN appends the column after any table constraint; a new CREATE
            // TABLE needs the columns first.
            items = items.Where(i => !SqlCeTranslator.IsConstraintItem(i)).Concat(items.Where(SqlCeTranslator.IsConstraintItem)).ToList();

            string quotedName = new SqlCeToken(SqlCeTokenKind.QuotedName, realName).ToSqlite();
            string quotedNew = new SqlCeToken(SqlCeTokenKind.QuotedName, NewTableName).ToSqlite();
            string newCreate = "CREATE TABLE " + quotedNew + " (" + string.Join(", ", items.Select(SqlCeTranslator.Join)) + ")";
            if (close + 1 < sig.Count)
            {
                newCreate += " " + SqlCeTranslator.Join(sig.Skip(close + 1));
            }

            var otherObjects = new List<string>();
            using (var command = new SqliteCommand("SELECT sql FROM sqlite_master WHERE tbl_name = @name AND type IN ('index', 'trigger') AND sql IS NOT NULL", connection, transaction))
            {
                command.Parameters.Add(new SqliteParameter("@name", DbType.String) { Value = realName });
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        otherObjects.Add(reader.GetString(0));
                    }
                }
            }

            bool ownTransaction = transaction == null;
            if (ownTransaction)
            {
                // Outside a transaction foreign keys can be switched off, so that dropping the old
                // table does not cascade into the tables that refer to it.
                Execute(connection, null, "PRAGMA foreign_keys = OFF");
            }
            try
            {
                Execute(connection, transaction, "SAVEPOINT sqlce_rebuild");
                try
                {
                    Execute(connection, transaction, newCreate);
                    var oldColumns = ColumnNames(connection, transaction, realName);
                    var newColumns = ColumnNames(connection, transaction, NewTableName);
                    var common = oldColumns.Where(c => newColumns.Contains(c, StringComparer.OrdinalIgnoreCase))
                                           .Select(c => new SqlCeToken(SqlCeTokenKind.QuotedName, c).ToSqlite()).ToList();
                    if (common.Count > 0)
                    {
                        string list = string.Join(", ", common);
                        Execute(connection, transaction, "INSERT INTO " + quotedNew + " (" + list + ") SELECT " + list + " FROM " + quotedName);
                    }
                    Execute(connection, transaction, "DROP TABLE " + quotedName);
                    Execute(connection, transaction, "ALTER TABLE " + quotedNew + " RENAME TO " + quotedName);
                    foreach (var sql in otherObjects)
                    {
                        Execute(connection, transaction, sql);
                    }
                    if (ownTransaction)
                    {
                        using (var command = new SqliteCommand("PRAGMA foreign_key_check(" + quotedName + ")", connection))
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                throw new SqlCeException(string.Format("A foreign key value does not exist. [ table = {0} ]", realName));
                            }
                        }
                    }
                    Execute(connection, transaction, "RELEASE sqlce_rebuild");
                }
                catch
                {
                    Execute(connection, transaction, "ROLLBACK TO sqlce_rebuild");
                    Execute(connection, transaction, "RELEASE sqlce_rebuild");
                    throw;
                }
            }
            finally
            {
                if (ownTransaction)
                {
                    Execute(connection, null, "PRAGMA foreign_keys = ON");
                }
            }
        }

        private static void ApplyChange(List<List<SqlCeToken>> items, SqlCeTableChange change)
        {
            switch (change.Kind)
            {
                case SqlCeTableChangeKind.AddItem:
                    items.Add(change.Tokens);
                    break;
                case SqlCeTableChangeKind.DropConstraint:
                    DropConstraint(items, change.Name);
                    break;
                case SqlCeTableChangeKind.AlterColumn:
                    {
                        int index = FindColumn(items, change.Name);
                        var old = items[index];
                        var keep = ColumnConstraints(old).Where(t => !IsNullability(t)).ToList();
                        var replacement = new List<SqlCeToken>(change.Tokens);
                        if (keep.Any(t => t.IsWord("AUTOINCREMENT")))
                        {
                            replacement[1] = SqlCeToken.Word("INTEGER");
                        }
                        replacement.AddRange(keep);
                        items[index] = replacement;
                        break;
                    }
                case SqlCeTableChangeKind.SetDefault:
                case SqlCeTableChangeKind.DropDefault:
                    {
                        int index = FindColumn(items, change.Name);
                        var column = RemoveDefault(items[index]);
                        if (change.Kind == SqlCeTableChangeKind.SetDefault)
                        {
                            column.Add(SqlCeToken.Word("DEFAULT"));
                            column.Add(SqlCeToken.Symbol("("));
                            column.AddRange(change.Tokens);
                            column.Add(SqlCeToken.Symbol(")"));
                        }
                        items[index] = column;
                        break;
                    }
            }
        }

        private static int FindColumn(List<List<SqlCeToken>> items, string name)
        {
            int index = items.FindIndex(i => !SqlCeTranslator.IsConstraintItem(i) && string.Equals(i[0].Value, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                throw new SqlCeException(string.Format("The column name is not valid. [ Column name = {0} ]", name));
            }
            return index;
        }

        /// <summary>
        /// The tokens after a column's name and type, without its NULL / NOT NULL and COLLATE
        /// (the new type brings its own collation).
        /// </summary>
        private static List<SqlCeToken> ColumnConstraints(List<SqlCeToken> column)
        {
            int i = 1;
            if (i < column.Count && column[i].Kind == SqlCeTokenKind.Word && !column[i].IsWord("NOT") && !column[i].IsWord("NULL") &&
                !column[i].IsWord("PRIMARY") && !column[i].IsWord("DEFAULT") && !column[i].IsWord("CONSTRAINT") && !column[i].IsWord("COLLATE"))
            {
                i++;
                if (i < column.Count && column[i].IsSymbol("("))
                {
                    i = SqlCeTranslator.MatchingClose(column, i) + 1;
                }
            }
            var rest = new List<SqlCeToken>();
            for (; i < column.Count; i++)
            {
                if (column[i].IsWord("COLLATE") && i + 1 < column.Count)
                {
                    i++;
                    continue;
                }
                rest.Add(column[i]);
            }
            return rest;
        }

        private static bool IsNullability(SqlCeToken token)
        {
            return token.IsWord("NOT") || token.IsWord("NULL");
        }

        private static List<SqlCeToken> RemoveDefault(List<SqlCeToken> column)
        {
            var result = new List<SqlCeToken>();
            for (int i = 0; i < column.Count; i++)
            {
                if (column[i].IsWord("DEFAULT") && i + 1 < column.Count)
                {
                    int next = i + 1;
                    if (column[next].IsSymbol("("))
                    {
                        next = SqlCeTranslator.MatchingClose(column, next);
                    }
                    else if ((column[next].IsSymbol("-") || column[next].IsSymbol("+")) && next + 1 < column.Count)
                    {
                        next++;
                    }
                    i = next;
                    continue;
                }
                result.Add(column[i]);
            }
            return result;
        }

        private static void DropConstraint(List<List<SqlCeToken>> items, string name)
        {
            for (int index = 0; index < items.Count; index++)
            {
                var item = items[index];
                for (int i = 0; i + 1 < item.Count; i++)
                {
                    if (!item[i].IsWord("CONSTRAINT") || !string.Equals(item[i + 1].Value, name, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (i == 0 && SqlCeTranslator.IsConstraintItem(item))
                    {
                        items.RemoveAt(index);
                        return;
                    }
                    // A named constraint inside a column definition runs up to the next
                    // constraint keyword outside parentheses.
                    int end = i + 2;
                    int depth = 0;
                    for (; end < item.Count; end++)
                    {
                        if (item[end].IsSymbol("(")) depth++;
                        if (item[end].IsSymbol(")")) depth--;
                        if (depth == 0 && (item[end].IsWord("CONSTRAINT") || item[end].IsWord("NOT") || item[end].IsWord("NULL") ||
                                           item[end].IsWord("DEFAULT") || item[end].IsWord("COLLATE") ||
                                           (end > i + 2 && (item[end].IsWord("PRIMARY") || item[end].IsWord("UNIQUE") ||
                                                            item[end].IsWord("CHECK") || item[end].IsWord("REFERENCES")))))
                        {
                            break;
                        }
                    }
                    item.RemoveRange(i, end - i);
                    return;
                }
            }
            throw new SqlCeException(string.Format("The constraint specified is not valid. [ Constraint name = {0} ]", name));
        }

        private static List<string> ColumnNames(SqliteConnection connection, SqliteTransaction transaction, string table)
        {
            var names = new List<string>();
            using (var command = new SqliteCommand("SELECT name FROM pragma_table_info(@table)", connection, transaction))
            {
                command.Parameters.Add(new SqliteParameter("@table", DbType.String) { Value = table });
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
            }
            return names;
        }

        private static void Execute(SqliteConnection connection, SqliteTransaction transaction, string sql)
        {
            using (var command = new SqliteCommand(sql, connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
