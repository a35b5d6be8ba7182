/*
 * All, Count and Percent options; All is zero, so it is the default.
 */
namespace Ixnerix.Solvorix.Core.Sql
{
	public enum TopSpecification
	{
		All = 0,
		Count = 1,
		Percent = 2
	}
}
