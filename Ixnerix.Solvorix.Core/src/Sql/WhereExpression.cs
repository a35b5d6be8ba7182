/*
 * Holds an ordered list of where predicates and renders them as one WHERE clause, joining each
 * predicate after the first with the name of its own Operator value; an empty list renders as a
 * single space.
 */
namespace Ixnerix.Solvorix.Core.Sql
{
	using System;
	using System.Collections.ObjectModel;
	using System.Xml.Serialization;
	
	[Serializable]
	[XmlInclude(typeof(BetweenPredicate))]
	[XmlInclude(typeof(ClassicPredicate))]
	[XmlInclude(typeof(IsNullPredicate))]
	public class WhereExpression : IFragment
	{
		private Collection<WherePredicate> conditions;

		public Collection<WherePredicate> Conditions
		{
			get
			{
				if (conditions == null)
					conditions = new Collection<WherePredicate>();

				return conditions;
			}
		}

		public string Text
		{
			get { return this.ToString(); }
		}

		public void AddCondition(WherePredicate predicate)
		{
			Conditions.Add(predicate);
		}

		/// <summary>
		/// The operator is set on the predicate after it is added; ToString ignores it when this is
		/// the first condition.
		/// </summary>
		public void AddCondition(WherePredicate predicate, WherePredicate.LogicalRelation @operator)
		{
			AddCondition(predicate);
			predicate.Operator = @operator;
		}

		public void Clear()
		{
			Conditions.Clear();
		}

		public override string ToString()
		{
			if (Conditions.Count == 0) return " ";

			string result = " WHERE ";

			for (int i = 0; i < Conditions.Count; i++)
			{
				if (i != 0 && i < Conditions.Count)
				{
					// Enum.GetName turns the Operator value into its member name, which is written
					// between spaces.
					result = result + " " + Enum.GetName(typeof (WherePredicate.LogicalRelation), Conditions[i].Operator) + " ";
				}
				result += Conditions[i].ToString();
			}

			return result;
		}
	}
}
