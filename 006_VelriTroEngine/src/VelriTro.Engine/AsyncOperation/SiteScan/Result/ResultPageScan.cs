/*
 * Fetch result for a scanned page. For HTML content it registers a LinkCapture and itself as HTML
 * processors before the base fetch starts; the LinkCapture supplies the canonical URL, while this
 * class tracks anchor text. On completion an HTML page is reported to the scan result and named;
 * the manager later passes every page result to PostProcess as well.
 */
using System;
using System.Linq;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEBEngine.Versions.Encoding.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
using VelriTro.Engine.AsyncOperation.SiteScan.Interface;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Result
{
	public class ResultPageScan : ResultProcessHTMLList, ILinkSource, IResultScan, IHTMLProcessor
	{
		#region Fields

		private readonly LinkScanParams						_scanParams;

		private LinkCapture									_linkProcessor			= null;

		private string										_linkName				= string.Empty;

		/// <summary>
		/// Text seen inside an anchor since the last closing tag; cleared at every close tag.
		/// </summary>
		private string										_lastText;

		#endregion

		#region Lifecycle

		public ResultPageScan(IResourceReader resourceReader, LinkScanParams scanParams) : base(resourceReader)
		{
			_scanParams		= scanParams;
		}

		#endregion

		public string HostPage
		{
			get
			{
				return URL;
			}
		}

		public LinkScanParams Params
		{
			get
			{
				return _scanParams;
			}
		}

		#region ResultBase Overrides

		protected override void OnFetchInitialise()

		{
			if (ContentType.IsHTML())
            {
				_linkProcessor	 = new LinkCapture(Params.PageLink.PageUrl, Params.ScanResult, URLHelper.FilterSpecialLink);

				AddProcessor(_linkProcessor);
                AddProcessor(this);
            }

            base.OnFetchInitialise();
		}
		protected override void OnFetchComplete()
		{
			if (ContentType.IsHTML())
			{
				// The canonical URL must be set before InlineProcess, because ScanResult keys the
				// page by it whenever it is present.
				CanonicalURL = _linkProcessor?.CanonicalURL;

				SitePage sitePage = _scanParams.ScanResult.Report.InlineProcess(this);
				// The referring link's name fills an empty name; the last anchor text found on
				// this page then overwrites it, unless none was found, since UpdateName ignores an
				// empty _linkName.
				sitePage?.UpdateName(_scanParams.PageLink.LinkName, false);
				sitePage?.UpdateName(_linkName, true);
            }

            base.OnFetchComplete();
		}

        #endregion

        #region IHTMLProcessor Implementation

        public void OnBegin(IHTMLParser htmlParser)
        {
            
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Text anywhere inside an open anchor counts, including inside nested elements.
            if (htmlParser.TagStack.Contains(TagID.Anchor))
            {
                _lastText = elementText.Content;
            }
        }

        /// <summary>
        /// Only text directly before the anchor's close survives, because every close tag clears
        /// _lastText. Example: in &lt;a&gt;Home&lt;/a&gt; the name becomes "Home"; in
        /// &lt;a&gt;&lt;b&gt;Home&lt;/b&gt;&lt;/a&gt; the &lt;/b&gt; clears the text first, so
        /// _linkName keeps its earlier value.
        /// </summary>
        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (elementClose.NameID == TagID.Anchor)
            {
				if (!string.IsNullOrWhiteSpace(_lastText))
				{
					HTMLTextDecoder htmlTextDecoder = new HTMLTextDecoder();
					_linkName = htmlTextDecoder.Decode(_lastText);
				}
            }

            _lastText = null;
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            
        }

        #endregion
    }
}
