/*
 * Holds the inputs and the result of one folder-selection dialog: the document to browse, two
 * flags fixed at construction, and the selected folder, which the dialog's view model writes back
 * when the user saves.
 */
using VelriTro.Engine.Document;

namespace VelriTro.WPFGUI.WindowView.FolderSelect.Params
{
    public class FolderSelectParams
    {
        readonly VelriTroDocument _linkerDocument;

        readonly bool _bAllowHome;
        readonly bool _bAllowNew;
        /// <summary>
        /// Starts empty and stays so unless the dialog completes with Save.
        /// </summary>
        string _strFolderSelected = string.Empty;

        public FolderSelectParams(VelriTroDocument linkerDocument, bool bAllowNew, bool bAllowHome)
        {
            _linkerDocument = linkerDocument;
            _bAllowNew = bAllowNew;
            _bAllowHome = bAllowHome;
        }

        public VelriTroDocument Document
        {
            get { return _linkerDocument; }
        }

        public bool AllowNew
        {
            get { return _bAllowNew; }
        }

        public bool AllowHome
        {
            get { return _bAllowHome; }
        }

        public string FolderSelected
        {
            get { return _strFolderSelected; }
            set
            {
                _strFolderSelected = value;
            }
        }



    }
}
