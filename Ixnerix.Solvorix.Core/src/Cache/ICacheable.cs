/*
 * Requires implementers to expose a CacheTag property that can be read and written.
 */
namespace Ixnerix.Solvorix.Core.Cache
{
	public interface ICacheable
	{
		CacheTag CacheTag { get; set; }
	}
}
