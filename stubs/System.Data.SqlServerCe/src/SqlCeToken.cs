// Stand-in for SQL Server Compact's SQL reading: written from this product's callers; not the library's code.
// Splits SQL CE (T-SQL) text into tokens so that SqlCeTranslator can rewrite it for SQLite.
using System.Collections.Generic;
using System.Text;

namespace System.Data.SqlServerCe
{
    internal enum SqlCeTokenKind
    {
        Space,
        Comment,
        Word,
        QuotedName,
        Text,
        Number,
        Binary,
        Parameter,
        Variable,
        Symbol,
        Raw
    }

    /// <summary>
    /// One piece of SQL text. Value holds the unescaped content: the name inside [..] or "..",
    /// the characters inside '..', the hex digits after 0x, the name after @ or @@.
    /// </summary>
    internal sealed class SqlCeToken
    {
        public SqlCeToken(SqlCeTokenKind kind, string value)
        {
            Kind = kind;
            Value = value;
        }

        public SqlCeTokenKind Kind { get; private set; }

        public string Value { get; private set; }

        public bool IsSignificant
        {
            get { return Kind != SqlCeTokenKind.Space && Kind != SqlCeTokenKind.Comment; }
        }

        public bool IsWord(string word)
        {
            return Kind == SqlCeTokenKind.Word && string.Equals(Value, word, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSymbol(string symbol)
        {
            return Kind == SqlCeTokenKind.Symbol && Value == symbol;
        }

        /// <summary>
        /// A column or table name, written as a word or in brackets/quotes.
        /// </summary>
        public bool IsName
        {
            get { return Kind == SqlCeTokenKind.Word || Kind == SqlCeTokenKind.QuotedName; }
        }

        /// <summary>
        /// Writes the token in SQLite syntax.
        /// </summary>
        public string ToSqlite()
        {
            switch (Kind)
            {
                case SqlCeTokenKind.QuotedName:
                    return "\"" + Value.Replace("\"", "\"\"") + "\"";
                case SqlCeTokenKind.Text:
                    return "'" + Value.Replace("'", "''") + "'";
                case SqlCeTokenKind.Binary:
                    return "X'" + (Value.Length % 2 == 1 ? "0" + Value : Value) + "'";
                case SqlCeTokenKind.Parameter:
                    return "@" + Value;
                case SqlCeTokenKind.Variable:
                    return "@@" + Value;
                default:
                    return Value;
            }
        }

        public override string ToString()
        {
            return ToSqlite();
        }

        public static SqlCeToken Raw(string sql)
        {
            return new SqlCeToken(SqlCeTokenKind.Raw, sql);
        }

        public static SqlCeToken Word(string word)
        {
            return new SqlCeToken(SqlCeTokenKind.Word, word);
        }

        public static SqlCeToken Symbol(string symbol)
        {
            return new SqlCeToken(SqlCeTokenKind.Symbol, symbol);
        }

        public static SqlCeToken Space()
        {
            return new SqlCeToken(SqlCeTokenKind.Space, " ");
        }

        /// <summary>
        /// Reads SQL text into tokens. N'..' becomes a plain text token, since SQLite text is
        /// Unicode throughout.
        /// </summary>
        public static List<SqlCeToken> Read(string sql)
        {
            var tokens = new List<SqlCeToken>();
            int i = 0;
            int n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c))
                {
                    int start = i;
                    while (i < n && char.IsWhiteSpace(sql[i])) i++;
                    tokens.Add(new SqlCeToken(SqlCeTokenKind.Space, sql.Substring(start, i - start)));
                }
                else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    int start = i;
                    while (i < n && sql[i] != '\n') i++;
                    tokens.Add(new SqlCeToken(SqlCeTokenKind.Comment, sql.Substring(start, i - start)));
                }
                else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? n : end + 2;
                    tokens.Add(new SqlCeToken(SqlCeTokenKind.Comment, sql.Substring(i, end - i)));
                    i = end;
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    tokens.Add(new SqlCeToken(SqlCeTokenKind.Text, ReadQuoted(sql, ref i, '\'', '\'')));
                }
                else if (c == '[')
                {
                    tokens.Add(new SqlCeToken(SqlCeTokenKind.QuotedName, ReadQuoted(sql, ref i, '[', ']')));
                }
                else if (c == '"')
                {
                    tokens.Add(new SqlCeToken(SqlCeTokenKind.QuotedName, ReadQuoted(sql, ref i, '"', '"')));
                }
                else if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    int start = i + 2;
                    i = start;
                    while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    tokens.Add(new SqlCeToken(SqlCeTokenKind.Binary, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    int start = i;
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < n && (sql[i] == 'e' || sql[i] == 'E'))
                    {
                        int save = i;
                        i++;
                        if (i < n && (sql[i] == '+' || sql[i] == '-')) i++;
                        if (i < n && char.IsDigit(sql[i]))
                        {
                            while (i < n && char.IsDigit(sql[i])) i++;
                        }
                        else
                        {
                            i = save;
                        }
                    }
                    tokens.Add(new SqlCeToken(SqlCeTokenKind.Number, sql.Substring(start, i - start)));
                }
                else if (c == '@')
                {
                    bool variable = i + 1 < n && sql[i + 1] == '@';
                    int start = i + (variable ? 2 : 1);
                    i = start;
                    while (i < n && IsNameChar(sql[i])) i++;
                    tokens.Add(new SqlCeToken(variable ? SqlCeTokenKind.Variable : SqlCeTokenKind.Parameter, sql.Substring(start, i - start)));
                }
                else if (IsNameStart(c))
                {
                    int start = i;
                    while (i < n && IsNameChar(sql[i])) i++;
                    tokens.Add(new SqlCeToken(SqlCeTokenKind.Word, sql.Substring(start, i - start)));
                }
                else
                {
                    string two = i + 1 < n ? sql.Substring(i, 2) : null;
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == "||")
                    {
                        tokens.Add(new SqlCeToken(SqlCeTokenKind.Symbol, two));
                        i += 2;
                    }
                    else
                    {
                        tokens.Add(new SqlCeToken(SqlCeTokenKind.Symbol, c.ToString()));
                        i++;
                    }
                }
            }
            return tokens;
        }

        public static string Write(IEnumerable<SqlCeToken> tokens)
        {
            var sb = new StringBuilder();
            foreach (var token in tokens)
            {
                sb.Append(token.ToSqlite());
            }
            return sb.ToString();
        }

        private static string ReadQuoted(string sql, ref int i, char open, char close)
        {
            var sb = new StringBuilder();
            i++; // the opening character
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == close)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == close)
                    {
                        sb.Append(close);
                        i += 2;
                        continue;
                    }
                    i++;
                    return sb.ToString();
                }
                sb.Append(c);
                i++;
            }
            throw new SqlCeException(string.Format("There was an error parsing the query. [ Unclosed {0}{1} ]", open, close));
        }

        private static bool IsNameStart(char c)
        {
            return char.IsLetter(c) || c == '_' || c == '#';
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';
        }
    }
}
