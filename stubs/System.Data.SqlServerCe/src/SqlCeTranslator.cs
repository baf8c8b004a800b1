// Stand-in for SQL Server Compact's SQL dialect: written from this product's callers; not the library's code.
// Rewrites the SQL CE (T-SQL) text that the product sends into SQLite statements.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// One SQLite statement made from a SQL CE command, or a table change that SQLite's own
    /// ALTER TABLE cannot make (the table is then rebuilt, see SqlCeTableRebuild).
    /// </summary>
    internal sealed class SqlCeStatement
    {
        public SqlCeStatement(string sql, IEnumerable<string> parameterNames)
        {
            Sql = sql;
            ParameterNames = parameterNames.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        public SqlCeStatement(SqlCeTableChange change)
        {
            Change = change;
            ParameterNames = new List<string>();
        }

        public string Sql { get; private set; }

        public SqlCeTableChange Change { get; private set; }

        public List<string> ParameterNames { get; private set; }
    }

    internal enum SqlCeTableChangeKind
    {
        AddItem,
        DropConstraint,
        AlterColumn,
        SetDefault,
        DropDefault
    }

    /// <summary>
    /// A change to a table's definition: a column or constraint to add, a constraint to drop,
    /// a column's new type, or a column default to set or drop.
    /// </summary>
    internal sealed class SqlCeTableChange
    {
        public SqlCeTableChangeKind Kind { get; set; }

        public string Table { get; set; }

        /// <summary>The column or constraint name the change is about.</summary>
        public string Name { get; set; }

        /// <summary>The translated column or constraint definition, or the default expression.</summary>
        public List<SqlCeToken> Tokens { get; set; }
    }

    /// <summary>
    /// The SQL CE to SQLite rules:
    /// [name] becomes "name"; N'..' becomes '..'; 0xABCD becomes X'ABCD'; @@IDENTITY becomes
    /// last_insert_rowid(); ISNULL( becomes IFNULL(; SUBSTRING( becomes SUBSTR(; "+" next to a
    /// text operand (a literal, a text parameter or a text function) becomes "||"; TOP n /
    /// TOP (n) becomes LIMIT n at the end of its SELECT; OFFSET n ROWS FETCH NEXT m ROWS ONLY
    /// becomes LIMIT m OFFSET n; INFORMATION_SCHEMA.TABLES / COLUMNS / INDEXES become queries on
    /// sqlite_master; GETDATE(), GETUTCDATE(), NEWID() and LEN() are functions registered on
    /// every connection (SqlCeFunctions). In CREATE TABLE and ALTER TABLE: text and
    /// uniqueidentifier columns get COLLATE NOCASE (SQL CE compares text without case); an
    /// IDENTITY primary key becomes INTEGER PRIMARY KEY AUTOINCREMENT; DEFAULT f() becomes
    /// DEFAULT (f()); CLUSTERED, NONCLUSTERED and ROWGUIDCOL are dropped; ADD without COLUMN
    /// gets COLUMN. SET IDENTITY_INSERT is a no-op, since SQLite always takes explicit values.
    /// </summary>
    internal static class SqlCeTranslator
    {
        private static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "nvarchar", "nchar", "ntext", "varchar", "char", "text", "uniqueidentifier", "national"
        };

        private static readonly HashSet<string> TextFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "REPLACE", "SUBSTRING", "SUBSTR", "LTRIM", "RTRIM", "UPPER", "LOWER", "NEWID"
        };

        private static readonly HashSet<string> PassThroughFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "COALESCE", "IFNULL", "ISNULL", "NULLIF"
        };

        private static readonly HashSet<string> ConstraintWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK"
        };

        /// <summary>
        /// Translates a command into SQLite statements. isTextParameter tells whether a
        /// parameter (named without '@') holds text, which decides what "+" means next to it.
        /// </summary>
        public static List<SqlCeStatement> Translate(string commandText, Func<string, bool> isTextParameter)
        {
            var result = new List<SqlCeStatement>();
            foreach (var tokens in SplitStatements(SqlCeToken.Read(commandText ?? string.Empty)))
            {
                if (!tokens.Any(t => t.IsSignificant))
                {
                    continue;
                }
                var parameterNames = tokens.Where(t => t.Kind == SqlCeTokenKind.Parameter).Select(t => t.Value).ToList();
                RewriteExpressions(tokens, isTextParameter);
                TranslateStatement(tokens, parameterNames, result);
            }
            return result;
        }

        /// <summary>
        /// Splits at ';' outside parentheses.
        /// </summary>
        private static List<List<SqlCeToken>> SplitStatements(List<SqlCeToken> tokens)
        {
            var statements = new List<List<SqlCeToken>>();
            var current = new List<SqlCeToken>();
            int depth = 0;
            foreach (var token in tokens)
            {
                if (token.IsSymbol("(")) depth++;
                if (token.IsSymbol(")")) depth--;
                if (token.IsSymbol(";") && depth <= 0)
                {
                    statements.Add(current);
                    current = new List<SqlCeToken>();
                    continue;
                }
                current.Add(token);
            }
            statements.Add(current);
            return statements;
        }

        #region Expressions

        internal static void RewriteExpressions(List<SqlCeToken> t, Func<string, bool> isTextParameter)
        {
            for (int i = 0; i < t.Count; i++)
            {
                var token = t[i];
                if (token.Kind == SqlCeTokenKind.Variable)
                {
                    if (string.Equals(token.Value, "IDENTITY", StringComparison.OrdinalIgnoreCase))
                    {
                        t[i] = SqlCeToken.Raw("last_insert_rowid()");
                    }
                    else if (string.Equals(token.Value, "ROWCOUNT", StringComparison.OrdinalIgnoreCase))
                    {
                        t[i] = SqlCeToken.Raw("changes()");
                    }
                }
                else if (token.Kind == SqlCeTokenKind.Word)
                {
                    int next = NextSignificant(t, i);
                    bool call = next >= 0 && t[next].IsSymbol("(");
                    if (call && token.IsWord("ISNULL"))
                    {
                        t[i] = SqlCeToken.Word("IFNULL");
                    }
                    else if (call && token.IsWord("SUBSTRING"))
                    {
                        t[i] = SqlCeToken.Word("SUBSTR");
                    }
                    else if (token.IsWord("INFORMATION_SCHEMA") && next >= 0 && t[next].IsSymbol("."))
                    {
                        int viewIndex = NextSignificant(t, next);
                        if (viewIndex >= 0 && t[viewIndex].IsName)
                        {
                            t[i] = SqlCeToken.Raw(InformationSchemaView(t[viewIndex].Value));
                            t.RemoveRange(i + 1, viewIndex - i);
                        }
                    }
                    else if (token.IsWord("TOP") && IsAfterSelect(t, i))
                    {
                        RewriteTop(t, i);
                    }
                    else if (token.IsWord("OFFSET"))
                    {
                        RewriteOffsetFetch(t, i);
                    }
                }
            }

            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].IsSymbol("+"))
                {
                    continue;
                }
                int previous = PreviousSignificant(t, i);
                int next = NextSignificant(t, i);
                if (previous < 0 || next < 0)
                {
                    continue;
                }
                var left = t[previous];
                if (left.Kind == SqlCeTokenKind.Symbol && !left.IsSymbol(")"))
                {
                    continue; // a sign, not an addition
                }
                // SQL Server Compact decides by the operand types, so two text columns joined with
                // + are concatenated there. Here only literals, text parameters and the listed
                // text functions count as text, so plain column names around + stay an addition in
                // SQLite.
                if (EndsText(t, previous, isTextParameter) || StartsText(t, next, isTextParameter))
                {
                    t[i] = SqlCeToken.Symbol("||");
                }
            }
        }

        private static bool EndsText(List<SqlCeToken> t, int index, Func<string, bool> isTextParameter)
        {
            var token = t[index];
            if (token.Kind == SqlCeTokenKind.Text)
            {
                return true;
            }
            if (token.Kind == SqlCeTokenKind.Parameter)
            {
                return isTextParameter(token.Value);
            }
            if (token.IsSymbol(")"))
            {
                int open = MatchingOpen(t, index);
                if (open < 0)
                {
                    return false;
                }
                int before = PreviousSignificant(t, open);
                if (before >= 0 && t[before].Kind == SqlCeTokenKind.Word)
                {
                    if (TextFunctions.Contains(t[before].Value))
                    {
                        return true;
                    }
                    if (!PassThroughFunctions.Contains(t[before].Value))
                    {
                        return false;
                    }
                }
                for (int k = open + 1; k < index; k++)
                {
                    if (t[k].Kind == SqlCeTokenKind.Text || t[k].IsSymbol("||") ||
                        (t[k].Kind == SqlCeTokenKind.Parameter && isTextParameter(t[k].Value)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool StartsText(List<SqlCeToken> t, int index, Func<string, bool> isTextParameter)
        {
            var token = t[index];
            if (token.Kind == SqlCeTokenKind.Text)
            {
                return true;
            }
            if (token.Kind == SqlCeTokenKind.Parameter)
            {
                return isTextParameter(token.Value);
            }
            if (token.Kind == SqlCeTokenKind.Word && TextFunctions.Contains(token.Value))
            {
                int next = NextSignificant(t, index);
                return next >= 0 && t[next].IsSymbol("(");
            }
            return false;
        }

        private static bool IsAfterSelect(List<SqlCeToken> t, int index)
        {
            int previous = PreviousSignificant(t, index);
            if (previous >= 0 && (t[previous].IsWord("DISTINCT") || t[previous].IsWord("ALL")))
            {
                previous = PreviousSignificant(t, previous);
            }
            return previous >= 0 && t[previous].IsWord("SELECT");
        }

        /// <summary>
        /// SELECT TOP n ... / SELECT TOP (expr) ...: removes TOP and puts LIMIT at the end of the
        /// same SELECT (before the parenthesis that closes a subquery).
        /// </summary>
        private static void RewriteTop(List<SqlCeToken> t, int topIndex)
        {
            int argument = NextSignificant(t, topIndex);
            if (argument < 0)
            {
                throw new SqlCeException("There was an error parsing the query. [ Token in error = TOP ]");
            }
            int last;
            string limit;
            if (t[argument].IsSymbol("("))
            {
                last = MatchingClose(t, argument);
                limit = SqlCeToken.Write(t.Skip(argument + 1).Take(last - argument - 1));
            }
            else
            {
                last = argument;
                limit = t[argument].ToSqlite();
            }
            int after = NextSignificant(t, last);
            if (after >= 0 && t[after].IsWord("PERCENT"))
            {
                throw new SqlCeException("TOP ... PERCENT is not supported.");
            }
            t.RemoveRange(topIndex, last - topIndex + 1);

            int depth = 0;
            int end = t.Count;
            for (int k = topIndex; k < t.Count; k++)
            {
                if (t[k].IsSymbol("(")) depth++;
                if (t[k].IsSymbol(")"))
                {
                    if (depth == 0)
                    {
                        end = k;
                        break;
                    }
                    depth--;
                }
            }
            t.Insert(end, SqlCeToken.Raw(" LIMIT " + limit + " "));
        }

        /// <summary>
        /// OFFSET n ROWS [FETCH FIRST|NEXT m ROWS ONLY] becomes LIMIT m OFFSET n.
        /// </summary>
        private static void RewriteOffsetFetch(List<SqlCeToken> t, int offsetIndex)
        {
            int count = NextSignificant(t, offsetIndex);
            int rows = count < 0 ? -1 : NextSignificant(t, count);
            if (rows < 0 || !(t[rows].IsWord("ROWS") || t[rows].IsWord("ROW")))
            {
                return;
            }
            string offset = t[count].ToSqlite();
            string limit = "-1";
            int last = rows;
            int fetch = NextSignificant(t, rows);
            if (fetch >= 0 && t[fetch].IsWord("FETCH"))
            {
                int first = NextSignificant(t, fetch);
                int fetchCount = first < 0 ? -1 : NextSignificant(t, first);
                int fetchRows = fetchCount < 0 ? -1 : NextSignificant(t, fetchCount);
                int only = fetchRows < 0 ? -1 : NextSignificant(t, fetchRows);
                if (only < 0 || !t[only].IsWord("ONLY"))
                {
                    throw new SqlCeException("There was an error parsing the query. [ Token in error = FETCH ]");
                }
                limit = t[fetchCount].ToSqlite();
                last = only;
            }
            t.RemoveRange(offsetIndex, last - offsetIndex + 1);
            t.Insert(offsetIndex, SqlCeToken.Raw("LIMIT " + limit + " OFFSET " + offset));
        }

        private static string InformationSchemaView(string view)
        {
            switch (view.ToUpperInvariant())
            {
                case "TABLES":
                    return "(SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, 'TABLE' AS TABLE_TYPE " +
                           "FROM sqlite_master m WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite\\_%' ESCAPE '\\')";
                case "COLUMNS":
                    return "(SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, " +
                           "p.name COLLATE NOCASE AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, " +
                           "CASE WHEN p.\"notnull\" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, " +
                           "lower(CASE WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END) COLLATE NOCASE AS DATA_TYPE, " +
                           "CASE WHEN instr(p.type, '(') > 0 THEN CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER) END AS CHARACTER_MAXIMUM_LENGTH " +
                           "FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite\\_%' ESCAPE '\\')";
                case "INDEXES":
                    return "(SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, " +
                           "il.name COLLATE NOCASE AS INDEX_NAME, ii.name COLLATE NOCASE AS COLUMN_NAME, ii.seqno + 1 AS ORDINAL_POSITION, " +
                           "il.\"unique\" AS \"UNIQUE\", il.origin = 'pk' AS PRIMARY_KEY " +
                           "FROM sqlite_master m JOIN pragma_index_list(m.name) il JOIN pragma_index_info(il.name) ii " +
                           "WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite\\_%' ESCAPE '\\')";
                // SQL Server Compact also provides other INFORMATION_SCHEMA views, such as
                // TABLE_CONSTRAINTS, KEY_COLUMN_USAGE and REFERENTIAL_CONSTRAINTS. This stub
                // answers only TABLES, COLUMNS and INDEXES and reports any other view as a missing
                // table.
                default:
                    throw new SqlCeException(string.Format("The specified table does not exist. [ INFORMATION_SCHEMA.{0} ]", view));
            }
        }

        #endregion

        #region Statements

        private static void TranslateStatement(List<SqlCeToken> tokens, List<string> parameterNames, List<SqlCeStatement> result)
        {
            var sig = tokens.Where(t => t.IsSignificant).ToList();
            if (sig.Count >= 2 && sig[0].IsWord("SET") && sig[1].IsWord("IDENTITY_INSERT"))
            {
                // SQL Server Compact rejects an explicit value for an IDENTITY column unless SET
                // IDENTITY_INSERT is ON for that table. This stub drops the statement, so inserts
                // take explicit values whether or not IDENTITY_INSERT was set.
                return;
            }
            if (sig.Count >= 2 && sig[0].IsWord("CREATE") && sig[1].IsWord("TABLE"))
            {
                CreateTable(sig, result);
                return;
            }
            if (sig.Count >= 2 && sig[0].IsWord("CREATE") && sig.Skip(1).TakeWhile(s => !s.IsWord("ON")).Any(s => s.IsWord("INDEX")))
            {
                result.Add(new SqlCeStatement(Join(sig.Where(s => !s.IsWord("CLUSTERED") && !s.IsWord("NONCLUSTERED"))), parameterNames));
                return;
            }
            if (sig.Count == 5 && sig[0].IsWord("DROP") && sig[1].IsWord("INDEX") && sig[3].IsSymbol("."))
            {
                result.Add(new SqlCeStatement("DROP INDEX " + sig[4].ToSqlite(), parameterNames));
                return;
            }
            if (sig.Count >= 4 && sig[0].IsWord("ALTER") && sig[1].IsWord("TABLE"))
            {
                AlterTable(sig, parameterNames, result);
                return;
            }
            result.Add(new SqlCeStatement(SqlCeToken.Write(tokens).Trim(), parameterNames));
        }

        private static void CreateTable(List<SqlCeToken> sig, List<SqlCeStatement> result)
        {
            int open = sig.FindIndex(s => s.IsSymbol("("));
            if (open < 0)
            {
                throw new SqlCeException("There was an error parsing the query. [ CREATE TABLE without columns ]");
            }
            int close = MatchingClose(sig, open);
            var table = sig[open - 1];
            var items = SplitItems(sig, open + 1, close);
            var columns = new List<SqlCeColumn>();
            var constraints = new List<List<SqlCeToken>>();
            foreach (var item in items)
            {
                if (IsConstraintItem(item))
                {
                    constraints.Add(item.Where(s => !s.IsWord("CLUSTERED") && !s.IsWord("NONCLUSTERED")).ToList());
                }
                else
                {
                    columns.Add(TranslateColumn(item));
                }
            }

            var after = new List<string>();
            foreach (var column in columns.Where(c => c.IsIdentity))
            {
                if (!column.IsPrimaryKey)
                {
                    var key = constraints.FirstOrDefault(c => IsSingleColumnPrimaryKey(c, column.Name));
                    if (key != null)
                    {
                        constraints.Remove(key);
                        column.IsPrimaryKey = true;
                    }
                }
                if (column.IdentityIncrement != 1)
                {
                    // SQL Server Compact accepts any nonzero IDENTITY increment, such as
                    // IDENTITY(1, 2). This stub throws for every increment other than 1, so
                    // IDENTITY(1, 2) fails here.
                    throw new SqlCeException("An IDENTITY increment other than 1 is not supported by this engine.");
                }
                if (column.IsPrimaryKey)
                {
                    column.MakeAutoIncrementKey();
                    if (column.IdentitySeed != 1)
                    {
                        after.Add(string.Format(CultureInfo.InvariantCulture,
                            "INSERT INTO sqlite_sequence (name, seq) VALUES ({0}, {1})",
                            new SqlCeToken(SqlCeTokenKind.Text, table.Value).ToSqlite(), column.IdentitySeed - 1));
                    }
                }
                else
                {
                    // SQLite numbers only the rowid itself; another IDENTITY column is numbered by
                    // a trigger after each insert that leaves it empty.
                    column.DropNotNull();
                    after.Add(string.Format(CultureInfo.InvariantCulture,
                        "CREATE TRIGGER {0} AFTER INSERT ON {1} FOR EACH ROW WHEN NEW.{2} IS NULL BEGIN " +
                        "UPDATE {1} SET {2} = (SELECT IFNULL(MAX({2}), {3}) + 1 FROM {1}) WHERE rowid = NEW.rowid; END",
                        new SqlCeToken(SqlCeTokenKind.QuotedName, table.Value + "_" + column.Name.Value + "_identity").ToSqlite(),
                        table.ToSqlite(), column.Name.ToSqlite(), column.IdentitySeed - 1));
                }
            }

            var definition = columns.Select(c => Join(c.Tokens)).Concat(constraints.Select(Join));
            string sql = Join(sig.Take(open)) + " (" + string.Join(", ", definition) + ")";
            if (close + 1 < sig.Count)
            {
                sql += " " + Join(sig.Skip(close + 1));
            }
            result.Add(new SqlCeStatement(sql, Enumerable.Empty<string>()));
            result.AddRange(after.Select(s => new SqlCeStatement(s, Enumerable.Empty<string>())));
        }

        private static void AlterTable(List<SqlCeToken> sig, List<string> parameterNames, List<SqlCeStatement> result)
        {
            var table = sig[2];
            var action = sig[3];
            if (action.IsWord("ADD"))
            {
                int start = sig.Count > 4 && sig[4].IsWord("COLUMN") ? 5 : 4;
                foreach (var item in SplitItems(sig, start, sig.Count))
                {
                    if (IsConstraintItem(item))
                    {
                        var tokens = item.Where(s => !s.IsWord("CLUSTERED") && !s.IsWord("NONCLUSTERED")).ToList();
                        result.Add(new SqlCeStatement(new SqlCeTableChange { Kind = SqlCeTableChangeKind.AddItem, Table = table.Value, Tokens = tokens }));
                        continue;
                    }
                    var column = TranslateColumn(item);
                    if (column.IsIdentity)
                    {
                        column.MakeAutoIncrementKey();
                    }
                    if (column.CanBeAddedInPlace)
                    {
                        result.Add(new SqlCeStatement("ALTER TABLE " + table.ToSqlite() + " ADD COLUMN " + Join(column.Tokens), Enumerable.Empty<string>()));
                    }
                    else
                    {
                        result.Add(new SqlCeStatement(new SqlCeTableChange { Kind = SqlCeTableChangeKind.AddItem, Table = table.Value, Tokens = column.Tokens }));
                    }
                }
                return;
            }
            if (action.IsWord("DROP") && sig.Count > 5 && sig[4].IsWord("CONSTRAINT"))
            {
                result.Add(new SqlCeStatement(new SqlCeTableChange { Kind = SqlCeTableChangeKind.DropConstraint, Table = table.Value, Name = sig[5].Value }));
                return;
            }
            if (action.IsWord("DROP") && sig.Count > 5 && sig[4].IsWord("COLUMN"))
            {
                foreach (var item in SplitItems(sig, 5, sig.Count))
                {
                    result.Add(new SqlCeStatement("ALTER TABLE " + table.ToSqlite() + " DROP COLUMN " + Join(item), Enumerable.Empty<string>()));
                }
                return;
            }
            if (action.IsWord("ALTER") && sig.Count > 6 && sig[4].IsWord("COLUMN"))
            {
                var column = sig[5];
                if (sig[6].IsWord("SET") && sig.Count > 8 && sig[7].IsWord("DEFAULT"))
                {
                    result.Add(new SqlCeStatement(new SqlCeTableChange
                    {
                        Kind = SqlCeTableChangeKind.SetDefault, Table = table.Value, Name = column.Value, Tokens = sig.Skip(8).ToList()
                    }));
                }
                else if (sig[6].IsWord("DROP") && sig.Count > 7 && sig[7].IsWord("DEFAULT"))
                {
                    result.Add(new SqlCeStatement(new SqlCeTableChange { Kind = SqlCeTableChangeKind.DropDefault, Table = table.Value, Name = column.Value }));
                }
                else
                {
                    var translated = TranslateColumn(sig.Skip(5).ToList());
                    result.Add(new SqlCeStatement(new SqlCeTableChange
                    {
                        Kind = SqlCeTableChangeKind.AlterColumn, Table = table.Value, Name = column.Value, Tokens = translated.Tokens
                    }));
                }
                return;
            }
            result.Add(new SqlCeStatement(Join(sig), parameterNames));
        }

        /// <summary>
        /// Translates one column definition: name, type, then its constraints.
        /// </summary>
        internal static SqlCeColumn TranslateColumn(List<SqlCeToken> item)
        {
            var column = new SqlCeColumn { Name = item[0] };
            var output = new List<SqlCeToken> { item[0] };
            int i = 1;
            bool textType = false;
            if (i < item.Count && item[i].Kind == SqlCeTokenKind.Word && !IsColumnConstraintWord(item[i]))
            {
                textType = TextTypes.Contains(item[i].Value);
                column.TypeName = item[i].Value;
                output.Add(item[i]);
                i++;
                if (i < item.Count && item[i].IsSymbol("("))
                {
                    int close = MatchingClose(item, i);
                    output.AddRange(item.Skip(i).Take(close - i + 1));
                    i = close + 1;
                }
            }
            int typeEnd = output.Count;
            bool hasCollate = false;
            for (; i < item.Count; i++)
            {
                var token = item[i];
                if (token.IsWord("IDENTITY"))
                {
                    column.IsIdentity = true;
                    if (i + 1 < item.Count && item[i + 1].IsSymbol("("))
                    {
                        int close = MatchingClose(item, i + 1);
                        var numbers = item.Skip(i + 2).Take(close - i - 2).Where(s => s.Kind == SqlCeTokenKind.Number).ToList();
                        if (numbers.Count == 2)
                        {
                            column.IdentitySeed = long.Parse(numbers[0].Value, CultureInfo.InvariantCulture);
                            column.IdentityIncrement = long.Parse(numbers[1].Value, CultureInfo.InvariantCulture);
                        }
                        i = close;
                    }
                    continue;
                }
                if (token.IsWord("ROWGUIDCOL") || token.IsWord("CLUSTERED") || token.IsWord("NONCLUSTERED"))
                {
                    continue;
                }
                if (token.IsWord("COLLATE"))
                {
                    hasCollate = true;
                }
                if (token.IsWord("PRIMARY"))
                {
                    column.IsPrimaryKey = true;
                }
                if (token.IsWord("DEFAULT") && i + 2 < item.Count && item[i + 1].Kind == SqlCeTokenKind.Word && item[i + 2].IsSymbol("("))
                {
                    int close = MatchingClose(item, i + 2);
                    output.Add(token);
                    output.Add(SqlCeToken.Symbol("("));
                    output.AddRange(item.Skip(i + 1).Take(close - i));
                    output.Add(SqlCeToken.Symbol(")"));
                    column.HasComputedDefault = true;
                    i = close;
                    continue;
                }
                if (token.IsWord("DEFAULT"))
                {
                    column.HasDefault = true;
                    if (i + 1 < item.Count && item[i + 1].IsSymbol("("))
                    {
                        column.HasComputedDefault = true;
                    }
                }
                output.Add(token);
            }
            if (textType && !hasCollate)
            {
                output.Insert(typeEnd, SqlCeToken.Word("NOCASE"));
                output.Insert(typeEnd, SqlCeToken.Word("COLLATE"));
            }
            column.Tokens = output;
            return column;
        }

        private static bool IsColumnConstraintWord(SqlCeToken token)
        {
            return token.IsWord("NOT") || token.IsWord("NULL") || token.IsWord("PRIMARY") || token.IsWord("UNIQUE") ||
                   token.IsWord("DEFAULT") || token.IsWord("CONSTRAINT") || token.IsWord("REFERENCES") || token.IsWord("CHECK") ||
                   token.IsWord("COLLATE") || token.IsWord("IDENTITY");
        }

        internal static bool IsConstraintItem(List<SqlCeToken> item)
        {
            return item.Count > 0 && item[0].Kind == SqlCeTokenKind.Word && ConstraintWords.Contains(item[0].Value);
        }

        private static bool IsSingleColumnPrimaryKey(List<SqlCeToken> constraint, SqlCeToken column)
        {
            int primary = constraint.FindIndex(s => s.IsWord("PRIMARY"));
            if (primary < 0)
            {
                return false;
            }
            var names = constraint.Skip(primary).Where(s => s.IsName && !s.IsWord("PRIMARY") && !s.IsWord("KEY") && !s.IsWord("ASC") && !s.IsWord("DESC")).ToList();
            return names.Count == 1 && string.Equals(names[0].Value, column.Value, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Token helpers

        /// <summary>
        /// Splits tokens [start, end) at commas outside parentheses.
        /// </summary>
        internal static List<List<SqlCeToken>> SplitItems(List<SqlCeToken> sig, int start, int end)
        {
            var items = new List<List<SqlCeToken>>();
            var current = new List<SqlCeToken>();
            int depth = 0;
            for (int i = start; i < end; i++)
            {
                var token = sig[i];
                if (token.IsSymbol("(")) depth++;
                if (token.IsSymbol(")")) depth--;
                if (token.IsSymbol(",") && depth == 0)
                {
                    if (current.Count > 0) items.Add(current);
                    current = new List<SqlCeToken>();
                    continue;
                }
                current.Add(token);
            }
            if (current.Count > 0) items.Add(current);
            return items;
        }

        internal static string Join(IEnumerable<SqlCeToken> tokens)
        {
            return string.Join(" ", tokens.Where(t => t.IsSignificant).Select(t => t.ToSqlite()));
        }

        internal static int MatchingClose(List<SqlCeToken> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsSymbol("(")) depth++;
                if (t[i].IsSymbol(")"))
                {
                    depth--;
                    if (depth == 0) return i;
                }
            }
            throw new SqlCeException("There was an error parsing the query. [ Unclosed ( ]");
        }

        private static int MatchingOpen(List<SqlCeToken> t, int close)
        {
            int depth = 0;
            for (int i = close; i >= 0; i--)
            {
                if (t[i].IsSymbol(")")) depth++;
                if (t[i].IsSymbol("("))
                {
                    depth--;
                    if (depth == 0) return i;
                }
            }
            return -1;
        }

        private static int NextSignificant(List<SqlCeToken> t, int index)
        {
            for (int i = index + 1; i < t.Count; i++)
            {
                if (t[i].IsSignificant) return i;
            }
            return -1;
        }

        private static int PreviousSignificant(List<SqlCeToken> t, int index)
        {
            for (int i = index - 1; i >= 0; i--)
            {
                if (t[i].IsSignificant) return i;
            }
            return -1;
        }

        #endregion
    }

    /// <summary>
    /// A translated column definition and what the translator learned about it.
    /// </summary>
    internal sealed class SqlCeColumn
    {
        public SqlCeColumn()
        {
            IdentitySeed = 1;
            IdentityIncrement = 1;
        }

        public SqlCeToken Name { get; set; }

        public string TypeName { get; set; }

        public List<SqlCeToken> Tokens { get; set; }

        public bool IsIdentity { get; set; }

        public long IdentitySeed { get; set; }

        public long IdentityIncrement { get; set; }

        public bool IsPrimaryKey { get; set; }

        public bool HasDefault { get; set; }

        public bool HasComputedDefault { get; set; }

        /// <summary>
        /// SQLite's ALTER TABLE ADD COLUMN takes no key, no unique column, no default that is
        /// not a constant, and no NOT NULL without a default; other columns need a rebuild.
        /// </summary>
        public bool CanBeAddedInPlace
        {
            get
            {
                bool notNull = false;
                for (int i = 0; i + 1 < Tokens.Count; i++)
                {
                    if (Tokens[i].IsWord("NOT") && Tokens[i + 1].IsWord("NULL")) notNull = true;
                }
                return !IsPrimaryKey && !IsIdentity && !HasComputedDefault &&
                       !Tokens.Any(t => t.IsWord("UNIQUE")) && (!notNull || HasDefault);
            }
        }

        /// <summary>
        /// An IDENTITY key becomes SQLite's rowid: INTEGER PRIMARY KEY AUTOINCREMENT.
        /// </summary>
        public void MakeAutoIncrementKey()
        {
            var rest = new List<SqlCeToken>();
            int i = 1;
            if (Tokens.Count > 1 && Tokens[1].Kind == SqlCeTokenKind.Word && string.Equals(Tokens[1].Value, TypeName, StringComparison.OrdinalIgnoreCase))
            {
                i = 2;
                if (i < Tokens.Count && Tokens[i].IsSymbol("("))
                {
                    i = SqlCeTranslator.MatchingClose(Tokens, i) + 1;
                }
            }
            for (; i < Tokens.Count; i++)
            {
                if (Tokens[i].IsWord("PRIMARY") && i + 1 < Tokens.Count && Tokens[i + 1].IsWord("KEY"))
                {
                    i++;
                    if (i + 1 < Tokens.Count && (Tokens[i + 1].IsWord("ASC") || Tokens[i + 1].IsWord("DESC"))) i++;
                    continue;
                }
                rest.Add(Tokens[i]);
            }
            Tokens = new List<SqlCeToken> { Name, SqlCeToken.Word("INTEGER") };
            Tokens.AddRange(rest);
            Tokens.Add(SqlCeToken.Word("PRIMARY"));
            Tokens.Add(SqlCeToken.Word("KEY"));
            Tokens.Add(SqlCeToken.Word("AUTOINCREMENT"));
            IsPrimaryKey = true;
        }

        public void DropNotNull()
        {
            for (int i = 0; i + 1 < Tokens.Count; i++)
            {
                if (Tokens[i].IsWord("NOT") && Tokens[i + 1].IsWord("NULL"))
                {
                    Tokens.RemoveRange(i, 2);
                    return;
                }
            }
        }
    }
}
