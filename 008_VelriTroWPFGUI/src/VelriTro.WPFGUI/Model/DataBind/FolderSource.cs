/*
 * Keeps a tree of folder views in step with the current document's folder storage and routes
 * folder adds, updates and deletes to that storage. When the document changes, the tree is cleared
 * and a full delta fetch starts; StartRefresh starts a fetch that reuses the last change monitor.
 * Only one fetch runs at a time, held in _trackerLoad, and its completion is sent to the UI
 * dispatcher, where stale trackers are ignored. The result is then applied according to its change
 * kind, and its change monitor is kept for the next fetch. Deletion relies on the TreeChanged
 * handler collecting removed views into _listDelete while DeleteFolder runs.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;
using WelmeLio.Core.WEB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using VelriTro.Engine;
using VelriTro.Engine.Actions.ReadDelta;
using VelriTro.Engine.Actions.Update.Folder;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Model.Collection;

namespace VelriTro.WPFGUI.Model.DataBind
{
    public class  FolderSource : DocumentSource
    {
        // Properties
        //  Source
        private SelectFolderViewTree _folderTree;

        //  Delete Folders
        private List<FolderView> _listDelete;

        //  Load
        private ITracker _trackerLoad;
        /// <summary>
        /// Set when a full load is asked for while a fetch is still running; the completion then
        /// drops its result and starts a new full fetch.
        /// </summary>
        private bool _bReprocess;
        /// <summary>
        /// Change monitor from the last applied result, passed to the next fetch; null asks for a
        /// fetch from scratch.
        /// </summary>
        private DeltaRecord _deltaRecord;

        // Constructor
        public FolderSource(SelectFolderViewTree folderTree)
        {
            _folderTree = folderTree;
            _folderTree.TreeChanged += _folderTree_TreeChanged;
            _folderTree.TreeLeafOpening += _folderTree_TreeLeafOpening;
        }

        protected override void DisposeObject()
        {
            if (_folderTree != null)
            {
                _folderTree.TreeChanged -= _folderTree_TreeChanged;
                _folderTree.TreeLeafOpening -= _folderTree_TreeLeafOpening;
                // A null tree is how SyncFetchDeltaFoldersComplete recognises that this source was
                // disposed before a fetch finished.
                _folderTree = null;
            }

            // Pass On
            base.DisposeObject();
        }

        // Start Loading
        public void StartRefresh(bool syncItems)
        {
            StartFetchDeltaFolders(false, syncItems);
        }

        // Add New Folder
        public void AddFolder(Folder folderAdd)
        {
            // With no document or storage the add is skipped without any error.
            if (VelriTroDocument?.VelriTroStorage == null) return;

            VelriTroDocument.VelriTroStorage.FolderStorage.AddItem(folderAdd.ParentID, folderAdd);
        }

        // Update Folder
        public void UpdateFolder(Folder folderUpdate)
        {
            if (VelriTroDocument?.VelriTroStorage == null) return;

            VelriTroDocument.VelriTroStorage.FolderStorage.UpdateItem(folderUpdate);
        }

        //  Delete Folder
        public void DeleteFolder(FolderView folder)
        {
            //  (1) - Create List
            _listDelete = new List<FolderView>();

            //  (2) - Delete
            _folderTree.Remove(folder);

            //  (3) - Update Storage
            if (_listDelete != null)
            {
                // _listDelete was non-null while the tree removed the folder, so the TreeChanged
                // handler collected the removed views; resetting it afterwards stops later tree
                // removals, such as those from an incremental sync, from being collected.
                VelriTroDocument.AsyncUpdate.StartFolderDelete(_listDelete, null);
                _listDelete = null;
            }
        }

        protected override void OnDocumentChanging()
        {
            // Pass On
            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            // (1) - Reset
            _folderTree.Children.Clear();
            // Dropping the change monitor makes the next fetch start from scratch for the new
            // document.
            _deltaRecord = null;

            // (2) - Start Update
            if (VelriTroDocument != null)
            { StartFetchDeltaFolders(true, false); }

            // Pass On
            base.OnDocumentChanged();
        }

        private void _folderTree_TreeLeafOpening(WelmeLio.Core.MVVM.ViewModelTreeSync.BoundTreeRootSync<Guid, FolderView> sender, WelmeLio.Core.MVVM.ViewModelTreeSync.Events.BoundTreeLeafSyncOpeningEventArgs<Guid, FolderView> args)
        {
        }

        /// <summary>
        /// Acts only on Remove events and only while _listDelete exists, which is during
        /// DeleteFolder.
        /// </summary>
        private void _folderTree_TreeChanged(WelmeLio.Core.MVVM.ViewModelTreeSync.BoundTreeRootSync<Guid, FolderView> sender, WelmeLio.Core.MVVM.ViewModelTreeSync.Events.BoundTreeSyncChangeEventArgs<Guid, FolderView> args)
        {
            // (1) - On remove from tree
            if (args.ChangeAction == WelmeLio.Core.Collections.Events.CollectionChangeAction.Remove)
            {
                // (1) - Add to Delete List
                if (_listDelete != null)
                { this._listDelete.Add(args.Item.Model); }
            }
        }

        // Startup Fetch Delta Documents
        private void StartFetchDeltaFolders(bool bFullLoad, bool syncItems)
        {
            // Check State
            if (!HaveDocument) return;

            // Check
            if (_trackerLoad == null)
            {
                if (bFullLoad)
                { _deltaRecord = null; }
                _bReprocess = false;
                // The tracker is kept so the completion can tell whether it belongs to the fetch
                // still in use.
                _trackerLoad = VelriTroDocument.AsyncRead.StartFetchDeltaFolders(
                    _deltaRecord, syncItems,
                    AsyncFetchDeltaFoldersComplete);
            }
            else
            {
                // If a fetch is already running, a non-full request is dropped, including its
                // syncItems value; a full request cancels it and defers the restart to the
                // completion.
                if (bFullLoad)
                {
                    _trackerLoad.Cancel();
                    _bReprocess = true;
                }
            }


        }

        private void AsyncFetchDeltaFoldersComplete(ITracker<FetchDeltaFoldersResult> tracker)
        {
            // UI Thread
            Action<ITracker<FetchDeltaFoldersResult>> actionSync = SyncFetchDeltaFoldersComplete;
            // BeginInvoke queues the handler on the WPF dispatcher and returns without waiting, so
            // the tree is only changed on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(actionSync,tracker);
        }

        private void SyncFetchDeltaFoldersComplete(ITracker<FetchDeltaFoldersResult> tracker)
        {
            // Disposed
            if (_folderTree == null) return;

            // Is for use
            if (tracker != _trackerLoad) return;

            // Done
            _trackerLoad = null;

            // Reprocess
            if (_bReprocess)
            {
                // The cancelled fetch's result is discarded; the full load clears _deltaRecord and
                // always passes syncItems as false.
                StartFetchDeltaFolders(true, false);
                return;
            }

            // Process Result
            var result = tracker.Result;
            // Complete rebuilds the tree, LastMoment only loads or updates, and Incremental also
            // removes deleted folders and, through RemoveNot, those not listed in FoldersSync; any
            // other value leaves the tree as it is, but the monitor is still stored.
            switch (result.Change)
            {
                case DeltaChange.Complete:

                    // Sync
                    _folderTree.Children.Clear();
                    // The lambda copies each fetched folder s into its matching view d when Load
                    // updates rather than adds.
                    _folderTree.Load(result.FoldersUpdate,(s, d) => d.UpdateFrom(s));
                    break;

                case DeltaChange.LastMoment:

                    // Add New
                    _folderTree.Load(result.FoldersUpdate,(s, d) => d.UpdateFrom(s));
                    break;

                case DeltaChange.Incremental:

                    // Add New
                    _folderTree.Load(result.FoldersUpdate,(s, d) => d.UpdateFrom(s));
                    _folderTree.Remove(result.FoldersDelete);
                    _folderTree.RemoveNot(result.FoldersSync);
                    break;
            }

            // Update
            _deltaRecord = result.ChangeMonitor;
        }
    }
}
