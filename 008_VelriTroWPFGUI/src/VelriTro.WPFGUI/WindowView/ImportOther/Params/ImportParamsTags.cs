/*
 * Holds the tag set chosen for import and hands it, with a completion callback, to the document's
 * asynchronous update, which starts the import and returns its tracker.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using VelriTro.Engine.Actions.Exchange.Import.General;
using VelriTro.Engine.Document;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.WPFGUI.WindowView.ImportOther.Params
{
    public class ImportParamsTags
    {
        private readonly VelriTroDocument _linkerDocument;
        /// <summary>
        /// Null until TagsImport is set; StartImportUpdate passes whatever is held.
        /// </summary>
        private ReadOnlySet<Tag> _tagsImport;

        public ImportParamsTags ( VelriTroDocument linkerDocument )
        {
            _linkerDocument = linkerDocument;
        }

        public ReadOnlySet<Tag> TagsImport
        {
            get { return _tagsImport; }
            set
            {
                _tagsImport = value;
            }
        }

        public ITracker StartImportUpdate ( System.Action<ITracker<ImportTagsResult>> actComplete )
        {
            // The callback receives the tracker carrying the import's result.
            return _linkerDocument.AsyncUpdate.StartImportTags ( _tagsImport , actComplete );
        }
    }
}
