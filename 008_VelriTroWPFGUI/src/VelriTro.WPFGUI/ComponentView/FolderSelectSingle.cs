/*
 * A view model for choosing one folder from the document's folder tree or typing its path. Setting
 * the parameters rebuilds the tree from the document, and choosing a tree node or editing the path
 * writes the path back into the parameters. When new folders are not allowed, a typed path that
 * names no existing folder stores null in the parameters instead of the path.
 */
using System;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModelTreeSync;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.WPFGUI.Model.Collection;
using VelriTro.WPFGUI.Model.DataBind;

namespace VelriTro.WPFGUI.ComponentView {
    public class FolderSelectSingleModel : NotificationObject {

        #region Member Variables

        private FolderSelectSingleParams _folderSelectParams = null;
        private FolderSource _folderSource = null;
        private readonly SelectFolderViewTree _folderTree = null;
        private string _strFolderPathEdit = string.Empty;

        #endregion

        #region Constructor.

        public FolderSelectSingleModel() {
            _folderTree = new SelectFolderViewTree();
            // A node chosen in the tree sets the edit text, and through FolderPathEdit the
            // selected folder in the parameters.
            _folderTree.CurrentNodeChanged += _folderTree_CurrentNodeChanged;
        }

        #endregion

        #region View Binding Properties.

        public FolderSelectSingleParams Parameters {
            get { return _folderSelectParams; }
            set {
                if (!Object.Equals(_folderSelectParams, value)) {

                    //first clean up old
                    if (_folderSource != null) {
                        // The old folder source is disposed and the tree cleared before a new
                        // source is attached to the tree and given the new document.
                        _folderSource.Dispose();
                        _folderSource = null;
                    }
                    _folderTree.Children.Clear();

                    //assign new
                    _folderSelectParams = value;

                    if (_folderSelectParams != null) {
                        _folderSource = new FolderSource(_folderTree);
                        _folderSource.VelriTroDocument = _folderSelectParams.Document;
                    }

                    // The edit text is taken as stored, without clean-up and without writing back
                    // to the parameters; the notification refreshes the view.
                    _strFolderPathEdit = _folderSelectParams?.FolderSelected ?? string.Empty;
                    RaisePropertyChanged("FolderPathEdit");
                }
            }
        }

        public SelectFolderViewTree Folders {
            get { return _folderTree; }
        }

        public string FolderPathEdit {
            get { return _strFolderPathEdit; }
            set {
                value = FolderHelper.CleanFolderPathEdit(value ?? string.Empty);
                // The write-back happens only when the text really changes and parameters are set.
                if (SetAndNotify(ref _strFolderPathEdit, value, "FolderPathEdit") && _folderSelectParams != null) {
                    string strPath = FolderHelper.CleanFolderPath(value);
                    // A folder that is not allowed is stored as null, so a caller can tell "no
                    // valid folder" apart from the empty root path.
                    _folderSelectParams.FolderSelected = IsFolderAllowed(strPath) ? strPath : null;
                }
            }
        }

        public void OpenPath(string strPath) {
            // The nearest node on the path is selected in the tree, and its node is created or
            // expanded as the true argument asks.
            _folderTree.GotoBestPath(strPath, true).IsSelected = true;
            FolderPathEdit = strPath;
        }

        public void ExpandLayers(int intLayers) {
            _folderTree.ExpandFirstLayers(intLayers);
        }

        #endregion

        #region Helper Methods.

        private void _folderTree_CurrentNodeChanged(BoundTreeRootSync<Guid, FolderView> sender, BoundTreeNodeSyncChangeEventArgs<Guid, FolderView> args) {
            if (args.Item != null)
                FolderPathEdit = args.Item.GetPath(true);
        }

        private bool IsFolderAllowed(string strPath) {
            if (_folderSelectParams.AllowNew)
                return true;
            // Without AllowNew the path is accepted only when the node that GotoBestPath reaches
            // has exactly this path, compared case-sensitively.
            return String.Equals(_folderTree.GotoBestPath(strPath, false).GetPath(true), strPath, StringComparison.Ordinal);
        }

        #endregion

    }
}
