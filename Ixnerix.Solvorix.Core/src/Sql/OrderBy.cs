using System;
using System.Text;

namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Represents an order by expression. This expression uses a string, not an enumerable Enum to enfornce indication
	/// fo qualification explicitly specified
	/// </summary>
	[Serializable]
	public class OrderBy : IFragment
	{
		private SortDirection direction = SortDirection.Ascending;
		private string[] columns;

		public SortDirection Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		public string[] Columns
		{
			get { return columns; }
			set { columns = value; }
		}

		public string Text
		{
			get { return ToString(); }
		}

		public OrderBy() { }

		public OrderBy( string[] columns )
		{
			this.columns = columns;
		}

		/// <summary>
		/// Returns empty when Columns is null, so the result can be appended unconditionally.
		/// Columns are not bracketed.
		/// </summary>
		public override string ToString()
		{
			if (Columns == null) return string.Empty;
			StringBuilder result = new StringBuilder();
			result.Append( " ORDER BY " );
			for ( int i = 0; i < Columns.Length; i++ )
			{
				if ( i != 0 && i < Columns.Length)
					result.Append( ", " );
				result.Append( Columns[i] );
			}
			// Direction is applied once, after the last column. For example, {"A","B"} descending
			// gives " ORDER BY A, B DESC".
			if (Direction == SortDirection.Descending)
				result.Append( " DESC" );
			return result.ToString();
		}
	}
}
