namespace Ixnerix.Solvorix.Core.Sql
{
	/// <summary>
	/// Interface for Queries.
	/// </summary>
	public interface IQuery
	{
		/// <summary>
		/// Gets or sets the query type.
		/// </summary>
		QueryType QueryType { get; set; }
	}
}
