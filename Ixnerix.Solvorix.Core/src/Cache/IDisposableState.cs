/*
 * Requires implementers to expose a read-only DisposableState value.
 */
namespace Ixnerix.Solvorix.Core.Cache
{
	public interface IDisposableState
	{
		DisposableState State { get; }
	}
}
