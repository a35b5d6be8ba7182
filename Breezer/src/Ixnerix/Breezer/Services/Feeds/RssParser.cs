/*
 * Reads an RSS document from a URL and turns each item element into a FeedItem, stamped with the
 * channel title as its source. Any failure while loading or mapping returns null instead of
 * throwing, and so does a document without elements. Callers therefore test for null and skip that
 * feed.
 */
namespace Ixnerix.Breezer.Services.Feeds
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    public class RssParser : IFeedParser
    {
        public List<FeedItem> Parse(string url)
        {
            try
            {
                XDocument document;
                // DTDs are ignored rather than processed, so a DOCTYPE declaration in the feed
                // does not stop the load.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };
                using (var reader = XmlReader.Create(url, settings))
                {
                    document = XDocument.Load(reader);
                }

                if (document.Elements().Count() == 0)
                {
                    return null;
                }

                // Single throws unless exactly one channel title exists; the catch below turns that
                // into null, so the whole feed is dropped.
                string source = (from ele in document.Descendants("channel").Elements("title") select ele.Value).Single();

                // Each item needs title, pubDate, link and description children. If one is
                // missing, Element returns null, the Value access throws, and the catch returns
                // null for the whole feed. Guid falls back to the content:encoded text when an
                // item has no guid element.
                var entries = document.Descendants("item")
                             .Select(item => new FeedItem
                             {
                                 Title = item.Element("title").Value,
                                 PubDate = item.Element("pubDate").Value ?? string.Empty,
                                 Link = item.Element("link").Value,
                                 Description = item.Element("description").Value ?? string.Empty,
                                 Guid = (item.Element("guid") != null ? item.Element("guid").Value : item.Element("{http://purl.org/rss/1.0/modules/content/}encoded").Value),
                                 Source = source
                             })
                             .ToList();

                return entries;
            }
            catch
            {
                return null;
            }
        }
    }
}
