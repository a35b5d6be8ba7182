using System.Collections.Generic;

namespace Ixnerix.Breezer.Services.Feeds
{
    /// <summary>
    /// Turns the feed at a URL into a list of items; the implementations shown return null on
    /// failure.
    /// </summary>
    public interface IFeedParser
    {
        List<FeedItem> Parse(string url);
    }
}
