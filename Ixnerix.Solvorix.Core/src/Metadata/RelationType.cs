/*
 * Three relation kinds with fixed integer values zero, one and two.
 */
namespace Ixnerix.Solvorix.Core.Metadata
{
	public enum RelationType
	{
		OneToOne = 0,
		OneToMany = 1,
		Bridged = 2
	}
}
