/*
 * Renders fetched HTML into text for display. A PageDisplayProcessor writes through an
 * HTMLCompiler into a StringWriter backed by a StringBuilder, and TextBuffer exposes that builder.
 * Completion disposes the writer and drops the processor and compiler but keeps the builder, so
 * the text can still be read after the fetch.
 */
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEBEngine.Processor;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using System.IO;
using System.Text;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Extras;

namespace VelriTro.Engine.AsyncOperation.OnlineAquisition.Result
{
    /// <summary>
    /// Represents the results of a resource fetch that contain HTML.
    /// </summary>
    public class ResultDisplayPageAquired : ResultProcessHTMLList
    {
        private readonly AquisitionParams _aquisitionParams;

        /// <summary>
        /// Null until OnFetchInitialise, and the only output state kept after completion.
        /// </summary>
        private StringBuilder _sbFormatOuput;
        private StringWriter _writerFormatted;

        private PageDisplayProcessor _displayProcessor;
        private HTMLCompiler _formaterFormated;

        internal ResultDisplayPageAquired(IResourceReader resourceReader, AquisitionParams aquisitionParams) : base(resourceReader)
        {
            _aquisitionParams = aquisitionParams;
        }

        public StringBuilder TextBuffer
        {
            get { return _sbFormatOuput; }
        }

        protected override void OnFetchInitialise()
        {
            _sbFormatOuput = new StringBuilder();
            _writerFormatted = new StringWriter(_sbFormatOuput);
            _formaterFormated = new HTMLCompiler(_writerFormatted);
            _displayProcessor = new PageDisplayProcessor(false, _formaterFormated);
            // Set from ResponseURL, not from the requested URL.
            _displayProcessor.BaseAddress = ResponseURL;

            AddProcessor(_displayProcessor);

            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            // The null check means a second completion call skips the dispose.
            if (_writerFormatted != null)
            {
                _writerFormatted.Dispose();
                _writerFormatted = null;
            }

            _displayProcessor = null;
            _formaterFormated = null;

            base.OnFetchComplete();
        }
    }
}
