/*
 * Loads an RSS 1.0 (RDF) feed from a URL and maps each item in the RSS 1.0 namespace to a
 * FeedItem. The channel title becomes Source, and the item link serves as both Link and Guid. Any
 * failure returns null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Ixnerix.Breezer.Services.Feeds
{
    public class RdfParser : IFeedParser
    {
        public List<FeedItem> Parse(string url)
        {
            try
            {
                XDocument doc;
                using (XmlReader reader = XmlReader.Create(url, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                    doc = XDocument.Load(reader);
                // PubDate is taken from the slash:section element; items without it get an empty
                // PubDate.
                XNamespace ns = @"http://purl.org/rss/1.0/modules/slash/";
                XNamespace feedNS = "http://purl.org/rss/1.0/";
                // Single throws unless exactly one channel title exists, which turns the result
                // into null.
                var source = doc.Descendants(feedNS + "channel").Elements(feedNS + "title").Select(ele => ele.Value).Single();
                var feeditems = doc.Descendants(feedNS + "item")
                    .Select(item => new FeedItem
                    {
                        Title = item.Element(feedNS + "title").Value,
                        Link = item.Element(feedNS + "link").Value,
                        PubDate = (string)item.Element(ns + "section") ?? string.Empty,
                        Description = item.Element(feedNS + "description").Value ?? String.Empty,
                        Guid = item.Element(feedNS + "link").Value,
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
