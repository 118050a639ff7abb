/*
 * Builds LinkEx entries from a Linkman-style XML export by reacting to parser callbacks one
 * element at a time. Opening a "node" records its type attribute and clears the pending link
 * fields. Text after a tit, url, des, key, com or rat tag fills those fields, except that a
 * folder's title is pushed onto the current path instead. Closing a node either pops the path for
 * a folder or, if a URL survived filtering, adds one link to the shared collection with the joined
 * folder path and the optional metadata. OnBegin should run before the first tag so the path and
 * fields start empty.
 */
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Helper;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelriTro.Engine.Exchange.Import.Common
{
    public class LinkExtractorLinkman : IXMLProcessor
    {
        #region Members

        private readonly LinkExCollection _linkExCollection;
        /// <summary>
        /// Folder titles from outer to inner node. A title is pushed when a folder's title text
        /// arrives and popped when that folder node closes.
        /// </summary>
        private readonly Stack<string> _pathCurrent = new Stack<string>();
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

        /// <summary>
        /// Optional extra URL check. When null, every URL that passes URLHelper.IsValidURL is
        /// accepted.
        /// </summary>
        private readonly Func<string, bool> _funcFilter;

        /// <summary>
        /// Name of the most recent open tag. It is cleared at every close tag, so text between
        /// elements is not taken as a field value.
        /// </summary>
        private string _lastOpenTag;
        /// <summary>
        /// Lower-cased type attribute of the node whose text is being read. The value "folder"
        /// sends title text to the path instead of the link title.
        /// </summary>
        private string _lastNodeType;

        /// <summary>
        /// Pending fields of the link being read. All six are cleared whenever a node opens or
        /// closes, so values never carry over from one node to the next.
        /// </summary>
        private string _linkTitle;
        private string _linkURL;
        private string _linkDescription;
        private string _linkKeyWords;
        private string _linkNote;
        private string _linkRating;

        #endregion

        #region Constructors

        public LinkExtractorLinkman(LinkExCollection linkExCollection) : this(linkExCollection, null)
        {
        }

        public LinkExtractorLinkman(LinkExCollection linkExCollection, Func<string, bool> funcFilter)
        {
            _linkExCollection = linkExCollection;
            _funcFilter = funcFilter;
        }

        #endregion

        #region Methods (IXMLProcessor)

        public void OnBegin(IXMLParser xmlParser)
        {
            _lastOpenTag = null;
            _pathCurrent.Clear();

            ResetCurrentLink();
        }

        public void OnEnd(IXMLParser xmlParser)
        {
            _lastOpenTag = null;
            _pathCurrent.Clear();

            ResetCurrentLink();
        }

        public void OnOpenTag(IXMLParser xmlParser, XMLElementOpen elementOpen, bool bSingle)
        {
            switch (elementOpen.Name)
            {
                case "node":
                    // Lower-cased so later comparisons with "folder" ignore case. The reset drops
                    // anything gathered under a parent node before this child starts.
                    _lastNodeType = elementOpen.ParsedParamters["type"].ToLower();
                    ResetCurrentLink();
                    break;
            }

            _lastOpenTag = elementOpen.Name;
        }

        public void OnTextBlock(IXMLParser xmlParser, XMLElementText elementText)
        {
            // Entities are decoded before the text is stored, so the URL filter sees the decoded
            // form.
            string strContent = _textDecoder.Decode(elementText.Content);

            switch (_lastOpenTag)
            {
                case "tit":
                    if (_lastNodeType == "folder")
                    {
                        _pathCurrent.Push(strContent);
                    }
                    else
                    {
                        _linkTitle = strContent;
                    }
                    break;

                case "url":
                    // A URL that fails the filter leaves _linkURL null, and the node is then
                    // skipped when it closes.
                    if (FilterURL(strContent))
                        _linkURL = strContent;
                    break;

                case "des":
                    _linkDescription = strContent;
                    break;

                case "key":
                    _linkKeyWords = strContent;
                    break;

                case "com":
                    _linkNote = strContent;
                    break;

                case "rat":
                    _linkRating = strContent;
                    break;
            }
        }

        public void OnCloseTag(IXMLParser xmlParser, XMLElementClose elementClose)
        {
            switch (elementClose.Name)
            {
                case "node":
                    // A folder node pops its own title. The count check only guards against
                    // popping an empty stack.
                    if (ExitingFolder(xmlParser, elementClose))
                    {
                        if (_pathCurrent.Count > 0)
                            _pathCurrent.Pop();
                    }
                    else if (!string.IsNullOrEmpty(_linkURL))
                    {
                        // The entry is added to the shared collection first and its fields are
                        // filled afterwards. The name is capped at 250 characters.
                        LinkEx linkEx = _linkExCollection.Add(_linkURL);
                        linkEx.Name = LinkExHelper.CleanName(_linkTitle, 250);

                        if (_pathCurrent.Count > 0)
                        {
                            // A stack enumerates innermost first, so it is reversed to put the
                            // root first. Pushing "Work" and then "Tools" gives "Work/Tools".
                            linkEx.Folders.Add(string.Join("/", _pathCurrent.Reverse()));
                        }

                        if (!string.IsNullOrEmpty(_linkDescription))
                        {
                            linkEx.MetaData.SetValue(MetaID.PageDescription, LinkExHelper.CleanName(_linkDescription, 1024));
                        }

                        if (!string.IsNullOrEmpty(_linkRating))
                        {
                            int value;
                            // A rating that is not a whole number is dropped rather than stored.
                            if (Int32.TryParse(_linkRating, out value))
                            {
                                linkEx.MetaData.SetValue(MetaID.PageRating, value);
                            }
                        }

                        if (!string.IsNullOrEmpty(_linkKeyWords))
                        {
                            // Keywords are comma-separated. Each piece is capped at 50 characters,
                            // and pieces that are empty after cleaning are left out.
                            IEnumerable<string> keywords = _linkKeyWords.
                                Split(',').
                                Select(x => LinkExHelper.CleanName(x, 50)).
                                Where(x => !string.IsNullOrEmpty(x));
                            linkEx.Tags.Add(keywords);
                        }

                        if (!string.IsNullOrEmpty(_linkNote))
                        {
                            linkEx.MetaData.SetValue(MetaID.PageNote, LinkExHelper.CleanName(_linkNote, 2048));
                        }
                    }

                    // Restores the type of an enclosing node, so title text read after this close
                    // is classed by that node's type.
                    UpdateLastNodeType(xmlParser);
                    ResetCurrentLink();
                    break;
            }

            _lastOpenTag = null;
        }

        public void OnDirective(IXMLParser xmlParser, XMLElementText elementText)
        {
        }

        public void OnComment(IXMLParser xmlParser, XMLElementText elementText)
        {
        }

        #endregion

        #region Methods (Helper)

        private bool FilterURL(string strURL)
        {
            if (string.IsNullOrEmpty(strURL)) return false;
            if (!URLHelper.IsValidURL(strURL)) return false;
            if (_funcFilter == null) return true;

            return _funcFilter(strURL);
        }

        /// <summary>
        /// Uses the type attribute of the matching open tag. Without a recorded open tag, the node
        /// is treated as a link.
        /// </summary>
        private bool ExitingFolder(IXMLParser xmlParser, XMLElementClose elementClose)
        {
            XMLElementOpen elementOpen = elementClose.OpenTag;
            if (elementOpen != null)
            {
                if (elementOpen.ParsedParamters["type"].ToLower() =="folder")
                    return true;
            }
            return false;
        }

        private void UpdateLastNodeType(IXMLParser xmlParser)
        {
            // Searches the parser's tag stack for a "node" entry, starting at position 1. If none
            // is found, _lastNodeType keeps its old value.
            int intPos = xmlParser.TagStack.IndexOf(1, element => element.Name == "node");
            if (intPos != -1)
            {
                XMLElementOpen elementOpen = xmlParser.TagStack[intPos] as XMLElementOpen;
                if (elementOpen != null)
                {
                    _lastNodeType = elementOpen.ParsedParamters["type"].ToLower();
                }
            }
        }

        /// <summary>
        /// Clears the six pending link fields but leaves the folder path and node type alone.
        /// </summary>
        private void ResetCurrentLink()
        {
            _linkTitle = null;
            _linkURL = null;
            _linkDescription = null;
            _linkRating = null;
            _linkKeyWords = null;
            _linkNote = null;
        }

        #endregion
    }
}
