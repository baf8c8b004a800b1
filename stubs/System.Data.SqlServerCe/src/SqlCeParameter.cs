// Stand-in for SQL Server Compact's SqlCeParameter: written from this product's callers; not the library's code.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A named value for a command. The name may be given with or without its '@'.
    /// </summary>
    public sealed class SqlCeParameter : DbParameter
    {
        private SqlDbType? sqlDbType;
        private string parameterName = string.Empty;

        public SqlCeParameter()
        {
            Direction = ParameterDirection.Input;
            SourceVersion = DataRowVersion.Current;
        }

        public SqlCeParameter(string parameterName, SqlDbType dbType)
            : this()
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
        }

        public SqlCeParameter(string parameterName, SqlDbType dbType, int size)
            : this(parameterName, dbType)
        {
            Size = size;
        }

        /// <summary>
        /// The type named for the parameter, else the type its value implies.
        /// </summary>
        public SqlDbType SqlDbType
        {
            get { return sqlDbType ?? SqlCeValues.InferType(Value); }
            set { sqlDbType = value; }
        }

        public override DbType DbType
        {
            get { return SqlCeValues.ToDbType(SqlDbType); }
            set { sqlDbType = SqlCeValues.ToSqlDbType(value); }
        }

        public override ParameterDirection Direction { get; set; }

        public override bool IsNullable { get; set; }

        public override string ParameterName
        {
            get { return parameterName; }
            set { parameterName = value ?? string.Empty; }
        }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; }

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            sqlDbType = null;
        }

        /// <summary>The name without its '@'.</summary>
        internal string BareName
        {
            get { return parameterName.TrimStart('@'); }
        }

        /// <summary>
        /// Whether the value is text in SQL, which makes "+" next to it a concatenation.
        /// </summary>
        internal bool IsText
        {
            get { return SqlCeValues.IsText(SqlDbType) || Value is string || Value is Guid; }
        }

        public override string ToString()
        {
            return parameterName;
        }
    }
}
