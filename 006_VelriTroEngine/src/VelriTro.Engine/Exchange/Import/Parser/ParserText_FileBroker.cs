/*
 * Chooses a parser for a source by its file extension and hands it the text. Files ending .htm or
 * .html go to the Netscape bookmark parser when their first line carries the Netscape marker, and
 * to the general HTML parser otherwise. The .lmd, .url and .lnkxch extensions each have their own
 * parser, and anything else is read as plain text. Each sub-parser is created on first use, shares
 * this broker's Target, and is reused for later sources.
 */
using VelriTro.Engine.Exchange.Import.Common;
using VelriTro.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using System.IO;

namespace VelriTro.Engine.Exchange.Import.Parser
{
    public class ParserTextFileBroker : ParserText
    {
        #region Members

        /// <summary>
        /// Sub-parsers created lazily. Each stays null until its format is first seen.
        /// </summary>
        private ParserTextFavourite _parserFavourite;
        private ParserTextHTML _parserHTML;
        private ParserTextHTMLNetScape _parserHTMLNetScape;
        private ParserTextLinkman _parserLinkman;
        private ParserTextExchange _parserExchange;
        private ParserTextString _parserText;

        #endregion

        #region Constructors

        public ParserTextFileBroker(IBufferTarget parserTarget) : base(parserTarget)
        {
        }

        #endregion

        #region Methods (ParserText)

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
        {
            // The Netscape check reads the first line: parse the whole text, not what it left.
            string text = textReader.ReadToEnd();
            ParserText parserText = GetProcessor(srcSupplier.Name, new StringReader(text));
            parserText?.ParseText(monitor, srcSupplier, new StringReader(text));
        }

        #endregion

        #region Methods (Helper)

        /// <summary>
        /// The extension is lower-cased before the comparison, so "PAGE.HTML" counts as HTML. A
        /// path with no extension falls through to plain text. Only the HTML case reads from
        /// textReader.
        /// </summary>
        public ParserText GetProcessor(string filePath, TextReader textReader)
        {
            switch (Path.GetExtension(filePath)?.ToLower())
            {
                case ".htm":
                case ".html":
                    // This check consumes the first line of textReader.
                    if (LinkExtractorNetscape.IsNetScapeBookmarksFile(textReader))
                        return ProcessHTMLNetScape;

                    return ProcessHTML;

                case ".lmd":
                    return ProcessLinkman;

                case ".url":
                    return ProcessFavourite;

                case ".lnkxch":
                    return ProcessExchange;
            }

            return ProcessText;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each getter builds its parser with this broker's Target on the first call, so all
        /// formats write into the same target.
        /// </summary>
        private ParserTextFavourite ProcessFavourite
        {
            get 
            {
                if (_parserFavourite == null)
                {
                    _parserFavourite = new ParserTextFavourite(Target);
                }

                return _parserFavourite;
            }
        }

        private ParserTextHTML ProcessHTML
        {
            get
            {
                if (_parserHTML == null)
                {
                    // The general HTML parser gets an empty anchor location.
                    _parserHTML = new ParserTextHTML(string.Empty, Target);
                }

                return _parserHTML;
            }
        }

        private ParserTextHTMLNetScape ProcessHTMLNetScape
        {
            get
            {
                if (_parserHTMLNetScape == null)
                {
                    _parserHTMLNetScape = new ParserTextHTMLNetScape(Target);
                }

                return _parserHTMLNetScape;
            }
        }

        private ParserTextLinkman ProcessLinkman
        {
            get
            {
                if (_parserLinkman == null)
                {
                    _parserLinkman = new ParserTextLinkman(Target);
                }

                return _parserLinkman;
            }
        }

        private ParserTextExchange ProcessExchange
        {
            get
            {
                if (_parserExchange == null)
                {
                    _parserExchange = new ParserTextExchange(Target);
                }

                return _parserExchange;
            }
        }

        private ParserTextString ProcessText
        {
            get
            {
                if (_parserText == null)
                {
                    _parserText = new ParserTextString(Target);
                }

                return _parserText;
            }
        }

        #endregion

    }
}
