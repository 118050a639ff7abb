/*
 * Export targets that write one text or HTML output per export into a LinkStorageText. Each takes
 * a link's note or page content from its metadata, with the value from IExtractSource as the
 * default, and the folder hooks do nothing. ExternalTargetNotesText writes each link's name
 * followed by its note reflowed into paragraphs. ExternalTargetNotesHTML and ExternalTargetContent
 * build an HTML formatter over the storage writer in OnStartExport, add a title block per link and
 * render the note text or stored HTML, then end the document and close the storage in
 * OnFinishedExport. For the HTML targets OnStartExport must run before any link, since their
 * formatter fields are created there.
 */
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Splitter.Parsed;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Helper;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Processor;
using System.Text;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Export.TargetEx;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Exchange.Export.TargetSpecific
{
    public class ExternalTargetNotesText : ExternalTarget
    {
        private readonly TextSplitterWord _textParser = new TextSplitterWord();
        /// <summary>
        /// Reused paragraph buffer; it is emptied after each write, so nothing carries over between
        /// paragraphs or links.
        /// </summary>
        private readonly StringBuilder _sbPara = new StringBuilder();

        public ExternalTargetNotesText(LinkStorageText storageText, IExtractSource extraSource, ExportOptions exportOptions) :
            base(storageText, extraSource, exportOptions)
        { }

        protected internal override void OnStartExport()
        {
        }

        protected internal override void OnEnterFolder(string catExport)
        {
        }

        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            // The default note is fetched from storage as an argument, so that call happens even
            // when the metadata already holds a note.
            string strText = lnkExport.MetaData.GetValue(MetaID.PageNote, this.ExtraSource.GetNote(lnkExport.LinkUrl));
            // Words in the current paragraph, so no space goes before its first word.
            int iWordPara = 0;

            this.Storage.Output.WriteLine(lnkExport.Name);

            if (!string.IsNullOrEmpty(strText))
            {
                foreach (string strWord in _textParser.Split(strText))
                {
                    // The loop treats a null item from the splitter as a paragraph break.
                    if (strWord == null)
                    {
                        // Only non-empty paragraphs are written, so consecutive breaks produce no
                        // blank lines.
                        if (_sbPara.Length > 0)
                        {
                            this.Storage.Output.WriteLine(_sbPara);
                            _sbPara.Length = 0;
                            iWordPara = 0;
                        }
                    }
                    else
                    {
                        // No space is put before punctuation, so the words "Hello", ",", "world"
                        // become "Hello, world".
                        if ((iWordPara > 0) && !strWord.IsPunctuation())
                        {
                            _sbPara.Append(" ");
                        }

                        _sbPara.Append(strWord);
                        iWordPara++;
                    }
                }

                // Process remains
                if (_sbPara.Length > 0)
                {
                    this.Storage.Output.WriteLine(_sbPara);
                    _sbPara.Length = 0;
                }
            }
        }

        protected internal override void OnExitFolder()
        {
        }

        protected internal override void OnFinishedExport()
        {
            // Closing the storage finishes the file or fills the string result; nothing should be
            // written after this.
            this.Storage.Close();
        }
    }

    public class ExternalTargetNotesHTML : ExternalTarget
    {
        private readonly TextToHTMLSource _htmlWriter;
        private PageDisplayProcessor _displayProcessor;
        private HTMLFormatter _formatterFormatted;
        private HTMLStructure _structureContent;

        public ExternalTargetNotesHTML(LinkStorageText storageText, IExtractSource extraSource, ExportOptions exportOptions) :
            base(storageText, extraSource, exportOptions)
        {
            _htmlWriter = new TextToHTMLSource();
            _htmlWriter.ProcessInline = true;
        }

        protected internal override void OnStartExport()
        {
            // The formatter writes into the storage writer, which for a file sink opens the file
            // at this point.
            _formatterFormatted = new HTMLFormatter(this.Storage.Output);
            _displayProcessor = new PageDisplayProcessor(true, _formatterFormatted);
            _structureContent = new HTMLStructure(_displayProcessor, HTMLStyles.GetBasicStyle);

            // The document opening is written once here; the matching OnEnd comes in
            // OnFinishedExport.
            _structureContent.OnBegin(_htmlWriter);
        }

        protected internal override void OnEnterFolder(string catExport)
        {
        }

        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            string strContent = lnkExport.MetaData.GetValue(MetaID.PageNote, this.ExtraSource.GetNote(lnkExport.LinkUrl));

            // Unlike ExternalTargetContent, the title is written even when the note is empty.
            _structureContent.AddTitleBlock(_htmlWriter, lnkExport.Name);

            if (!string.IsNullOrEmpty(strContent))
            {
                // The base address is set per link before rendering so it belongs to this link's
                // text.
                _displayProcessor.BaseAddress = lnkExport.PageURL;

                _htmlWriter.ProcessSource(strContent, _structureContent);
            }
        }

        protected internal override void OnExitFolder()
        {
        }

        protected internal override void OnFinishedExport()
        {
            // The document is ended before the storage closes so its closing markup still reaches
            // the writer.
            _structureContent.OnEnd(_htmlWriter);

            this.Storage.Close();
        }
    }

    public class ExternalTargetContent : ExternalTarget
    {
        private PageDisplayProcessor _displayProcessor;
        private HTMLFormatter _formaterFormated;
        private HTMLStructure _structureContent;
        private readonly HTMLParser _htmlReader = new HTMLParser();

        public ExternalTargetContent(LinkStorageText storageText, IExtractSource extraSource, ExportOptions exportOptions) :
            base(storageText, extraSource, exportOptions)
        {
        }

        protected internal override void OnStartExport()
        {
            _formaterFormated = new HTMLFormatter(this.Storage.Output);
            _displayProcessor = new PageDisplayProcessor(true, _formaterFormated);
            _structureContent = new HTMLStructure(_displayProcessor, HTMLStyles.GetBasicStyle);

            _structureContent.OnBegin(_htmlReader);
        }

        protected internal override void OnEnterFolder(string catExport)
        {
        }

        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            // The default content is fetched from storage as an argument, even when the metadata
            // already holds content.
            string strContent = lnkExport.MetaData.GetValue(MetaID.PageContent, this.ExtraSource.GetContent(lnkExport.LinkUrl));
            // Links without content are skipped entirely, title included.
            if (!string.IsNullOrEmpty(strContent))
            {
                _structureContent.AddTitleBlock(_htmlReader, lnkExport.Name);

                _displayProcessor.BaseAddress = lnkExport.PageURL;

                _htmlReader.ProcessSnippet(strContent, _structureContent);
            }
        }

        protected internal override void OnExitFolder()
        {
        }

        protected internal override void OnFinishedExport()
        {
            _structureContent.OnEnd(_htmlReader);

            this.Storage.Close();
        }
    }
}
