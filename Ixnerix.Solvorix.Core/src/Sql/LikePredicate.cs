using System;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Represents a predicate throug which is possible to specify in which direction the like operator
	/// has to operate
	/// </summary>
	[Serializable]
	public class LikePredicate : WherePredicate, IFragment
	{
		public enum Direction
		{
			Left,
			Right,
			Both
		}

		private Direction scanDirection;
		private bool negate;
		private string rightExpression;

		public Direction ScanDirection
		{
			get => scanDirection;
			set => scanDirection = value;
		}

		public string RightExpression
		{
			get { return rightExpression; }
			set { rightExpression = value; }
		}

		public override bool Negate
		{
			get { return negate; }
			set { negate = value; }
		}

		/// <summary>
		/// The default direction is Both, so omitting a direction matches the pattern anywhere.
		/// </summary>
		public LikePredicate()
		{
			ScanDirection = Direction.Both;
		}

		public LikePredicate( string leftExpression, string rightExpression ) : this()
		{
			LeftExpression = leftExpression;
			RightExpression = rightExpression;
		}

        public LikePredicate( string leftExpression, string rightExpression, Direction direction )
            : this( leftExpression, rightExpression )
        {
            ScanDirection = direction;
        }

		/// <summary>
		/// Wildcards follow ScanDirection. For pattern abc, Left gives '%abc', Right gives 'abc%'
		/// and Both gives '%abc%'. The result has leading and trailing spaces. When Negate is set
		/// the operator is NOT LIKE.
		/// </summary>
		public override string ToString()
		{
			string result = string.Empty;
			// Single quotes are doubled so the pattern stays inside the literal. A null pattern
			// renders as empty.
			string pattern = rightExpression == null ? null : rightExpression.Replace("'", "''");
			string likeOperator = negate ? "NOT LIKE" : "LIKE";

			switch (ScanDirection)
			{
				case Direction.Left:
					result = string.Format(" {0} {2} '%{1}' ", LeftExpression, pattern, likeOperator);
					break;

				case Direction.Right:
					result = string.Format(" {0} {2} '{1}%' ", LeftExpression, pattern, likeOperator);
					break;

				case Direction.Both:
					result = string.Format(" {0} {2} '%{1}%' ", LeftExpression, pattern, likeOperator);
					break;

				default:
					break;
			}

			return result;
		}
	}
}
