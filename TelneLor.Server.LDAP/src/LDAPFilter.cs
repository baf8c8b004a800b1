/*
 * Builds up an LDAP filter string by joining each added filter to the current one with AND. Add
 * normalizes every piece with SurroundByParenthesis before merging, and a Node tree is turned into
 * text by ToString at the moment it is added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TelneLor.Server.LDAP.Filtering;

namespace TelneLor.Server.LDAP
{
	public class LDAPFilter
	{
		public string FilterString { get; set; }

		/* Commonly used Filter 
		 * */
		public static LDAPFilter Empty { get { return new LDAPFilter(); } }
		/// <summary>
		/// Empty, DomainComputers and DomainUsers each return a new filter whose FilterString is
		/// null, so adding one of them to another filter changes nothing.
		/// </summary>
		public static LDAPFilter DomainComputers { get { return new LDAPFilter(); } }
		public static LDAPFilter DomainUsers { get { return new LDAPFilter(); } }
		public static LDAPFilter DomainControllers { get { return new LDAPFilter(new ValueNode("userAccountControl", LogicalOperator.EQUAL, "8192", MatchingRule.BITWISE_AND)); } }

		private LDAPFilter()
		{ }

		public LDAPFilter(Node root)
			: this(root.ToString())
		{
		}
		private LDAPFilter(string filterString)
		{
			FilterString = filterString;
		}
		public void Add(LDAPFilter filter)
		{
			if (filter != null)
				Add(filter.ToString());
		}
		public void Add(Node node)
		{
			if (node != null)
				Add(node.ToString());
		}
		/// <summary>
		/// Example: starting empty, adding a=1 gives (a=1); then b=2 gives (&amp;(a=1)(b=2)); then
		/// c=3 nests again as (&amp;(&amp;(a=1)(b=2))(c=3)).
		/// </summary>
		public void Add(string mergingFilterString)
		{
			if (string.IsNullOrEmpty(mergingFilterString))
				return;

			mergingFilterString = SurroundByParenthesis(mergingFilterString);
			if (string.IsNullOrEmpty(FilterString))
			{
				FilterString = mergingFilterString;
			}
			else
			{
				var result = string.Format("(&{0}{1})", FilterString, mergingFilterString);
				FilterString = result;
			}
		}
		public override string ToString()
		{
			return FilterString;
		}

		/// <summary>
		/// Wraps value in parentheses unless it is already a single enclosed group. hasMalformed
		/// ends true only when the last character is a ) that closes the ( at index 0. Example:
		/// (a=1) is returned as is, a=1 becomes (a=1), and (a)(b) becomes ((a)(b)).
		/// </summary>
		private string SurroundByParenthesis(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;

			var stack = new Stack<int>();
			bool hasMalformed = false;
			// Check malformed restriction escaping.
			for (int i = 0; i != value.Length; i++)
			{
				switch (value[i])
				{
					case '(':
						stack.Push(i);
						hasMalformed = false;
						continue;
					case ')':
						// An unmatched ) takes -1, which never equals 0, so it leaves the flag
						// false.
						int start = stack.Any() ? stack.Pop() : -1; // If stack is empty, pop throws fatal exception
						hasMalformed = (start == 0); // remove one level
						continue;
					default:
						hasMalformed = false;
						continue;
				}
			}

			if (!hasMalformed) return string.Format("({0})", value);
			else return value;
		}
	}
}
