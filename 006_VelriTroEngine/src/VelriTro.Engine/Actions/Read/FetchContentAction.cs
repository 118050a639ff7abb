/*
 * Builds one HTML document from the stored readable content of several links, in the order their
 * IDs were requested. Execute opens link storage, fetches the content records and sorts them by
 * each ID's position in the request list. It then streams the records through one parser, page
 * processor and structure writer into a string buffer. For each record a themed title block is
 * written first. It is followed by the record's own HTML snippet, or by a short italic notice when
 * the record has no content.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Processor;
using WelmeLio.Core.WPFGUI.Visuals.HTMLStyle;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Read
{
    /// <summary>
    /// Input for FetchContentAction. PageIDs sets both which records are read and the order they
    /// appear in the output. StyleColors supplies the theme for the title and notice blocks.
    /// </summary>
    internal class FetchContentParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public IList<LinkURL> PageIDs { get; set; }
        public HTMLStyleColors StyleColors { get; set; }
    }

    public class FetchContentResult
    {
        public string ContentDocument { get; set; }
    }

    internal class FetchContentAction : IAsynAction<FetchContentParams, FetchContentResult>
    {
        public void Initialise(Monitor<FetchContentParams, FetchContentResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link Content: <%Status%>");
        }

        public void Execute(Monitor<FetchContentParams, FetchContentResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // The index records each requested ID's position in PageIDs. The comparer built
                // from it below sorts the fetched records back into that order, whatever order
                // storage returns them in.
                var orderIndex = new ItemOrderIndex<ILinkIDEquate>(monitor.Parameter.PageIDs);
                var listContent = new List<LinkContent>(linkerStorage.LinkListContentStorage.FetchItems(monitor.Parameter.PageIDs));
                listContent.Sort(new ItemOrderIndexComparer<ILinkIDEquate>(orderIndex));

                var strBuilder = new StringBuilder();
                using (var docWriter = new StringWriter(strBuilder))
                {
                    var htmlParser = new HTMLParser();
                    var htmlStyle = new ThemedStyle(monitor.Parameter.StyleColors);
                    var htmlPage = new PageDisplayProcessor(false, new HTMLCompiler(docWriter));
                    var htmlWriter = new HTMLStructure(htmlPage, () => htmlStyle.GetBasicStyle());
                    // OnBegin and OnEnd wrap all the records, so the output is a single document
                    // rather than one per record. OnEnd must come after the last record.
                    htmlWriter.OnBegin(htmlParser);
                    foreach (var content in listContent)
                    {
                        // This is set before each record's title and snippet, so the page
                        // processor works with this record's online URL, not the previous one's,
                        // while its markup passes through.
                        htmlPage.BaseAddress = content.OnlineURL;
                        _AddTitleBlock(htmlWriter, htmlParser, htmlStyle, content.Name);

                        if (content.HasContent())
                        {
                            htmlParser.ProcessSnippet(content.ContentHTML, htmlWriter);
                        }
                        else
                        {
                            _AddMessage(htmlWriter, htmlParser, htmlStyle, "No readable content detected");
                        }
                    }
                    htmlWriter.OnEnd(htmlParser);
                }
                monitor.Result = new FetchContentResult() { ContentDocument = strBuilder.ToString() };
            }
        }

        public void Abandon()
        {

        }

        /// <summary>
        /// Writes a bordered, themed block with the title as a paragraph. It sends open, text and
        /// close events straight to the processor, in the same form the parser uses for real
        /// markup. Tags close in reverse order of opening, paragraph first and then div, to keep
        /// the nesting valid. Names in braces in the style strings are left for the theme's
        /// ProcessBlock.
        /// </summary>
        private void _AddTitleBlock(IHTMLProcessor htmlProcessor, IHTMLParser htmlParser, ThemedStyle themedStyle, string strTitle)
        {
            var segBlockDiv1 = new HTMLElementOpen(WelmeLio.Core.WEB.Markup.HTML.Constant.TagID.div);
            segBlockDiv1.ParsedParameters.SetValue("style", themedStyle.ProcessBlock("border: 1px solid {BlockBorder}; background: {BlockBack}; margin-bottom: 4px; padding: 4px;"));
            htmlProcessor.OnOpenTag(htmlParser, segBlockDiv1, false);

            var segBlockP1 = new HTMLElementOpen(WelmeLio.Core.WEB.Markup.HTML.Constant.TagID.p);
            segBlockP1.ParsedParameters.SetValue("style", themedStyle.ProcessBlock("color: {BlockFore}; margin: 0;"));
            htmlProcessor.OnOpenTag(htmlParser, segBlockP1, false);

            var segTitleValue = new HTMLElementText(strTitle);
            htmlProcessor.OnTextBlock(htmlParser, segTitleValue);

            htmlProcessor.OnCloseTag(htmlParser, segBlockP1.CreateClose());
            htmlProcessor.OnCloseTag(htmlParser, segBlockDiv1.CreateClose());
        }

        /// <summary>
        /// Uses the same event sequence as _AddTitleBlock, but with no border and with the text
        /// inside an italic element. It is used for records that have no content.
        /// </summary>
        private void _AddMessage(IHTMLProcessor htmlProcessor, IHTMLParser htmlParser, ThemedStyle themedStyle, string strTitle)
        {
            var segBlockDiv1 = new HTMLElementOpen(WelmeLio.Core.WEB.Markup.HTML.Constant.TagID.div);
            segBlockDiv1.ParsedParameters.SetValue("style", themedStyle.ProcessBlock("background: {BlockBack}; margin-bottom: 4px; padding: 4px;"));
            htmlProcessor.OnOpenTag(htmlParser, segBlockDiv1, false);

            var segBlockI1 = new HTMLElementOpen(WelmeLio.Core.WEB.Markup.HTML.Constant.TagID.i);
            segBlockI1.ParsedParameters.SetValue("style", themedStyle.ProcessBlock("font-style: italic;"));
            htmlProcessor.OnOpenTag(htmlParser, segBlockI1, false);

            var segTitleValue = new HTMLElementText(strTitle);
            htmlProcessor.OnTextBlock(htmlParser, segTitleValue);

            htmlProcessor.OnCloseTag(htmlParser, segBlockI1.CreateClose());
            htmlProcessor.OnCloseTag(htmlParser, segBlockDiv1.CreateClose());
        }
    }
}
