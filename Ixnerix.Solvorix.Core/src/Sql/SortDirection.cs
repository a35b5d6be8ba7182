/*
 * Two sort orders; Ascending is zero, so it is the default value.
 */
namespace Ixnerix.Solvorix.Core.Sql
{
	public enum SortDirection
	{
		Ascending = 0,
		Descending = 1
	}
}
