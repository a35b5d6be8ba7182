namespace Ixnerix.Solvorix.Core.Sql
{
	using System;
	using System.Text;
	using System.Xml.Serialization;
	
	[Serializable]
	public class TopExpression : IFragment
	{
		private bool withTies;
		private bool percent;
		private int rowCount;


		[XmlAttribute("withTies")]
		public bool WithTies
		{
			get { return withTies; }
			set { withTies = value; }
		}

		[XmlAttribute("percent")]
		public bool Percent
		{
			get { return percent; }
			set { percent = value; }
		}

		[XmlAttribute("rowCount")]
		public int RowCount
		{
			get { return rowCount; }
			set { rowCount = value; }
		}


		public string Text
		{
			get { return this.ToString(); }
		}

		public override string ToString()
		{
			// Zero means no limit, and the single space keeps the SELECT text separated. RowCount
			// 10 gives "TOP 10 ", or "TOP 10 WITH TIES " when WithTies is set.
			if (rowCount == 0) return " ";
			StringBuilder query = new StringBuilder();

			query.Append("TOP ");
			query.Append(rowCount);
			if (percent)
				query.Append(" PERCENT");

			if (withTies)
				query.Append(" WITH TIES ");
			else
				query.Append(" ");

			return query.ToString();
		}
	}
}
