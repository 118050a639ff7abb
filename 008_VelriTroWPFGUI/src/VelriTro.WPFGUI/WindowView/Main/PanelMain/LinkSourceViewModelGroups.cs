/*
 * Maintains the list of location groups shown for a link source, kept in a selectable collection
 * loaded from a group store built on the current document's storage. The document-change hooks
 * detach the collection's event handlers, drop the store and clear the list, then reattach the
 * handlers, build a new store and reload. The add, edit and delete commands write to the store
 * first and then mirror the change into the collection; edit opens an inline editor that calls
 * back to check names and refresh one entry. Selection changes, edits and an emptied list notify
 * the owning LinkSourceViewModel, and Selection_Check keeps one entry selected while the list is
 * not empty.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.LocationGroupStore;
using VelriTro.Engine.Function.LocationGroupStore.Interface;
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.Storage.Contract.Common;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.Model.Collection;
using VelriTro.WPFGUI.Model.Helper;
using VelriTro.WPFGUI.WindowView.EditGroup.Params;
using VelriTro.WPFGUI.WindowView.EditGroup;
using VelriTro.WPFGUI.WindowView.Shared;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    public class LinkSourceViewModelGroups : VelriTroDocumentViewModel, ISourceLinkGroup, IRefreshable
    {
        private readonly LinkSourceViewModel _linkSourceViewModel;
        /// <summary>
        /// Null whenever no document is loaded; it is set only in OnDocumentChanged, so every store
        /// call sits behind a document check or a command that needs one.
        /// </summary>
        private ILocationGroupStore _groupStore;
        private SelectLocationGroupCollection _viewLocationGroups;
        private string _newLocationGroupName = string.Empty;
        private RelayCommand _cmdLocationGroupAdd, _cmdLocationGroupDelete, _cmdLocationGroupEdit;

        public LinkSourceViewModelGroups(LinkSourceViewModel linkSourceViewModel)
            : base(linkSourceViewModel.Zone)
        {
            _linkSourceViewModel = linkSourceViewModel;
            // The collection object is created once and lives across document switches; only its
            // contents and event subscriptions change.
            _viewLocationGroups = new SelectLocationGroupCollection();

            // In the designer there is no document or zone data, so the models are not aligned.
            if (!InDesignMode())
            {
                AlignModels();
            }
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();

            if (_groupStore != null)
                _groupStore = null;

            if (_viewLocationGroups != null)
                _viewLocationGroups = null;
        }

        protected override void OnDocumentChanging()
        {
            if (VelriTroDocument != null)
            {
                // update Collections
                _viewLocationGroups.CollectionChanged -= LocationGroups_CollectionChanged;
                _viewLocationGroups.SelectionChanged -= ViewLocationGroupsDocument_SelectionChanged;

                // Clear store
                _groupStore = null;

                // refresh display
                _viewLocationGroups.Clear();
            }

            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            if (VelriTroDocument != null)
            {
                // update Collections
                _viewLocationGroups.CollectionChanged += LocationGroups_CollectionChanged;
                // Handlers are attached before Load, so any change events Load raises reach
                // Selection_Check and the first group gets selected.
                _viewLocationGroups.SelectionChanged += ViewLocationGroupsDocument_SelectionChanged;

                // Update store
                _groupStore = new LocationGroupStoreStorage(VelriTroDocument.VelriTroStorage);

                // refresh display
                _viewLocationGroups.Load(_groupStore.FetchLocationGroupEntrys());
            }

            // Raised even when there is no document, so bindings pick up the emptied collection.
            this.RaisePropertyChanged(nameof(LocationGroupsDocument));

            base.OnDocumentChanged();
        }

        public string NewLocationGroupDocumentName
        {
            get { return _newLocationGroupName; }
            set
            {
                // clean value
                value = LocationGroupHelper.CleanLocationGroupNameEdit(value);

                SetAndNotify(ref _newLocationGroupName, value);
            }
        }

        public LocationGroupEntry GroupSelected
        {
            get
            {
                // Gives only the light entry model of the first selected item; LoadGroupSelected
                // below loads the full group from the store by its ID.
                ItemSelectSync<Guid, LocationGroupEntry> entry = _viewLocationGroups.FirstSelectedEntry();
                if (entry != null)
                {
                    return entry.Model;
                }

                return null;
            }
        }

        public SelectLocationGroupCollection LocationGroupsDocument
        {
            get
            {
                return _viewLocationGroups;
            }
        }

        internal LocationGroup LoadGroupSelected()
        {
            // Guards against using the store while it is null between documents.
            if (!HaveDocument)
                return null;

            ItemSelectSync<Guid, LocationGroupEntry> entry = _viewLocationGroups.FirstSelectedEntry();
            if (entry != null)
            {
                return _groupStore.LoadLocationGroup(entry.Model.ID);
            }

            return null;
        }

        public ICommand CommandCut
        {   // there is no commands nor methods for cut at this level sinch there is no items
            get { return null; }
        }

        public ICommand CommandCopy
        {   // there is no commands nor methods for copy at this level sinch there is no items
            get { return null; }
        }

        public ICommand CommandPaste
        {   // there is no commands nor methods for paste at this level sinch there is no items
            get { return null; }
        }

        public ICommand CommandLocationGroupAdd
        {
            get
            {
                // Created lazily and cached, so bindings always get the same command instance.
                if (_cmdLocationGroupAdd == null)
                    _cmdLocationGroupAdd = new RelayCommand(ActionLocationGroupAdd, CanLocationGroupAdd);

                return _cmdLocationGroupAdd;
            }
        }

        public ICommand CommandLocationGroupDelete
        {
            get
            {
                if (_cmdLocationGroupDelete == null)
                    _cmdLocationGroupDelete = new RelayCommand(ActionLocationGroupDelete, CanLocationGroupDelete);

                return _cmdLocationGroupDelete;
            }
        }

        public ICommand CommandLocationGroupEdit
        {
            get
            {
                if (_cmdLocationGroupEdit == null)
                    _cmdLocationGroupEdit = new RelayCommand(ActionLocationGroupEdit, CanLocationGroupEdit);

                return _cmdLocationGroupEdit;
            }
        }

        /*************
         * Locations Action/Can
         **********/
        private void ActionLocationGroupAdd(object objParams)
        {
            // The helper returns an entry for the typed name; it is taken out of the view, saved
            // to the store, then added back, so the store holds the group before the view shows it
            // again. The index from Add is used to open the editor on the new item.
            LocationGroupEntry entry = LocationGroupCollectionHelper.AddNextName(_viewLocationGroups, _newLocationGroupName);

            _viewLocationGroups.Remove(entry);
            _groupStore.AddLocationGroupEntry(entry);
            int index = _viewLocationGroups.Add(entry);
            // Goes through the setter, so the cleared value is also cleaned and notified to the
            // view.
            NewLocationGroupDocumentName = string.Empty;

            ShowLocationGroupEdit(_viewLocationGroups[index]);
        }

        private bool CanLocationGroupAdd(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            // Adding is refused when the collection already contains an entry with the typed name.
            return !LocationGroupCollectionHelper.ContainsName(_viewLocationGroups, _newLocationGroupName);
        }

        private void ActionLocationGroupEdit(object objParams)
        {
            // The capability check is repeated here because the action can run without CanExecute
            // having been consulted.
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return;

            // May be null; ShowLocationGroupEdit then does nothing.
            ItemSelectSync<Guid , LocationGroupEntry> itemCheck = ResolveContextLocationGroup(objParams);

            ShowLocationGroupEdit(itemCheck);
        }

        private bool CanLocationGroupEdit(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            return HaveContextLocationGroup(objParams);
        }

        private void ActionLocationGroupDelete(object objParams)
        {
            // Only one entry is resolved, the first selected, even when several are selected.
            ItemSelectSync<Guid, LocationGroupEntry> itemRemove = ResolveContextLocationGroups(objParams);

            // confirm
            MsgActionConfirmSingle confirm = new MsgActionConfirmSingle();
            confirm.Name = "Confirm Delete";
            confirm.Message = "Are you sure you want to delete this Group?";
            // Proceed is read right after SendOne returns, so whatever handles the confirmation
            // must set it during that call.
            ZoneApplication.Current.Mediator.SendOne(this, confirm);

            if (confirm.Proceed)
            {
                SelectLocationGroupCollection collection = itemRemove.Owner as SelectLocationGroupCollection;
                // An entry whose owner is not a SelectLocationGroupCollection is removed neither
                // from the store nor from the view.
                if (collection != null)
                {
                    // The store entry is deleted before the view entry, and the view removal
                    // triggers Selection_Check to pick a new selection.
                    _groupStore.RemoveLocationGroupEntry(itemRemove.ID);
                    collection.Remove(itemRemove.Model);
                }
            }
        }

        private bool CanLocationGroupDelete(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;

            return HaveContextLocationGroups(objParams);
        }

        /*************
         * IRefreshable
         **********/
        DisplayElements IRefreshable.Elements
        {
            get
            {
                // Reports which display elements this refreshable covers.
                return DisplayElements.LocationGroups;
            }
        }

        int IRefreshable.Frequency
        {
            get
            {
                return 750;
            }
        }

        /// <summary>
        /// Empty body: refresh requests leave this list untouched.
        /// </summary>
        void IRefreshable.StartRefresh(DisplayElements displayElements)
        {
        }

        /*****************
         * Helper - LocationGroup
         ***********/

        private bool HaveContextLocationGroup(object objParams)
        {
            if (!HaveDocument)
                return false;

            if (objParams == null)
            {
                // have selection
                return _viewLocationGroups.SelectedCount == 1;
            }
            else
            {
                // there is a param this had better be one.
                return objParams is ItemSelectSync<Guid, LocationGroupEntry>;
            }
        }

        private ItemSelectSync<Guid, LocationGroupEntry> ResolveContextLocationGroup(object objParams)
        {
            if (!HaveDocument)
                return null;

            if (objParams == null)
            {
                // With zero or several selected entries this falls through and returns null.
                if (_viewLocationGroups.SelectedCount == 1)
                {
                    return _viewLocationGroups.FirstSelectedEntry();
                }
            }
            else
            {
                // A parameter of any other type yields null.
                return objParams as ItemSelectSync<Guid, LocationGroupEntry>;
            }

            return null;
        }

        private bool HaveContextLocationGroups(object objParams)
        {
            if (!HaveDocument)
                return false;

            if (objParams == null)
            {
                // have selection
                return _viewLocationGroups.SelectedCount > 0;
            }
            else
            {
                // there is a param this had better be one.
                return objParams is ItemSelectSync<Guid, LocationGroupEntry>;
            }
        }

        private ItemSelectSync<Guid, LocationGroupEntry> ResolveContextLocationGroups(object objParams)
        {
            if (!HaveDocument)
                return null;

            if (objParams == null)
            {
                // Returns the first selected entry, or whatever FirstSelectedEntry gives when
                // nothing is selected.
                return _viewLocationGroups.FirstSelectedEntry();
            }
            else
            {
                ItemSelectSync<Guid, LocationGroupEntry> entry = objParams as ItemSelectSync<Guid, LocationGroupEntry>;
                if (entry != null)
                {
                    return entry;
                }
            }

            return null;
        }

        private void LocationGroups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Add, Remove and Reset all re-run the selection check; other actions such as Replace
            // or Move are ignored.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    Selection_Check();
                    break;

                case NotifyCollectionChangedAction.Reset:
                    Selection_Check();
                    break;
            }
        }

        private void ViewLocationGroupsDocument_SelectionChanged(BoundItemCollectionSync<Guid, LocationGroupEntry, ItemSelectSync<Guid, LocationGroupEntry>> sender, BoundSelectChangeSyncEventArgs<Guid, LocationGroupEntry> args)
        {
            _linkSourceViewModel.SendSelectorChangedMessage();
        }

        private void ShowLocationGroupEdit(ItemSelectSync<Guid, LocationGroupEntry> itemCheck)
        {
            // A null item or one owned by another collection opens no editor.
            SelectLocationGroupCollection collection = itemCheck?.Owner as SelectLocationGroupCollection;
            if (collection != null)
            {
                // The editor gets the document, the group ID and two callbacks: one to check name
                // uniqueness and one to report a saved change.
                EditGroupParams parms = new EditGroupParams(VelriTroDocument
                    , itemCheck.ID
                    , GroupCheckNameCallback
                    , GroupUpdateCallback);

                base.ViewManager.ShowViewInline<WindowEditGroupModel>(this, re =>
                {
                    re.EditSource = parms;
                });
            }
        }

        private bool GroupCheckNameCallback(Guid groupID, string name)
        {
            // The comparison ignores case, since the third argument of string.Compare is true.
            LocationGroupEntry checkEntry = _viewLocationGroups.Find(t => string.Compare(t.Name, name, true) == 0);

            // A name is accepted if no group has it or only the edited group has it. Renaming
            // group A to "alpha" while group B is "Alpha" gives false; renaming A to its own name
            // in another case gives true.
            return (checkEntry == null || checkEntry.ID == groupID);
        }

        private void GroupUpdateCallback(Guid groupID)
        {
            // The entry is fetched again from the store, so the view shows what the editor saved
            // and not the editor's own copy.
            LocationGroupEntry entry = _groupStore.FetchLocationGroupEntry(groupID);
            _viewLocationGroups.Update(new LocationGroupEntry[] { entry });

            _linkSourceViewModel.SendSelectorChangedMessage();
        }

        private void Selection_Check()
        {
            // For example, three groups with none selected: the first becomes selected, which can
            // raise SelectionChanged and notify the owner.
            if (_viewLocationGroups.Count > 0 && _viewLocationGroups.SelectedCount == 0)
            {
                _viewLocationGroups[0].IsSelected = true;
            }

            if (_viewLocationGroups.Count == 0)
            {
                // When the list is empty but the owner still holds a selected group, it is told so
                // it can clear that stale selection.
                if (_linkSourceViewModel?.Selection?.Group != null)
                {
                    _linkSourceViewModel.SendSelectorChangedMessage();
                }
            }
        }
    }
}
