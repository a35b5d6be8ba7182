/*
 * Serves as the base for WHERE and JOIN conditions. It holds a checked left expression and an
 * And/Or relation, while each subclass supplies Negate and renders itself through ToString, which
 * Text returns.
 */
using System;

namespace Ixnerix.Solvorix.Core.Sql
{
	[Serializable]
	public abstract class WherePredicate
		: IFragment
	{
		public enum LogicalRelation
		{
			And, 
			Or
		}

		private string leftExpression;
		private LogicalRelation @operator;

		public abstract bool Negate { get; set; }

		public LogicalRelation Operator
		{
			get { return @operator; }
			set { @operator = value; }
		}

		public string LeftExpression
		{
			get { return leftExpression; }
			set
			{
				leftExpression = value;
				try
				{
					// Verify puts the keyword Order in brackets as [Order]. It throws on null or
					// empty input, and every failure is rethrown with one fixed message.
					Formatter.Verify( ref leftExpression );
				}
				catch
				{
					throw new SolvorixException("Can not set a left expression empty to a where clause.");
				}
			}
		}

		public string Text
		{
			get { return ToString(); }
		}

		protected WherePredicate()
		{
			Operator = LogicalRelation.And;
		}

		protected WherePredicate( string leftExpression)
		{
			if (string.IsNullOrEmpty(leftExpression)) throw new SolvorixException(Messages.ToBeSupplied);
			LeftExpression = leftExpression;
		}
	}
}
