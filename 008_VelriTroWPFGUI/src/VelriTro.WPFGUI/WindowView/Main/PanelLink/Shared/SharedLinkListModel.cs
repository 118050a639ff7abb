/*
 * Holds the shared view-model logic for a panel that lists the links of one construct folder
 * inside the landing-zone document, which is separate from the main document. When the main
 * document is set, OnDocumentChanged fetches the landing zone from the resource service. The
 * VelriTroDocumentLZ setter then hooks that zone's update processor, registers the panel with the
 * refresh manager, builds a source selection from ConstructFolderName and starts a full delta
 * fetch. Fetch results come back on the dispatcher and are loaded into the LinkViewIconCollection
 * that the view binds to. A 100 ms timer pumps the refresh manager, whose refresh calls trigger
 * incremental fetches. Clipboard, drag/drop, delete, edit, open and sort commands act on the
 * selection or on a clicked item, and each delete is bracketed by Delete_Begin and Delete_End so
 * that removed items are gathered and deleted from storage.
 */
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Events;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using VelriTro.Engine.Actions.ReadDelta;
using VelriTro.Engine.Actions.Update.Construct;
using VelriTro.Engine.Actions.Update.Links;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Helper;
using VelriTro.Engine.Interfaces;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Structure;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.Macro;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.Model.Browser;
using VelriTro.WPFGUI.WindowView.EditLink;
using VelriTro.WPFGUI.WindowView.EditLink.Params;
using VelriTro.WPFGUI.WindowView.Main.Interface;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.PanelLink;
using VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared {
    /// <summary>
    /// Subclasses supply ConstructFolderName, which picks both the landing-zone folder shown and
    /// the source of add/move pulls, and PanelType.
    /// </summary>
    public abstract class SharedLinkListModel : VelriTroDocumentViewModel, ILinkPanel, IRefreshableLinks, IRefreshable, ILinkContainer, IDropable, IDragable {
        #region Fields
        /// <summary>
        /// The panel is added to this manager only while a landing-zone document is attached. The
        /// timer tick pumps it, and task completions mark display elements on it for refresh.
        /// </summary>
        private readonly RefreshManager _refreshManager=new RefreshManager();

        /// <summary>
        /// Backing field for VelriTroDocumentLZ; links are read from and deleted in this document,
        /// while CanUpdate/CanView permission checks go against the base VelriTroDocument.
        /// </summary>
        private VelriTroDocument _linkerDocumentLZ;
        /// <summary>
        /// Started only outside design mode; its Tick does nothing but pump _refreshManager.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        /// <summary>
        /// Located from the zone registry and can be null; _sourceSelection is re-read from it on
        /// every MsgSourceSelectorChanged and is the target of add/move pulls.
        /// </summary>
        private ISourceSelector _sourceSelector;
        private SourceSelection _sourceSelection;

        /// <summary>
        /// Selection inside the landing zone, built from the first folder of ConstructFolderName;
        /// HaveDocumentLZ needs it as well as the document.
        /// </summary>
        private SourceSelection _sourceSelectionLZ;
        private LinkViewIconCollection _linkViewIconCollection;

        /// <summary>
        /// Both start at their enum defaults; the constructor applies them through UpdateSort so a
        /// comparer exists before the first load.
        /// </summary>
        private LinkViewSort _listSort;
        private ListSortDirection _sortDirection;

        /// <summary>
        /// The command fields are created lazily on first read of their Command properties.
        /// </summary>
        private RelayCommand _cmdCut;
        private RelayCommand _cmdCopy;
        private RelayCommand _cmdPaste;

        private RelayCommand _cmdSelectAll;
        private RelayCommand _cmdSelectNone;

        private RelayCommand _cmdEditItem;
        private RelayCommand _cmdDeleteItem;


        private RelayCommand _cmdAddToLocation;
        private RelayCommand _cmdMoveToLocation;
        private RelayCommand _cmdLinkOpen;

        /// <summary>
        /// Non-null only between Delete_Begin and Delete_End; while set, every Remove event of the
        /// collection appends the removed link's URL.
        /// </summary>
        private List<LinkURL> _listDelete;

		/// <summary>
		/// Non-null while a delta fetch is running; it drives LoadingMessage/IsLoading and lets a
		/// completion from an older, replaced fetch be recognised and dropped.
		/// </summary>
		private ITracker _trackerLoad;
        /// <summary>
        /// Change monitor from the last completed fetch, passed back so the next fetch returns only
        /// changes; reset to null on a full load.
        /// </summary>
        private DeltaRecord _deltaRecord;
        #endregion

        protected abstract string ConstructFolderName { get; }

        public abstract LinkPanelType PanelType { get; }

        /// <summary>
        /// The collection is created and its handler hooked before AlignModels or any load, so no
        /// removal happens unobserved.
        /// </summary>
        protected SharedLinkListModel(ZoneArea zoneAreaParent) : base(zoneAreaParent) {
            _sourceSelector = Zone.Registery.Locate<ISourceSelector>();
            _sourceSelection = _sourceSelector?.Selection;

            // Each LinkView the collection receives is wrapped in a LinkViewIcon.
            _linkViewIconCollection = new LinkViewIconCollection((view) => {
                return new LinkViewIcon(view);
            });

            _linkViewIconCollection.CollectionChanged += _linkViewCollection_CollectionChanged;

            Zone.Mediator.Register<MsgSourceSelectorChanged>(this, Handler_SourceSelectorChanged);

            // In design mode no models are aligned, no sort is set and the timer never starts.
            if (!InDesignMode()) {
                AlignModels();

                UpdateSort(_listSort, _sortDirection);

                _timerUpdate.Tick += _timerUpdate_Tick;
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
                _timerUpdate.IsEnabled = true;
            }
        }
        /// <summary>
        /// Unhooks handlers and drops the collection; SyncFetchDeltaLinksComplete checks the
        /// collection for null, so a fetch that finishes after disposal is ignored.
        /// </summary>
        protected override void DisposeObject() {
            base.DisposeObject();

            if (!InDesignMode()) {
                _timerUpdate.Tick -= _timerUpdate_Tick;
            }

            if (_linkViewIconCollection != null) {
                _linkViewIconCollection.CollectionChanged -= _linkViewCollection_CollectionChanged;

                _linkViewIconCollection.ImageCache = null;
                _linkViewIconCollection = null;
                _linkViewIconCollection = null;
            }

            _sourceSelector = null;
        }

        /// <summary>
        /// Clearing the landing zone before the base change runs the setter's teardown: processor
        /// events unhooked, panel removed from the refresh manager, list emptied.
        /// </summary>
        protected override void OnDocumentChanging() {
            if (VelriTroDocumentLZ != null) {
                VelriTroDocumentLZ = null;
            }
            base.OnDocumentChanging();
        }
        /// <summary>
        /// The landing zone comes from the resource service rather than from the new document; it
        /// is attached only when a document is present, so a null document leaves it cleared by
        /// OnDocumentChanging.
        /// </summary>
        protected override void OnDocumentChanged() {
            if (VelriTroDocument != null) {
                IVelriTroResourceService resService = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();

                VelriTroDocumentLZ = resService.LandingZone;
            }
            base.OnDocumentChanged();
        }

        public VelriTroDocument VelriTroDocumentLZ {
            get {
                return _linkerDocumentLZ;
            }
            // Equal values do nothing. Otherwise the old zone is fully detached before the new one
            // is stored, so events from both never reach this panel at once.
            set {
                if (!object.Equals(_linkerDocumentLZ, value)) {
                    if (_linkerDocumentLZ != null) {
                        _refreshManager.Remove(this);

                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskStarting -= Processor_TaskStarting;
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskComplete -= Processor_TaskComplete;

                        _linkViewIconCollection.ImageCache = null;
                        // Emptying the list here means a switch never shows links of the previous
                        // zone while the new fetch is running.
                        _linkViewIconCollection.Clear();

                        _sourceSelectionLZ = null;
                    }

                    _linkerDocumentLZ = value;
                    if (_linkerDocumentLZ != null) {
                        // The image cache reads through the new zone's AsyncRead, so thumbnails
                        // come from the same document as the links.
                        _linkViewIconCollection.ImageCache = new LocalImageCache(VelriTroDocumentLZ.AsyncRead);

                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskStarting += Processor_TaskStarting;
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskComplete += Processor_TaskComplete;

                        _refreshManager.Add(this);

                        // If the location has no folders, FirstOrDefault yields null and the
                        // selection is built with a null folder.
                        Location location = new Location(_linkerDocumentLZ.VelriTroStorage, ConstructFolderName, true);
                        _sourceSelectionLZ = new SourceSelection(location.Folders.FirstOrDefault(), ConstructFolderName);

                        // _sourceSelectionLZ must be set before this call, because
                        // StartFetchDeltaLinks returns at once when HaveDocumentLZ is false.
                        StartFetchDeltaLinks(true);
                    }
                    // Raised on every change, including a change to null, because the list was
                    // cleared.
                    RaisePropertyChanged(nameof(Links));
                }
            }
        }

        /// <summary>
        /// Guard used by nearly every command and fetch: both the landing-zone document and its
        /// selection must exist.
        /// </summary>
        protected bool HaveDocumentLZ {
            get {
                return _linkerDocumentLZ != null && _sourceSelectionLZ != null;
            }
        }

        public IEnumerable<ListEntry<LinkViewSort>> SortTypeList {
            get {
                return Enum<LinkViewSort>.GetDisplayList();
            }
        }
        /// <summary>
        /// Re-sorting and closing the sort chooser happen only when the value really changed.
        /// </summary>
        public LinkViewSort SortType {
            get {
                return _listSort;
            }
            set {
                if (SetAndNotify(ref _listSort, value)) {
                    UpdateSort(_listSort, _sortDirection);

                    ShowSort = false;
                }
            }
        }
        public IEnumerable<ListEntry<ListSortDirection>> SortDirectionList {
            get {
                return Enum<ListSortDirection>.GetDisplayList();
            }
        }
        /// <summary>
        /// Like SortType, a change re-applies the comparer and hides the chooser; Descending makes
        /// LinkViewComparer negate every result.
        /// </summary>
        public ListSortDirection SortDirection {
            get {
                return _sortDirection;
            }
            set {
                if (SetAndNotify(ref _sortDirection, value)) {
                    UpdateSort(_listSort, _sortDirection);

                    ShowSort = false;
                }
            }
        }
        private bool _showSort;
        public bool ShowSort {
            get {
                return _showSort;
            }
            set {
                SetAndNotify(ref _showSort, value);
            }
        }

        public LinkViewIconCollection Links {
            get {
                return _linkViewIconCollection;
            }
        }

        /// <summary>
        /// The tracker is tested first, so a full reload that has just cleared the list shows
        /// "Loading..." rather than "No Links".
        /// </summary>
        public string LoadingMessage {
            get {
                if (_trackerLoad != null) {
                    return "Loading...";
                }
                if (_linkViewIconCollection.Count == 0) {
                    return "No Links";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Also true when the list is empty after loading ends, so with zero links this stays true
        /// even though no fetch is running.
        /// </summary>
        public bool IsLoading {
            get {
                if (_trackerLoad != null) {
                    return true;
                }
                return _linkViewIconCollection.Count == 0;
            }
        }

        public void OnPageAdded() {
        }

        public void OnPageRemoved() {
        }

        public int LinkCount {
            get {
                if (_linkViewIconCollection == null) {
                    return 0;
                }
                return _linkViewIconCollection.Count;
            }
        }
        public int SelectionCount {
            get {
                if (_linkViewIconCollection == null) {
                    return 0;
                }
                return _linkViewIconCollection.SelectedCount;
            }
        }
        /// <summary>
        /// Returns a link only when exactly one is selected; with two selected, or none, the result
        /// is null.
        /// </summary>
        public LinkView GetFirstSelected() {
            if (_linkViewIconCollection == null) {
                return null;
            }
            if (_linkViewIconCollection.SelectedCount != 1) {
                return null;
            }
            return _linkViewIconCollection.FirstSelectedEntry().Link;
        }
        public IEnumerable<LinkView> GetSelectedLinks() {
            if (_linkViewIconCollection == null) {
                return null;
            }
            return _linkViewIconCollection.GetSelectedItems();
        }
        public IEnumerable<LinkView> GetAllLinks() {
            if (_linkViewIconCollection == null) {
                return null;
            }
            return _linkViewIconCollection.GetAllItems();
        }

        /// <summary>
        /// Looks each ID up by PageID. The first match that is selected returns Selected at once;
        /// otherwise any match gives Visible. Example: IDs a and b, a shown but not selected, b
        /// shown and selected, gives Selected; a null array or no match gives None.
        /// </summary>
        public LinkViewState GetLinkViewState(ILinkID[] linkUrls) {
            if (_linkViewIconCollection == null) {
                return LinkViewState.None;
            }
            int intMatch = 0;
            if (linkUrls!=null) {
                foreach (ILinkID linkUrl in linkUrls) {
                    int intIndex = _linkViewIconCollection.IndexOf(linkUrl.PageID);
                    if (intIndex != -1) {
                        if (_linkViewIconCollection[intIndex].IsSelected) {
                            return LinkViewState.Selected;
                        }
                        intMatch++;
                    }
                }
            }
            if (intMatch <= 0) {
                return LinkViewState.None;
            }
            return LinkViewState.Visible;
        }

        public bool DropSupportsMove() {
            return true;
        }
        /// <summary>
        /// Needs update permission on the main document and an attached landing zone; the exchange
        /// writes into the landing-zone selection path and its result is handed to
        /// Document_OpenFiles.
        /// </summary>
        public void DropData(IDataObject dataObject, IDropableElement element = null) {
            if (!VelriTroDocument.CanUpdate()) {
                return;
            }
            if (!HaveDocumentLZ) {
                return;
            }
            // The false passed here is the same flag that ActionPaste passes to FromClipBoard.
            DocumentFileMacros.Document_OpenFiles(ViewManager, InteractiveExchange.StartExchange(dataObject, VelriTroDocumentLZ, _sourceSelectionLZ.SelectionPath, false), false);
        }
        public bool CanDropData(IDataObject dataObject, IDropableElement element = null) {
            if (!VelriTroDocument.CanUpdate()) {
                return false;
            }
            if (!HaveDocumentLZ) {
                return false;
            }
            return InteractiveExchange.HasExchangeData(dataObject);
        }
        /// <summary>
        /// Passing null means the drag carries the current selection. The panel itself is stored in
        /// the data object under a fixed format name beside the link data.
        /// </summary>
        public IDataObject GetDragData() {
            if (!HaveContextLinks(null)) {
                return null;
            }
            IList<LinkViewIcon> links = ResolveContextLinks(null, out _);

            IDataObject dataObject = InteractiveExchange.ToInternalDataObject(VelriTroDocumentLZ, links.Select((l) => new LinkURL(l.Model)));
            dataObject.SetData("VALMEMEX.DataSource", this);

            return dataObject;
        }
        /// <summary>
        /// Called after a drag left this panel. Links are matched by LinkUrl through a set, and the
        /// removals are caught by the Delete_Begin/Delete_End bracket so they are also deleted from
        /// storage.
        /// </summary>
        public void RemoveDraggedData(IDataObject dataObject) {
            LinkExCollection collection = InteractiveExchange.ExtractExchangeData(dataObject);
            if (collection != null) {
                // remove from active document
                HashSet<LinkURL> setRemove = new HashSet<LinkURL>(collection.Select((link) => link.LinkUrl));

                Delete_Begin();

                _linkViewIconCollection.RemoveAll((link) => {
                    return setRemove.Contains(link.LinkUrl);
                });

                // Index 0 means that, if nothing remains selected, the first item becomes
                // selected.
                Delete_End(0);
            }
        }

        public ICommand CommandCut {
            get {
                if (_cmdCut == null) {
                    _cmdCut = new RelayCommand(ActionCut, CanCut);
                }
                return _cmdCut;
            }
        }
        public ICommand CommandCopy {
            get {
                if (_cmdCopy == null) {
                    _cmdCopy = new RelayCommand(ActionCopy, CanCopy);
                }
                return _cmdCopy;
            }
        }
        public ICommand CommandPaste {
            get {
                if (_cmdPaste == null) {
                    _cmdPaste = new RelayCommand(ActionPaste, CanPaste);
                }
                return _cmdPaste;
            }
        }
        public ICommand CommandSelectAll {
            get {
                if (_cmdSelectAll == null) {
                    _cmdSelectAll = new RelayCommand(ActionSelectAll, CanSelectAll);
                }
                return _cmdSelectAll;
            }
        }
        public ICommand CommandSelectNone {
            get {
                if (_cmdSelectNone == null) {
                    _cmdSelectNone = new RelayCommand(ActionSelectNone, CanSelectNone);
                }
                return _cmdSelectNone;
            }
        }
        public ICommand CommandEditItem {
            get {
                if (_cmdEditItem == null) {
                    _cmdEditItem = new RelayCommand(ActionEditLink, CanEditLink);
                }
                return _cmdEditItem;
            }
        }
        public ICommand CommandDeleteItem {
            get {
                if (_cmdDeleteItem == null) {
                    _cmdDeleteItem = new RelayCommand(ActionDeleteLinks, CanDeleteLinks);
                }
                return _cmdDeleteItem;
            }
        }
        public ICommand CommandLinkOpen {
            get {
                if (_cmdLinkOpen == null) {
                    _cmdLinkOpen = new RelayCommand(ActionLinkOpen, CanLinkOpen);
                }
                return _cmdLinkOpen;
            }
        }
        public ICommand CommandAddToLocation {
            get {
                if (_cmdAddToLocation == null) {
                    _cmdAddToLocation = new RelayCommand(ActionAddToLocation, CanAddToLocation);
                }
                return _cmdAddToLocation;
            }
        }
        public ICommand CommandMoveToLocation {
            get {
                if (_cmdMoveToLocation == null) {
                    _cmdMoveToLocation = new RelayCommand(ActionMoveToLocation, CanMoveToLocation);
                }
                return _cmdMoveToLocation;
            }
        }

        /// <summary>
        /// The links go to the clipboard before they are removed, so the removal events cannot
        /// affect what is copied. intTopSelected keeps selection near where the cut happened.
        /// </summary>
        private void ActionCut(object objParams) {
            IList<LinkViewIcon> links = ResolveContextLinks(objParams, out int intTopSelected);

            // put onto the clip board
            InteractiveExchange.ToClipBoard(VelriTroDocumentLZ, links.Select((l) => new LinkURL(l.Model)));

            // remove from active document
            Delete_Begin();

            _linkViewIconCollection.RemoveAll(links.Select((l) => l.Model));

            Delete_End(intTopSelected);
        }
        private bool CanCut(object objParams) {
            if (!VelriTroDocument.CanUpdate()) {
                return false;
            }
            return HaveContextLinks(objParams);
        }
        /// <summary>
        /// Copies the same links ActionCut would take, without touching the list.
        /// </summary>
        private void ActionCopy(object objParams) {
            IList<LinkViewIcon> links = ResolveContextLinks(objParams, out _);

            // put onto the clip board
            InteractiveExchange.ToClipBoard(VelriTroDocumentLZ, links.Select((l) => new LinkURL(l.Model)));
        }
        private bool CanCopy(object objParams) {
            return HaveContextLinks(objParams);
        }
        /// <summary>
        /// Pastes into the landing-zone selection path; the list changes only when a later fetch
        /// reports the new links.
        /// </summary>
        private void ActionPaste(object objParams) {
            if (!VelriTroDocument.CanUpdate()) {
                return;
            }
            if (!HaveDocumentLZ) {
                return;
            }
            InteractiveExchange.FromClipBoard(VelriTroDocumentLZ, _sourceSelectionLZ.SelectionPath, false);
        }
        private bool CanPaste(object objParams) {
            if (!VelriTroDocument.CanUpdate()) {
                return false;
            }
            if (!HaveDocumentLZ) {
                return false;
            }
            return InteractiveExchange.HasClipboardData();
        }
        private void ActionSelectAll(object objParams) {
            if (!VelriTroDocument.CanView()) {
                return;
            }
            if (!HaveDocumentLZ) {
                return;
            }
            _linkViewIconCollection.SelectAllItems(true);
        }
        /// <summary>
        /// False once every item is selected, e.g. 5 of 5; 4 of 5 enables it.
        /// </summary>
        private bool CanSelectAll(object objParams) {
            if (!VelriTroDocument.CanView()) {
                return false;
            }
            if (!HaveDocumentLZ) {
                return false;
            }
            return _linkViewIconCollection.SelectedCount < _linkViewIconCollection.Count;
        }

        private void ActionSelectNone(object objParams) {
            if (!VelriTroDocument.CanView()) {
                return;
            }
            if (!HaveDocumentLZ) {
                return;
            }

            _linkViewIconCollection.SelectAllItems(false);
        }
        /// <summary>
        /// Enabled only while at least one item is selected.
        /// </summary>
        private bool CanSelectNone(object objParams) {
            if (!VelriTroDocument.CanView()) {
                return false;
            }
            if (!HaveDocumentLZ) {
                return false;
            }
            return _linkViewIconCollection.SelectedCount > 0;
        }
        private void ActionEditLink(object objParams) {
            if (!VelriTroDocument.CanUpdate()) {
                return;
            }
            if (!HaveDocumentLZ) {
                return;
            }

            ShowEditLink(objParams);
        }
        private bool CanEditLink(object objParams) {
            if (!VelriTroDocument.CanUpdate()) {
                return false;
            }
            if (!HaveDocumentLZ) {
                return false;
            }
            return HaveContextLink(objParams);
        }
        /// <summary>
        /// The confirmation is sent with SendOne and Proceed is read right after, so the handler
        /// answers before this method goes on. The text adds " PERMANENTLY" when the landing-zone
        /// selection reports permanent delete.
        /// </summary>
        private void ActionDeleteLinks(object objParams) {
            if (!VelriTroDocument.CanUpdate()) {
                return;
            }
            if (!HaveDocumentLZ) {
                return;
            }
            IList<LinkViewIcon> links = ResolveContextLinks(objParams, out int intTopSelected);

            MsgActionConfirmMultiple msgConfirm = new MsgActionConfirmMultiple() {
                Name = ("Confirm Delete"),
                Message = "Are you sure you want to" + (_sourceSelectionLZ.IsPerminentDelete() ? " PERMANENTLY" : "") + " delete the selected link(s)",
                Items = links.Select((l) => l.Model).ToList(),
            };
            ZoneApplication.Current.Mediator.SendOne(this, msgConfirm);

            // Only a confirmed delete removes items; declining leaves the list and storage
            // untouched.
            if (msgConfirm.Proceed) {
                Delete_Begin();

                _linkViewIconCollection.RemoveAll(links.Select((l) => l.Model));

                Delete_End(intTopSelected);
            }
        }
        private bool CanDeleteLinks(object objParams) {
            if (!VelriTroDocument.CanView()) {
                return false;
            }
            if (!HaveDocumentLZ) {
                return false;
            }
            return HaveContextLinks(objParams);
        }
        /// <summary>
        /// Pulls the links from the construct folder of the main document into the folder currently
        /// chosen in the source selector; the last argument false keeps them in the construct
        /// folder.
        /// </summary>
        private void ActionAddToLocation(object objParams) {
            IList<LinkViewIcon> links = ResolveContextLinks(objParams, out _);

            VelriTroDocument.AsyncUpdate.StartConstructLinksPull(ConstructFolderName, _sourceSelection.SelectionPath, links.Select((l) => new LinkURL(l.Model)), false);
        }
        /// <summary>
        /// Needs a source-selector selection rather than the landing-zone one, since that is where
        /// the links are pulled to.
        /// </summary>
        private bool CanAddToLocation(object objParams) {
            if (!VelriTroDocument.CanUpdate()) {
                return false;
            }
            if (_sourceSelection == null) {
                return false;
            }
            return HaveContextLinks(objParams);
        }
        /// <summary>
        /// Same pull as add, but the true flag asks for a move instead of a copy.
        /// </summary>
        private void ActionMoveToLocation(object objParams) {
            IList<LinkViewIcon> links = ResolveContextLinks(objParams, out _);

            VelriTroDocument.AsyncUpdate.StartConstructLinksPull(ConstructFolderName, _sourceSelection.SelectionPath, links.Select((l) => new LinkURL(l.Model)), true);
        }
        private bool CanMoveToLocation(object objParams) {
            if (!VelriTroDocument.CanUpdate()) {
                return false;
            }
            if (_sourceSelection == null) {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// The timer only pumps; any refresh work runs through the manager.
        /// </summary>
        private void _timerUpdate_Tick(object sender, EventArgs e) {
            _refreshManager.Pump();
        }

        /// <summary>
        /// Keeps the add/move target in step with the selector; the return value is false when the
        /// selector has no selection.
        /// </summary>
        private bool Handler_SourceSelectorChanged(object sender, MsgSourceSelectorChanged sourceChanged) {
            _sourceSelection = _sourceSelector.Selection;
            if (_sourceSelection==null) {
                return false;
            }
            return true;
        }

        #region ILinkPanel
        bool ILinkPanel.IsLarge => false;
        #endregion
        #region IRefreshable Implementation
        DisplayElements IRefreshable.Elements => DisplayElements.Links;
        /// <summary>
        /// The 250 ms refresh frequency is coarser than the 100 ms pump interval of the timer.
        /// </summary>
        int IRefreshable.Frequency => 250; // msecs
        /// <summary>
        /// Only a request containing the Links flag starts a fetch, and it is incremental, so it
        /// reuses _deltaRecord and is skipped while a fetch is running.
        /// </summary>
        void IRefreshable.StartRefresh(DisplayElements displayElements) {
            if ((displayElements & DisplayElements.Links) != 0) {
                StartFetchDeltaLinks(false);
            }
        }
        /// <summary>
        /// Enumerated lazily over the collection at the time of reading.
        /// </summary>
        IEnumerable<long> IRefreshableLinks.GetLinkIDs() {
            return _linkViewIconCollection.Select((link) => link.ID);
        }
        #endregion

        /// <summary>
        /// Builds a two-link comparison for the chosen field; unknown values fall back to Title.
        /// Ties are settled inside LinkViewComparer.
        /// </summary>
        private void UpdateSort(LinkViewSort viewSort, ListSortDirection sortDirection) {
            Func<LinkView, LinkView, int> comparerModel = null;
            switch (viewSort) {
                case LinkViewSort.Title:
                default:
                    comparerModel = (linkView1, linkView2) => string.Compare(linkView1.DisplayName, linkView2.DisplayName, StringComparison.CurrentCulture);
                    break;
                case LinkViewSort.Rating:
                    // A missing rating counts as 0, so rating 3 against no rating gives 3 - 0 = 3
                    // and the rated link sorts after it when ascending.
                    comparerModel = (linkView1, linkView2) => (linkView1.Rating??0) - (linkView2.Rating??0);
                    break;
                case LinkViewSort.Path:
                    comparerModel = (linkView1, linkView2) => string.Compare(linkView1.FullPath, linkView2.FullPath, StringComparison.CurrentCulture);
                    break;
                case LinkViewSort.Site:
                    comparerModel = (linkView1, linkView2) => string.Compare(linkView1.SitePath, linkView2.SitePath, StringComparison.CurrentCulture);
                    break;
                case LinkViewSort.Create:
                    comparerModel = (linkView1, linkView2) => DateTimeExtensions.Compare(linkView1.Created, linkView2.Created);
                    break;
                case LinkViewSort.Publish:
                    comparerModel = (linkView1, linkView2) => linkView1.PublishedEffective.Compare(linkView2.PublishedEffective);
                    break;
                case LinkViewSort.Checked:
                    comparerModel = (linkView1, linkView2) => linkView1.LastCheck.Compare(linkView2.LastCheck);
                    break;
                case LinkViewSort.Clicked:
                    comparerModel = (link1, link2) => link1.LastClick.Compare(link2.LastClick);
                    break;
            }
            // Assigning SortComparer hands the collection a new comparer on every sort change.
            _linkViewIconCollection.SortComparer = new LinkViewComparer(comparerModel, sortDirection == ListSortDirection.Descending);
        }

        /// <summary>
        /// The edit window is always shown; when no single context link resolves, EditSource is
        /// null. The callback rebroadcasts the edited IDs as MsgLinkUpdated.
        /// </summary>
        private void ShowEditLink(object objParams) {
            if (!VelriTroDocument.CanUpdate()) {
                return;
            }

            EditLinkParams editSource = null;

            WindowMainModel windowMain = Zone.Registery.Locate<WindowMainModel>();

            LinkViewIcon linkViewIcon = ResolveContextLink(objParams);
            if (linkViewIcon != null) {
                editSource = new EditLinkParams(VelriTroDocumentLZ, _sourceSelectionLZ.SelectionPath, true, linkViewIcon.Link.FullPath, LinkUpdatedCallback);
            }
            ViewManager.ShowViewInline<WindowEditLinkModel>(windowMain, (re) => re.EditSource = editSource);
        }
        private void LinkUpdatedCallback(ILinkID[] linkIDs) {
            Zone.Mediator.SendAll(this, new MsgLinkUpdated(linkIDs));
        }

        /// <summary>
        /// With BrowserCommandParams every link opens in the chosen browser and mode; otherwise
        /// each link uses its own stored BrowserID and OpenMode. Nothing is sent when no links
        /// resolve.
        /// </summary>
        private void ActionLinkOpen(object objParams) {
            List<LinkViewIcon> links = ResolveContextLinks(objParams).ToList();
            if (links.Count>0) {
                if (objParams is BrowserCommandParams browserParams) {
                    Zone.SendOneBubble(this, new MsgOpenBrowserLinks(links.Select((lv)=>new OpenLinkRef() { 
                        LinkUrl = lv.Model.FullPath,
                        BrowserID = browserParams.BrowserEntry.Identity,
                        OpenMode = browserParams.OpenMode,
                    })));
                } else {
                    Zone.SendOneBubble(this, new MsgOpenBrowserLinks(links.Select((lv)=>new OpenLinkRef() { 
                        LinkUrl = lv.Model.FullPath,
                        BrowserID = lv.Model.BrowserID,
                        OpenMode = lv.Model.OpenMode,
                    })));
                }
            }
        }

        private bool CanLinkOpen(object objParams) {
            return HaveContextLink(objParams);
        }

        /// <summary>
        /// For null or BrowserCommandParams, exactly one item must be selected; a clicked
        /// LinkViewIcon qualifies whether or not it is selected.
        /// </summary>
        private bool HaveContextLink(object objParams) {
            if (!HaveDocumentLZ) {
                return false;
            }
            // Context menu params always null;
            if (objParams == null || objParams is BrowserCommandParams) {
                return _linkViewIconCollection.SelectedCount == 1;
            }
            return objParams is LinkViewIcon;
        }
        /// <summary>
        /// Only null (with exactly one selected) and a LinkViewIcon resolve to an item; any other
        /// parameter type yields null.
        /// </summary>
        private LinkViewIcon ResolveContextLink(object objParams) {
            if (!HaveDocumentLZ) {
                return null;
            }
            // Context menu params always null;
            if (objParams == null) {
                if (_linkViewIconCollection.SelectedCount==1) {
                    return _linkViewIconCollection.FirstSelectedEntry();
                }
            } else if (objParams is LinkViewIcon linkViewIcon) {
                return linkViewIcon;
            }
            return null;
        }
        /// <summary>
        /// Iterator form, so the HaveDocumentLZ check runs only when enumeration starts. A clicked
        /// item that is not selected gives just that item; a clicked selected item, or any other
        /// parameter, gives the whole selection.
        /// </summary>
        private IEnumerable<LinkViewIcon> ResolveContextLinks(object objParams) {
            if (!HaveDocumentLZ) {
                yield break;
            }
            // Context menu params always null;
            if (objParams is LinkViewIcon linkView) {
                if (linkView?.IsSelected != true) {
                    yield return linkView;
                } else {
                    foreach (LinkViewIcon linkViewSel in _linkViewIconCollection.GetSelected()) {
                        yield return linkViewSel;
                    }
                }
            } else {
                foreach (LinkViewIcon linkViewSel in _linkViewIconCollection.GetSelected()) {
                    yield return linkViewSel;
                }
            }
        }

        /// <summary>
        /// For null, at least one item must be selected; a LinkViewIcon parameter is enough on its
        /// own.
        /// </summary>
        private bool HaveContextLinks(object objParams) {
            if (!HaveDocumentLZ) {
                return false;
            }
            // Context menu params always null;
            if (objParams == null) {
                return _linkViewIconCollection.SelectedCount>0;
            }
            return objParams is LinkViewIcon;
        }

        /// <summary>
        /// intTopSelected stays -1 when a single unselected item is returned. A parameter that is
        /// neither null nor a LinkViewIcon yields null.
        /// </summary>
        private IList<LinkViewIcon> ResolveContextLinks(object objParams, out int intTopSelected) {
            intTopSelected = -1;
            if (!HaveDocumentLZ) {
                return null;
            }
            // Context menu params always null;
            if (objParams == null) {
                intTopSelected = _linkViewIconCollection.FirstSelectedIndex();
                return _linkViewIconCollection.GetSelected().ToList();
            } else if (objParams is LinkViewIcon linkView) {
                if (linkView.IsSelected) {
                    intTopSelected = _linkViewIconCollection.FirstSelectedIndex();
                    return _linkViewIconCollection.GetSelected().ToList();
                } else {
                    return new List<LinkViewIcon>() {
                        linkView
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Records removals only while a delete bracket is open, and reads only the first element
        /// of OldItems for each event.
        /// </summary>
        private void _linkViewCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args) {
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove) {
                if (_listDelete != null) {
                    LinkViewIcon linkView = args.OldItems[0] as LinkViewIcon;
                    _listDelete.Add(new LinkURL(linkView.Model));
                }
            }
        }

        #region Delta Links

        /// <summary>
        /// The handler is handed to the application dispatcher with BeginInvoke, and the dispatched
        /// method has no body.
        /// </summary>
        private void Processor_TaskStarting(Background sender, TaskEventEventArgs args) {
            Delegate del = new Action<TaskEventEventArgs>(Processor_TaskStartingSync);
            Application.Current.Dispatcher.BeginInvoke(del, args);
        }
        private void Processor_TaskStartingSync(TaskEventEventArgs args) {
        }

        /// <summary>
        /// Only successful tasks mark refreshes. The two type checks are independent, so a result
        /// implementing both interfaces marks twice: once for its URLs, once for its elements.
        /// </summary>
        private void Processor_TaskComplete(Background sender, TaskEventEventArgs args) {
            if (args.Tracker.IsSucessful()) {
                if (args.Tracker.Result is IRefreshResultLink linkUpdate) {
                    DisplayElements elements = TranslateElements(linkUpdate.Elements);
                    _refreshManager.MarkForRefresh(null, elements, linkUpdate.LinkUrls);
                }
                if (args.Tracker.Result is IRefreshResult elementUpdate) {
                    DisplayElements elements = TranslateElements(elementUpdate.Elements);
                    _refreshManager.MarkForRefresh(null, elements);
                }
            }
        }

        /// <summary>
        /// Lookup-table changes are shown as link changes. Example: LookupTables|X becomes Links|X;
        /// without LookupTables the value is returned unchanged.
        /// </summary>
        private DisplayElements TranslateElements(DisplayElements displayElememnts) {
            if ((displayElememnts & DisplayElements.LookupTables) != 0) {
                displayElememnts &= ~DisplayElements.LookupTables; // remove LookupTables
                displayElememnts |= DisplayElements.Links;         // add Links
            }

            return displayElememnts;
        }

        /// <summary>
        /// An incremental request is skipped while any fetch is running. A full load always clears
        /// the list and the delta record and cancels the running fetch before starting a new one.
        /// </summary>
        private void StartFetchDeltaLinks(bool bFullLoad) {
            if (!HaveDocumentLZ) {
                return;
            }
            if (_trackerLoad == null || bFullLoad) {
                if (bFullLoad) {
                    _linkViewIconCollection.Clear();
                    _deltaRecord = null;
                }
                if (_trackerLoad!=null) {
                    _trackerLoad.Cancel();
                }

                // The argument after _deltaRecord is true for incremental fetches and false for
                // full loads.
                _trackerLoad = VelriTroDocumentLZ.AsyncRead.StartFetchDeltaLinks(_sourceSelectionLZ, null, _deltaRecord, !bFullLoad, AsyncFetchDeltaLinksComplete);

                RaisePropertyChanged(nameof(LoadingMessage));
                RaisePropertyChanged(nameof(IsLoading));
            } 
        }

        /// <summary>
        /// Completion may arrive off the UI thread, so it is posted to the application dispatcher
        /// before the collection is touched.
        /// </summary>
        private void AsyncFetchDeltaLinksComplete(ITracker<FetchDeltaLinksResult> tracker) {
            Delegate del = new Action<ITracker<FetchDeltaLinksResult>>((trk)=> {
                SyncFetchDeltaLinksComplete(trk);
            });
            Application.Current.Dispatcher.BeginInvoke(del, tracker);
        }
        /// <summary>
        /// Results are applied only if the panel is not disposed and the tracker is still the
        /// current one, so a cancelled or replaced fetch never overwrites newer data.
        /// </summary>
        private void SyncFetchDeltaLinksComplete(ITracker<FetchDeltaLinksResult> tracker) {
            // ignore not for us
            if (_linkViewIconCollection==null) {
                return;
            }

            // ignore not for us
            if (tracker!=_trackerLoad) {
                return;
            }

            _trackerLoad = null;

            FetchDeltaLinksResult result = tracker.Result;
            bool bStart = false;
            // New replaces the contents; Update merges changed links and removes those missing
            // from LinkSync; Complete changes nothing. bStart marks that the list gained or lost
            // links.
            switch (result.Change) {
                case DeltaChange.New:
                    _linkViewIconCollection.Load(result.LinksUpdate);
                    bStart = _linkViewIconCollection.Count > 0;
                    break;
                case DeltaChange.Update:
                    bStart = _linkViewIconCollection.Update(result.LinksUpdate, (s, d) => { d.UpdateFrom(s); });
                    if (_linkViewIconCollection.RemoveNot(result.LinkSync) > 0) {
                        bStart = true;
                    }
                    break;
                case DeltaChange.Complete:
                    break;
            }

            // Stored even for Complete, so the next incremental fetch continues from this point.
            _deltaRecord = result.ChangeMonitor;

            // If we detect that posible check urls, start check
            if (bStart) {
                Selection_Check(0);

                LinksIDsChanged?.Invoke(this, EventArgs.Empty);
                _linkerDocumentLZ.LinkCheckManager.WakeService();
            }
            RaisePropertyChanged(nameof(LoadingMessage));
            RaisePropertyChanged(nameof(IsLoading));
        }
        #endregion
        public event EventHandler LinksIDsChanged;

        /// <summary>
        /// Selects one item only when the list is non-empty and nothing is selected. The index is
        /// clamped: with 5 items, 7 becomes 4 and -1 becomes 0.
        /// </summary>
        private bool Selection_Check(int intIndex) {
            if (_linkViewIconCollection.Count == 0) {
                return false;
            }
            if (_linkViewIconCollection.SelectedCount > 0) {
                return false;
            }

            intIndex = Math.Max(intIndex, 0);
            intIndex = Math.Min(intIndex, _linkViewIconCollection.Count-1);

            if (_linkViewIconCollection[intIndex].IsSelected) {
                return false;
            }

            _linkViewIconCollection[intIndex].IsSelected = true;
            return true;
        }

        /// <summary>
        /// Opens the collection window for _linkViewCollection_CollectionChanged; any previous list
        /// is replaced.
        /// </summary>
        private void Delete_Begin() {
            _listDelete = new List<LinkURL>();
        }
        /// <summary>
        /// The gathered URLs are sent for deletion in the landing-zone selection and the window is
        /// closed; without a landing zone the list stays open. Selection is then restored near
        /// intIndex.
        /// </summary>
        private void Delete_End(int intIndex) {
            if (_listDelete != null) {
                if (HaveDocumentLZ) {
                    _linkerDocumentLZ.AsyncUpdate.StartDeleteLinks(_sourceSelectionLZ, _listDelete);
                    _listDelete = null;
                }
            }
            Selection_Check(intIndex);
        }

        /// <summary>
        /// Applies the chosen field comparison, then breaks ties by SitePath and then PagePath with
        /// ordinal comparison. Inversion is applied last, so descending order also reverses the tie
        /// order; e.g. equal titles with site paths "a" and "b" put "b" first.
        /// </summary>
        private class LinkViewComparer : IComparer<LinkView> {
            private readonly Func<LinkView, LinkView, int> _comparerModel;
            private readonly bool _bInvert;

            public LinkViewComparer(Func<LinkView, LinkView, int> comparerModel, bool bInvert) {
                _comparerModel = comparerModel;
                _bInvert = bInvert;
            }

            public int Compare(LinkView x, LinkView y) {
                int intValue = _comparerModel(x, y);

                if (intValue == 0) {
                    intValue = string.CompareOrdinal(x.SitePath, y.SitePath);
                    if (intValue == 0) {
                        intValue = string.CompareOrdinal(x.PagePath, y.PagePath);
                    }
                }
                if (_bInvert) {
                    return intValue * -1;
                }
                return intValue;
            }
        }
    }
}
