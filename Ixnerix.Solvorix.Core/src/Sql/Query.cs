using System;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Represents an abstraction of a query to be sent to the database
	/// </summary>
	[Serializable]
	public abstract class Query
	{
		private TopExpression topExpression;
		private WhereExpression whereExpression;
		private string table;
		private string name;
		private string description;

		public abstract QueryType QueryType { get; }

		/// <summary>
		/// Gets or sets an optional descriptive comment attached to the query
		/// </summary>
		public string Description
		{
			get { return description; }
			set { description = value;}
		}

		/// <summary>
		/// Gets or sets an optional name used as unique identifier in an application, as an alias
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets or sets the name of the target table
		/// </summary>
		public string Table
		{
			get { return table; }
			// value must not be null. Missing brackets are added: "Orders" becomes "[Orders]",
			// "dbo.Orders" becomes "[dbo.Orders]" and "" becomes "[]".
			set
			{
				table = string.Empty;
				//assures the table name is enclosed into square brackets
				if (!value.StartsWith("[")) table += '[';
				table += value;
				if (!value.EndsWith("]")) table += ']';
			}
		}

		/// <summary>
		/// Gets or sets the Where expression indicating the criterion to be meet by the query
		/// </summary>
		public WhereExpression WhereExpression
		{
			// Never returns null, so commands can add conditions directly.
			get {
				if (whereExpression == null) whereExpression = new WhereExpression();
				return whereExpression;
			}
			set { whereExpression = value; }
		}
		
		/// <summary>
		/// Gets or sets the Top expression indicating the number of records to be returned
		/// </summary>
		public TopExpression TopExpression
		{
			// Never returns null; created on first read.
			get {
				if (topExpression == null) topExpression = new TopExpression();
				return topExpression;
			}
			set { topExpression = value; }
		}

		public Query()
		{
		}

		/// <summary>
		/// Assigns through the setter, so the name is bracketed.
		/// </summary>
		protected Query(string table)
		{
			Table = table;
		}

		protected Query(string table, string name)
			: this(table)
		{
			this.name = name;
		}
	}
}
