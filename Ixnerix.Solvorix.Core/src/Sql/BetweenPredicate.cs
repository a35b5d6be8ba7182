/*
 * Renders a SQL BETWEEN condition from Begin and End. What it renders depends on their runtime
 * types, and Negate puts NOT before the left expression.
 */
using System;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Represents a BETWEEN selection criteria.
	/// </summary>
	[Serializable]
	public class BetweenPredicate
		: WherePredicate, IFragment
	{
		private bool negate;
		private object end;
		private object begin;

		public object End
		{
			get { return end; }
			set { end = value; }
		}

		public object Begin
		{
			get { return begin; }
			set { begin = value; }
		}

		public override bool Negate
		{
			get { return negate; }
			set { negate = value; }
		}

		public BetweenPredicate()
		{
		}

		public BetweenPredicate(string leftExpression) : base( leftExpression )
		{
		}

		public BetweenPredicate(string leftExpression, object begin, object end) : this( leftExpression )
		{
			this.begin = begin;
			this.end = end;
		}

		public override string ToString()
		{
			string result = (negate ? "NOT " : "") + LeftExpression;
			// When both bounds are DateTime, only the day is kept: yyyyMMdd gives eight digits,
			// cast to SMALLDATETIME, and any time part is dropped.
			if ((begin.GetType() == typeof(DateTime)) && (end.GetType() == typeof(DateTime)))
			{
				result += " BETWEEN CAST('" + ((DateTime)begin).ToString("yyyyMMdd") + "' AS SMALLDATETIME)";
				result += " AND CAST('" + ((DateTime)end).ToString("yyyyMMdd") + "' AS SMALLDATETIME)";
			}
			else if ((begin.GetType() == typeof(string)) && (end.GetType() == typeof(string)))
			{
				// String bounds are appended only when they start with @. For example, Price with
				// @0 and @1 gives Price BETWEEN @0 AND @1. Bounds of any other type add nothing
				// after the left expression.
				if (Formatter.IsParameter(begin)) result += " BETWEEN " + begin.ToString();
				if (Formatter.IsParameter(end)) result += " AND " + end.ToString();
			}
			return result;
		}
	}
}
