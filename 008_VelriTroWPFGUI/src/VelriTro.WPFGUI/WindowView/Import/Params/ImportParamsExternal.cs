/*
 * Holds the choices from the external import dialog: an optional document with a Location built
 * from it, the starting mode and path, checked links, target folder and tags, and a path for a new
 * document. HaveDocument reports which constructor was used. StartImportUpdate is given the
 * document to import into as an argument, so it works whether or not one was stored.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using VelriTro.Engine.Actions.Exchange.Import.General;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Navigation;

namespace VelriTro.WPFGUI.WindowView.Import.Params
{
    public class ImportParamsExternal
    {
        private readonly VelriTroDocument _linkerDocument;
        private readonly Location _locationEdit;
        private ImportSource _importSource;
        private string _strInitialPath;
        private string _strTargetFolder = string.Empty;
        private string _strTargetTags = string.Empty;
        private ReadOnlySet<LinkEx> _linksChecked;
        private string _strNewDocumentPath;

        /// <summary>
        /// Leaves the document and Location null, so HaveDocument is false and Document and
        /// Location return null.
        /// </summary>
        public ImportParamsExternal ()
        {
            
        }

        public ImportParamsExternal ( VelriTroDocument linkerDocument, string strLocation )
        {
            _linkerDocument = linkerDocument;
            // linkerDocument must not be null, because its VelriTroStorage is read here to build
            // the Location for strLocation.
            _locationEdit = new Location ( _linkerDocument.VelriTroStorage , strLocation , false );
        }

        public VelriTroDocument Document => _linkerDocument;

        public Location Location => _locationEdit;

        /// <summary>
        /// InitialMode, InitialPath and NewDocumentPath only store values. Nothing in this class
        /// reads them.
        /// </summary>
        public ImportSource InitialMode
        {
            get
            {
                return _importSource;
            }
            set
            {
                _importSource = value;
            }
        }

        public string InitialPath
        {
            get
            {
                return _strInitialPath;
            }
            set
            {
                 _strInitialPath = value;
            }
        }

        public bool HaveDocument => _linkerDocument != null;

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

        public string NewDocumentPath
        {
            get { return _strNewDocumentPath; }
            set
            {
                _strNewDocumentPath = value;
            }
        }

        /// <summary>
        /// Ignores the stored document and starts the import on linkerDocument with the current
        /// checked links, folder and tags, which start as empty strings. This lets an instance
        /// built without a document still start an import.
        /// </summary>
        public ITracker StartImportUpdate ( VelriTroDocument linkerDocument , System.Action<ITracker<ImportUpdateResult>> actComplete )
        {
            return linkerDocument.AsyncUpdate.StartImportUpdate ( _linksChecked , _strTargetFolder , _strTargetTags , actComplete );
        }
    }
}
