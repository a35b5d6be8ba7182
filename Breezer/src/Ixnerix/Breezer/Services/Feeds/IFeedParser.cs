/*
 * Contract for turning a feed URL into a list of FeedItems.
 */
using System.Collections.Generic;

namespace Ixnerix.Breezer.Services.Feeds
{
    public interface IFeedParser
    {
        List<FeedItem> Parse(string url);
    }
}
