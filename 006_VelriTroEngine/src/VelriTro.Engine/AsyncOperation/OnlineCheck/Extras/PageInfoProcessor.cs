/*
 * Receives the HTML parser's callbacks for one page and writes what it learns into the shared
 * PageInfo. OnBegin must run first, because it creates the title buffer and icon list that the tag
 * and text handlers use. OnOpenTag flags head and body, routes meta and link tags to ProcessMeta
 * and ProcessLink, and clears the buffer when a title opens. OnTextBlock collects title text and
 * OnCloseTag stores it. OnEnd picks the page icon and drops the working state, after which
 * ResultPageHTML reads the results from PageInfo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using WelmeLio.Core.Text.Cleaner;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Common.ImageIcons;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using VelriTro.Engine.AsyncOperation.GUIOperation;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class PageInfoProcessor : IHTMLProcessor 
    {
        private readonly PageInfo _pageInfo;
        /// <summary>
        /// Accumulates title text between the title's open and close tags; it is null outside the
        /// span from OnBegin to OnEnd.
        /// </summary>
        private StringBuilder _sbBuffer;
        /// <summary>
        /// Icon candidates from link tags, ranked in OnEnd; it is created in OnBegin, so
        /// ProcessLink relies on OnBegin having run.
        /// </summary>
        private List<ImageIcon> _listIcons;

        /// <summary>
        /// The space cleaner is applied to the title and to single-valued meta content, and the
        /// word cleaner to multi-valued tag lists; each is constructed with a single space
        /// argument.
        /// </summary>
        private readonly TextCleanerSpace _cleanerSpace = new TextCleanerSpace(" ");
        private readonly TextCleanerWord _cleanerWord = new TextCleanerWord(" ");
        private readonly HTMLTextDecoder _htmlDecoder = new HTMLTextDecoder();
        /// <summary>
        /// Passed to every MakeFullResourceURL call in this class; it starts true and nothing here
        /// changes it.
        /// </summary>
        private Boolean _useHostSchemaIfOpen = true;

        internal PageInfoProcessor(PageInfo pageInfo)
        {
            _pageInfo = pageInfo;
        }

        public PageInfo PageInfo => _pageInfo;

        public void OnBegin(IHTMLParser htmlParser)
        {
            _sbBuffer = new StringBuilder();
            _listIcons = new List<ImageIcon>();
        }

        /// <summary>
        /// Returns quietly when no PageInfo was supplied; otherwise it dispatches on the tag ID and
        /// ignores any tag not listed.
        /// </summary>
        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (_pageInfo == null)
                return;

            switch(elementOpen.NameID)
            {
                // Flag detection tags...
                case TagID.Head :
                    _pageInfo.HeadDetected = true;
                    break;
                case TagID.Body:
                    _pageInfo.BodyDetected = true;
                    break;

                // Meta Data handling...
                case TagID.Meta :
                    ProcessMeta(elementOpen.ParsedParameters);
                    break;

                // Parse links
                case TagID.Link:
                    ProcessLink( elementOpen.ParsedParameters );
                    break;

                // Title Handling
                case TagID.Title:
                    // Clearing here discards any text buffered before this title, so only the
                    // title's own text is kept; a second title starts the buffer again.
                    _sbBuffer.Length = 0;
                    break;
            }
        }

        /// <summary>
        /// Text counts as title text whenever a Title appears anywhere on the parser's tag stack,
        /// which includes text inside tags nested within the title.
        /// </summary>
        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_pageInfo == null)
                return;

            // If we are in title probe, append the text.
            if (htmlParser.TagStack.Contains(TagID.Title))
                _sbBuffer.Append( elementText.Content );

        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_pageInfo == null)
                return;

            switch (elementClose.NameID)
            {
                // Ignore final page title tag and buffer rest.
                case TagID.Title :
                    // The title is stored only when Head is second from the top of the tag stack.
                    // For the stack html, head, title, Head's index 1 equals 3 - 2, so the title
                    // is kept; a title inside body fails the test and is discarded.
                    int ownerTagIndex = htmlParser.TagStack.IndexOf(TagID.Head);

                    if (ownerTagIndex == htmlParser.TagStack.Count - 2)
                    {
                        // Decodes entities with an iteration limit of 5 and then runs the space
                        // cleaner, before the result overwrites any earlier PageName.
                        string pageTitle = _cleanerSpace.CleanText(_htmlDecoder.DecodeIterate(_sbBuffer.ToString(), 5));

                        _pageInfo.PageName = (pageTitle);
                    }
                    break;
            }
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Element ignored.
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Element ignored.
        }

        /// <summary>
        /// Runs once parsing ends; when no icons were collected, the LinkData Icon entry is left as
        /// it was.
        /// </summary>
        public void OnEnd(IHTMLParser htmlParser)
        {
            // Sort out our icon list...
            if (_listIcons != null && _listIcons.Count > 0)
            {
                // Sort based on size.
                _listIcons.Sort(new ImageIconComparer(new Size(32,32)));

                // The comparer is built around a 32 by 32 target and whichever icon sorts first is
                // kept. Embedded image data is stored as it is; any other location is made
                // absolute against the response URL.
                ImageIcon iconBest = _listIcons[0];

                // Pick the first as preferred icon.
                if (AsyncExchangeRead.IsEmbeddedImage(iconBest.Location))
                    _pageInfo.LinkData["Icon"] = iconBest.Location;
                else
                    _pageInfo.LinkData["Icon"] = URLHelper.MakeFullResourceURL(_pageInfo.ResponseUrl, iconBest.Location, _useHostSchemaIfOpen);
            }

            // Because the buffers are released here, OnBegin must run again before this processor
            // handles another parse.
            _sbBuffer = null;
            _listIcons = null;
        }

        /// <summary>Processes a meta tag building up a dictionary of items for further processing.</summary>
        /// <param name="parsedParameters">Name value pairs to process.</param>
        private void ProcessMeta(ParameterBag parsedParameters)
        {
            // The key comes from the name attribute, falling back to property, and is lowercased,
            // so NAME="Keywords" and property="og:title" both match. Unknown names leave strOutKey
            // empty, and the tag is ignored.
            string strName;
            string strOutKey = string.Empty;
            // bMultiple makes repeated tags append instead of keeping the first value; bLink turns
            // the content into an absolute URL instead of decoded text.
            bool bMultiple = false;
            bool bLink = false;
            // Stays 0 for names missing from the first switch, so article:tag and og:site_name,
            // for example, go through DecodeIterate with a limit of 0.
            int maxDecodeCount = 0;

            strName = parsedParameters["name"];
            if (string.IsNullOrEmpty(strName))
                strName = parsedParameters["property"];

            strName = (strName ?? string.Empty).ToLower();
            // Lists the names whose content gets an entity decode limit of 5.
            switch (strName)
            {
                case "keywords" :
                case "language" :
                case "abstract" :
                case "designer" :
                case "description" :
                case "subject" :
                case "revised" :
                case "summary" :
                case "copyright" :
                case "topic" :
                case "classification" :
                case "author" :
                case "og:title" :
                case "og:description":
                    maxDecodeCount = 5;
                    break;
            }

            // Maps each recognised name to its MetaData key. Several names share a key: author and
            // article:author both go to Author, and url and og:url both go to Url.
            switch (strName)
            {
                case "keywords":
                    strOutKey = "Keywords";
                    break;
                case "description":
                    strOutKey = "Description";
                    break;
                case "subject":
                    strOutKey = "Subject";
                    break;
                case "copyright":
                    strOutKey = "Copyright";
                    break;
                case "language":
                    strOutKey = "Language";
                    break;
                case "revised":
                    strOutKey = "Revised";
                    break;
                case "abstract":
                    strOutKey = "Abstract";
                    break;
                case "topic":
                    strOutKey = "Topic";
                    break;
                case "summary":
                    strOutKey = "Summary";
                    break;
                case "classification":
                    strOutKey = "Classification";
                    break;
                case "author" :
                    strOutKey = "Author";
                    break;
                case "designer":
                    strOutKey = "Designer";
                    break;
                case "reply-to":
                    strOutKey = "Email";
                    break;
                case "owner":
                    strOutKey = "Owner";
                    break;
                case "directory":
                    strOutKey = "Directory";
                    break;
                case "category":
                    strOutKey = "Category";
                    break;
                case "coverage":
                    strOutKey = "Coverage";
                    break;
                case "distribution":
                    strOutKey = "Distribution";
                    break;
                case "rating":
                    strOutKey = "Rating";
                    break;
                case "revisit-after":
                    strOutKey = "Revisit-After";
                    break;
                case "url":
                    strOutKey = "Url";
                    bLink = true;
                    break;
                case "identifier-url":
                    strOutKey = "Identifier-Url";
                    bLink = true;
                    break;

                // Open Graph.
                case "article:published_time":
                    strOutKey = "Published-Time";
                    break;
                case "article:modified_time":
                    strOutKey = "Modified-Time";
                    break;
                case "article:expiration_time":
                    strOutKey = "Expiration-Time";
                    break;
                case "article:author":
                    strOutKey = "Author";
                    break;
                case "article:section":
                    strOutKey = "Section";
                    break;
                case "article:tag":
                    strOutKey = "Tags";
                    bMultiple = true;
                    break;
                case "og:title":
                    strOutKey = "Title";
                    break;
                case "og:type":
                    strOutKey = "Type";
                    break;
                case "og:site_name":
                    strOutKey = "Site-Name";
                    break;
                case "og:description":
                    strOutKey = "Distribution";
                    break;
                case "og:email":
                    strOutKey = "Email";
                    break;
                case "og:phone_number":
                    strOutKey = "Phone-Number";
                    break;
                case "og:fax_number":
                    strOutKey = "Fax-Number";
                    break;
                case "og:latitude":
                    strOutKey = "Latitude";
                    break;
                case "og:longitude":
                    strOutKey = "Longitude";
                    break;
                case "og:street-address":
                    strOutKey = "Street-Address";
                    break;
                case "og:locality":
                    strOutKey = "Locality";
                    break;
                case "og:region":
                    strOutKey = "Region";
                    break;
                case "og:postal-code":
                    strOutKey = "Postal-Code";
                    break;
                case "og:country-name":
                    strOutKey = "Country-Name";
                    break;
                case "og:url":
                    strOutKey = "Url";
                    bLink = true;
                    break;
                case "og:image":
                    strOutKey = "Image";
                    bLink = true;
                    break;
            }

            if (!string.IsNullOrEmpty(strOutKey))
            {
                // Missing or empty content is skipped, so such a tag never creates or blocks a
                // key.
                string strContent = parsedParameters["content"];

                if ( !string.IsNullOrEmpty(strContent) )
                {
                    if (bMultiple)
                    {
                        // Multi-valued keys are joined with a comma and a space, so tags news then
                        // sport give "news, sport"; each value is word-cleaned after decoding.
                        string strCurContent = _pageInfo.MetaData[strOutKey];
                        strContent = _cleanerWord.CleanText(_htmlDecoder.DecodeIterate(strContent, maxDecodeCount));

                        if (string.IsNullOrEmpty(strCurContent))
                            _pageInfo.MetaData[strOutKey] = strContent;
                        else
                            _pageInfo.MetaData[strOutKey] = strCurContent + ", " + strContent;
                    }
                    else 
                    {
                        // Single-valued keys keep the first value seen: if meta author is A and a
                        // later article:author is B, Author stays A.
                        if (!_pageInfo.MetaData.Contains(strOutKey))
                        {
                            // Link values are made absolute against the response URL without
                            // entity decoding; other values are decoded and space-cleaned.
                            if (bLink)
                                strContent = URLHelper.MakeFullResourceURL(_pageInfo.ResponseUrl, strContent, _useHostSchemaIfOpen);
                            else
                                strContent = _cleanerSpace.CleanText(_htmlDecoder.DecodeIterate(strContent, maxDecodeCount));

                            _pageInfo.MetaData[strOutKey] = strContent;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a link tag by its rel value, lowercased and matched whole, so
        /// rel="apple-touch-icon" or any multi-word rel other than "shortcut icon" matches no case.
        /// </summary>
        private void ProcessLink(ParameterBag parsedParameters)
        {
            string strExtract = String.Empty;
            // Never set to true in this method, so each LinkData key below keeps only the first
            // href found.
            bool bOverRide = false;
            MIMEType mimeType;

            string strRel = ((parsedParameters["rel"] ?? string.Empty).ToLower());

            switch (strRel)
            {
                case "alternate":
                        // MIMEType.Parse reads the type attribute; an alternate link becomes a
                        // feed entry only when IsFeed accepts that type.
                        mimeType = MIMEType.Parse(parsedParameters["type"]);

                        // Check for feed availability...
                        if (mimeType.IsFeed())
                        {
                            String strHREF = (parsedParameters["href"]);

                            if (!String.IsNullOrEmpty(strHREF))
                            {
                                strHREF = _htmlDecoder.Decode(strHREF);
                                // The feed entry keeps the decoded href as written plus an
                                // absolute form resolved against the response URL, and the decoded
                                // title attribute is added as its name.
                                String strPathAdapted = URLHelper.MakeFullResourceURL(_pageInfo.ResponseUrl, _htmlDecoder.Decode(strHREF), _useHostSchemaIfOpen);

                                _pageInfo.FeedLinks.Add(strHREF, strPathAdapted, mimeType).AddName(_htmlDecoder.Decode(parsedParameters["title"]));
                            }
                        }
                    break;
                case "icon" :
                case "fluid-icon" :
                case "shortcut icon" :
                    // Each icon-type link may yield several ImageIcon entries; OnEnd ranks all of
                    // them together.
                    _listIcons.AddRange( ImageIconParser.ParseElement(parsedParameters, _htmlDecoder) );
                    break;
                // index, canonical and pingback store their href in LinkData under Index, Original
                // and Pingback; archives, previous, me and search are matched but store nothing.
                case "index":
                    strExtract = "Index";
                    break;
                case "canonical":
                    strExtract = "Original";
                    break;
                case "pingback":
                    strExtract = "Pingback";
                    break;
                case "archives":
                    break;
                case "previous":
                    break;
                case "me":
                    break;
                case "search":
                    break;
            }

            if (!string.IsNullOrEmpty(strExtract))
            {
                String strExtractPath = (parsedParameters["href"]);

                if (!String.IsNullOrEmpty(strExtractPath))
                {
                    // If we don't have a data for this extract record, or we have a recorded
                    // but are told to overwrite then do so here.
                    if (!_pageInfo.LinkData.Contains(strExtract) || bOverRide)
                    {
                        // The href is entity-decoded and made absolute only when it will actually
                        // be stored.
                        strExtractPath = _htmlDecoder.Decode(strExtractPath);
                        strExtractPath = URLHelper.MakeFullResourceURL((_pageInfo.ResponseUrl),
                            strExtractPath, _useHostSchemaIfOpen);
                        _pageInfo.LinkData[strExtract] = strExtractPath;
                    }
                }
            }
        }
    }
}
