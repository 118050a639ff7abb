/*
 * Holds the choices from the site import dialog: the document to import into, a Location built
 * from it, the checked links, and the target folder and tags. StartImportUpdate sends the last
 * three to that document's AsyncUpdate.StartImportUpdate and returns the resulting tracker.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using VelriTro.Engine.Actions.Exchange.Import.General;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Navigation;

namespace VelriTro.WPFGUI.WindowView.Import.Params
{
    public class ImportParamsSite
    {
        private readonly VelriTroDocument _linkerDocument;
        private readonly Location _locationEdit;
        private string _strTargetFolder = string.Empty;
        private string _strTargetTags = string.Empty;
        private ReadOnlySet<LinkEx> _linksChecked;

        public ImportParamsSite ( VelriTroDocument linkerDocument , string strLocation )
        {
            _linkerDocument = linkerDocument;
            // linkerDocument must not be null, because its VelriTroStorage is read here.
            // StartImportUpdate later uses the same document.
            _locationEdit = new Location ( _linkerDocument.VelriTroStorage , strLocation , false );
        }

        public VelriTroDocument Document => _linkerDocument;

        public Location Location => _locationEdit;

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
        /// Folder and tags are empty strings unless they were set. LinksChecked is null unless it
        /// was assigned.
        /// </summary>
        public ITracker StartImportUpdate ( System.Action<ITracker<ImportUpdateResult>> actComplete )
        {
            return _linkerDocument.AsyncUpdate.StartImportUpdate ( _linksChecked , _strTargetFolder , _strTargetTags , actComplete );
        }
    }
}
