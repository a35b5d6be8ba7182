/*
 * Three states, Alive, Disposing and Disposed, with explicit values zero to two.
 */
namespace Ixnerix.Solvorix.Core.Cache
{
	public enum DisposableState
	{
		Alive   = 0,
		Disposing = 1,
		Disposed = 2
	}
}
