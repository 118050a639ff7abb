/*
 * A view model for editing a list of folder paths. The parameters supply a sorted list of paths
 * that acts as the model, and an adaptor mirrors that list into a bound, sorted collection of
 * FolderPathItem entries for the view. Both adding a path from the edit box and removing one
 * through an item or the active selection change only the sorted list, which the adaptor carries
 * into the view. When new folders are not allowed, a path is added only if the document already
 * has that folder.
 */
using System;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Common;
using VelriTro.WPFGUI.Model.DataBind;

namespace VelriTro.WPFGUI.ComponentView {
    public class FolderSelectMultiModel : NotificationObject {

        #region Member Variables

        /// <summary>
        /// Null until Parameters is set; the add and remove actions work only while a sorted list
        /// from these parameters is attached.
        /// </summary>
        private FolderSelectMultiParams _folderSelectParams = null;
        private SyncableSorted<string> _sortedFoldersSelected = null;
        /// <summary>
        /// Connects _sortedFoldersSelected to _viewFoldersSelected; it is replaced each time
        /// Parameters changes.
        /// </summary>
        private ObservableToBoundAdaptor<string, FolderPathItem> _viewSortedFoldersAdaptor = null;

        private readonly BoundItemCollectionSelect<string, FolderPathItem> _viewFoldersSelected = null;
        private string _strFolderPathEdit = string.Empty;
        private int _intFolderActiveSelected = -1;

        private RelayCommand _relayCmdFolderActiveAdd = null;
        private RelayCommand _relayCmdFolderActiveRemove = null;

        #endregion

        #region Constructor.

        public FolderSelectMultiModel() {
            // Each path gets an item carrying RemoveFolder, so the remove button on an item
            // deletes that path from the sorted model list and not only from the view.
            _viewFoldersSelected = new BoundItemCollectionSelect<string, FolderPathItem>(
                (path) => { return new FolderPathItem(path, RemoveFolder); },
                StringComparer.Ordinal
            );

            // The view is sorted by path ignoring case, while the collection itself is given an
            // ordinal comparer.
            _viewFoldersSelected.SortComparer = StringComparer.OrdinalIgnoreCase;
        }

        #endregion

        #region View Binding Properties.

        public FolderSelectMultiParams Parameters {
            get { return _folderSelectParams; }
            set {
                if (!Object.Equals(_folderSelectParams, value)) {

                    //first clean up old
                    if (_viewSortedFoldersAdaptor != null) {
                        // The old adaptor is disposed and the view is emptied before the new list
                        // is attached, so no item from the previous parameters stays visible.
                        _viewSortedFoldersAdaptor.Dispose();
                        _viewSortedFoldersAdaptor = null;
                    }
                    _viewFoldersSelected.Clear();

                    //assign new
                    _folderSelectParams = value;
                    // With null parameters, or parameters without a list, no adaptor is created,
                    // and the add command stays disabled because its check needs this list.
                    _sortedFoldersSelected = _folderSelectParams?.FoldersSelected;

                    if (_sortedFoldersSelected != null)
                        _viewSortedFoldersAdaptor = new ObservableToBoundAdaptor<string, FolderPathItem>(
                            _sortedFoldersSelected,
                            _viewFoldersSelected,
                            true
                        );
                }
            }
        }

        public BoundItemCollectionSelect<string, FolderPathItem> FoldersSelected {
            get { return _viewFoldersSelected; }
        }

        /// <summary>
        /// Returns the same collection as FoldersSelected, so the view can bind under either name.
        /// </summary>
        public BoundItemCollectionSelect<string, FolderPathItem> FolderPathsCurrent {
            get { return _viewFoldersSelected; }
        }

        public string FolderPathEdit {
            get { return _strFolderPathEdit; }
            set {
                // The edit text is cleaned as it is typed; null becomes empty first, and a
                // stricter clean-up happens only when the path is added.
                value = FolderHelper.CleanFolderPathEdit(value ?? string.Empty);
                SetAndNotify(ref _strFolderPathEdit, value, "FolderPathEdit");
            }
        }

        public int FolderActiveSelected {
            get { return _intFolderActiveSelected; }
            set { SetAndNotify(ref _intFolderActiveSelected, value, "FolderActiveSelected"); }
        }

        /// <summary>
        /// Rebuilds the view from the sorted list, leaving it empty when no list is attached.
        /// </summary>
        public void RefreshSelected() {
            _viewFoldersSelected.Clear();
            if (_sortedFoldersSelected != null)
                _viewFoldersSelected.Load(_sortedFoldersSelected);
        }

        #endregion

        #region Commands.

        public RelayCommand CommandFolderActiveAdd {
            get {
                if (_relayCmdFolderActiveAdd == null)
                    _relayCmdFolderActiveAdd = new RelayCommand(ActionFolderActiveAdd, ActionCanFolderActiveAdd);

                return _relayCmdFolderActiveAdd;
            }
        }

        public RelayCommand CommandFolderActiveRemove {
            get {
                if (_relayCmdFolderActiveRemove == null)
                    _relayCmdFolderActiveRemove = new RelayCommand(ActionFolderActiveRemove, ActionCanFolderActiveRemove);

                return _relayCmdFolderActiveRemove;
            }
        }

        #endregion

        #region Action Methods.

        private void ActionFolderActiveAdd(Object objParams) {
            // The path is cleaned in full here, so a path ending in a separator, for example, is
            // stored in its cleaned form.
            String strAdd = FolderHelper.CleanFolderPath(_strFolderPathEdit);

            // When AllowNew is off, a path naming a folder the document does not have is ignored
            // without any message.
            if (!_folderSelectParams.AllowNew &&
                new ContextLocation(_folderSelectParams.Document.VelriTroStorage).GetFolder(strAdd, false) == null)
                return;

            // AddReplace on the sorted list keeps it free of duplicates, and the adaptor shows the
            // change in the view.
            _sortedFoldersSelected.AddReplace(strAdd);
        }

        private bool ActionCanFolderActiveAdd(Object objParams) {
            // The command is also disabled while the edit box holds only blanks.
            return (_sortedFoldersSelected != null && !String.IsNullOrWhiteSpace(_strFolderPathEdit));
        }

        private void ActionFolderActiveRemove(Object objParams) {
            // The selected index points into the view collection; the can-execute check below
            // keeps it in range.
            RemoveFolder(_viewFoldersSelected[_intFolderActiveSelected].Model);
        }

        private bool ActionCanFolderActiveRemove(Object objParams) {
            return (_intFolderActiveSelected >= 0 && _intFolderActiveSelected < _viewFoldersSelected.Count);
        }

        #endregion

        #region Helper Methods.

        private void RemoveFolder(String strPath) {
            // A null list is ignored, so a remove button left over after the parameters were
            // cleared does nothing.
            _sortedFoldersSelected?.Remove(strPath);
        }

        #endregion

    }

    /// <summary>
    /// A single path row in the list, with a command that removes its own path through the callback
    /// it was given.
    /// </summary>
    public class FolderPathItem : ItemSelect<string> {

        private readonly Action<string> _actionRemove;
        private RelayCommand _relayCmdValueRemove = null;

        public FolderPathItem(string strPath, Action<string> actionRemove)
            : base(strPath) {
            _actionRemove = actionRemove;
        }

        public string Value {
            get { return Model; }
        }

        public RelayCommand CommandValueRemove {
            get {
                if (_relayCmdValueRemove == null)
                    _relayCmdValueRemove = new RelayCommand((objParams) => _actionRemove(Model));

                return _relayCmdValueRemove;
            }
        }
    }
}
