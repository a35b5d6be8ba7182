/*
 * Builds the text of a SQL SELECT statement from a table, an optional TOP clause, selected
 * columns, joins, a WHERE expression and an ORDER BY, and caches that text. ToString assembles the
 * pieces in that order and stores the result in cachedQuery. Setters that call
 * InvalidateCachedQuery set the dirty flag, so the next ToString call rebuilds the text. The
 * constructor overloads chain to the table constructor and then add where predicates, joins or
 * columns. GetRecordCountQuery builds a separate COUNT statement from the same table, joins and
 * where expression without using the cache.
 */
namespace Ixnerix.Solvorix.Core.Sql
{
	using System;
	using System.Collections.Generic;
	using System.Text;

	[Serializable]
	public class SelectQuery : Query, IFragment
	{
		private bool distinct;
		/// <summary>
		/// Starts true so the first ToString call always builds the text; ToString clears it and
		/// InvalidateCachedQuery sets it again.
		/// </summary>
		private bool cachedQueryIsDirty = true;
		private List<string> columns;
		private OrderBy orderBy = new OrderBy();
		private List<Join> joins;
		private string cachedQuery = string.Empty;
		private bool withLock;

		/// <summary>
		/// WITH (NOLOCK) is appended after the table name only while this is false.
		/// </summary>
		public bool WithLock
		{
			get { return withLock; }
			set
			{
				withLock = value;
				InvalidateCachedQuery();
			}
		}

		public string Text
		{
			get { return this.ToString(); }
		}

		public List<Join> Joins
		{
			get
			{
				// Created on first read, so constructors and callers can add joins without a null
				// check.
				if (joins == null)
					joins = new List<Join>();

				return joins;
			}

			internal set
			{
				joins = value;
			}
		}

		public List<string> Columns
		{
			get
			{
				if (columns == null)
					columns = new List<string>();

				return columns;
			}

			set { columns = value; }
		}

		public OrderBy OrderBy
		{
			get
			{
				if (orderBy == null)
					orderBy = new OrderBy();

				return orderBy;
			}

			internal set
			{
				orderBy = value;
				InvalidateCachedQuery();
			}
		}

		public bool DistinctValues
		{
			get { return distinct; }
			set
			{
				distinct = value;
				InvalidateCachedQuery();
			}
		}

		public SelectQuery()
		{
		}

		public SelectQuery(string table)
			: base(table)
		{
		}

		public SelectQuery(string table, OrderBy orderBy)
			: this(table)
		{
			this.orderBy = orderBy;
		}

		public SelectQuery(string table, OrderBy orderBy, WherePredicate wherePredicate)
			: this(table, orderBy)
		{
			WhereExpression.Conditions.Add(wherePredicate);
		}

		public SelectQuery(string table, WherePredicate wherePredicate)
			: this(table)
		{
			WhereExpression.Conditions.Add(wherePredicate);
		}

		public SelectQuery(string table, WherePredicate wherePredicate, WherePredicate wherePredicateTwo)
			: this(table)
		{
			WhereExpression.Conditions.Add(wherePredicate);
			WhereExpression.Conditions.Add(wherePredicateTwo);
		}

		public SelectQuery(string table, WherePredicate wherePredicate, WherePredicate wherePredicateTwo,
		                   WherePredicate wherePredicateThree)
			: this(table)
		{
			WhereExpression.Conditions.Add(wherePredicate);
			WhereExpression.Conditions.Add(wherePredicateTwo);
			WhereExpression.Conditions.Add(wherePredicateThree);
		}

		public SelectQuery(string table, Join join)
			: this(table)
		{
			Joins.Add(join);
		}

		public SelectQuery(string table, Join[] join)
			: this(table)
		{
			Joins.AddRange(join);
		}

		public SelectQuery(string table, Join[] join, string[] columns)
			: this(table, join)
		{
			Columns.AddRange(columns);
		}

		public SelectQuery(string table, Join[] join, string[] columns, WherePredicate wherePredicate)
			: this(table, join, columns)
		{
			WhereExpression.Conditions.Add(wherePredicate);
		}

		/// <summary>
		/// The whole string becomes a single OrderBy entry, so "Name, Id" is passed through as one
		/// item rather than split.
		/// </summary>
		public void OrderByColumns(string columns)
		{
			orderBy = new OrderBy(new string[] { columns});
			InvalidateCachedQuery();
		}

		/// <summary>
		/// Rebuilt on every call. It selects COUNT(Id) and leaves out DISTINCT, TOP, the NOLOCK
		/// hint and the ORDER BY, keeping only the table, joins and where text.
		/// </summary>
		public string GetRecordCountQuery()
		{
			StringBuilder query = new StringBuilder();


			query.Append("SELECT ");
			query.Append(" COUNT(Id) ");
			query.Append("\n");
			query.Append(" FROM  " + Table);
			query.Append("\n");
			foreach (Join join in Joins)
			{
				query.Append(join.ToString());
			}
			query.Append("\n");
			query.Append(WhereExpression.ToString());

			return query.ToString();
		}

		public override string ToString()
		{
			if (cachedQueryIsDirty)
			{
				StringBuilder query = new StringBuilder();

				query.Append("SELECT ");
				if (distinct)
					query.Append("DISTINCT ");

				query.Append(TopExpression.ToString());

				// With no columns listed, the statement selects every column with "*".
				if (Columns.Count == 0)
					query.Append("* ");
				else
				{
					for (int i = 0; i < Columns.Count; i++)
					{
						// The first column is preceded by a space and every later one by ", ", so
						// columns A and B give " A, B".
						if (i != 0 && i < Columns.Count)
							query.Append(", ");
						else
							query.Append(" ");
						query.Append(Columns[i]);
					}
				}

				query.Append("\n");
				query.Append(" FROM  " + Table);
				if (!withLock)
					query.Append(" WITH (NOLOCK)");

				query.Append("\n");
				foreach (Join join in Joins)
				{
					query.Append(join.ToString());
				}
				query.Append("\n");
				query.Append(WhereExpression.ToString());

				query.Append("\n");
				query.Append(orderBy.ToString());

				cachedQueryIsDirty = false;
				cachedQuery = query.ToString();
			}

			return cachedQuery;
		}

		public override QueryType QueryType
		{
			get { return Sql.QueryType.Reader; }
		}

		/// <summary>
		/// Joins column names with bare commas and no spaces, so A and B give "A,B" and an empty
		/// list gives an empty string.
		/// </summary>
		internal string GetColumnsString()
		{
			StringBuilder result = new StringBuilder();

			for (int i = 0; i < Columns.Count; i++)
			{
				result.Append(Columns[i]);
				if (i < Columns.Count - 1)
					result.Append(",");
			}

			return result.ToString();
		}

		private void InvalidateCachedQuery()
		{
			cachedQueryIsDirty = true;
		}
	}
}
