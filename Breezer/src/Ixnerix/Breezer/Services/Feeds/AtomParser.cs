/*
 * Loads an Atom feed from a URL and maps each entry to a FeedItem, giving every item the feed's
 * title as Source. Any failure yields null instead of a list.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Ixnerix.Breezer.Services.Feeds
{
    public class AtomParser : IFeedParser
    {
        public List<FeedItem> Parse(string url)
        {
            try
            {
                XDocument doc;
                using (XmlReader reader = XmlReader.Create(url, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                    doc = XDocument.Load(reader);
                XNamespace feedNS = "http://www.w3.org/2005/Atom";
                // Single throws unless exactly one title sits directly under feed elements, which
                // makes Parse return null.
                var source = doc.Descendants(feedNS + "feed").Elements(feedNS + "title").Select(ele => ele.Value).Single();
                var feeditems = doc.Descendants(feedNS + "entry")
                    .Select(entry => new FeedItem
                    {
                        Title = entry.Element(feedNS + "title").Value,
                        Link = entry.Element(feedNS + "link").Attribute("href").Value,
                        PubDate = entry.Element(feedNS + "published").Value ?? String.Empty,
                        Description = entry.Element(feedNS + "summary").Value ?? String.Empty,
                        Guid = entry.Element(feedNS + "id") != null ? entry.Element(feedNS + "id").Value : entry.Element(feedNS + "link").Value,
                        Source = source
                    })
                    .ToList();

                return feeditems;
            }
            catch
            {
                return null;
            }
        }
    }
}
