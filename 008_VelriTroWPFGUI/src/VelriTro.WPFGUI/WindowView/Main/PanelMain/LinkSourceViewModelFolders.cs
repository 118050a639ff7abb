/*
 * View model behind a folder tree in the main link panel. It owns one SelectFolderViewTree and a
 * FolderSource built on that tree, and passes the current document to both whenever the document
 * changes. Its commands act on the folder given by the command parameter, or on the selected node.
 * Each command checks DocumentCapabilities and a tree rule, then edits through FolderSource, the
 * clipboard exchange or the document's AsyncUpdate and AsyncRead. Inline renaming uses the tree's
 * BeginEdit and EndEdit events: BeginEdit clones the folder into FolderEditing, and EndEdit writes
 * the clone back (adding or updating it) or removes an unsaved new leaf. Confirmations go through
 * the zone mediator and are answered in the message they carry.
 */
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.WindowView.Shared;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Document;
using VelriTro.Engine.Model;
using VelriTro.WPFGUI.Model.Collection;
using VelriTro.WPFGUI.Model.Browser;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.Macro;
using VelriTro.WPFGUI.WindowView.EditFolder;
using VelriTro.WPFGUI.WindowView.EditFolder.Params;
using VelriTro.WPFGUI.WindowView.FolderSelect;
using VelriTro.WPFGUI.WindowView.FolderSelect.Params;
using VelriTro.Storage.Contract.Common;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Engine.Actions.Update.Folder;
using VelriTro.Engine.Actions.ReadDelta;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.Actions.Update.Construct;
using WelmeLio.Core.MVVM.ViewModelTreeSync;
using WelmeLio.Core.MVVM.Interface.DragDrop;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// Serves as the folder selector for the owning LinkSourceViewModel, accepts drops onto tree
    /// leaves, and takes part in periodic refreshes through IRefreshable.
    /// </summary>
    public class LinkSourceViewModelFolders : VelriTroDocumentViewModel, ISourceLinkFolders, IRefreshable, IDropable
    {
        /// <summary>
        /// Owning panel view model; it supplies the zone passed to the base class and is told
        /// whenever the selected tree node changes.
        /// </summary>
        private readonly LinkSourceViewModel _linkSourceViewModel;
        /// <summary>
        /// Created once in the constructor and never replaced, so Folders always hands out the same
        /// tree instance and event handlers can be attached to it and detached from it.
        /// </summary>
        private readonly SelectFolderViewTree _selectFolderTree = null;
        /// <summary>
        /// Keeps the tree in step with the document; it is disposed and set to null in
        /// DisposeObject, so it must not be used after disposal.
        /// </summary>
        private FolderSource _folderSource;
        /// <summary>
        /// Clone of the folder being renamed inline. Null means no edit is in progress or the edit
        /// was cancelled, and EndEdit uses that to choose between saving and discarding.
        /// </summary>
        private Folder _folderEditing;
        private string _folderNameEditing;
        /// <summary>
        /// True only while the leaf being edited was just created by ActionAddFolder, so that a
        /// cancelled edit removes it instead of leaving an unsaved node in the tree.
        /// </summary>
        private bool _newFolder;

        public LinkSourceViewModelFolders(LinkSourceViewModel linkSourceViewModel) : base(linkSourceViewModel.Zone)
        {
            _linkSourceViewModel = linkSourceViewModel;
            _selectFolderTree = new SelectFolderViewTree();
            // The folder source is built on the tree here; it gets no document until
            // OnDocumentChanged assigns one.
            _folderSource = new FolderSource(_selectFolderTree);
            InDesignMode();

        }

        protected override void DisposeObject()
        {
            // Base disposal runs first; the folder source is then disposed and set to null, and
            // the null check makes a repeated call skip it.
            base.DisposeObject();
            InDesignMode();
            if (_folderSource != null)
            {
                _folderSource.Dispose();
                _folderSource = null;
            }
        }

        protected override void OnDocumentChanging()
        {
            // Handlers are only detached when a document is set, which matches OnDocumentChanged
            // attaching them only for a non-null document. This keeps each handler attached at
            // most once across document swaps.
            if (VelriTroDocument != null)
            {
                _selectFolderTree.CurrentNodeChanged -= _selectFolderTree_NodeChanged;
                _selectFolderTree.BeginEdit -= _selectFolderTree_BeginEdit;
                _selectFolderTree.EndEdit -= _selectFolderTree_EndEdit;
            }
            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            // The folder source gets the new document before any handlers are attached, so tree
            // events raised from here on see a source that is already bound.
            _folderSource.VelriTroDocument = VelriTroDocument;
            if (VelriTroDocument != null)
            {
                _selectFolderTree.CurrentNodeChanged += _selectFolderTree_NodeChanged;
                _selectFolderTree.BeginEdit += _selectFolderTree_BeginEdit;
                _selectFolderTree.EndEdit += _selectFolderTree_EndEdit;
                // Depth 1 is the same expansion the "none" option of CommandExpandFolders uses, so
                // a newly loaded document starts with only the first layer open.
                _selectFolderTree.ExpandFirstLayers(1);
                _selectFolderTree.IsSelected = true;
            }
            else
            {
                _selectFolderTree.IsSelected = false;
                // With no document the selection is dropped and the root's link count is reset to
                // 0, so no count from the previous document remains on screen.
                _selectFolderTree.Model.LinkCount = 0;
            }
            // The tree instance does not change, but the notification makes bindings re-read
            // Folders after the tree has been rebound to the new document.
            RaisePropertyChanged("Folders");
            base.OnDocumentChanged();
        }

        public SelectFolderViewTree Folders { get { return _selectFolderTree; } }

        /// <summary>
        /// Returns the model of the selected node, or null when nothing is selected.
        /// </summary>
        public FolderView FolderSelected
        {
            get
            {
                if (_selectFolderTree == null)
                    return null;
                if (_selectFolderTree.SelectedNode == null)
                    return null;
                return _selectFolderTree.SelectedNode.Model;
            }
        }

        public Folder FolderEditing
        {
            get { return _folderEditing; }
            // The name is copied straight into the field instead of through FolderNameEditing, so
            // it is not cleaned and the folder is not written to; the name notification is then
            // raised by hand so the bound text box shows the clone's name. Assigning null clears
            // the name.
            set
            {
                SetAndNotify(ref _folderEditing, value, "FolderEditing");
                _folderNameEditing = _folderEditing?.Name;
                RaisePropertyChanged("FolderNameEditing");
            }
        }

        public string FolderNameEditing
        {
            get { return _folderNameEditing; }
            // Only valid while an edit is in progress: the cleaned name is written through to
            // _folderEditing, so setting this while _folderEditing is null throws a
            // NullReferenceException. The cleaned value, not the typed one, is what gets stored
            // and notified.
            set
            {
                value = FolderHelper.CleanFolderNameEdit(value);
                _folderEditing.Name = value;
                SetAndNotify(ref _folderNameEditing, value, "FolderNameEditing");
            }
        }

        /// <summary>
        /// Path of the selected node as given by GetPath(true, false); empty string when nothing is
        /// selected.
        /// </summary>
        public string SelectionPath
        {
            get
            {
                if (_selectFolderTree.SelectedNode != null)
                    return _selectFolderTree.SelectedNode.GetPath(true, false);
                return string.Empty;
            }
        }

        /// <summary>
        /// An empty or null name selects the tree root. Otherwise GotoBestPath(folderName, true)
        /// finds the node and it is selected. Returns false only when no node is found, leaving the
        /// selection as it was.
        /// </summary>
        public bool MoveTo(string folderName)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = null;
            if (string.IsNullOrEmpty(folderName))
            {
                folderItem = _selectFolderTree;
            }
            else
            {
                folderItem = _selectFolderTree.GotoBestPath(folderName, true);
            }
            if (folderItem != null)
            {
                folderItem.IsSelected = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ends inline editing. Clearing _folderEditing before StopEdit matters: if StopEdit raises
        /// EndEdit, the handler sees null and takes the discard branch. With bSave true the clone
        /// is kept, and the handler writes it back onto the tree model.
        /// </summary>
        public void CloseEdit(bool bSave)
        {
            if (!bSave)
                _folderEditing = null;
            if (_selectFolderTree != null)
            {
                _selectFolderTree.StopEdit();
            }
        }

        /// <summary>
        /// Also serves as the CanExecute test for CommandFolderSave. The save is refused when the
        /// document cannot be updated or the edited name is empty or whitespace.
        /// </summary>
        public bool CanSaveEdit()
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;
            // Check validity
            if (string.IsNullOrWhiteSpace(_folderEditing?.Name))
                return false;
            // Check duplicates
            BoundTreeLeafSync<Guid, FolderView> existFolderItem = _selectFolderTree.LocateID(_folderEditing.ParentID).Children.Find(_folderEditing.Name);
            if (existFolderItem == null)
                return true;
            return (existFolderItem.Model.ID == _folderEditing.ID);
        }

        public bool DropSupportsMove()
        {
            return true;
        }

        /// <summary>
        /// Only tree leaves accept a drop; the exchange is started with the leaf's path as the
        /// target and the result is passed to the open-files macro.
        /// </summary>
        public void DropData(IDataObject dataObject, IDropableElement element)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return;
            // Process
            BoundTreeLeafSync<Guid, FolderView> folderItem = element as BoundTreeLeafSync<Guid, FolderView>;
            if (folderItem != null)
            {
                DocumentFileMacros.Document_OpenFiles(
                    ViewManager,
                    InteractiveExchange.StartExchange(dataObject, VelriTroDocument, folderItem.LeafPath, true),
                    false);
            }
        }

        /// <summary>
        /// Mirrors DropData: a drop is offered only when updates are allowed, the target is a tree
        /// leaf, and the data object holds something the exchange can read.
        /// </summary>
        public bool CanDropData(IDataObject dataObject, IDropableElement element)
        {

            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;
            // Verify data
            if (element as BoundTreeLeafSync<Guid, FolderView> != null)
            {
                if (InteractiveExchange.HasExchangeData(dataObject))
                    return true;
            }
            return false;
        }

        #region Command

        private RelayCommand _relayCmdExpandFolders;
        /// <summary>
        /// Every command property below follows this pattern: the RelayCommand is created on first
        /// read and cached, so bindings always get the same instance.
        /// </summary>
        public RelayCommand CommandExpandFolders
        {
            get
            {
                if (_relayCmdExpandFolders == null)
                {
                    _relayCmdExpandFolders = new RelayCommand(ActionExpandFolders, ActionCanExpandFolders);
                }
                return _relayCmdExpandFolders;
            }
        }

        /// <summary>
        /// Maps the parameter to a depth for ExpandFirstLayers, with "none" given to GetParameter
        /// as the fallback. Example: "l2" gives depth 3 and "all" gives int.MaxValue. Any other
        /// string matches no case and leaves the tree unchanged.
        /// </summary>
        private void ActionExpandFolders(object objParams)
        {
            string strParam = objParams.GetParameter("none");
            switch (strParam)
            {
                case "all":
                    _selectFolderTree.ExpandFirstLayers(int.MaxValue);
                    break;
                case "none":
                    _selectFolderTree.ExpandFirstLayers(1);
                    break;
                case "l1":
                    _selectFolderTree.ExpandFirstLayers(2);
                    break;
                case "l2":
                    _selectFolderTree.ExpandFirstLayers(3);
                    break;
                case "l3":
                    _selectFolderTree.ExpandFirstLayers(4);
                    break;
                case "l4":
                    _selectFolderTree.ExpandFirstLayers(5);
                    break;
                default:
                    break;
            }
        }

        private bool ActionCanExpandFolders(object objParam)
        {
            return HaveDocument;
        }

        private ICommand _cmdCut;
        public ICommand CommandCut
        {
            get
            {
                if (_cmdCut == null)
                {
                    _cmdCut = new RelayCommand(ActionCut, CanCut);
                }
                return _cmdCut;
            }
        }

        /// <summary>
        /// The folder is put on the clipboard before it is deleted, so the clipboard holds its data
        /// even though the folder no longer exists afterwards.
        /// </summary>
        private void ActionCut(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Local folder code copy
            InteractiveExchange.ToClipBoard(
                VelriTroDocument,
                folderItem.Model);

            // Local folder code cut
            _folderSource.DeleteFolder(folderItem.Model);
        }

        /// <summary>
        /// Cut needs update rights and an editable folder, that is, a resolved leaf whose ID is not
        /// Guid.Empty.
        /// </summary>
        private bool CanCut(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private ICommand _cmdCopy;
        public ICommand CommandCopy
        {
            get
            {
                if (_cmdCopy == null)
                {
                    _cmdCopy = new RelayCommand(ActionCopy, CanCopy);
                }
                return _cmdCopy;
            }
        }

        private void ActionCopy(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Local folder code copy
            InteractiveExchange.ToClipBoard(
                VelriTroDocument,
                folderItem.Model);
        }

        /// <summary>
        /// Copy only needs view rights and a leaf with a model, so it stays available in documents
        /// that cannot be updated.
        /// </summary>
        private bool CanCopy(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanView(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsBrowsableFolder(folderItem);
        }

        private ICommand _cmdPaste;
        public ICommand CommandPaste
        {
            get
            {
                if (_cmdPaste == null)
                {
                    _cmdPaste = new RelayCommand(ActionPaste, CanPaste);
                }
                return _cmdPaste;
            }
        }

        /// <summary>
        /// The clipboard content is pasted under the path of the resolved folder, taken with
        /// GetPath(true, false).
        /// </summary>
        private void ActionPaste(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Local folder code paste
            InteractiveExchange.FromClipBoard(
                VelriTroDocument, 
                folderItem.GetPath(true, false),
                true);
        }

        private bool CanPaste(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            // Both a target folder and clipboard content the exchange recognises are needed.
            return ResolveContextFolder(objParams) != null && InteractiveExchange.HasClipboardData();
        }

        private RelayCommand _relayCmdAddFolder;
        public ICommand CommandAddFolder
        {
            get
            {
                if (_relayCmdAddFolder == null)
                {
                    _relayCmdAddFolder = new RelayCommand(ActionAddFolder, CanAddFolder);
                }
                return _relayCmdAddFolder;
            }
        }

        /// <summary>
        /// Creates a child named from "New Folder" through AddNextName and opens it for inline
        /// naming. When the parameter resolves to no folder, the tree root is used as the parent.
        /// </summary>
        private void ActionAddFolder(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            if (folderItem == null)
            {
                folderItem = _selectFolderTree;
            }

            BoundTreeLeafSync<Guid, FolderView> newItem = folderItem.Children.AddNextName("New Folder");
            // The flag lets _selectFolderTree_EndEdit remove this leaf if the rename is cancelled;
            // the folder is only stored through FolderSource.AddFolder when the edit is saved.
            _newFolder = true;
            newItem.IsExpanded = true;
            newItem.IsEditing = true;
        }

        private bool CanAddFolder(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            if (folderItem == null)
                return false;

            return true;
        }

        private RelayCommand _relayCmdEditFolder;
        public ICommand CommandEditFolder
        {
            get
            {
                if (_relayCmdEditFolder == null)
                {
                    _relayCmdEditFolder = new RelayCommand(ActionEditFolder, CanEditFolder);
                }
                return _relayCmdEditFolder;
            }
        }

        /// <summary>
        /// Opens an existing folder for inline renaming. _newFolder is reset so that cancelling
        /// this edit keeps the folder.
        /// </summary>
        private void ActionEditFolder(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            folderItem.IsEditing = true;
            _newFolder = false;
        }

        private bool CanEditFolder(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private RelayCommand _relayCmdDeleteFolder;
        public ICommand CommandDeleteFolder
        {
            get
            {
                if (_relayCmdDeleteFolder == null)
                {
                    _relayCmdDeleteFolder = new RelayCommand(ActionDeleteFolder, CanDeleteFolder);
                }
                return _relayCmdDeleteFolder;
            }
        }

        /// <summary>
        /// The mediator delivers the confirmation message, and msg.Proceed is read from that same
        /// message right after SendOne returns. The folder is removed through FolderSource only
        /// when the user agreed.
        /// </summary>
        private void ActionDeleteFolder(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            MsgActionConfirmSingle msg = new MsgActionConfirmSingle()
            {
                Name = "Confirm Delete",
                Message = "Are you sure you want to delete the folder '" + folderItem.Name + "'?"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msg);
            if (msg.Proceed)
            {
                _folderSource.DeleteFolder(folderItem.Model);
            }
        }

        private bool CanDeleteFolder(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanView(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private RelayCommand _relayCmdMoveFolderToParent;
        public ICommand CommandMoveFolderToParent
        {
            get
            {
                if (_relayCmdMoveFolderToParent == null)
                {
                    _relayCmdMoveFolderToParent = new RelayCommand(ActionMoveFolderToParent, CanMoveFolderToParent);
                }
                return _relayCmdMoveFolderToParent;
            }
        }

        /// <summary>
        /// The destination passed to StartFolderMove is the path of the folder's parent node, read
        /// with GetPath() and its default arguments.
        /// </summary>
        private void ActionMoveFolderToParent(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Fetch destination
            string destPath = null;
            destPath = folderItem.Parent.GetPath();

            // Perform op
            if (destPath != null)
            {
                VelriTroDocument.AsyncUpdate.StartFolderMove(
                    folderItem.Model,
                    destPath);
            }
        }

        /// <summary>
        /// Requires a parent node whose model ID is not Guid.Empty.
        /// </summary>
        private bool CanMoveFolderToParent(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return HaveParentFolder(folderItem);
        }

        private RelayCommand _relayCmdCopyFolderToFolder;
        public ICommand CommandCopyFolderToFolder
        {
            get
            {
                if (_relayCmdCopyFolderToFolder == null)
                {
                    _relayCmdCopyFolderToFolder = new RelayCommand(ActionCopyFolderToFolder, CanCopyFolderToFolder);
                }
                return _relayCmdCopyFolderToFolder;
            }
        }

        /// <summary>
        /// FetchDestFolderPath returns null when the dialog is cancelled or the target lies below
        /// the folder; in both cases no copy is started.
        /// </summary>
        private void ActionCopyFolderToFolder(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Fetch destination
            string destPath = null;
            destPath = FetchDestFolderPath(folderItem, "copy");

            // Perform op
            if (destPath != null)
            {
                VelriTroDocument.AsyncUpdate.StartFolderCopy(
                    folderItem.Model,
                    destPath);
            }
        }

        private bool CanCopyFolderToFolder(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private RelayCommand _relayCmdMoveFolderToFolder;
        public ICommand CommandMoveFolderToFolder
        {
            get
            {
                if (_relayCmdMoveFolderToFolder == null)
                {
                    _relayCmdMoveFolderToFolder = new RelayCommand(ActionMoveFolderToFolder, CanMoveFolderToFolder);
                }
                return _relayCmdMoveFolderToFolder;
            }
        }

        /// <summary>
        /// Same flow as the copy-to-folder action, but the document is asked to move the folder
        /// instead.
        /// </summary>
        private void ActionMoveFolderToFolder(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Fetch destination
            string destPath = null;
            destPath = FetchDestFolderPath(folderItem, "move");

            // Perform op
            if (destPath != null)
            {
                VelriTroDocument.AsyncUpdate.StartFolderMove(
                    folderItem.Model,
                    destPath);
            }
        }

        private bool CanMoveFolderToFolder(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private RelayCommand _relayCmdMergeFoldersChildren;
        public ICommand CommandMergeFoldersChildren
        {
            get
            {
                if (_relayCmdMergeFoldersChildren == null)
                {
                    _relayCmdMergeFoldersChildren = new RelayCommand(ActionMergeFoldersChildren, CanMergeFoldersChildren);
                }
                return _relayCmdMergeFoldersChildren;
            }
        }

        /// <summary>
        /// Collects every folder below the resolved one, leaving the folder itself out, and merges
        /// them into that folder's own path. A folder with no descendants gives an empty list and
        /// nothing is started.
        /// </summary>
        private void ActionMergeFoldersChildren(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Parameters
            List<Folder> folders = new List<Folder>();
            string destPath = string.Empty;

            // Folders
            destPath = folderItem.GetPath(true, false);
            folders.AddRange(folderItem.AllSubItems().Select(treeLeaf => treeLeaf.Model));

            // Move files
            if (folders.Count > 0)
            {
                VelriTroDocument.AsyncUpdate.StartFolderMerge(
                    folders, destPath);
            }
        }

        /// <summary>
        /// Enabled only for a folder that has a parent and at least one child.
        /// </summary>
        private bool CanMergeFoldersChildren(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return HaveChildFolders(folderItem);
        }

        private RelayCommand _relayCmdMergeFolderIntoParent;
        public ICommand CommandMergeFolderIntoParent
        {
            get
            {
                if (_relayCmdMergeFolderIntoParent == null)
                {
                    _relayCmdMergeFolderIntoParent = new RelayCommand(ActionMergeFolderIntoParent, CanMergeFolderIntoParent);
                }
                return _relayCmdMergeFolderIntoParent;
            }
        }

        /// <summary>
        /// Unlike the children merge, this list starts with the folder itself and then adds all of
        /// its descendants. The destination is taken from GetPath() with its default arguments, not
        /// from the parent node.
        /// </summary>
        private void ActionMergeFolderIntoParent(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Parameters
            List<FolderView> folders = new List<FolderView>();
            string destPath = string.Empty;

            // Folders
            destPath = folderItem.GetPath();
            folders.Add(folderItem.Model);
            folders.AddRange(folderItem.AllSubItems().Select(treeLeaf => treeLeaf.Model));

            // Move files
            if (folders.Count > 0)
            {
                VelriTroDocument.AsyncUpdate.StartFolderMerge(
                    folders, destPath);
            }
        }

        private bool CanMergeFolderIntoParent(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return HaveParentFolder(folderItem);
        }

        private RelayCommand _relayCmdMergeFolderToFolder;
        public ICommand CommandMergeFolderToFolder
        {
            get
            {
                if (_relayCmdMergeFolderToFolder == null)
                {
                    _relayCmdMergeFolderToFolder = new RelayCommand(ActionMergeFolderToFolder, CanMergeFolderToFolder);
                }
                return _relayCmdMergeFolderToFolder;
            }
        }

        /// <summary>
        /// The list is only filled when a destination was chosen, so the Count check also stops a
        /// merge after the dialog is cancelled or the target is refused.
        /// </summary>
        private void ActionMergeFolderToFolder(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Parameters
            List<FolderView> folders = new List<FolderView>();
            string destPath = string.Empty;

            // Current
            destPath = FetchDestFolderPath(folderItem, "merge");
            if (destPath != null)
            {
                folders.Add(folderItem.Model);
                folders.AddRange(folderItem.AllSubItems().Select(treeLeaf => treeLeaf.Model));
            }

            // Move files
            if (folders.Count > 0)
            {
                VelriTroDocument.AsyncUpdate.StartFolderMerge(
                    folders, destPath);
            }
        }

        private bool CanMergeFolderToFolder(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private RelayCommand _relayCmdRemoveEmptyFolders;
        public ICommand CommandRemoveEmptyFolders
        {
            get
            {
                if (_relayCmdRemoveEmptyFolders == null)
                {
                    _relayCmdRemoveEmptyFolders = new RelayCommand(ActionRemoveEmptyFolders, CanRemoveEmptyFolders);
                }
                return _relayCmdRemoveEmptyFolders;
            }
        }

        /// <summary>
        /// After confirmation the whole document is handed to the async updater; no folder context
        /// is involved, so the command parameter is ignored.
        /// </summary>
        private void ActionRemoveEmptyFolders(object objParams)
        {
            MsgActionConfirmSingle msg = new MsgActionConfirmSingle()
            {
                Name = "Confirm Remove Empty",
                Message = "Are you sure you want to remove all folders with no links or sub-folders?"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msg);
            if (msg.Proceed)
            {
                VelriTroDocument.AsyncUpdate.StartFolderRemoveEmpty();
            }
        }

        /// <summary>
        /// Only needs update rights; it does not depend on any folder being selected.
        /// </summary>
        private bool CanRemoveEmptyFolders(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            return true;
        }

        private RelayCommand _relayCmdRemoveDuplicateFolders;
        public ICommand CommandRemoveDuplicateFolders
        {
            get
            {
                if (_relayCmdRemoveDuplicateFolders == null)
                {
                    _relayCmdRemoveDuplicateFolders = new RelayCommand(ActionRemoveDuplicateFolders, CanRemoveDuplicateFolders);
                }
                return _relayCmdRemoveDuplicateFolders;
            }
        }

        /// <summary>
        /// Asks first, then starts the document-wide merge of folders with duplicate names.
        /// </summary>
        private void ActionRemoveDuplicateFolders(object objParams)
        {
            MsgActionConfirmSingle msg = new MsgActionConfirmSingle()
            {
                Name = "Confirm Remove Duplicate",
                Message = "Are you sure you want to merge all folders with duplicate names?"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msg);
            if (msg.Proceed)
            {
                VelriTroDocument.AsyncUpdate.StartFolderRemoveDuplicate();
            }
        }

        private bool CanRemoveDuplicateFolders(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            return true;
        }

        private RelayCommand _cmdFolderSave;
        public ICommand CommandFolderSave
        {
            get
            {
                if (_cmdFolderSave == null)
                {
                    _cmdFolderSave = new RelayCommand(ActionFolderSave, CanFolderSave);
                }
                return _cmdFolderSave;
            }
        }

        /// <summary>
        /// Keeps the clone, so the EndEdit handler writes it back onto the tree model.
        /// </summary>
        private void ActionFolderSave(object obj)
        {
            CloseEdit(true);
        }

        private bool CanFolderSave(object obj)
        {
            return CanSaveEdit();
        }

        private RelayCommand _cmdFolderSaveCancel;
        public ICommand CommandFolderSaveCancel
        {
            get
            {
                if (_cmdFolderSaveCancel == null)
                {
                    // Created without a CanExecute test, so cancelling is always enabled.
                    _cmdFolderSaveCancel = new RelayCommand(ActionFolderSaveCancel);
                }
                return _cmdFolderSaveCancel;
            }
        }

        private void ActionFolderSaveCancel(object obj)
        {
            CloseEdit(false);
        }

        #region Push Command

        private RelayCommand _relayCmdCopyLocationToQuickLinks;
        public ICommand CommandCopyLocationToQuickLinks
        {
            get
            {
                if (_relayCmdCopyLocationToQuickLinks == null)
                {
                    _relayCmdCopyLocationToQuickLinks = new RelayCommand(ActionCopyLocationToQuickLinks, CanCopyLocationToQuickLinks);
                }
                return _relayCmdCopyLocationToQuickLinks;
            }
        }

        /// <summary>
        /// Copy variant of the push to "Quick Links": the last argument is false and no
        /// confirmation is asked. The move variant below passes true only after the user agrees.
        /// </summary>
        private void ActionCopyLocationToQuickLinks(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            VelriTroDocument.AsyncUpdate.StartConstructLocationPush("Quick Links", folderItem.GetPath(true, false), false);
        }

        private bool CanCopyLocationToQuickLinks(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private RelayCommand _relayCmdMoveLocationToQuickLinks;
        public ICommand CommandMoveLocationToQuickLinks
        {
            get
            {
                if (_relayCmdMoveLocationToQuickLinks == null)
                {
                    _relayCmdMoveLocationToQuickLinks = new RelayCommand(ActionMoveLocationToQuickLinks, CanMoveLocationToQuickLinks);
                }
                return _relayCmdMoveLocationToQuickLinks;
            }
        }

        /// <summary>
        /// Asks for confirmation because, as the message says, the links are transferred and the
        /// folder is deleted. Only then is the push started with the move flag set to true.
        /// </summary>
        private void ActionMoveLocationToQuickLinks(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            MsgActionConfirmSingle msg = new MsgActionConfirmSingle()
            {
                Name = "Confirm Move",
                Message = "Are you sure you want to move the selected folder to Quick Links? Note that the links will be transferred and the folder deleted!"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msg);
            if (msg.Proceed)
            {
                VelriTroDocument.AsyncUpdate.StartConstructLocationPush("Quick Links", folderItem.GetPath(true, false), true);
            }
        }

        private bool CanMoveLocationToQuickLinks(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private RelayCommand _relayCmdCopyLocationToLandingZone;
        public ICommand CommandCopyLocationToLandingZone
        {
            get
            {
                if (_relayCmdCopyLocationToLandingZone == null)
                {
                    _relayCmdCopyLocationToLandingZone = new RelayCommand(ActionCopyLocationToLandingZone, CanCopyLocationToLandingZone);
                }
                return _relayCmdCopyLocationToLandingZone;
            }
        }

        /// <summary>
        /// Same as the Quick Links copy, but the construct name "Landing Zone" is passed to the
        /// push.
        /// </summary>
        private void ActionCopyLocationToLandingZone(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            VelriTroDocument.AsyncUpdate.StartConstructLocationPush("Landing Zone", folderItem.GetPath(true, false), false);
        }

        private bool CanCopyLocationToLandingZone(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private RelayCommand _relayCmdMoveLocationToLandingZone;
        public ICommand CommandMoveLocationToLandingZone
        {
            get
            {
                if (_relayCmdMoveLocationToLandingZone == null)
                {
                    _relayCmdMoveLocationToLandingZone = new RelayCommand(ActionMoveLocationToLandingZone, CanMoveLocationToLandingZone);
                }
                return _relayCmdMoveLocationToLandingZone;
            }
        }

        /// <summary>
        /// Confirmed move of the folder's location into "Landing Zone"; nothing is started if the
        /// user declines.
        /// </summary>
        private void ActionMoveLocationToLandingZone(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            MsgActionConfirmSingle msg = new MsgActionConfirmSingle()
            {
                Name = "Confirm Move",
                Message = "Are you sure you want to move the selected folder to the L.Z.? Note that the links will be transferred and the folder deleted!"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msg);
            if (msg.Proceed)
            {
                VelriTroDocument.AsyncUpdate.StartConstructLocationPush("Landing Zone", folderItem.GetPath(true, false), true);
            }
        }

        private bool CanMoveLocationToLandingZone(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        #endregion Push Command

        #region Active Command

        private RelayCommand _relayCmdFolderActiveEdit;
        public ICommand CommandFolderActiveEdit
        {
            get
            {
                if (_relayCmdFolderActiveEdit == null)
                {
                    _relayCmdFolderActiveEdit = new RelayCommand(ActionFolderActiveEdit, CanFolderActiveEdit);
                }
                return _relayCmdFolderActiveEdit;
            }
        }

        /// <summary>
        /// Opens the inline folder edit view for the resolved folder; changes come back through the
        /// two callbacks given in ShowLocationFolderEdit.
        /// </summary>
        private void ActionFolderActiveEdit(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            ShowLocationFolderEdit(folderItem);
        }

        private bool CanFolderActiveEdit(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsEditableFolder(folderItem);
        }

        private RelayCommand _relayCmdFolderActiveRemove;
        public ICommand CommandFolderActiveRemove
        {
            get
            {
                if (_relayCmdFolderActiveRemove == null)
                {
                    _relayCmdFolderActiveRemove = new RelayCommand(ActionFolderActiveRemove, CanFolderActiveRemove);
                }
                return _relayCmdFolderActiveRemove;
            }
        }

        /// <summary>
        /// The folder is resolved only after confirmation. Its active record is deleted by folder
        /// ID, and the model's IsActive flag is cleared at once so the tree does not show it as
        /// active until the refresh completes. The link check service is then woken.
        /// </summary>
        private void ActionFolderActiveRemove(object objParams)
        {
            MsgActionConfirmSingle msg = new MsgActionConfirmSingle()
            {
                Name = "Confirm Remove Active",
                Message = "Are you sure you want to remove the active check from this folder?"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msg);
            if (msg.Proceed)
            {
                BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
                VelriTroDocument.VelriTroStorage.LocationActiveStorage.DeleteByID(folderItem.Model.ID);
                folderItem.Model.IsActive = false;
                _folderSource.StartRefresh(false);
                VelriTroDocument?.LinkCheckManager.WakeService();
            }
        }

        /// <summary>
        /// Offered only for a folder whose model is flagged active.
        /// </summary>
        private bool CanFolderActiveRemove(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsActiveFolder(folderItem);
        }

        private RelayCommand _relayCmdFolderActiveRefresh;
        public ICommand CommandFolderActiveRefresh
        {
            get
            {
                if (_relayCmdFolderActiveRefresh == null)
                {
                    _relayCmdFolderActiveRefresh = new RelayCommand(ActionFolderActiveRefresh, CanFolderActiveRefresh);
                }
                return _relayCmdFolderActiveRefresh;
            }
        }

        /// <summary>
        /// Looks up the folder's active record. A missing record or an empty SourcePath skips the
        /// check; otherwise that source path is passed to CheckFeed with true.
        /// </summary>
        private void ActionFolderActiveRefresh(object objParams)
        {
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            LocationActive locationActive = VelriTroDocument.VelriTroStorage.LocationActiveStorage.GetItem(folderItem.Model.ID);
            if (!string.IsNullOrEmpty(locationActive?.SourcePath))
            {
                VelriTroDocument.LinkCheckManager.CheckFeed(locationActive.SourcePath, true);
            }
        }

        private bool CanFolderActiveRefresh(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsActiveFolder(folderItem);
        }

        #endregion Active Command

        #endregion Command

        #region Link Command

        private ICommand _cmdLinkOpen;
        public ICommand CommandLinkOpen
        {
            get
            {
                if (_cmdLinkOpen == null)
                {
                    _cmdLinkOpen = new RelayCommand(ActionLinkOpen, CanLinkOpen);
                }
                return _cmdLinkOpen;
            }
        }

        /// <summary>
        /// The parameter may be BrowserCommandParams, which supplies a browser identity and open
        /// mode; otherwise both are passed as null. The number of links fetched comes from the
        /// "Browser/MaxOpen" user setting, defaulting to 10 when it is not set.
        /// </summary>
        private void ActionLinkOpen(object objParams)
        {
            BrowserCommandParams browserCommandParams = objParams as BrowserCommandParams;
            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);

            // Start async action
            SourceSelection source = new SourceSelection(folderItem.Model, folderItem.GetPath(true, false));
            int topBrowse = AppFacilities.UserSettings.GetValue("Browser/MaxOpen", 10);
            VelriTroDocument.AsyncRead.StartFetchBrowseLinks(
                source,
                topBrowse,
                browserCommandParams?.BrowserEntry?.Identity,
                browserCommandParams?.OpenMode,
                AsyncFetchBrowseLinksComplete);
        }

        /// <summary>
        /// Opening links only needs view rights and a leaf with a model.
        /// </summary>
        private bool CanLinkOpen(object objParams)
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanView(VelriTroDocument))
                return false;

            BoundTreeLeafSync<Guid, FolderView> folderItem = ResolveContextFolder(objParams);
            return IsBrowsableFolder(folderItem);
        }

        #region Async handling

        /// <summary>
        /// The fetch completes away from the UI, so the result is posted to the WPF dispatcher with
        /// BeginInvoke; the callback returns without waiting for the UI handling.
        /// </summary>
        private void AsyncFetchBrowseLinksComplete(ITracker<FetchBrowseLinksResult> trackerResult)
        {
            Action<ITracker<FetchBrowseLinksResult>> syncDelgate = SyncFetchBrowseLinksComplete;
            Application.Current.Dispatcher.BeginInvoke(syncDelgate, trackerResult);
        }

        /// <summary>
        /// Runs on the UI thread. Every exception is swallowed, including one raised when reading
        /// Result after the fetch aborted, so a failed fetch simply opens nothing.
        /// </summary>
        private void SyncFetchBrowseLinksComplete(ITracker<FetchBrowseLinksResult> trackerResult)
        {
            try
            {
                // Fetch result
                FetchBrowseLinksResult result = trackerResult.Result;
                if (result.Links.Count > 0)
                {
                    // Send links to be opened
                    IEnumerable<OpenLinkRef> linkRefs = result.Links.Select(lv =>
                    {
                        // A non-null value on the result overrides the link's own value. Example:
                        // if result.BrowserID is null, each link keeps its own BrowserID, but if
                        // result.OpenMode is set, every link uses it.
                        return new OpenLinkRef()
                        {
                            LinkUrl = lv.FullPath,
                            BrowserID = result.BrowserID ?? lv.BrowserID,
                            OpenMode = result.OpenMode ?? lv.OpenMode
                        };
                    });
                    // The links are not opened here; they are sent up through the zone for a
                    // handler higher in the tree to open.
                    Zone.SendOneBubble(this, new MsgOpenBrowserLinks(linkRefs));
                }
            }
            catch
            {
                // Nothing to do if the action aborts
            }
        }

        #endregion Async handling

        #endregion Link Command

        #region Folder Commands

        /// <summary>
        /// The view result is not used; everything the dialog changes is applied through
        /// FolderCheckNameCallback and FolderUpdateCallback.
        /// </summary>
        private void ShowLocationFolderEdit(BoundTreeLeafSync<Guid, FolderView> itemCheck)
        {
            // Parameters
            EditFolderParams editSource = new EditFolderParams(
                VelriTroDocument, 
                itemCheck.Model, 
                FolderCheckNameCallback, 
                FolderUpdateCallback);

            // Show View
            bool? viewResult = ViewManager.ShowViewInline<WindowEditFolderModel>(
                this,
                (re) =>
                {
                    re.EditSource = editSource;
                });
        }

        /// <summary>
        /// Same duplicate rule as CanSaveEdit, except that the parent and ID come from the stored
        /// folder and the name from the edited copy; it does not check document capabilities.
        /// </summary>
        private bool FolderCheckNameCallback(Folder folder, Folder folderEditing)
        {
            // Check validity
            if (string.IsNullOrWhiteSpace(folderEditing?.Name))
                return false;
            // Check duplicates
            BoundTreeLeafSync<Guid, FolderView> existFolderItem = _selectFolderTree.LocateID(folder.ParentID).Children.Find(folderEditing.Name);
            if (existFolderItem == null)
                return true;
            return (existFolderItem.Model.ID == folder.ID);
        }

        /// <summary>
        /// Update the folder data for the treeItem
        /// </summary>
        private void FolderUpdateCallback(Folder folder, Folder folderEditing)
        {
            // Update
            folder.UpdateFrom(folderEditing);

            // Push changes
            _folderSource.UpdateFolder(folder);
            _folderSource.StartRefresh(false);
            VelriTroDocument?.LinkCheckManager.WakeService();
        }

        #endregion Folder Commands

        #region Internal

        /// <summary>
        /// Shows the folder picker, parented to the main window model found in the zone registry,
        /// and returns the chosen path. It returns null when the dialog is not confirmed or the
        /// chosen folder lies under the folder being acted on; in the second case a message is
        /// shown with action in the text. Example: with action "move", choosing a folder beneath
        /// the moved one shows "Cannot move a folder below itself."
        /// </summary>
        private string FetchDestFolderPath(BoundTreeLeafSync<Guid, FolderView> treeItemMove, string action)
        {
            // Simple destination selection
            string destPath = null;
            FolderSelectParams editSource = null;
            WindowMainModel parentModel = Zone.Registery.Locate<WindowMainModel>();
            editSource = new FolderSelectParams(
                VelriTroDocument,
                true,
                true
                );

            // Open dialog to obtain new folder
            bool? viewResult = ViewManager.ShowViewInline<WindowFolderSelectModel>(
                parentModel,
                (wid) =>
                {
                    wid.Parameters = editSource;
                }
                );
            if (viewResult.GetValueOrDefault(false))
            {
                // Check result
                BoundTreeLeafSync<Guid, FolderView> folderSelected = _selectFolderTree.GotoBestPath(editSource.FolderSelected, false);

                // Move files
                if (!folderSelected.IsUnder(treeItemMove))
                {
                    destPath = editSource.FolderSelected;
                }
                else
                {
                    MsgShowMessage msg = new MsgShowMessage()
                    {
                        Name = "Bad Folder Path",
                        Message = "Cannot " + action + " a folder below itself."
                    };
                    ZoneApplication.Current.Mediator.SendOne(this, msg);
                }
            }
            return destPath;
        }

        /// <summary>
        /// Extract the invoke folder from context argument
        /// </summary>
        /// <param name="objParams"></param>
        /// <returns></returns>
        private BoundTreeLeafSync<Guid, FolderView> ResolveContextFolder(object objParams)
        {
            // Check for empty
            if (_selectFolderTree == null)
                return null;

            // Check for context menu (no data)
            if (objParams == null || objParams as BrowserCommandParams != null)
                return _selectFolderTree.SelectedNode;

            // Fetch item
            return objParams as BoundTreeLeafSync<Guid, FolderView>;
        }

        /// <summary>
        /// Check that the folder can be browsed
        /// </summary>
        private bool IsBrowsableFolder(BoundTreeLeafSync<Guid, FolderView> treeItem)
        {
            // Check for invalid parameters
            if (treeItem == null)
                return false;
            FolderView folder = treeItem.Model;
            if (folder == null)
                return false;
            Guid id = folder.ID;
            return true;
        }

        /// <summary>
        /// Check that the folder is editable
        /// </summary>
        private bool IsEditableFolder(BoundTreeLeafSync<Guid, FolderView> treeItem)
        {
            // Check for invalid parameters
            if (treeItem == null)
                return false;
            if (treeItem.Model?.ID == Guid.Empty)
                return false;
            return true;
        }

        /// <summary>
        /// A missing leaf or model counts as not active.
        /// </summary>
        private bool IsActiveFolder(BoundTreeLeafSync<Guid, FolderView> treeItem)
        {
            // Check for invalid parameters
            if (treeItem == null)
                return false;
            return (treeItem.Model?.IsActive ?? false);
        }

        /// <summary>
        /// Requires a parent node, and refuses one whose model ID is Guid.Empty.
        /// </summary>
        private bool HaveParentFolder(BoundTreeLeafSync<Guid, FolderView> treeItem)
        {
            // Check for invalid parameters
            if (treeItem == null)
                return false;
            if (treeItem.Parent == null)
                return false;
            if (treeItem.Parent.Model?.ID == Guid.Empty)
                return false;
            return true;
        }

        /// <summary>
        /// A node without a parent is refused even when it has children; otherwise at least one
        /// child is needed.
        /// </summary>
        private bool HaveChildFolders(BoundTreeLeafSync<Guid, FolderView> treeItem)
        {
            // Check for invalid parameters
            if (treeItem == null)
                return false;
            if (treeItem.Parent == null)
                return false;
            return treeItem.Children.Count > 0;
        }

        /// <summary>
        /// Declares the display elements this view model refreshes.
        /// </summary>
        DisplayElements IRefreshable.Elements
        {
            get
            {
                return DisplayElements.Folders;
            }
        }

        /// <summary>
        /// Fixed value reported to the refresh scheduler.
        /// </summary>
        int IRefreshable.Frequency
        {
            get
            {
                return 750;
            }
        }

        /// <summary>
        /// The folder source is refreshed on every call; the flag only says whether Folders is
        /// among the requested elements. Example: a request for Folders combined with another
        /// element gives true, and one without Folders gives false.
        /// </summary>
        void IRefreshable.StartRefresh(DisplayElements displayElements)
        {
            // Service digest
            bool performRefresh = ((displayElements & DisplayElements.Folders) == DisplayElements.Folders);
            _folderSource.StartRefresh(performRefresh);
        }

        /// <summary>
        /// Ignored while no document is bound. On a real node change any open rename is discarded
        /// and the owning panel is told that the selection changed.
        /// </summary>
        private void _selectFolderTree_NodeChanged(BoundTreeRootSync<Guid, FolderView> sender, BoundTreeNodeSyncChangeEventArgs<Guid, FolderView> args)
        {
            // Check for event while applying init
            if (!HaveDocument)
                return;

            // Update management
            if (args.Item != null)
            {
                CloseEdit(false);
                _linkSourceViewModel.SendSelectorChangedMessage();
            }
        }

        /// <summary>
        /// Edits a clone so the tree model stays untouched until EndEdit saves. Assigning through
        /// the property also loads the name and raises its notification.
        /// </summary>
        private void _selectFolderTree_BeginEdit(BoundTreeRootSync<Guid, FolderView> sender, BoundTreeNodeSyncChangeEventArgs<Guid, FolderView> args)
        {
            // Copy for editing
            FolderEditing = args.Item.Model.Clone() as Folder;
        }

        /// <summary>
        /// A non-null _folderEditing means save: the clone is copied onto the leaf's model, and a
        /// new model is added while an existing one is updated. A null _folderEditing on a leaf
        /// created by ActionAddFolder means cancel, and the leaf is removed from its parent.
        /// </summary>
        private void _selectFolderTree_EndEdit(BoundTreeRootSync<Guid, FolderView> sender, BoundTreeNodeSyncChangeEventArgs<Guid, FolderView> args)
        {
            // Copy edit form back on to model
            if (_folderEditing != null)
            {
                BoundTreeLeafSync<Guid, FolderView> treeItem = args.Item;
                if (treeItem != null)
                {
                    treeItem.Model.UpdateFrom(_folderEditing);
                    if (treeItem.Model.IsNew())
                    {
                        // The leaf's ID is read before AddFolder and then passed to ReIndex, so
                        // the tree can re-key the leaf from that old ID.
                        Guid guidOld = treeItem.ID;
                        _folderSource.AddFolder(treeItem.Model);
                        treeItem.ReIndex(guidOld);
                    }
                    else
                    {
                        _folderSource.UpdateFolder(treeItem.Model);
                    }
                }
                // Cleared after saving so a later EndEdit without a new BeginEdit takes the cancel
                // path.
                _folderEditing = null;
            }

            // Remove if cancelled
            else if (_newFolder)
            {
                // Assumes the cancelled new leaf has a parent; ActionAddFolder always creates it
                // as a child.
                args.Item.Parent.Children.Remove(args.Item);
            }

            // Reset 
            _newFolder = false;
        }

        #endregion Internal
    }
}
