namespace Ixnerix.Breezer.Services.Feeds
{
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	public interface IFeedParser
	{
		/// <summary>
		/// Each parser turns the feed at the given url into a list of items.
		/// </summary>
		List<FeedItem> Parse(string url);
	}
}
