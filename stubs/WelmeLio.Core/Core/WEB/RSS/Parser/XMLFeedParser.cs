// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.RSS.Model;

namespace WelmeLio.Core.WEB.RSS.Parser
{
    /// <summary>An element of an XML document as read by XMLFeedParser: name with prefix, attributes, decoded text, children.</summary>
    public class FeedNode
    {
        private readonly StringBuilder _sbText = new StringBuilder();

        public FeedNode(string strName, ParameterBag parameters)
        {
            Name = strName ?? string.Empty;
            int iColon = Name.IndexOf(':');
            LocalName = iColon < 0 ? Name : Name.Substring(iColon + 1);
            Prefix = iColon < 0 ? string.Empty : Name.Substring(0, iColon);
            Attributes = parameters ?? new ParameterBag();
        }

        public string Name { get; }

        public string LocalName { get; }

        public string Prefix { get; }

        public ParameterBag Attributes { get; }

        public List<FeedNode> Children { get; } = new List<FeedNode>();

        /// <summary>The element's own text, decoded and trimmed.</summary>
        public string Text => _sbText.ToString().Trim();

        internal void AppendText(string strText) => _sbText.Append(strText);

        /// <summary>The first child with that name (prefix included, any case) or, for a name without prefix, that local name without prefix.</summary>
        public FeedNode Child(string strName) => Children.FirstOrDefault(node => Matches(node, strName));

        public IEnumerable<FeedNode> ChildrenNamed(string strName) => Children.Where(node => Matches(node, strName));

        /// <summary>The text of the first child of that name; null when there is none.</summary>
        public string ChildText(string strName) => Child(strName)?.Text;

