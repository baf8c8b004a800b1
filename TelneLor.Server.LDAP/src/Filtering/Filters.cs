/*
 * Builds an LDAP search filter as a tree: LogicNode joins child nodes under one operator, and
 * ValueNode holds either a single attribute test or raw filter text. Rendering is recursive
 * through ToString, each node wrapping its own text in parentheses, so the whole filter string
 * comes from calling ToString on the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace TelneLor.Server.LDAP.Filtering
{
	public abstract class Node
	{
		public LogicNode Parent { get; set; }
		public LogicalOperator Operator { get; set; }
	}
	public class LogicNode : Node
	{
		/// <summary>
		/// AddChild adds to this collection but does not set the child's Parent; a child's Parent
		/// stays whatever was assigned to it.
		/// </summary>
		public ICollection<Node> Childrens { get; set; }

		public LogicNode()
		{
			Childrens = new List<Node>();
		}
		public LogicNode(LogicalOperator op)
			: this()
		{
			Operator = op;
		}

		public void AddChild(Node child)
		{
			// Validate parameters.
			if (child == null) throw new ArgumentNullException("child", "Child cannot be null");

			// Add the child to the collection.
			Childrens.Add(child);
		}

		public override string ToString()
		{
			// Example: with two children rendering as (a=1) and (b=2), the result is an opening
			// parenthesis, the operator's text, (a=1)(b=2) and a closing parenthesis.
			return string.Format("({0}{1})", Operator, string.Join(string.Empty, Childrens));
		}
	}
	public class ValueNode : Node
	{
		private string directValue;
		public string Attribute { get; set; }
		public string Value { get; set; }
		public MatchingRule MatchingRule { get; set; }
		public bool ValueNegation { get; set; }


		/// <summary>
		/// Only directValue is set; ToString then prints it verbatim inside parentheses and ignores
		/// every other property.
		/// </summary>
		public ValueNode(string directValue)
		{
			this.directValue = directValue;
		}

		public ValueNode(string attr, LogicalOperator op, string value)
		{
			Attribute = attr; Operator = op; Value = value;
			ValueNegation = false;
		}
		public ValueNode(string attr, LogicalOperator op, string value, MatchingRule rule)
			: this(attr, op, value)
		{
			MatchingRule = rule;
		}

		public override string ToString()
		{
			if (directValue != null)
				return string.Format("({0})", directValue);
			else
				return string.Format(ValueNegation ? "(!({0}{1}{2}{3}))" : "({0}{1}{2}{3})", Attribute, (object)MatchingRule ?? string.Empty, Operator, Value);
		}
	}



}
