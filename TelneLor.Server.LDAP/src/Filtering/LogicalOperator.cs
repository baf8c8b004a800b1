namespace TelneLor.Server.LDAP.Filtering
{
    /// <summary>
    /// Operator of a filter node. Its text is the symbol the LDAP filter syntax uses, so a node
    /// formats it straight into the filter string.
    /// </summary>
    public sealed class LogicalOperator
    {
        /// <summary>
        /// Conjunction of the child nodes: (&amp;(a)(b)).
        /// </summary>
        public static readonly LogicalOperator AND = new LogicalOperator("&");

        /// <summary>
        /// Equality match of an attribute: (attribute=value).
        /// </summary>
        public static readonly LogicalOperator EQUAL = new LogicalOperator("=");

        private readonly string symbol;

        private LogicalOperator(string symbol)
        {
            this.symbol = symbol;
        }

        public override string ToString()
        {
            return symbol;
        }
    }
}