        private static bool Matches(FeedNode node, string strName) => string.Equals(node.Name, strName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The XML a feed parser read: its root element; ToFeed reads RSS, RDF or Atom from it.</summary>
    public class FeedDocument
    {
        public FeedDocument(FeedNode nodeRoot)
        {
            Root = nodeRoot;
        }

        public FeedNode Root { get; }

        /// <summary>The feed in the document; null when the root is not rss, rdf:RDF or feed.</summary>
        public Feed ToFeed()
        {
            if (Root == null) return null;

            switch (Root.LocalName.ToLowerInvariant())
            {
                case "rss":
                    FeedNode nodeChannel = Root.Child("channel");
                    return nodeChannel == null ? null : ReadRSS(nodeChannel, nodeChannel.ChildrenNamed("item"));
                case "rdf":
                    FeedNode nodeRDFChannel = Root.Child("channel");
                    if (nodeRDFChannel == null) return null;
                    return ReadRSS(nodeRDFChannel, Root.ChildrenNamed("item").Concat(nodeRDFChannel.ChildrenNamed("item")));
                case "feed":
                    return ReadAtom(Root);
            }
            return null;
        }

        private static Feed ReadRSS(FeedNode nodeChannel, IEnumerable<FeedNode> items)
        {
            Feed feed = new Feed
            {
                Title = nodeChannel.ChildText("title"),
                Description = nodeChannel.ChildText("description") ?? nodeChannel.ChildText("itunes:summary"),
                Link = nodeChannel.ChildText("link") ?? AtomLink(nodeChannel, "alternate")
            };

            foreach (FeedNode nodeItem in items)
            {
                FeedItem feedItem = new FeedItem
                {
                    Title = nodeItem.ChildText("title"),
                    Link = nodeItem.ChildText("link") ?? AtomLink(nodeItem, "alternate") ?? PermaLink(nodeItem) ?? nodeItem.Attributes["rdf:about"],
                    Description = nodeItem.ChildText("description") ?? nodeItem.ChildText("itunes:summary"),
                    Content = nodeItem.ChildText("content:encoded"),
                    Author = nodeItem.ChildText("author") ?? nodeItem.ChildText("dc:creator") ?? nodeItem.ChildText("itunes:author"),
                    PublishingDateString = nodeItem.ChildText("pubDate") ?? nodeItem.ChildText("dc:date") ?? nodeItem.ChildText("published") ?? nodeItem.ChildText("updated")
                };

                foreach (FeedNode nodeCategory in nodeItem.ChildrenNamed("category").Concat(nodeItem.ChildrenNamed("dc:subject")))
                {
                    AddCategory(feedItem, nodeCategory.Text);
                }

                feed.Items.Add(feedItem);
            }
            return feed;
        }

        private static Feed ReadAtom(FeedNode nodeFeed)
        {
            Feed feed = new Feed
            {
                Title = nodeFeed.ChildText("title"),
                Description = nodeFeed.ChildText("subtitle") ?? nodeFeed.ChildText("tagline"),
                Link = AtomLink(nodeFeed, "alternate")
            };

            foreach (FeedNode nodeEntry in nodeFeed.ChildrenNamed("entry"))
            {
                FeedNode nodeAuthor = nodeEntry.Child("author") ?? nodeFeed.Child("author");
                FeedItem feedItem = new FeedItem
                {
                    Title = nodeEntry.ChildText("title"),
                    Link = AtomLink(nodeEntry, "alternate"),
                    Description = nodeEntry.ChildText("summary"),
                    Content = nodeEntry.ChildText("content"),
                    Author = nodeAuthor == null ? null : nodeAuthor.ChildText("name") ?? nodeAuthor.Text,
                    PublishingDateString = nodeEntry.ChildText("published") ?? nodeEntry.ChildText("issued") ?? nodeEntry.ChildText("updated") ?? nodeEntry.ChildText("modified")
                };

                foreach (FeedNode nodeCategory in nodeEntry.ChildrenNamed("category"))
                {
                    AddCategory(feedItem, nodeCategory.Attributes["label"] ?? nodeCategory.Attributes["term"] ?? nodeCategory.Text);
                }

                feed.Items.Add(feedItem);
            }
            return feed;
        }

        /// <summary>The href of the first link (atom:link or link with href) of that relation ("alternate" also takes links without rel).</summary>
        private static string AtomLink(FeedNode node, string strRel)
        {
            foreach (FeedNode nodeLink in node.Children.Where(child => child.LocalName.Equals("link", StringComparison.OrdinalIgnoreCase)))
            {
                string strHref = nodeLink.Attributes["href"];
                if (string.IsNullOrWhiteSpace(strHref)) continue;

                string strLinkRel = nodeLink.Attributes["rel"] ?? "alternate";
                if (!string.Equals(strLinkRel, strRel, StringComparison.OrdinalIgnoreCase)) continue;

                return strHref.Trim();
            }
            return null;
        }

        private static string PermaLink(FeedNode nodeItem)
        {
            FeedNode nodeGuid = nodeItem.Child("guid");
            if (nodeGuid == null) return null;

            string strPermaLink = nodeGuid.Attributes["isPermaLink"];
            bool bLink = strPermaLink == null || !strPermaLink.Equals("false", StringComparison.OrdinalIgnoreCase);
            return bLink && Uri.TryCreate(nodeGuid.Text, UriKind.Absolute, out _) ? nodeGuid.Text : null;
        }

        private static void AddCategory(FeedItem feedItem, string strCategory)
        {
            if (string.IsNullOrWhiteSpace(strCategory)) return;
            string strTrimmed = strCategory.Trim();
            if (!feedItem.Categories.Contains(strTrimmed)) feedItem.Categories.Add(strTrimmed);
        }
    }

    /// <summary>
    /// Reads a feed from the markup an XML parser feeds it: builds the element tree (text decoded, CDATA taken as it is)
    /// and gives it as FeedResult, whose ToFeed reads RSS 0.9x/2.0, RSS 1.0 (RDF) and Atom. FeedResult is null when no element was read.
    /// </summary>
    public class XMLFeedParser : IXMLProcessor
    {
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();
        private readonly Stack<FeedNode> _stackOpen = new Stack<FeedNode>();
        private FeedNode _nodeRoot;

        public FeedDocument FeedResult { get; private set; }

        public void OnBegin(IXMLParser xmlParser)
        {
            _stackOpen.Clear();
            _nodeRoot = null;
            FeedResult = null;
        }

        public void OnOpenTag(IXMLParser xmlParser, XMLElementOpen elementOpen, bool bSingle)
        {
            ParameterBag attributes = new ParameterBag();
            if (elementOpen.HasParameters)
            {
                foreach (KeyValuePair<string, string> pair in elementOpen.ParsedParameters) attributes.SetValue(pair.Key, _textDecoder.Decode(pair.Value));
            }

            FeedNode node = new FeedNode(elementOpen.Name, attributes);
            if (_stackOpen.Count > 0) _stackOpen.Peek().Children.Add(node);
            else if (_nodeRoot == null) _nodeRoot = node;
            else return;

            if (!bSingle) _stackOpen.Push(node);
        }

        public void OnTextBlock(IXMLParser xmlParser, XMLElementText elementText)
        {
            if (_stackOpen.Count == 0) return;
            _stackOpen.Peek().AppendText(elementText.IsCData ? elementText.Content : _textDecoder.Decode(elementText.Content));
        }

        public void OnCloseTag(IXMLParser xmlParser, XMLElementClose elementClose)
        {
            if (!_stackOpen.Any(node => node.Name == elementClose.Name)) return;

            while (_stackOpen.Count > 0)
            {
                if (_stackOpen.Pop().Name == elementClose.Name) break;
            }
        }

        public void OnDirective(IXMLParser xmlParser, XMLElementText elementText)
        {
        }

        public void OnComment(IXMLParser xmlParser, XMLElementText elementText)
        {
        }

        public void OnEnd(IXMLParser xmlParser)
        {
            _stackOpen.Clear();
            FeedResult = _nodeRoot == null ? null : new FeedDocument(_nodeRoot);
        }
    }
}
