using System;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Represents a predicate which will evaluate to true if its left expression is Null
	/// </summary>
	[Serializable]
	public class IsNullPredicate : WherePredicate, IFragment
	{
		private bool negate;

		public override bool Negate
		{
			get { return negate; }
			set { negate = value; }
		}
		public IsNullPredicate() { }

		public IsNullPredicate(string leftExpression) : base( leftExpression ) { }

		/// <summary>
		/// Sets Negate through the property, so ToString picks it up.
		/// </summary>
		public IsNullPredicate(string leftExpression, bool negate)
            : base(leftExpression)
        {
            this.Negate = negate;
        }

		/// <summary>
		/// Negate switches the output, for example "Price IS NOT NULL" instead of "Price IS NULL".
		/// </summary>
		public override string ToString()
		{
			if (negate) return string.Format("{0} IS NOT NULL", LeftExpression);
			return string.Format("{0} IS NULL", LeftExpression);
		}
	}
}
