/*
 * Drives the tags page of the source panel, whose checked tags choose the links listed elsewhere.
 * A read-only tag source fills the shared tag collection from the current document and is
 * refreshed through IRefreshable by the refresh manager. Collection events are attached only while
 * a document is set. Selection changes notify the parent view model. Begin and end of an inline
 * edit are tracked in _itemEditing and TagNameEditing, and EndEdit validates and saves. Most
 * commands take either the item they were invoked on or fall back to the checked tags. Changes go
 * through the document's async update, after a synchronous confirmation where data is lost or
 * moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using VelriTro.Engine.Actions.ReadDelta;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Model;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.Model.Browser;
using VelriTro.WPFGUI.Model.Collection;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.Model.Helper;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// The tags page of the source panel: the document's tags, the selected ones give the link list; tags are added,
    /// renamed, deleted, merged and cleaned up here.
    /// </summary>
    public class LinkSourceViewModelTags : VelriTroDocumentViewModel, ISourceLinkTags, IRefreshable
    {
        /// <summary>
        /// The parent source view model, told each time the tag selection changes.
        /// </summary>
        private readonly LinkSourceViewModel _linkSourceViewModel;
        private readonly SelectTagViewCollection _viewTags;
        private TagSourceReadonly _tagSource;
        /// <summary>
        /// The item currently in inline edit; set by Tags_BeginEdit and cleared by Tags_EndEdit.
        /// CanSaveEdit refuses while it is null.
        /// </summary>
        private ItemEditSync<Guid, TagView> _itemEditing;
        private string _tagNameEditing;

        public LinkSourceViewModelTags(LinkSourceViewModel linkSourceViewModel) : base(linkSourceViewModel.Zone)
        {
            _linkSourceViewModel = linkSourceViewModel;
            _viewTags = new SelectTagViewCollection();
            // The tag source keeps _viewTags in step with the document's tags; it is given the
            // document in OnDocumentChanged.
            _tagSource = new TagSourceReadonly(new IListCollectionSync<Guid, TagView>[] { _viewTags });
        }

        protected override void DisposeObject()
        {
            // The tag source is disposed after the base, then nulled so a second dispose skips it.
            base.DisposeObject();
            if (_tagSource != null)
            {
                _tagSource.Dispose();
                _tagSource = null;
            }
        }

        protected override void OnDocumentChanging()
        {
            // Handlers are only detached when a document was set, matching OnDocumentChanged,
            // which only attaches them then.
            if (VelriTroDocument != null)
            {
                _viewTags.SelectionChanged -= Tags_SelectionChanged;
                _viewTags.BeginEdit -= Tags_BeginEdit;
                _viewTags.EndEdit -= Tags_EndEdit;
            }
            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            // Given the document even when it is null, so the source stops following the old
            // document.
            _tagSource.VelriTroDocument = VelriTroDocument;
            // Attaching after every detach keeps exactly one subscription per handler across
            // document switches.
            if (VelriTroDocument != null)
            {
                _viewTags.SelectionChanged += Tags_SelectionChanged;
                _viewTags.BeginEdit += Tags_BeginEdit;
                _viewTags.EndEdit += Tags_EndEdit;
            }
            base.OnDocumentChanged();
        }

        public SelectTagViewCollection Tags { get { return _viewTags; } }

        /// <summary>
        /// Tag views taken straight from the collection; ResolveContextTags copies them with ToList
        /// before commands use them.
        /// </summary>
        public IEnumerable<Tag> TagsSelected { get { return _viewTags.GetSelectedItems(); } }

        public string TagNameEditing
        {
            get { return _tagNameEditing; }
            set { SetAndNotify(ref _tagNameEditing, TagHelper.CleanTagNameEdit(value)); }
        }

        public void MoveTo(IEnumerable<string> tagNames)
        {
            foreach (ItemEditSync<Guid, TagView> item in _viewTags)
            {
                // Every tag is set, not only the matching ones: a tag is checked when its name is
                // in the list, ignoring case, and unchecked otherwise. An empty list unchecks all.
                item.IsSelected = tagNames.Contains(item.Model.Name, StringComparer.CurrentCultureIgnoreCase);
            }
        }

        public void CloseEdit(bool bSave)
        {
            // CloseEdit takes a cancel flag, hence the inversion: bSave true closes without
            // cancelling.
            _viewTags.CloseEdit(!bSave);
        }

        public bool CanSaveEdit()
        {
            // Ensure operation is permitted
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;
            // Check validity
            if (_itemEditing == null || string.IsNullOrWhiteSpace(_tagNameEditing))
                return false;
            // Check duplicates
            string strName = TagHelper.CleanTagName(_tagNameEditing);
            // Matching ignores case in the current culture, so "work" collides with an existing
            // "Work".
            TagView tagExisting = _viewTags.Find(t => string.Compare(t.Name, strName, StringComparison.CurrentCultureIgnoreCase) == 0);
            // The match may be the tag being edited itself; renaming "Work" to "work" finds the
            // same tag and is allowed.
            return tagExisting == null || tagExisting == _itemEditing.Model;
        }

        #region Command

        private RelayCommand _cmdCopy;
        public ICommand CommandCut => null;
        public ICommand CommandCopy => _cmdCopy ??= new RelayCommand(ActionCopy, CanCopy);
        public ICommand CommandPaste => null;

        private void ActionCopy(object objParams)
        {
            // Copies the tag the command was invoked on, or all checked tags.
            InteractiveExchange.ToClipBoard(VelriTroDocument, ResolveContextTags(objParams));
        }

        private bool CanCopy(object objParams)
        {
            if (!DocumentCapabilities.CanView(VelriTroDocument))
                return false;
            return ResolveContextTags(objParams).Count > 0;
        }

        private RelayCommand _cmdSelectAll;
        public ICommand CommandSelectAll => _cmdSelectAll ??= new RelayCommand(ActionSelectAll, CanSelectAll);

        private void ActionSelectAll(object objParams)
        {
            _viewTags.SelectAllItems(true);
        }

        private bool CanSelectAll(object objParams)
        {
            // Select All is offered only while at least one tag is unchecked.
            return HaveDocument && _viewTags.SelectedCount < _viewTags.Count;
        }

        private RelayCommand _cmdSelectNone;
        public ICommand CommandSelectNone => _cmdSelectNone ??= new RelayCommand(ActionSelectNone, CanSelectNone);

        private void ActionSelectNone(object objParams)
        {
            _viewTags.SelectAllItems(false);
        }

        private bool CanSelectNone(object objParams)
        {
            return HaveDocument && _viewTags.SelectedCount > 0;
        }

        private RelayCommand _cmdAddTag;
        public ICommand CommandAddTag => _cmdAddTag ??= new RelayCommand(ActionAddTag, CanAddTag);

        private void ActionAddTag(object objParams)
        {
            // The new tag enters edit mode at once. Tags_EndEdit then stores it, or removes it
            // again when the edit is cancelled or invalid, because it is still new.
            TagView tagNew = _viewTags.AddNextName("New Tag");
            _viewTags[tagNew].IsEditing = true;
        }

        private bool CanAddTag(object objParams)
        {
            return DocumentCapabilities.CanUpdate(VelriTroDocument);
        }

        private RelayCommand _cmdTagEdit;
        public ICommand CommandTagEdit => _cmdTagEdit ??= new RelayCommand(ActionTagEdit, CanTagEdit);

        private void ActionTagEdit(object objParams)
        {
            // ResolveContextTag can return null; CanTagEdit keeps this from running then.
            ResolveContextTag(objParams).IsEditing = true;
        }

        private bool CanTagEdit(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;
            return ResolveContextTag(objParams) != null;
        }

        private RelayCommand _cmdDeleteTag;
        public ICommand CommandDeleteTag => _cmdDeleteTag ??= new RelayCommand(ActionDeleteTag, CanDeleteTag);

        private void ActionDeleteTag(object objParams)
        {
            List<Tag> tags = ResolveContextTags(objParams);
            // The count in the message is the resolved set: one invoked tag, or all checked ones.
            if (Confirm("Confirm Delete", "Are you sure you want to delete the " + tags.Count + " selected tag(s)?"))
            {
                VelriTroDocument.AsyncUpdate.StartTagDelete(tags);
            }
        }

        private bool CanDeleteTag(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;
            return ResolveContextTags(objParams).Count > 0;
        }

        private RelayCommand _cmdTagsMerge;
        public ICommand CommandTagsMerge => _cmdTagsMerge ??= new RelayCommand(ActionTagsMerge, CanTagsMerge);

        private void ActionTagsMerge(object objParams)
        {
            List<Tag> tags = TagsSelected.ToList();
            // The target name is the first checked tag's; CanTagsMerge requires at least two
            // checked tags, so tags[0] exists.
            if (Confirm("Confirm Merge", "Are you sure you want to merge the selected tags into '" + tags[0].Name + "'?"))
            {
                VelriTroDocument.AsyncUpdate.StartTagMerge(tags, null);
            }
        }

        private bool CanTagsMerge(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;
            // Merging needs two or more checked tags; an invoked-on item parameter is not
            // considered here.
            return _viewTags.SelectedCount > 1;
        }

        private RelayCommand _cmdTagsRemoveEmpty;
        /// <summary>
        /// Removing empty tags and removing duplicates share CanUpdateTags: only document update
        /// rights are checked, not the selection.
        /// </summary>
        public ICommand CommandTagsRemoveEmpty => _cmdTagsRemoveEmpty ??= new RelayCommand(ActionTagsRemoveEmpty, CanUpdateTags);

        private void ActionTagsRemoveEmpty(object objParams)
        {
            if (Confirm("Confirm Remove Empty", "Are you sure you want to remove all tags with no links?"))
            {
                VelriTroDocument.AsyncUpdate.StartTagRemoveEmpty(null, true);
            }
        }

        private RelayCommand _cmdTagsRemoveDuplicate;
        public ICommand CommandTagsRemoveDuplicate => _cmdTagsRemoveDuplicate ??= new RelayCommand(ActionTagsRemoveDuplicate, CanUpdateTags);

        private void ActionTagsRemoveDuplicate(object objParams)
        {
            if (Confirm("Confirm Remove Duplicate", "Are you sure you want to merge all tags with duplicate names?"))
            {
                VelriTroDocument.AsyncUpdate.StartTagRemoveDuplicate();
            }
        }

        private bool CanUpdateTags(object objParams)
        {
            return DocumentCapabilities.CanUpdate(VelriTroDocument);
        }

        #endregion Command

        #region Push Command

        private RelayCommand _cmdCopyLocationToQuickLinks;
        public ICommand CommandCopyLocationToQuickLinks => _cmdCopyLocationToQuickLinks ??= new RelayCommand(ActionCopyLocationToQuickLinks, CanPushLocation);

        private void ActionCopyLocationToQuickLinks(object objParams)
        {
            // Copy asks no confirmation; the move commands confirm first because their message
            // warns that the tags will be deleted.
            PushLocation("Quick Links", objParams, false);
        }

        private RelayCommand _cmdMoveLocationToQuickLinks;
        public ICommand CommandMoveLocationToQuickLinks => _cmdMoveLocationToQuickLinks ??= new RelayCommand(ActionMoveLocationToQuickLinks, CanPushLocation);

        private void ActionMoveLocationToQuickLinks(object objParams)
        {
            if (Confirm("Confirm Move", "Are you sure you want to move the selected tags to Quick Links? Note that the links will be transferred and the tags deleted!"))
            {
                PushLocation("Quick Links", objParams, true);
            }
        }

        private RelayCommand _cmdCopyLocationToLandingZone;
        public ICommand CommandCopyLocationToLandingZone => _cmdCopyLocationToLandingZone ??= new RelayCommand(ActionCopyLocationToLandingZone, CanPushLocation);

        private void ActionCopyLocationToLandingZone(object objParams)
        {
            PushLocation("Landing Zone", objParams, false);
        }

        private RelayCommand _cmdMoveLocationToLandingZone;
        public ICommand CommandMoveLocationToLandingZone => _cmdMoveLocationToLandingZone ??= new RelayCommand(ActionMoveLocationToLandingZone, CanPushLocation);

        private void ActionMoveLocationToLandingZone(object objParams)
        {
            if (Confirm("Confirm Move", "Are you sure you want to move the selected tags to the L.Z.? Note that the links will be transferred and the tags deleted!"))
            {
                PushLocation("Landing Zone", objParams, true);
            }
        }

        private void PushLocation(string pathConstruct, object objParams, bool bMove)
        {
            // The resolved tags become one tag path through MakeTagPath, pushed into the named
            // construct; bMove selects moving instead of copying.
            VelriTroDocument.AsyncUpdate.StartConstructLocationPush(pathConstruct, ResolveContextTags(objParams).MakeTagPath(), bMove);
        }

        private bool CanPushLocation(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
                return false;
            return ResolveContextTags(objParams).Count > 0;
        }

        #endregion Push Command

        #region Link Command

        private RelayCommand _cmdLinkOpen;
        public ICommand CommandLinkOpen => _cmdLinkOpen ??= new RelayCommand(ActionLinkOpen, CanLinkOpen);

        private void ActionLinkOpen(object objParams)
        {
            BrowserCommandParams browserCommandParams = objParams as BrowserCommandParams;
            // The count of links opened is capped by the user setting "Browser/MaxOpen", 10 when
            // unset.
            int topBrowse = AppFacilities.UserSettings.GetValue("Browser/MaxOpen", 10);
            // When the command comes from a plain menu, browserCommandParams is null, so browser
            // and open mode are passed as null and each link keeps its own in
            // SyncFetchBrowseLinksComplete.
            VelriTroDocument.AsyncRead.StartFetchBrowseLinks(
                new SourceSelection(ResolveContextTags(objParams)),
                topBrowse,
                browserCommandParams?.BrowserEntry?.Identity,
                browserCommandParams?.OpenMode,
                AsyncFetchBrowseLinksComplete);
        }

        private bool CanLinkOpen(object objParams)
        {
            if (!DocumentCapabilities.CanView(VelriTroDocument))
                return false;
            return ResolveContextTags(objParams).Count > 0;
        }

        private void AsyncFetchBrowseLinksComplete(ITracker<FetchBrowseLinksResult> trackerResult)
        {
            Action<ITracker<FetchBrowseLinksResult>> syncDelgate = SyncFetchBrowseLinksComplete;
            // The message to the zone is sent from the UI thread, not the thread that finished the
            // fetch.
            Application.Current.Dispatcher.BeginInvoke(syncDelgate, trackerResult);
        }

        private void SyncFetchBrowseLinksComplete(ITracker<FetchBrowseLinksResult> trackerResult)
        {
            FetchBrowseLinksResult result = trackerResult.Result;
            // A null result or no links opens nothing.
            if (result != null && result.Links.Count > 0)
            {
                Zone.SendOneBubble(this, new MsgOpenBrowserLinks(result.Links.Select(lv => new OpenLinkRef()
                {
                    LinkUrl = lv.FullPath,
                    BrowserID = result.BrowserID ?? lv.BrowserID,
                    OpenMode = result.OpenMode ?? lv.OpenMode
                })));
            }
        }

        #endregion Link Command

        #region Internal

        private bool Confirm(string strName, string strMessage)
        {
            MsgActionConfirmSingle msg = new MsgActionConfirmSingle()
            {
                Name = strName,
                Message = strMessage
            };
            // SendOne is followed directly by reading Proceed, so the confirmation must be
            // answered while SendOne runs.
            ZoneApplication.Current.Mediator.SendOne(this, msg);
            return msg.Proceed;
        }

        /// <summary>
        /// The tag the command was invoked on, or the one selected tag
        /// </summary>
        private ItemEditSync<Guid, TagView> ResolveContextTag(object objParams)
        {
            if (objParams is ItemEditSync<Guid, TagView> item)
                return item;
            // Null when no tag or more than one tag is checked, which disables rename.
            return _viewTags.SelectedCount == 1 ? _viewTags.FirstSelectedEntry() : null;
        }

        /// <summary>
        /// The tag the command was invoked on, or the selected tags (context menu, browser menu)
        /// </summary>
        private List<Tag> ResolveContextTags(object objParams)
        {
            // The item the command was invoked on wins over the selection, so a context menu on an
            // unchecked tag acts on that tag only.
            if (objParams is ItemEditSync<Guid, TagView> item)
                return new List<Tag> { item.Model };
            return TagsSelected.ToList();
        }

        DisplayElements IRefreshable.Elements => DisplayElements.Tags;

        /// <summary>
        /// Tag refreshes run at most every 750 milliseconds, slower than the 300 of the link
        /// panels.
        /// </summary>
        int IRefreshable.Frequency => 750;

        void IRefreshable.StartRefresh(DisplayElements displayElements)
        {
            // The flag is true only when all bits of DisplayElements.Tags were marked for this
            // refresh.
            _tagSource.StartRefresh((displayElements & DisplayElements.Tags) == DisplayElements.Tags);
        }

        private void Tags_SelectionChanged(BoundItemCollectionSync<Guid, TagView, ItemEditSync<Guid, TagView>> sender, BoundSelectChangeSyncEventArgs<Guid, TagView> args)
        {
            // Any change of checked tags makes the parent announce a new selector, so the link
            // list follows the checked tags.
            _linkSourceViewModel.SendSelectorChangedMessage();
        }

        private void Tags_BeginEdit(BoundItemCollectionSync<Guid, TagView, ItemEditSync<Guid, TagView>> sender, BoundSelectEditSyncEventArgs<Guid, TagView> args)
        {
            _itemEditing = args.Item;
            // Seeds the edit box with the current name, so a rename starts from it.
            TagNameEditing = args.Item.Model.Name;
        }

        private void Tags_EndEdit(BoundItemCollectionSync<Guid, TagView, ItemEditSync<Guid, TagView>> sender, BoundSelectEditSyncEventArgs<Guid, TagView> args)
        {
            TagView tag = args.Item.Model;
            // Saving is checked again here: a cancelled edit, a blank name or a duplicate name
            // stores nothing.
            if (!args.Cancelled && CanSaveEdit())
            {
                tag.Name = _tagNameEditing;
                if (tag.IsNew())
                {
                    // A new tag is stored directly. A refresh message for Tags and LinkTags goes
                    // to all, since no async update runs that would trigger one.
                    VelriTroDocument.VelriTroStorage.TagStorage.AddItem(tag);
                    Zone.Mediator.SendAll(this, new MsgRefreshView(DisplayElements.Tags | DisplayElements.LinkTags));
                }
                else
                {
                    // Existing tags are renamed through the async update instead.
                    VelriTroDocument.AsyncUpdate.StartTagUpdate(tag);
                }
            }
            else if (tag.IsNew())
            {
                // An unsaved new tag is removed, so no placeholder like the one from ActionAddTag
                // is left in the list.
                _viewTags.Remove(tag);
            }
            // Cleared in every path, so CanSaveEdit refuses until the next edit begins.
            _itemEditing = null;
        }

        #endregion Internal
    }
}
