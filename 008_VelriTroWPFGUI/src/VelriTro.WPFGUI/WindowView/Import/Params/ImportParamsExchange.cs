/*
 * Holds the choices from the exchange import dialog. The exchange file list and the candidate
 * documents are fixed when the object is constructed. The target document, checked links, target
 * folder and tags are assigned later through properties. StartImportUpdate passes the last three
 * to the target document's AsyncUpdate.StartImportUpdate and returns the tracker it gives back.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using System.Collections.Generic;
using VelriTro.Engine.Actions.Exchange.Import.General;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.WPFGUI.WindowView.Import.Params
{
    public class ImportParamsExchange
    {
        private readonly List<string> _exchangeFiles;
        private readonly List<VelriTroDocument> _linkerDocuments;
        private VelriTroDocument _linkerDocument;
        /// <summary>
        /// Folder and tags start as empty strings, so StartImportUpdate gets null for them only if
        /// a caller assigns null.
        /// </summary>
        private string _strTargetFolder = string.Empty;
        private string _strTargetTags = string.Empty;
        private ReadOnlySet<LinkEx> _linksChecked;

        public ImportParamsExchange ( List<string> exchangeFiles , List<VelriTroDocument> linkerDocuments )
        {
            // Keeps the caller's list objects themselves, so later changes the caller makes to
            // them show through ExchangeFiles and Documents.
            _exchangeFiles = exchangeFiles;
            _linkerDocuments = linkerDocuments;
        }

        public List<string> ExchangeFiles => _exchangeFiles;

        public List<VelriTroDocument> Documents => _linkerDocuments;

        public VelriTroDocument TargetDocument
        {
            get { return _linkerDocument; }
            set { _linkerDocument = value; }
        }

        public ReadOnlySet<LinkEx> LinksChecked
        {
            get { return _linksChecked; }
            set
            {
                _linksChecked = value;
            }
        }

        public string FolderSelected
        {
            get
            {
                return _strTargetFolder;
            }

            set
            {
                _strTargetFolder = value;
            }
        }

        public string TagsSelected
        {
            get
            {
                return _strTargetTags;
            }

            set
            {
                _strTargetTags = value;
            }
        }

        /// <summary>
        /// TargetDocument must be assigned first, because it is dereferenced here. The checked
        /// links, folder and tags are passed through exactly as they were last set.
        /// </summary>
        public ITracker StartImportUpdate ( System.Action<ITracker<ImportUpdateResult>> actComplete )
        {
            return _linkerDocument.AsyncUpdate.StartImportUpdate ( _linksChecked , _strTargetFolder , _strTargetTags , actComplete );
        }
    }
}
