/*
 * Holds one feed entry as plain strings, including publish date and source feed title, plus a Read
 * flag; ToString shows title and link.
 */
using System;

namespace Ixnerix.Breezer.Services.Feeds
{
    public class FeedItem
    {
        public string Title { get; set; }
        public string PubDate { get; set; }
        public string Link { get; set; }
        public string Description { get; set; }
        public string Guid { get; set; }
        
        public string Source { get; set; }
        public bool Read { get; set; }

        public override string ToString()
        {
            return string.Format("{0} - {1}", this.Title, this.Link);
        }
    }
}
