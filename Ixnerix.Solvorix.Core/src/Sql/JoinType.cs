namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Types of SQL JOIN
	/// </summary>
	public enum JoinType
	{
		/// <summary>
		/// (INNER) JOIN
		/// </summary>
		Inner = 0,

		/// <summary>
		/// LEFT (OUTER) JOIN
		/// </summary>
		Left = 1,

		/// <summary>
		/// RIGHT (OUTER) JOIN
		/// </summary>
		Right = 2,

		/// <summary>
		/// FULL (OUTER) JOIN
		/// </summary>
		Full = 3,
	}
}
