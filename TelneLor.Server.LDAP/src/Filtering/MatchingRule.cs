namespace TelneLor.Server.LDAP.Filtering
{
    /// <summary>
    /// Extensible matching rule of a value node. Its text is written between the attribute and
    /// the operator: (attribute:rule-OID:=value).
    /// </summary>
    public sealed class MatchingRule
    {
        /// <summary>
        /// LDAP_MATCHING_RULE_BIT_AND: true when all bits of the value are set in the attribute.
        /// </summary>
        public static readonly MatchingRule BITWISE_AND = new MatchingRule("1.2.840.113556.1.4.803");

        /// <summary>
        /// LDAP_MATCHING_RULE_IN_CHAIN: walks the ancestry of the attribute's DN values, so nested
        /// group membership matches.
        /// </summary>
        public static readonly MatchingRule IN_CHAIN = new MatchingRule("1.2.840.113556.1.4.1941");

        private readonly string oid;

        private MatchingRule(string oid)
        {
            this.oid = oid;
        }

        public override string ToString()
        {
            return string.Format(":{0}:", oid);
        }
    }
}
