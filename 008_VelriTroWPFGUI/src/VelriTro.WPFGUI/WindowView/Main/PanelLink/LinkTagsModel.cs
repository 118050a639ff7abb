/*
 * Lists the tags found on the selected links and changes them. The list is loaded by one
 * background fetch at a time; a request during a fetch cancels it and restarts once its completion
 * reaches the UI thread. On success the list is merged from storage. Adding and removing tags on
 * the links and renaming a tag go through the document's async update. Each command takes an
 * explicit Tag parameter when given, otherwise the typed name or the checked tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.Model.Collection;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
    /// <summary>
    /// Sidebar that lists the tags of the selected links; tags are set on and removed from the links,
    /// and a tag is renamed, by the name entered.
    /// </summary>
    public class LinkTagsModel : LinkBaseModel, ITagContainer
    {
        /// <summary>
        /// The tags shown, with their checked state; commands without a Tag parameter act on the
        /// checked ones.
        /// </summary>
        private readonly SelectTagCollection _tags = new SelectTagCollection();
        private string _tagName = string.Empty;
        private ITracker _trackerLoad;
        /// <summary>
        /// Set when a fetch was requested while one was running, so the completion restarts rather
        /// than showing outdated tags.
        /// </summary>
        private bool _bReprocess;
        private RelayCommand _cmdSelectAll;
        private RelayCommand _cmdSelectNone;
        private RelayCommand _cmdAddTag;
        private RelayCommand _cmdDeleteTag;
        private RelayCommand _cmdTagEdit;

        public LinkTagsModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
        {
            if (!InDesignMode())
            {
                AlignModels();
            }
        }

        public SelectTagCollection Tags => _tags;

        public string TagName
        {
            get => _tagName;
            // Every value is passed through CleanTagNameEdit before it is stored, so the field
            // never holds raw input.
            set => SetAndNotify(ref _tagName, TagHelper.CleanTagNameEdit(value));
        }

        public string LoadingMessage
        {
            get
            {
                if (_trackerLoad != null)
                {
                    return "Loading...";
                }
                return HaveLinks ? string.Empty : "Select one or more links";
            }
        }

        public bool IsLoading => _trackerLoad != null || !HaveLinks;

        /// <summary>
        /// Enabled only while some tag is unchecked, and CommandSelectNone only while at least one
        /// is checked.
        /// </summary>
        public ICommand CommandSelectAll => _cmdSelectAll ??= new RelayCommand(o => _tags.SelectAllItems(true), o => _tags.SelectedCount < _tags.Count);

        public ICommand CommandSelectNone => _cmdSelectNone ??= new RelayCommand(o => _tags.SelectAllItems(false), o => _tags.SelectedCount > 0);

        /// <summary>
        /// Sets a tag (the Tag or tag name given, else the name entered; a new name makes a new tag) on the selected links.
        /// </summary>
        public ICommand CommandAddTag => _cmdAddTag ??= new RelayCommand(ActionAddTag, CanAddTag);

        /// <summary>
        /// Removes the tags given (else the selected ones) from the selected links.
        /// </summary>
        public ICommand CommandDeleteTag => _cmdDeleteTag ??= new RelayCommand(ActionDeleteTag, CanDeleteTag);

        /// <summary>
        /// Renames the tag given (else the one selected) to the name entered.
        /// </summary>
        public ICommand CommandTagEdit => _cmdTagEdit ??= new RelayCommand(ActionTagEdit, CanTagEdit);

        public override LinkPanelType PanelType => LinkPanelType.Tags;

        public override DisplayElements Elements => DisplayElements.LinkTags;

        public override int Frequency => 300;

        public override void StartRefresh(DisplayElements displayElements)
        {
            StartFetchTags();
        }

        protected override void OnDocumentChanging()
        {
            // Clears the tracker so a completion from the old document no longer matches and is
            // ignored.
            _trackerLoad = null;
            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            // The old document's tags are cleared at once; the new list comes from the next fetch.
            _tags.Clear();
            base.OnDocumentChanged();
        }

        protected override void OnSelectionChanged()
        {
            StartFetchTags();
            base.OnSelectionChanged();
        }

        private void ActionAddTag(object objParam)
        {
            // Rechecked here because the command can be executed without its CanExecute being
            // consulted.
            if (!CanAddTag(objParam))
            {
                return;
            }
            // The precedence is a Tag parameter, then a string parameter, then the typed name. For
            // example, with parameter "Work " the cleaned name from CleanTagName is looked up, or
            // created when the second argument allows it.
            Tag tag = objParam as Tag ?? new ContextLocation(VelriTroDocument.VelriTroStorage).GetTag(TagHelper.CleanTagName(objParam as string ?? _tagName), true);
            // The final true adds the tag to the links; ActionDeleteTag passes false for the same
            // call to remove.
            VelriTroDocument.AsyncUpdate.StartUpdateLinkTags(LinkSelection.Links, new[] { tag }, true);
            // Clears the entry box after a successful start, so the same name is not added twice
            // by accident.
            TagName = string.Empty;
        }

        private bool CanAddTag(object objParam)
        {
            // A non-Tag parameter that is not a string falls back to the typed name; whitespace
            // alone is refused.
            return CanUpdateLinks() && (objParam is Tag || !string.IsNullOrWhiteSpace(objParam as string ?? _tagName));
        }

        private void ActionDeleteTag(object objParam)
        {
            // ToList fixes the set of tags before the selection can change while the update runs.
            VelriTroDocument.AsyncUpdate.StartUpdateLinkTags(LinkSelection.Links, ResolveTags(objParam).ToList(), false);
        }

        private bool CanDeleteTag(object objParam)
        {
            return CanUpdateLinks() && ResolveTags(objParam).Any();
        }

        private void ActionTagEdit(object objParam)
        {
            string strName = TagHelper.CleanTagName(_tagName);
            // The rename happens only when no stored tag already has the cleaned name; otherwise
            // nothing happens and the typed name stays.
            if (VelriTroDocument.VelriTroStorage.TagStorage.FindItem(strName) == null)
            {
                // First is safe because CanTagEdit requires exactly one resolved tag. The new name
                // is set on the Clone result, which is then sent as the update.
                Tag tag = (Tag)ResolveTags(objParam).First().Clone();
                tag.Name = strName;
                VelriTroDocument.AsyncUpdate.StartTagUpdate(tag);
                TagName = string.Empty;
            }
        }

        private bool CanTagEdit(object objParam)
        {
            // Needs a non-blank name and exactly one target; two checked tags and no parameter
            // disable renaming.
            return VelriTroDocument.CanUpdate() && !string.IsNullOrWhiteSpace(_tagName) && ResolveTags(objParam).Count() == 1;
        }

        private bool CanUpdateLinks()
        {
            return VelriTroDocument.CanUpdate() && HaveLinks;
        }

        private IEnumerable<Tag> ResolveTags(object objParam)
        {
            if (objParam is Tag tag)
            {
                return new[] { tag };
            }
            // Without a Tag parameter the checked tags are used, which may be none.
            return _tags.GetSelectedItems();
        }

        private void StartFetchTags()
        {
            if (!HaveDocument)
            {
                return;
            }
            if (_trackerLoad == null)
            {
                _bReprocess = false;
                // All selected links go into one fetch, so the list is the union of their tags.
                _trackerLoad = VelriTroDocument.AsyncRead.StartFetchTags(LinkSelection.Links, AsyncFetchTagsComplete);
                RaisePropertyChanged(nameof(LoadingMessage));
                RaisePropertyChanged(nameof(IsLoading));
            }
            else
            {
                // Cancels the running fetch; SyncFetchTagsComplete starts the new one when the
                // cancelled tracker completes.
                _trackerLoad.Cancel();
                _bReprocess = true;
            }
        }

        private void AsyncFetchTagsComplete(ITracker<FetchTagsResult> tracker)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<FetchTagsResult>>(SyncFetchTagsComplete), tracker);
        }

        private void SyncFetchTagsComplete(ITracker<FetchTagsResult> tracker)
        {
            // Completions from a tracker that is no longer current are dropped.
            if (tracker != _trackerLoad)
            {
                return;
            }
            _trackerLoad = null;
            if (_bReprocess)
            {
                StartFetchTags();
                return;
            }
            if (tracker.IsSucessful())
            {
                ITagStorage tagStorage = VelriTroDocument.VelriTroStorage.TagStorage;
                // Keys with no tag left in storage give null from GetItem and are filtered out, so
                // only existing tags are merged into the list.
                _tags.Update(tracker.Result.Tags.Keys.Select(tagStorage.GetItem).Where(tag => tag != null));
                // Entries not among the fetched keys are removed, so a tag no longer on any
                // selected link drops out while the kept entries stay in place.
                _tags.RemoveNot(tracker.Result.Tags.Keys);
            }
            RaisePropertyChanged(nameof(LoadingMessage));
            RaisePropertyChanged(nameof(IsLoading));
        }
    }
}
