using System;
using System.Linq;
using System.Text;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Represents the delete command
	/// </summary>
	[Serializable]
	public class DeleteCommand
		: Query, IFragment
	{
		/// <summary>
		/// Returns the text of the delete command
		/// </summary>
		public string Text
		{
			get { return ToString(); }
		}

		public DeleteCommand() { }

		/// <summary>
		/// Initializes an instance of a DeleteCommand on the specified table
		/// </summary>
		public DeleteCommand(string tableName)
			: base(tableName)
		{
		}

		public DeleteCommand(string tableName, WherePredicate wherePredicate)
			: base(tableName)
		{
			WhereExpression.Conditions.Add(wherePredicate);
		}

		/// <summary>
		/// Passes an empty table name, which the Table setter turns into "[]". Table must be
		/// assigned before ToString for a usable command.
		/// </summary>
		public DeleteCommand(WherePredicate wherePredicate): this(string.Empty, wherePredicate)
		{
		}

		public override string ToString()
		{
			// Table is null only when it was never assigned, because the setter always adds
			// brackets.
			if (string.IsNullOrEmpty(Table)) throw new SolvorixException("Can not build the delete command string without a table name.");

			StringBuilder strb = new StringBuilder();
			strb.Append("DELETE FROM ");
			// The Table setter has already bracketed the name, so these checks normally change
			// nothing.
			if (!Table.StartsWith("[")) Table = "[" + Table;
			if (!Table.EndsWith("]")) Table += "]";
			strb.Append(Table);
			strb.Append(WhereExpression.ToString());
			return strb.ToString();
		}

		public override QueryType QueryType
		{
			get
			{
				return QueryType.Delete;
			}
		}
	}
}
