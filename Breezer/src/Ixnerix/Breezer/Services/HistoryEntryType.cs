/*
 * Defines the three kinds a history entry can be.
 */
namespace Ixnerix.Breezer.Services
{
	public enum HistoryEntryType
	{
		/// <summary>
		/// Listed first, so it is 0 and the enum's default.
		/// </summary>
		FullTextSearch,
		Tag,
		FileSystemBrowsing
	}
}
