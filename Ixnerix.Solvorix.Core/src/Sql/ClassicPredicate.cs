using System;
using System.Xml.Serialization;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Represents a predicate in a where clause. This is a classic predicate in the sense that it is composed by a left expression
	/// an operator and a right expression. 
	/// </summary>
	[Serializable]
	public class ClassicPredicate
		: WherePredicate, IFragment
	{
		private bool negate;
		private string rightExpression;
		/// <summary>
		/// Equal is the default, so the constructors that take no operator render "=".
		/// </summary>
		private Operators @operator = Operators.Equal;
		private object rightValue;

		public object RightValue
		{
			get { return rightValue; }
			set { rightValue = value; }
		}

		/// <summary>
		/// Gets or sets the right expression of this predicate
		/// </summary>
		[XmlElement("rightExpression")]
		public string RightExpression
		{
			get { return rightExpression; }
			set { rightExpression = value; }
		}

		/// <summary>
		/// Gets or sets the operator used to define the relationship between the left expression and the right expression
		/// </summary>
		[XmlAttribute("trueIf")]
		public Operators Operator
		{
			get { return @operator; }
			set { @operator = value; }
		}

		/// <summary>
		/// Gets or sets the value indicating if this predicate has to be negated
		/// </summary>
		[XmlAttribute("negate")]
		public override bool Negate
		{
			get { return negate; }
			set { negate = value; }
		}

		/// <summary>
		/// Builds "left operator right". A non-null RightValue is rendered as a literal through
		/// Formatter.FormatValue; otherwise RightExpression is appended verbatim. Negate puts NOT
		/// before it, and an operator with no case below adds no symbol.
		/// </summary>
		public override string ToString()
		{
			string result = (negate ? "NOT " : "") + LeftExpression + " ";
			switch (@operator)
			{
				case Operators.Equal:
					result += "= ";
					break;

				case Operators.NotEqual:
					result += "<> ";
					break;

				case Operators.ExpressionNotEqual:
					result += "!= ";
					break;

				case Operators.GreaterThan:
					result += "> ";
					break;

				case Operators.GreatherOrEqual:
					result += ">= ";
					break;

				case Operators.NotGreatherThanExpression:
					result += "!> ";
					break;

				case Operators.LessThan:
					result += "< ";
					break;

				default:
					break;
			}

			if (rightValue == null)
				result += rightExpression;
			else
				result += Formatter.FormatValue(rightValue);

			return result;
		}

		public ClassicPredicate()
		{
		}

		public ClassicPredicate(string leftExpression, object rightValue)
			: base(leftExpression)
		{
			// rightValue must not be null, because its runtime type is read first.
			var type = rightValue.GetType();

			// Enum members are stored as their int, so the predicate renders the number and not
			// the member name. For example, a member with value 3 renders as 3.
			if (type.BaseType.Name == "Enum")
			{
				this.rightValue = (int)rightValue;
			}
			else
			{
				this.rightValue = rightValue;
			}
		}

		public ClassicPredicate(string leftExpression, string rightExpression)
			: base(leftExpression)
		{
			this.rightExpression = rightExpression;
		}

		public ClassicPredicate(string leftExpression, string rightExpression, Operators @operator)
			: this(leftExpression, rightExpression)
		{
			this.@operator = @operator;
		}
	}
}
