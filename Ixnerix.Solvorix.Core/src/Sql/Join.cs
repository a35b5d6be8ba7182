using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml.Serialization;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Represents a Join clause used to specify a join between tables.
	/// </summary>
    [Serializable]
    [XmlInclude(typeof(BetweenPredicate))]
    [XmlInclude(typeof(ClassicPredicate))]
    [XmlInclude(typeof(IsNullPredicate))]
    public class Join
		: IFragment
	{
		private bool outer;
		private Collection<WherePredicate> conditions;
		private JoinType type = JoinType.Inner;
		private string joinedTable;

		/// <summary>
		/// Gets or sets the name of the table to be joined
		/// </summary>
		public string JoinedTable
		{
			get { return joinedTable; }
			set { joinedTable = value; }
		}

		/// <summary>
		/// Gets a collection of nodes rappresenting join criteria.
		/// </summary>
		public Collection<WherePredicate> Conditions
		{
			// Created lazily so callers can Add without a null check. After this getter runs, the
			// null check in ToString no longer fires.
			get
			{
				if (conditions == null)
					conditions = new Collection<WherePredicate>();
				return conditions;
			}
			set { conditions = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether an Outer join should be performed.
		/// </summary>
		public bool Outer
		{
			get { return outer; }
			set { outer = value; }
		}

		/// <summary>
		/// Gets or sets the type of the join.
		/// </summary>
		public JoinType Type
		{
			get { return type; }
			set { type = value; }
		}

		public Join() { }

		public Join(string joinedTable)
		{
			this.joinedTable = joinedTable;
		}

		public Join(string joinedTable, WherePredicate condition)
			: this(joinedTable)
		{
			Conditions.Add(condition);
		}

		/// <summary>
		/// Gets the Text rappresentation of the Joint clause, starting with a space which is useful if all the join string
		/// are added to a main expression string
		/// </summary>
		public override string ToString()
		{
			// Throws only if Conditions was never created or the table name is empty. A created
			// but empty collection passes and renders "ON ()".
			if (conditions == null) throw new SolvorixException();
			if (string.IsNullOrEmpty(joinedTable)) throw new SolvorixException();
			StringBuilder sb = new StringBuilder(" ");
			switch (type)
			{
				case JoinType.Inner:
					sb.Append("INNER ");
					break;
				case JoinType.Left:
					sb.Append("LEFT ");
					break;
				case JoinType.Right:
					sb.Append("RIGHT ");
					break;
				case JoinType.Full:
					sb.Append("FULL ");
					break;
			}
			// OUTER follows the type. For example, Left plus Outer gives " LEFT OUTER JOIN T ON
			// (...)".
			if (outer)
				sb.Append("OUTER ");

			sb.Append("JOIN " + joinedTable + " ON (");

			// Each predicate's text is appended as is, with AND inserted between
			// predicates.
			bool first = true;
			foreach (WherePredicate node in conditions)
			{
				if (!first)
					sb.Append(" AND ");
				sb.Append(node.ToString());
				first = false;
			}

			// The trailing CRLF lets several joins be concatenated one per line.
			sb.Append(")\r\n");

			return sb.ToString();
		}

		/// <summary>
		/// Gets the Text rappresentation of the Joint clause, starting with a space which is useful if all the join string
		/// are added to a main expression string.
		/// </summary>
		public string Text
		{
			get { return ToString(); }
		}
	}
}
