/*
 * Builds LinkEx entries from a Netscape bookmark HTML file as parser callbacks arrive. An A tag
 * adds its filtered HREF to the shared collection at once, together with the current folder path
 * and any TAGS attribute. Its text becomes the link's name when the A closes. H3 text becomes a
 * folder name pushed onto the path, and each closing DL pops one level. Text after a DD becomes
 * the description of the most recent link. All text is collected in one buffer that every close
 * tag empties, and the static checks test a file's first line for the Netscape marker.
 */
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Helper;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VelriTro.Engine.Exchange.Import.Common
{
    public class LinkExtractorNetscape : IHTMLProcessor
    {
        #region Members

        private const string ATAG_HREF = "HREF";
        private const string ATAG_TAGS = "TAGS";

        private readonly LinkExCollection _linkExCollection;
        /// <summary>
        /// Folder names from outer to inner. One is pushed at each closing H3 and one popped at
        /// each closing DL.
        /// </summary>
        private readonly Stack<string> _pathCurrent = new Stack<string>();
        /// <summary>
        /// Raw text gathered since the last close tag. It supplies the link name or the folder
        /// name.
        /// </summary>
        private readonly StringBuilder _sbLinkText = new StringBuilder();
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

        private readonly Func<string, bool> _funcFilter;

        /// <summary>
        /// Link created by the last accepted A tag. It stays set after the A closes so that a
        /// following DD can attach a description, and it is nulled at the next A.
        /// </summary>
        private LinkEx _linkExCurrent;

        /// <summary>
        /// Id of the most recent open tag, used to route text. Close tags do not clear it.
        /// </summary>
        private TagID _lastOpenTagId;

        #endregion

        #region Constructors

        public LinkExtractorNetscape(LinkExCollection linkExCollection) : this(linkExCollection, null)
        {
        }

        public LinkExtractorNetscape(LinkExCollection linkExCollection, Func<string, bool> funcFilter)
        {
            _linkExCollection = linkExCollection;
            _funcFilter = funcFilter;
        }

        #endregion

        #region Methods (IHTMLProcessor)

        public void OnBegin(IHTMLParser htmlParser)
        {
            _lastOpenTagId = TagID.Invalid;
            _pathCurrent.Clear();
            _sbLinkText.Length = 0;
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            _lastOpenTagId = TagID.Invalid;
            _pathCurrent.Clear();
            _sbLinkText.Length = 0;
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            switch (elementOpen.NameID)
            {
                case TagID.A:
                    // Cleared first, so an A whose HREF is missing or filtered out leaves no link
                    // for later name or description text.
                    _linkExCurrent = null;

                    string strHRef = _textDecoder.Decode(elementOpen.ParsedParameters[ATAG_HREF]);
                    if (!string.IsNullOrEmpty(strHRef))
                    {
                        if (FilterURL(strHRef))
                        {
                            string strTags = elementOpen.ParsedParameters[ATAG_TAGS];

                            _linkExCurrent = _linkExCollection.Add(strHRef);

                            if (_pathCurrent.Count > 0)
                            {
                                // Reversed so the root comes first. Pushing "Links" and then "Dev"
                                // gives "Links/Dev".
                                _linkExCurrent.Folders.Add(string.Join("/", _pathCurrent.Reverse()));
                            }

                            if (!string.IsNullOrEmpty(strTags))
                            {
                                // The TAGS attribute is split on commas only, and the pieces are
                                // passed on as they are.
                                _linkExCurrent.Tags.Add(strTags.Split(','));
                            }
                        }
                    }
                    break;

                case TagID.DL:
                    break;
                case TagID.H3:
                    break;
            }

            _lastOpenTagId = elementOpen.NameID;
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            switch (_lastOpenTagId)
            {
                case TagID.DD:
                    // Descriptions are capped at 1024 characters. Text after a DD when there is no
                    // current link is dropped.
                    string strContent = LinkExHelper.CleanName(_textDecoder.Decode(elementText.Content), 1024);
                    if (!string.IsNullOrEmpty(strContent))
                    {
                        _linkExCurrent?.MetaData.SetValue(MetaID.PageDescription, strContent);
                    }
                    break;

                default:
                    // Raw text is buffered here and decoded only once, in CloseBuffer.
                    _sbLinkText.Append(elementText.Content);
                    break;
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            switch (elementClose.NameID)
            {
                case TagID.A:
                    if (_linkExCurrent != null)
                    {
                        _linkExCurrent.Name = CloseBuffer();
                    }
                    break;

                case TagID.DL:
                    // The count check avoids popping an empty stack when closing DLs outnumber
                    // folder names.
                    if (_pathCurrent.Count > 0) _pathCurrent.Pop();
                    break;

                case TagID.H3:
                    string strFolder = CloseBuffer();
                    // An H3 with no text adds no folder.
                    if (!string.IsNullOrEmpty(strFolder))
                    {
                        _pathCurrent.Push(strFolder);
                    }
                    break;
            }
            // Emptied after every close tag, so text before one element does not become part of
            // the next name.
            _sbLinkText.Length = 0;
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        #endregion

        #region Methods (Helper)

        public static bool IsNetScapeBookmarksFile(string fileName)
        {
            // Opens the file as UTF-8 but lets a byte-order mark select another encoding. The
            // reader is disposed after the check.
            using (StreamReader textReader = new StreamReader(fileName, Encoding.UTF8, true))
            {
                return IsNetScapeBookmarksFile(textReader);
            }
        }

        public static bool IsNetScapeBookmarksFile(TextReader textReader)
        {
            // Any exception while reading is swallowed, and the method then returns false.
            try
            {

                // Only the first line is read, so the marker must appear there. The reader is left
                // one line further on.
                string sReadLine = textReader.ReadLine();
                return sReadLine != null && sReadLine.IndexOf("NETSCAPE-Bookmark-file", System.StringComparison.OrdinalIgnoreCase) != -1;
            }
            catch
            {
            }

            return false;
        }

        private bool FilterURL(string strURL)
        {
            if (string.IsNullOrEmpty(strURL)) return false;
            if (!URLHelper.IsValidURL(strURL)) return false;
            if (_funcFilter == null) return true;

            return _funcFilter(strURL);
        }

        private string CloseBuffer()
        {
            // Returns an empty string, not null, when nothing was buffered.
            if (_sbLinkText.Length == 0) return string.Empty;

            string strLinkText = _sbLinkText.ToString();
            _sbLinkText.Length = 0;
            return _textDecoder.Decode(strLinkText);
        }

        #endregion
    }
}
