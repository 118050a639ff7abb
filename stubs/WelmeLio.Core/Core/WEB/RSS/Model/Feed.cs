// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.RSS.Model
{
    /// <summary>A news feed (RSS 0.9x/2.0, RSS 1.0 RDF or Atom): the channel and its items; text fields hold decoded text, or HTML as published.</summary>
    public class Feed
    {
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>The address of the site the feed belongs to.</summary>
        public string Link { get; set; }

        public List<FeedItem> Items { get; } = new List<FeedItem>();
    }

    /// <summary>An entry of a feed.</summary>
    public class FeedItem
    {
        public string Title { get; set; }

        /// <summary>The address of the article.</summary>
        public string Link { get; set; }

        /// <summary>The summary (description, summary), usually HTML.</summary>
        public string Description { get; set; }

        /// <summary>The full content (content:encoded, content) when the feed carries it, usually HTML.</summary>
        public string Content { get; set; }

        public string Author { get; set; }

        /// <summary>The publishing date as published (pubDate, published, dc:date, updated).</summary>
        public string PublishingDateString { get; set; }

        public List<string> Categories { get; } = new List<string>();
    }
}
