/*
 * Carries what a multi-folder selection works on: the document, the sorted list of chosen paths
 * that the view model edits in place, and whether paths of folders that do not yet exist may be
 * added.
 */
using WelmeLio.Core.Collections;
using VelriTro.Engine.Document;

namespace VelriTro.WPFGUI.Model.DataBind
{
    public class FolderSelectMultiParams
    {
        private readonly VelriTroDocument _linkerDocument;
        private readonly SyncableSorted<string> _listFoldersSelected;
        private readonly bool _bAllowNew;

        /// <summary>
        /// Starts with a new, empty list of paths.
        /// </summary>
        public FolderSelectMultiParams(VelriTroDocument linkerDocument, bool bAllowNew)
            : this(linkerDocument, new SyncableSorted<string>(), bAllowNew)
        {
        }

        public FolderSelectMultiParams(VelriTroDocument linkerDocument, SyncableSorted<string> listFoldersSelected, bool bAllowNew)
        {
            _linkerDocument = linkerDocument;
            _listFoldersSelected = listFoldersSelected;
            _bAllowNew = bAllowNew;
        }

        public VelriTroDocument Document
        {
            get { return _linkerDocument; }
        }

        public SyncableSorted<string> FoldersSelected
        {
            get { return _listFoldersSelected; }
        }

        public bool AllowNew
        {
            get { return _bAllowNew; }
        }

        // Folder paths as a location ("path1|path2")
        public string MakeFolderPath()
        {
            // Joins the paths in list order, e.g. ["A", "B/C"] gives "A|B/C"; an empty list gives
            // "".
            return string.Join("|", _listFoldersSelected);
        }
    }
}
