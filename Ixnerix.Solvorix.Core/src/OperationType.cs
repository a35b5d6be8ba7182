/*
 * Delete, Insert and Update codes with explicit int values starting at zero.
 */
namespace Ixnerix.Solvorix.Core
{
	public enum OperationType : int
	{
		Delete = 0,
		Insert = 1,
		Update = 2
	}
}
