/*
 * Coordinates the link-source pane, which has five sub-view models (folders, tags, groups, views
 * and the search filter). Each one is created and registered with the zone in the constructor, and
 * the owner tracks which one is on screen through a current page and a matching source type.
 * Changing the page re-notifies the old and new page flags and updates the source type. On every
 * page except the filter, it then announces the new selection through SendSelectorChangedMessage.
 * That method clears the cached SourceSelection, quietly reapplies the filter, broadcasts
 * MsgSourceSelectorChanged and sets the link checker's current folder. MoveTo parses a location
 * path, moves the matching sub-model and brackets the page change with a HoldState. LoadLayout and
 * SaveLayout go through a metadata store that is rebuilt for each new document and keyed by the
 * source type and the selected item's ID.
 */
using System;
using System.Linq;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Events;
using VelriTro.Engine.Function.LocationMetaStore;
using VelriTro.Engine.Function.LocationMetaStore.Helper;
using VelriTro.Engine.Function.LocationMetaStore.Model;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Constant;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    public class LinkSourceViewModel : VelriTroDocumentViewModel, ISourceSelector
    {
        #region -	Constructors	  -

        public LinkSourceViewModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
        {
            // The same instances are handed out later by LinkSource and the Source* properties for
            // the whole life of this view model; each receives this owner so it can call back.
            _linkSourceViewModelFolders = Zone.Registery.Add(new LinkSourceViewModelFolders(this));
            _linkSourceViewModelTags = Zone.Registery.Add(new LinkSourceViewModelTags(this));
            _linkSourceViewModelGroups = Zone.Registery.Add(new LinkSourceViewModelGroups(this));
            _linkSourceViewModelViews = Zone.Registery.Add(new LinkSourceViewModelViews(this));
            _linkSourceViewModelFilter = Zone.Registery.Add(new LinkSourceViewModelFilter(this));
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        protected override void OnDocumentChanging()
        {
            var persistence = VelriTroDocument; // keep reference variable

            // The store wraps the outgoing document's storage, so it is dropped before the base
            // class handles the change.
            locationMetaStore = null;

            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            if (VelriTroDocument != null)
            {
                // A fresh store is built over the new document's storage every time a document
                // arrives.
                locationMetaStore = new LocationMetaStoreStorage(VelriTroDocument.VelriTroStorage);
            }
            else
            {
                // With no document open, the pane falls back to the folders page.
                NavigatedLocation = SourcePage.Folders;
            }

            base.OnDocumentChanged();
        }

        #endregion
        #region -	Private Fields	  -

        private readonly LinkSourceViewModelFolders _linkSourceViewModelFolders;
        private readonly LinkSourceViewModelTags    _linkSourceViewModelTags;
        private readonly LinkSourceViewModelGroups  _linkSourceViewModelGroups;
        private readonly LinkSourceViewModelViews   _linkSourceViewModelViews;
        private readonly LinkSourceViewModelFilter  _linkSourceViewModelFilter;
        /// <summary>
        /// Used only by MoveTo and SendSelectorChangedMessage to control when the selector-changed
        /// message is sent during a programmatic move.
        /// </summary>
        private readonly HoldState _holdViewChange = new HoldState();

        /// <summary>
        /// Built lazily by Selection and reset to null on every selector-changed message, so it
        /// always reflects the last announced page.
        /// </summary>
        private SourceSelection _sourceSelection;
        private SourcePage _sourcePage;
        /// <summary>
        /// Follows the page for every page except the filter, which leaves it unchanged; selection
        /// and layouts then keep using the last non-filter page's type.
        /// </summary>
        private SourceType _sourceType;
        private LocationMetaStoreStorage locationMetaStore;

        #endregion
        #region -	Properties	      -

        /// <summary>
        /// Returns the sub-model for the current page; null only for a page value outside the five
        /// handled cases.
        /// </summary>
        public ISourceLink LinkSource
        {
            get
            {
                switch (_sourcePage)
                {
                    case SourcePage.Folders: return _linkSourceViewModelFolders;
                    case SourcePage.Tags:    return _linkSourceViewModelTags;
                    case SourcePage.Groups:  return _linkSourceViewModelGroups;
                    case SourcePage.Views:   return _linkSourceViewModelViews;
                    case SourcePage.Filter:   return _linkSourceViewModelFilter;
                }

                return null;
            }
        }

        public LinkSourceViewModelFolders SourceFolders { get { return _linkSourceViewModelFolders; } }
        public LinkSourceViewModelTags    SourceTags { get { return _linkSourceViewModelTags; } }
        public LinkSourceViewModelGroups  SourceGroups { get { return _linkSourceViewModelGroups; } }
        public LinkSourceViewModelViews   SourceViews { get { return _linkSourceViewModelViews; } }
        public LinkSourceViewModelFilter  SourceFilter { get { return _linkSourceViewModelFilter; } }

        public SourcePage NavigatedLocation
        {
            get { return _sourcePage; }
            set
            {
                // The old page is captured before the set so its Showing flag can be re-notified
                // and read as false.
                SourcePage oldPage = _sourcePage;

                // The whole block runs only when SetAndNotify reports a change; setting the
                // current page again does nothing.
                if (SetAndNotify(ref _sourcePage, value))
                {
                    switch (oldPage)
                    {
                        case SourcePage.Folders: RaisePropertyChanged("ShowingLocationFolders"); break;
                        case SourcePage.Tags:    RaisePropertyChanged("ShowingLocationTags"); break;
                        case SourcePage.Groups:  RaisePropertyChanged("ShowingLocationGroups"); break;
                        case SourcePage.Views:   RaisePropertyChanged("ShowingLocationViews"); break;
                        case SourcePage.Filter:   RaisePropertyChanged("ShowingFilter"); break;
                    }


                    switch (_sourcePage)
                    {
                        case SourcePage.Folders: 
                            _sourceType = SourceType.Folder;
                            RaisePropertyChanged("ShowingLocationFolders");
                            SendSelectorChangedMessage();
                            break;
                        case SourcePage.Tags: 
                            _sourceType = SourceType.Tags;
                            RaisePropertyChanged("ShowingLocationTags");
                            SendSelectorChangedMessage();
                            break;
                        case SourcePage.Groups:
                            _sourceType = SourceType.Group;
                            RaisePropertyChanged("ShowingLocationGroups");
                            SendSelectorChangedMessage();
                            break;
                        case SourcePage.Views:
                            _sourceType = SourceType.View;
                            RaisePropertyChanged("ShowingLocationViews");
                            SendSelectorChangedMessage();
                            break;
                        // The filter page neither changes the source type nor sends the selector
                        // message.
                        case SourcePage.Filter:
                            RaisePropertyChanged("ShowingFilter");
                            break;
                    }

                    RaisePropertyChanged("LinkSource");
                    RaisePropertyChanged("NavigatedLocationName");
                }
            }
        }

        public String NavigatedLocationName
        {
            get
            {
                switch (_sourcePage)
                {
                    case SourcePage.Folders: return "Folders";
                    case SourcePage.Tags:    return "Tags";
                    case SourcePage.Groups:  return "Groups";
                    case SourcePage.Views:   return "Views";
                    case SourcePage.Filter:   return "Search";
                }

                return String.Empty;
            }
        }

        public Boolean ShowingLocationFolders 
        { 
            get { return _sourcePage == SourcePage.Folders; }
            // A false value is ignored, so only the control being checked navigates; unchecking
            // the previous one does not reset the page. The same applies to the four setters
            // below.
            set { if (value) NavigatedLocation = SourcePage.Folders; }
        }
        public Boolean ShowingLocationTags 
        { 
            get { return _sourcePage == SourcePage.Tags; }
            set { if (value) NavigatedLocation = SourcePage.Tags; }
        }
        public Boolean ShowingLocationGroups 
        { 
            get { return _sourcePage == SourcePage.Groups; }
            set { if (value) NavigatedLocation = SourcePage.Groups; }
        }
        public Boolean ShowingLocationViews 
        { 
            get { return _sourcePage == SourcePage.Views; }
            set { if (value) NavigatedLocation = SourcePage.Views; }
        }
        public Boolean ShowingFilter 
        { 
            get { return _sourcePage == SourcePage.Filter; }
            set { if (value) NavigatedLocation = SourcePage.Filter; }
        }

        public SourceSelection Selection
        {
            get
            {
                // Rebuilt from the current source type after each reset, for example when a folder
                // page change clears the cache and the next read picks up the newly selected
                // folder.
                if (_sourceSelection == null)
                {
                    _sourceSelection = CreateSourceSelection();
                }

                return _sourceSelection;
            }
        }
        public SourcePage SourcePage { get { return _sourcePage; } }
        public SourceType SourceType { get { return _sourceType; } }

        #endregion

        #region -	Public Methods	  -

        /// <summary>
        /// Example: with the Folder type and a selected folder, the layout is looked up under
        /// Folders and that folder's ID. When nothing is selected (no ID) or the store has no saved
        /// layout, a default is built from Selection.
        /// </summary>
        public LocationLayout LoadLayout()
        {
            LocationLayout layoutLoad = null;
            LocationType layoutType = GetLayoutType();
            Guid? layoutID = GetLayoutID();

            if (layoutID != null)
            {
                layoutLoad = locationMetaStore.LoadLocationLayout(layoutType, layoutID.Value);
            }
            if (layoutLoad == null)
            {
                layoutLoad = LocationMetaHelper.CreateDefaultLayout(Selection);
            }

            return layoutLoad;
        }

        /// <summary>
        /// Nothing is saved when no item is selected, because there is then no ID to key the
        /// layout.
        /// </summary>
        public void SaveLayout(LocationLayout locationLayout)
        {
            LocationType layoutType = GetLayoutType();
            Guid? layoutID = GetLayoutID();

            if (layoutID != null)
            {
                locationMetaStore.SaveLocationLayout(layoutType, layoutID.Value, locationLayout);
            }
        }

        public void MoveTo(String locationPath)
        {
            if (!HaveDocument)
            {
                return;
            }

            LocationParser locationParser = new LocationParser(locationPath);

            // SendSelectorChangedMessage checks this hold through EventTest when the page setter
            // calls it during the move.
            _holdViewChange.Hold();

            // Only folder, tag and view locations are handled; any other content leaves the page
            // and sub-models unchanged, though the release check below still runs.
            switch (locationParser.Content)
            {
                case ViewType.Folder:
                    // Only the first parsed folder path is used, or null when the path has none.
                    _linkSourceViewModelFolders.MoveTo(locationParser.FolderPaths.FirstOrDefault());
                    NavigatedLocation = SourcePage.Folders;
                    break;
                case ViewType.Tags:
                    _linkSourceViewModelTags.MoveTo(locationParser.Tags);
                    NavigatedLocation = SourcePage.Tags;
                    break;
                case ViewType.View:
                    _linkSourceViewModelViews.MoveTo(locationParser.OpenTypes.FirstOrDefault());
                    NavigatedLocation = SourcePage.Views;
                    break;
            }

            // The message is sent here when Release returns true, which also covers a move onto
            // the page already shown, where the setter sends nothing.
            if (_holdViewChange.Release())
            {
                SendSelectorChangedMessage();
            }
        }

        internal void SendSelectorChangedMessage()
        {
            // Nothing is announced without a document, as there is no link check manager to
            // update.
            if (!HaveDocument)
            {
                return;
            }
            if (!_holdViewChange.EventTest())
            {
                return;
            }

            // The cache is cleared before the broadcast so handlers that read Selection get the
            // new one.
            _sourceSelection = null;
            _linkSourceViewModelFilter.SilentlyApplyCurrent();
            Zone.Mediator.SendAll(this, new MsgSourceSelectorChanged());

            // On the folder type, the link checker follows the selected folder's ID, or null if
            // none is selected. Tags, groups and views clear it.
            switch (_sourceType)
            {
                case SourceType.Folder: VelriTroDocument.LinkCheckManager.CurrentFolderID = SourceFolders.FolderSelected?.ID; break;
                case SourceType.Tags: 
                case SourceType.Group:
                case SourceType.View: VelriTroDocument.LinkCheckManager.CurrentFolderID = null; break;
            }
        }

        #endregion

        #region -	Private Methods	  -

        /// <summary>
        /// Groups are loaded through the sub-model, and views fall back to OpenType.Local when none
        /// is selected. Null is returned for any other source type.
        /// </summary>
        private SourceSelection CreateSourceSelection()
        {
            switch (SourceType)
            {
                case SourceType.Folder:
                    return new SourceSelection(_linkSourceViewModelFolders.FolderSelected, _linkSourceViewModelFolders.SelectionPath);
                case SourceType.Tags:
                    return new SourceSelection(_linkSourceViewModelTags.TagsSelected);
                case SourceType.Group:
                    return new SourceSelection(_linkSourceViewModelGroups.LoadGroupSelected());
                case SourceType.View:
                    return new SourceSelection(_linkSourceViewModelViews.ViewSelected ?? OpenType.Local);
            }

            return null;
        }

        private LocationType GetLayoutType()
        {
            switch (_sourceType)
            {
                case SourceType.Folder: return LocationType.Folders;
                case SourceType.Tags: return LocationType.Tags;
                case SourceType.Group: return LocationType.Groups;
                case SourceType.View: return LocationType.Views;
            }

            // Any unhandled source type is treated as folders.
            return LocationType.Folders;
        }

        private Guid? GetLayoutID()
        {
            Guid? layoutID = null;

            switch (_sourceType)
            {
                case SourceType.Folder: layoutID = _linkSourceViewModelFolders?.FolderSelected?.ID; break;
                // Only the first selected tag keys the layout, so a multi-tag selection shares the
                // layout of its first tag; with no tags the result is null.
                case SourceType.Tags: layoutID = _linkSourceViewModelTags?.TagsSelected?.FirstOrDefault()?.ID; break;
                case SourceType.Group: layoutID = _linkSourceViewModelGroups?.GroupSelected?.ID; break;
                case SourceType.View: layoutID = _linkSourceViewModelViews?.ViewSelectedID; break;
            }

            return layoutID;
        }

        #endregion
    }
}
