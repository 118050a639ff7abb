/*
 * Carries a single folder choice: the document, whether paths of folders that do not yet exist are
 * allowed, and the chosen path, which starts empty.
 */
using VelriTro.Engine.Document;

namespace VelriTro.WPFGUI.Model.DataBind
{
    public class FolderSelectSingleParams
    {
        private readonly VelriTroDocument _linkerDocument;
        private readonly bool _bAllowNew;
        private string _strFolderSelected = string.Empty;

        public FolderSelectSingleParams(VelriTroDocument linkerDocument, bool bAllowNew)
        {
            _linkerDocument = linkerDocument;
            _bAllowNew = bAllowNew;
        }

        public VelriTroDocument Document
        {
            get { return _linkerDocument; }
        }

        public bool AllowNew
        {
            get { return _bAllowNew; }
        }

        public string FolderSelected
        {
            get { return _strFolderSelected; }
            // The folder view model writes null here when a typed path is not allowed.
            set { _strFolderSelected = value; }
        }
    }
}
