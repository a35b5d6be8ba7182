namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Types of queries
	/// </summary>
	public enum QueryType
	{
		/// <summary>
		/// Returns rows from a table or tables
		/// </summary>
		Reader = 0,

		/// <summary>
		/// Deletes rows from a table or tables
		/// </summary>
		Delete = 1,

		/// <summary>
		/// Inserts new rows into a table
		/// </summary>
		Save = 2
	}
}
