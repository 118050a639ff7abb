/*
 * View model for the central link list. It loads the links of the current source selection and
 * filter asynchronously, keeps them in a selectable icon collection with a sort comparer and group
 * descriptions, and exposes commands that act on the clicked or selected links. Source and filter
 * messages flow through RefreshSourceSelection into the SourceSelection setter, which calls
 * StartFetchDeltaLinks; the fetch tracker completes on another call path, and
 * SyncFetchDeltaLinksComplete applies the delta on the dispatcher. Deletions are batched:
 * Delete_Begin opens a list, the CollectionChanged handler records each removal, and Delete_End
 * persists the list. Selection changes are held back by a 50 ms timer before
 * MsgSelectedLinksChanged is broadcast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows;
using System.Collections.Specialized;
using System.ComponentModel;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Messages;
using VelriTro.Engine.Actions.Exchange.Import.Interactive;
using VelriTro.Engine.Actions.ReadDelta;
using VelriTro.Engine.Actions.Update.Construct;
using VelriTro.Engine.Actions.Update.Links;
using VelriTro.Engine.Actions.Update.LinksContent;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Function.LocationMetaStore.Helper;
using VelriTro.Engine.Function.LocationMetaStore.Model;
using VelriTro.Engine.Helper;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.WPFGUI.Constant;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.Macro;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.Model.Browser;
using VelriTro.WPFGUI.Model.Grouping;
using VelriTro.WPFGUI.WindowView.EditLink.Params;
using VelriTro.WPFGUI.WindowView.EditLink;
using VelriTro.WPFGUI.WindowView.FolderSelect.Params;
using VelriTro.WPFGUI.WindowView.FolderSelect;
using VelriTro.WPFGUI.WindowView.Main.Interface;
using VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView;
using VelriTro.WPFGUI.WindowView.Shared;
using VelriTro.WPFGUI.Model.Collection;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
	/// <summary>
	/// Implements the refresh, link-container and drag/drop contracts over one
	/// LinkViewIconCollection, which every command, fetch and deletion path reads or changes.
	/// </summary>
	public class CenterLinkListModel : VelriTroDocumentViewModel, ICenterPanel, IRefreshableLinks, IRefreshable, ILinkContainerFull, IDropable, IDragable
	{
		#region Declarations

		/// <summary>
		/// Coalesces bursts of selection changes: each change enables the timer, and the first tick
		/// that finds a pending change sends one notification and disables it again.
		/// </summary>
		private readonly DispatcherTimer _timerUpdate;
		/// <summary>
		/// Cached count of selected links whose content type could be a feed; -1 means stale, and
		/// HaveActiveLinks recomputes it on demand.
		/// </summary>
		private int _feedSelectedCount;
		private ISourceSelector _sourceSelector;
		private ISourceLinkFilter _sourceFilterer;
		/// <summary>
		/// The location currently listed; changing it through the property starts a full reload and
		/// applies the layout stored for that location.
		/// </summary>
		private SourceSelection _sourceSelection;
		/// <summary>
		/// Filter passed to every fetch; null means unfiltered.
		/// </summary>
		private SourceFilter _sourceFilter;
		private LinkViewLayout _listLayout;
		private LinkViewIconCollection _linkViewIconCollection;
		private LinkViewSort _listSort;
		private ListSortDirection _sortDirection;
		private LinkViewGroup _listGroup;
		private bool _expandDescription;
		private bool _showSort;
		private bool _showLayout;
		/// <summary>
		/// Default WPF view over the icon collection; grouping is applied here, while sorting is
		/// applied through the collection's own SortComparer.
		/// </summary>
		private readonly CollectionView _linkCollectionView;
		private RelayCommand _cmdCut;
		private RelayCommand _cmdCopy;
		private RelayCommand _cmdPaste;
		private RelayCommand _cmdSelectAll;
		private RelayCommand _cmdSelectNone;
		private RelayCommand _cmdAddLink;
		private RelayCommand _cmdEditItem;
		private RelayCommand _cmdDeleteItem;
		private RelayCommand _cmdDeleteContent;
		private RelayCommand _cmdMakeSiteLink;
		private RelayCommand _cmdMakeOnlineLink;
		private RelayCommand _cmdAddSiteLink;
		private RelayCommand _cmdAddOnlineLink;
		private RelayCommand _cmdMakeLinkActiveLocation;
		private RelayCommand _cmdMakeLinkMetaActiveLocation;
		private RelayCommand _cmdAddToFolder;
		private RelayCommand _cmdMoveToFolder;
		private RelayCommand _cmdAddToQuickLinks;
		private RelayCommand _cmdMoveToQuickLinks;
		private RelayCommand _cmdAddToLandingZone;
		private RelayCommand _cmdMoveToLandingZone;
		private RelayCommand _cmdLinkEdit;
		private RelayCommand _cmdLinkOpen;
		private RelayCommand _cmdLinkTag;
		private RelayCommand _cmdLayoutClear;
		private RelayCommand _cmdLayoutSave;
        /// <summary>
        /// Non-null only between Delete_Begin and Delete_End; while set, removed items are
        /// collected here and selection-change events are ignored.
        /// </summary>
        private List<LinkURL> _listDelete;
        /// <summary>
        /// The fetch in flight; non-null means loading, and only the completion of this exact
        /// tracker is applied.
        /// </summary>
        private ITracker _trackerLoad;
        /// <summary>
        /// Change monitor from the last completed fetch, handed to the next fetch so it can return
        /// only changes; null asks for everything.
        /// </summary>
        private DeltaRecord _deltaRecord;
        /// <summary>
        /// Set by the selection handler and cleared by the timer tick once the notification has
        /// gone out.
        /// </summary>
        private bool _bSelectionChanged;
        /// <summary>
        /// Guards the rating handler against re-entry while it writes the same rating to other
        /// icons.
        /// </summary>
        private bool _bInRatingUpdate;

        /// <summary>
        /// Raised after a fetch result changed the set of links in the list.
        /// </summary>
        public event EventHandler LinksIDsChanged;

		#endregion

		#region Construction

		/// <summary>
		/// Wires the collection events before taking its default view, registers for source, filter
		/// and add-text messages, and outside design mode applies the initial sort built from the
		/// fields' default enum values and prepares the disabled timer.
		/// </summary>
		public CenterLinkListModel(ZoneArea zoneAreaParent)
			: base(zoneAreaParent)
		{
			_listLayout = LinkViewLayout.List;
			_expandDescription = true;

			_timerUpdate = new DispatcherTimer();

			// -1 marks the feed count as not yet computed.
			_feedSelectedCount = -1;

			_sourceSelector = base.Zone.Registery.Locate<ISourceSelector>();
			_sourceFilterer = base.Zone.Registery.Locate<ISourceLinkFilter>();

			// The factory wraps each LinkView model in a new LinkViewIcon view model.
			_linkViewIconCollection = new LinkViewIconCollection(view => new LinkViewIcon(view));
			_linkViewIconCollection.CollectionChanged += _linkViewCollection_CollectionChanged;
			_linkViewIconCollection.ItemPropertyChanged += _linkViewIconCollection_ItemPropertyChanged;
			_linkViewIconCollection.SelectionChanged += _linkViewIconCollection_SelectionChanged;
			_linkCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(_linkViewIconCollection);

			base.Zone.Mediator.Register<MsgSourceSelectorChanged>(this, Handler_SourceSelectorChanged);
			base.Zone.Mediator.Register<MsgSourceFilterChanged>(this, Handler_SourceFilterChanged);
			base.Zone.Mediator.Register<MsgAddLinksText>(this, Handler_AddLinksText);

			if (BaseCoreViewModel.InDesignMode() == false)
			{
				AlignModels();

				// The comparer must exist before the first load so items arrive sorted.
				UpdateSort(_listSort, _sortDirection);

				_timerUpdate.Tick += _timerUpdate_Tick;
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(50);
                // The timer stays off until a selection change enables it.
                _timerUpdate.IsEnabled = false;
			}
		}

		/// <summary>
		/// Undoes the constructor's subscriptions; the timer handler is removed under the same
		/// design-mode test under which it was added. After this the collection is null, which
		/// SyncFetchDeltaLinksComplete checks for before touching it.
		/// </summary>
		protected override void DisposeObject()
		{
			base.DisposeObject();

			if (BaseCoreViewModel.InDesignMode() == false)
			{
				_timerUpdate.Tick -= _timerUpdate_Tick;
			}

			if (_linkViewIconCollection != null)
			{
				_linkViewIconCollection.SelectionChanged -= _linkViewIconCollection_SelectionChanged;
				_linkViewIconCollection.ItemPropertyChanged -= _linkViewIconCollection_ItemPropertyChanged;
				_linkViewIconCollection.CollectionChanged -= _linkViewCollection_CollectionChanged;
				_linkViewIconCollection.ImageCache = null;
				_linkViewIconCollection = null;
				_linkViewIconCollection = null;
			}

			_sourceSelector = null;
			_sourceFilterer = null;
		}

		#endregion

		#region Document

		protected override void OnDocumentChanging()
		{
			base.OnDocumentChanging();
		}

		/// <summary>
		/// Resets the list for the new document: a new image cache reading through the document's
		/// async reader (or none without a document), selection and filter cleared, items removed,
		/// then the new selection taken from the selector. The final StartFetchDeltaLinks forces a
		/// full load even if the selection setter did not see a change.
		/// </summary>
		protected override void OnDocumentChanged()
		{
			_linkViewIconCollection.ImageCache = VelriTroDocument != null ? new LocalImageCache(VelriTroDocument.AsyncRead) : null;
			SourceSelection = null;
			_sourceFilter = null;
			_linkViewIconCollection.Clear();
			RaisePropertyChanged("Links");
			RefreshSourceSelection();
			StartFetchDeltaLinks(true,false);
			base.OnDocumentChanged();
		}

		#endregion

		#region Properties

		public ISourceSelector SourceSelector => _sourceSelector;

		public ISourceLinkFilter SourceFilter => _sourceFilterer;

		/// <summary>
		/// The private setter reloads and re-applies the stored layout only when SetAndNotify
		/// reports a real change, so assigning an equal value costs nothing.
		/// </summary>
		public SourceSelection SourceSelection
		{
			get { return _sourceSelection; }
			private set
			{
				if (SetAndNotify(ref _sourceSelection, value, nameof(SourceSelection)))
				{
					StartFetchDeltaLinks(true, false);
					if (_sourceSelector != null)
					{
						SetLayout(_sourceSelector.LoadLayout());
					}
				}
			}
		}

		/// <summary>
		/// Display lists for the sort, direction, layout and group pickers, built from the enum
		/// members.
		/// </summary>
		public IEnumerable<ListEntry<LinkViewSort>> SortTypeList => Enum<LinkViewSort>.GetDisplayList();

		/// <summary>
		/// Changing the sort rebuilds the comparer with the current direction and closes the sort
		/// popup.
		/// </summary>
		public LinkViewSort SortType
		{
			get { return _listSort; }
			set
			{
				if (SetAndNotify(ref _listSort, value, nameof(SortType)))
				{
					UpdateSort(_listSort, _sortDirection);
					ShowSort = false;
				}
			}
		}

		public IEnumerable<ListEntry<ListSortDirection>> SortDirectionList => Enum<ListSortDirection>.GetDisplayList();

		/// <summary>
		/// Same handling as SortType; the direction decides whether LinkViewComparer inverts its
		/// result.
		/// </summary>
		public ListSortDirection SortDirection
		{
			get { return _sortDirection; }
			set
			{
				if (SetAndNotify(ref _sortDirection, value, nameof(SortDirection)))
				{
					UpdateSort(_listSort, _sortDirection);
					ShowSort = false;
				}
			}
		}

		public bool ShowSort
		{
			get { return _showSort; }
			set { SetAndNotify(ref _showSort, value, nameof(ShowSort)); }
		}

		public IEnumerable<ListEntry<LinkViewLayout>> LayoutList => Enum<LinkViewLayout>.GetDisplayList();

		/// <summary>
		/// Only closes the layout popup; the layout itself is consumed by the bound view.
		/// </summary>
		public LinkViewLayout Layout
		{
			get { return _listLayout; }
			set
			{
				if (SetAndNotify(ref _listLayout, value, nameof(Layout)))
				{
					ShowLayout = false;
				}
			}
		}

		public IEnumerable<ListEntry<LinkViewGroup>> GroupTypeList => Enum<LinkViewGroup>.GetDisplayList();

		/// <summary>
		/// Rebuilds the group descriptions on the collection view and closes the layout popup.
		/// </summary>
		public LinkViewGroup GroupType
		{
			get { return _listGroup; }
			set
			{
				if (SetAndNotify(ref _listGroup, value, nameof(GroupType)))
				{
					UpdateGroup(_listGroup);
					ShowLayout = false;
				}
			}
		}

		public bool ShowLayout
		{
			get { return _showLayout; }
			set { SetAndNotify(ref _showLayout, value, nameof(ShowLayout)); }
		}

		public bool ExpandDescription
		{
			get { return _expandDescription; }
			set { SetAndNotify(ref _expandDescription, value, nameof(ExpandDescription)); }
		}

		public CollectionView LinkView => _linkCollectionView;

		public LinkViewIconCollection Links => _linkViewIconCollection;

		/// <summary>
		/// Precedence: a running fetch shows "Loading...", otherwise an empty list shows "No
		/// Links", otherwise nothing. This value is computed, so the fetch methods raise its change
		/// notification by hand.
		/// </summary>
		public string LoadingMessage
		{
			get
			{
				if (_trackerLoad != null)
				{
					return "Loading...";
				}
				if (_linkViewIconCollection.Count == 0)
				{
					return "No Links";
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// True while a fetch runs and also when no fetch runs but the list is empty, matching the
		/// cases where LoadingMessage is non-empty.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				if (_trackerLoad != null)
				{
					return true;
				}
				return _linkViewIconCollection.Count == 0;
			}
		}

        public void OnPageAdded()
        {
        }

        public void OnPageRemoved()
        {
        }

        /// <summary>
        /// Both counts report 0 after disposal, when the collection is null.
        /// </summary>
        public int LinkCount => _linkViewIconCollection == null ? 0 : _linkViewIconCollection.Count;

        public int SelectionCount => _linkViewIconCollection == null ? 0 : _linkViewIconCollection.SelectedCount;

		/// <summary>
		/// Returns a model only when exactly one link is selected; zero or several selected return
		/// null.
		/// </summary>
		public LinkView GetFirstSelected()
		{
			if (_linkViewIconCollection == null)
				return null;
			if (_linkViewIconCollection.SelectedCount != 1)
				return null;

			return _linkViewIconCollection.FirstSelectedEntry().Link;
		}

		/// <summary>
		/// Both return null after disposal.
		/// </summary>
		public IEnumerable<LinkView> GetSelectedLinks()
		{
			return _linkViewIconCollection?.GetSelectedItems();
		}

		public IEnumerable<LinkView> GetAllLinks()
		{
			return _linkViewIconCollection?.GetAllItems();
		}

		/// <summary>
		/// Looks up each ID by PageID; the first one found selected returns Selected at once.
		/// Otherwise Visible if at least one was found, else None, also for a null array. Example:
		/// A present but unselected and B absent gives intVisible 1, so Visible.
		/// </summary>
		public LinkViewState GetLinkViewState(ILinkID[] linkUrls)
		{
			if (_linkViewIconCollection == null)
			{
				return LinkViewState.None;
			}

			int intVisible = 0;

			if (linkUrls != null)
			{
				foreach (ILinkID lUrl in linkUrls)
				{
					// IndexOf returns -1 for IDs not in the current list.
					int intIndex = _linkViewIconCollection.IndexOf(lUrl.PageID);
					if (intIndex != -1)
					{
						if (_linkViewIconCollection[intIndex].IsSelected)
						{
							return LinkViewState.Selected;
						}
						intVisible++;
					}
				}
			}

			if (intVisible <= 0)
			{
				return LinkViewState.None;
			}

			return LinkViewState.Visible;
		}

		/// <summary>
		/// Returns null when no tag source view model is registered in the zone.
		/// </summary>
		public SelectTagViewCollection GetTagSource()
		{
			return base.Zone.Registery.Locate<LinkSourceViewModelTags>()?.Tags;
		}

		#endregion

		#region Drag and Drop

		/// <summary>
		/// Drops are always reported as supporting move.
		/// </summary>
		public bool DropSupportsMove()
		{
			return true;
		}

		/// <summary>
		/// Hands the dropped data to the interactive exchange, targeting the current selection
		/// path, and opens whatever files the exchange returns; nothing happens without update
		/// rights.
		/// </summary>
		public void DropData(IDataObject dataObject, IDropableElement element = null)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return;
			}

			DocumentFileMacros.Document_OpenFiles(base.ViewManager, InteractiveExchange.StartExchange(dataObject, VelriTroDocument, _sourceSelection.SelectionPath, false), false);
		}

		/// <summary>
		/// Accepts a drop only with update rights, a selection that accepts additions, and data the
		/// exchange recognizes.
		/// </summary>
		public bool CanDropData(IDataObject dataObject, IDropableElement element = null)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}
			if (!_sourceSelection.CanAdd())
			{
				return false;
			}

			return InteractiveExchange.HasExchangeData(dataObject);
		}

		/// <summary>
		/// Drags the current selection (null parameter) as internal exchange data, and stores this
		/// model in the data object under a custom format name so the receiving side can identify
		/// the source.
		/// </summary>
		public IDataObject GetDragData()
		{
			if (!HaveContextLinks(null))
			{
				return null;
			}

			IList<LinkViewIcon> listLinks = ResolveContextLinks(null, out _);

			IDataObject dataObject = InteractiveExchange.ToInternalDataObject(VelriTroDocument, listLinks.Select(l => new LinkURL(l.Model)));
			dataObject.SetData("VALMEMEX.DataSource", this);

			return dataObject;
		}

		/// <summary>
		/// Called after a move-drag: removes the dragged links from this list, matched by LinkUrl,
		/// inside a delete batch so the removals are persisted; Delete_End(0) reselects the first
		/// item when the selection became empty.
		/// </summary>
		public void RemoveDraggedData(IDataObject dataObject)
		{
			if (!_sourceSelection.CanDelete())
			{
				return;
			}

			LinkExCollection listLinks = InteractiveExchange.ExtractExchangeData(dataObject);
			if (listLinks != null)
			{
				// A set keeps the RemoveAll test at one lookup per list item.
				HashSet<LinkURL> setRemove = new HashSet<LinkURL>(listLinks.Select(link => link.LinkUrl));

				Delete_Begin();
				_linkViewIconCollection.RemoveAll(link => setRemove.Contains(link.LinkUrl));
				Delete_End(0);
			}
		}

		#endregion

		#region Actions

		/// <summary>
		/// Removes every link in the list through the same delete batch, if the selection allows
		/// deletion.
		/// </summary>
		public void DeletAllLinks()
		{
			if (!_sourceSelection.CanDelete())
			{
				return;
			}

			Delete_Begin();
			_linkViewIconCollection.RemoveAll();
			Delete_End(0);
		}

		#endregion

		#region Command Properties

		/// <summary>
		/// Each command is created on first access and cached. The make and add variants of site
		/// and online links share one action and differ only in the moveLinks flag.
		/// </summary>
		public ICommand CommandCut => _cmdCut ?? (_cmdCut = new RelayCommand(ActionCut, CanCut));

		public ICommand CommandCopy => _cmdCopy ?? (_cmdCopy = new RelayCommand(ActionCopy, CanCopy));

		public ICommand CommandPaste => _cmdPaste ?? (_cmdPaste = new RelayCommand(ActionPaste, CanPaste));

		public ICommand CommandSelectAll => _cmdSelectAll ?? (_cmdSelectAll = new RelayCommand(ActionSelectAll, CanSelectAll));

		public ICommand CommandSelectNone => _cmdSelectNone ?? (_cmdSelectNone = new RelayCommand(ActionSelectNone, CanSelectNone));

		public ICommand CommandAddLink => _cmdAddLink ?? (_cmdAddLink = new RelayCommand(ActionAddLink, CanAddLink));

		public ICommand CommandEditItem => _cmdEditItem ?? (_cmdEditItem = new RelayCommand(ActionEditLink, CanEditLink));

		public ICommand CommandDeleteItem => _cmdDeleteItem ?? (_cmdDeleteItem = new RelayCommand(ActionDeleteLinks, CanDeleteLinks));

		public ICommand CommandDeleteContent => _cmdDeleteContent ?? (_cmdDeleteContent = new RelayCommand(ActionDeleteContent, CanDeleteContent));

		public ICommand CommandMakeSiteLink => _cmdMakeSiteLink ?? (_cmdMakeSiteLink = new RelayCommand(obj => ActionMakeSiteLink(obj, true), CanMakeSiteLink));

		public ICommand CommandMakeOnlineLink => _cmdMakeOnlineLink ?? (_cmdMakeOnlineLink = new RelayCommand(obj => ActionMakeOnlineLink(obj, true), CanMakeOnlineLink));

		public ICommand CommandAddSiteLink => _cmdAddSiteLink ?? (_cmdAddSiteLink = new RelayCommand(obj => ActionMakeSiteLink(obj, false), CanMakeSiteLink));

		public ICommand CommandAddOnlineLink => _cmdAddOnlineLink ?? (_cmdAddOnlineLink = new RelayCommand(obj => ActionMakeOnlineLink(obj, false), CanMakeOnlineLink));

		public ICommand CommandMakeLinkActiveLocation => _cmdMakeLinkActiveLocation ?? (_cmdMakeLinkActiveLocation = new RelayCommand(obj => ActionMakeLinkActiveLocation(obj), CanMakeLinkActiveLocation));

		public ICommand CommandMakeLinkMetaActiveLocation => _cmdMakeLinkMetaActiveLocation ?? (_cmdMakeLinkMetaActiveLocation = new RelayCommand(obj => ActionMakeLinkMetaActiveLocation(obj), CanMakeLinkMetaActiveLocation));

		public ICommand CommandLinkEdit => _cmdLinkEdit ?? (_cmdLinkEdit = new RelayCommand(ActionLinkEdit));

		public ICommand CommandLinkOpen => _cmdLinkOpen ?? (_cmdLinkOpen = new RelayCommand(ActionLinkOpen, CanLinkOpen));

		public ICommand CommandLinkTag => _cmdLinkTag ?? (_cmdLinkTag = new RelayCommand(ActionLinkTag, CanLinkTag));

		public ICommand CommandAddToFolder => _cmdAddToFolder ?? (_cmdAddToFolder = new RelayCommand(ActionAddToFolder, CanAddToFolder));

		public ICommand CommandMoveToFolder => _cmdMoveToFolder ?? (_cmdMoveToFolder = new RelayCommand(ActionMoveToFolder, CanMoveToFolder));

		public ICommand CommandAddToQuickLinks => _cmdAddToQuickLinks ?? (_cmdAddToQuickLinks = new RelayCommand(ActionAddToQuickLinks, CanAddToQuickLinks));

		public ICommand CommandMoveToQuickLinks => _cmdMoveToQuickLinks ?? (_cmdMoveToQuickLinks = new RelayCommand(ActionMoveToQuickLinks, CanMoveToQuickLinks));

		public ICommand CommandAddToLandingZone => _cmdAddToLandingZone ?? (_cmdAddToLandingZone = new RelayCommand(ActionAddToLandingZone, CanAddToLandingZone));

		public ICommand CommandMoveToLandingZone => _cmdMoveToLandingZone ?? (_cmdMoveToLandingZone = new RelayCommand(ActionMoveToLandingZone, CanMoveToLandingZone));

		public ICommand CommandLayoutClear => _cmdLayoutClear ?? (_cmdLayoutClear = new RelayCommand(ActionLayoutClear, CanLayoutClear));

		public ICommand CommandLayoutSave => _cmdLayoutSave ?? (_cmdLayoutSave = new RelayCommand(ActionLayoutSave, CanLayoutSave));

		#endregion

		#region Command Actions

		/// <summary>
		/// Puts the links on the clipboard before removing them, then deletes them in a batch; the
		/// index of the first selected item is passed on so the item now at that position can be
		/// reselected.
		/// </summary>
		private void ActionCut(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out int intTopSelected);

			InteractiveExchange.ToClipBoard(VelriTroDocument, listLinks.Select(l => new LinkURL(l.Model)));

			Delete_Begin();
			_linkViewIconCollection.RemoveAll(listLinks.Select(l => l.Link));
			Delete_End(intTopSelected);
		}

		private bool CanCut(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}
			if (!_sourceSelection.CanDelete())
			{
				return false;
			}
			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// Copies the clicked link or the selection to the clipboard without changing the list.
		/// </summary>
		private void ActionCopy(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out _);

			InteractiveExchange.ToClipBoard(VelriTroDocument, listLinks.Select(l => new LinkURL(l.Model)));
		}

		private bool CanCopy(object objParams)
		{
			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// Pastes into the current selection path; the list itself is not changed here.
		/// </summary>
		private void ActionPaste(object objParams)
		{
			InteractiveExchange.FromClipBoard(VelriTroDocument, _sourceSelection.SelectionPath, false);
		}

		private bool CanPaste(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}
			if (!_sourceSelection.CanAdd())
			{
				return false;
			}
			return InteractiveExchange.HasClipboardData();
		}

		private void ActionSelectAll(object objParams)
		{
			if (!VelriTroDocument.CanView())
			{
				return;
			}
			_linkViewIconCollection.SelectAllItems(true);
		}

		/// <summary>
		/// Enabled only while at least one link is unselected.
		/// </summary>
		private bool CanSelectAll(object objParams)
		{
			if (!VelriTroDocument.CanView())
			{
				return false;
			}
			return _linkViewIconCollection.SelectedCount < _linkViewIconCollection.Count;
		}

		private void ActionSelectNone(object objParams)
		{
			if (!VelriTroDocument.CanView())
			{
				return;
			}
			_linkViewIconCollection.SelectAllItems(false);
		}

		/// <summary>
		/// Enabled only while something is selected.
		/// </summary>
		private bool CanSelectNone(object objParams)
		{
			if (!VelriTroDocument.CanView())
			{
				return false;
			}
			return _linkViewIconCollection.SelectedCount > 0;
		}

		private void ActionAddLink(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return;
			}
			ShowEditLink(objParams, true);
		}

		private bool CanAddLink(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}
			if (!_sourceSelection.CanAdd())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A string parameter of "N" opens the editor for a new link; any other parameter edits the
		/// context link. Example: CommandParameter "N" gives bNew true; a LinkViewIcon parameter is
		/// not a string, so bNew stays false.
		/// </summary>
		private void ActionEditLink(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return;
			}
			bool bNew = false;
			string strTag = objParams as string;
			if (!string.IsNullOrEmpty(strTag))
			{
				bNew = strTag == "N";
			}
			ShowEditLink(objParams, bNew);
		}

		/// <summary>
		/// Creating a new link needs only update rights; editing needs exactly one context link.
		/// </summary>
		private bool CanEditLink(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}

			bool bNew = false;
			string strTag = objParams as string;
			if (!string.IsNullOrEmpty(strTag))
			{
				bNew = strTag == "N";
			}

			return bNew || HaveContextLink(objParams);
		}

		/// <summary>
		/// Confirms with the user before deleting; the message adds " PERMANENTLY" when the
		/// selection says deletion is permanent. Proceed is read straight after SendOne, so the
		/// confirmation is answered within that call.
		/// </summary>
		private void ActionDeleteLinks(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out int intTopSelected);

			MsgActionConfirmMultiple msg = new MsgActionConfirmMultiple
			{
				Name = "Confirm Delete",
				Message = "Are you sure you want to" + (_sourceSelection.IsPerminentDelete() ? " PERMANENTLY" : string.Empty) + " delete the selected link(s)?",
				Items = listLinks.Select(l => l.Link).ToList()
			};
			ZoneApplication.Current.Mediator.SendOne(this, msg);
			if (msg.Proceed)
			{
				Delete_Begin();
				_linkViewIconCollection.RemoveAll(listLinks.Select(l => l.Link));
				Delete_End(intTopSelected);
			}
		}

		/// <summary>
		/// Checks view rights rather than update rights, plus the selection's delete permission and
		/// at least one context link.
		/// </summary>
		private bool CanDeleteLinks(object objParams)
		{
			if (!VelriTroDocument.CanView())
			{
				return false;
			}
			if (!_sourceSelection.CanDelete())
			{
				return false;
			}
			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// The "-" parameter picks which data to delete: tag, note, meta, content or log. It always
		/// acts on the selected links, not a clicked one. Example: "note" shows "note(s)" in the
		/// question and starts StartDeleteLinksNotes; an unknown value shows an empty name and
		/// starts nothing.
		/// </summary>
		private void ActionDeleteContent(object objParams)
		{
			IList<LinkViewIcon> listLinks = _linkViewIconCollection.GetSelected().ToList();

			string strWhat = string.Empty;
			switch (objParams.GetParameter("-"))
			{
				case "tag":
					strWhat = "tag(s)";
					break;
				case "note":
					strWhat = "note(s)";
					break;
				case "meta":
					strWhat = "page information";
					break;
				case "content":
					strWhat = "content";
					break;
				case "log":
					strWhat = "history";
					break;
			}
			MsgActionConfirmMultiple msg = new MsgActionConfirmMultiple
			{
				Name = "Confirm Delete",
				Message = "Are you sure you want to delete the " + strWhat + " of the selected link(s)?",
				Items = listLinks.Select(l => l.Model.Name).ToList()
			};
			ZoneApplication.Current.Mediator.SendOne(this, msg);
			if (msg.Proceed)
			{
				// Lazy selection over the list captured before the dialog, so links selected after
				// confirming are not added.
				IEnumerable<LinkURL> lLinks = listLinks.Select(l => new LinkURL(l.Model));
				switch (objParams.GetParameter("-"))
				{
					case "tag":
						VelriTroDocument.AsyncUpdate.StartDeleteLinksTags(lLinks);
						break;
					case "note":
						VelriTroDocument.AsyncUpdate.StartDeleteLinksNotes(lLinks);
						break;
					case "meta":
						VelriTroDocument.AsyncUpdate.StartDeleteLinksMeta(lLinks);
						break;
					case "content":
						VelriTroDocument.AsyncUpdate.StartDeleteLinksContent(lLinks);
						break;
					case "log":
						VelriTroDocument.AsyncUpdate.StartDeleteLinksLog(lLinks);
						break;
				}
			}
		}

		private bool CanDeleteContent(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}
			return _linkViewIconCollection.SelectedCount > 0;
		}

		/// <summary>
		/// moveLinks is true from CommandMakeSiteLink and false from CommandAddSiteLink;
		/// SiteLinksMoved runs when the engine finishes.
		/// </summary>
		private void ActionMakeSiteLink(object objParams, bool moveLinks)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out _);

			MsgActionConfirmMultiple msg = new MsgActionConfirmMultiple
			{
				Name = "Confirm Update Links",
				Message = moveLinks ? "Are you sure you want to make the selected link(s) site link(s)?" : "Are you sure you add the selected link(s) as site link(s)?",
				Items = listLinks.Select(l => l.Link).ToList()
			};
			ZoneApplication.Current.Mediator.SendOne(this, msg);
			if (msg.Proceed)
			{
				VelriTroDocument.AsyncUpdate.StartMakeDomainLinks(listLinks.Select(l => new LinkURL(l.Model)), moveLinks, SiteLinksMoved);
			}
		}

		/// <summary>
		/// Re-checks the links returned by the operation; any exception from reading the result or
		/// starting the check is swallowed.
		/// </summary>
		private void SiteLinksMoved(ITracker<LinksMakeDomainResult> tracker)
		{
			try
			{
				LinksMakeDomainResult result = tracker.Result;

				// Update the link check
				VelriTroDocument.LinkCheckManager.CheckPages(result.Links, false, true);
			}
			catch
			{
			}
		}

		private bool CanMakeSiteLink(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}

			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// Same flow as ActionMakeSiteLink, using the online-link operation and OnlineLinksMoved.
		/// </summary>
		private void ActionMakeOnlineLink(object objParams, bool moveLinks)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out _);

			MsgActionConfirmMultiple msg = new MsgActionConfirmMultiple
			{
				Name = "Confirm Update Links",
				Message = moveLinks ? "Are you sure you want to make the selected link(s) online link(s)?" : "Are you sure you add the selected link(s) as online link(s)?",
				Items = listLinks.Select(l => l.Link).ToList()
			};
			ZoneApplication.Current.Mediator.SendOne(this, msg);
			if (msg.Proceed)
			{
				VelriTroDocument.AsyncUpdate.StartMakeOnlineLinks(listLinks.Select(l => new LinkURL(l.Model)), moveLinks, OnlineLinksMoved);
			}
		}

		/// <summary>
		/// Re-checks the returned links; failures are swallowed as in SiteLinksMoved.
		/// </summary>
		private void OnlineLinksMoved(ITracker<LinksMakeOnlineResult> tracker)
		{
			try
			{
				LinksMakeOnlineResult result = tracker.Result;

				// Update the link check
				VelriTroDocument.LinkCheckManager.CheckPages(result.Links, false, true);
			}
			catch
			{
			}
		}

		private bool CanMakeOnlineLink(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}

			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// Works only on links whose content type could be a feed (ResolveActiveLinks). After
		/// confirming, the user picks a folder, and nothing is sent if the dialog is not accepted
		/// or no folder is chosen. Passes false where ActionMakeLinkMetaActiveLocation passes true.
		/// </summary>
		private void ActionMakeLinkActiveLocation(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveActiveLinks(objParams, out int intTopSelected);

			MsgActionConfirmMultiple msg = new MsgActionConfirmMultiple
			{
				Name = "Confirm Update Links",
				Message = "Are you sure you want to make the selected link(s) Active Locations(s)?",
				Items = listLinks.Select(l => l.Link).ToList()
			};
			ZoneApplication.Current.Mediator.SendOne(this, msg);
			if (msg.Proceed)
			{
				FolderSelectParams editSource = null;

				WindowMainModel wParent = base.Zone.Registery.Locate<WindowMainModel>();
				editSource = new FolderSelectParams(VelriTroDocument, true, false);
				if (base.ViewManager.ShowViewInline<WindowFolderSelectModel>(wParent, re => { re.Parameters = editSource; }) == true)
				{
					if (editSource.FolderSelected != null)
					{
						VelriTroDocument.AsyncUpdate.StartMakeActiveLinks(editSource.FolderSelected, listLinks.Select(l => new LinkURL(l.Model)), false, true);
					}
				}
			}
		}

		/// <summary>
		/// Enabled when the clicked link, or at least one selected link, could be a feed.
		/// </summary>
		private bool CanMakeLinkActiveLocation(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}

			return HaveActiveLinks(objParams);
		}

		/// <summary>
		/// Same flow as ActionMakeLinkActiveLocation, but with all context links instead of
		/// feed-only ones and true as the third argument.
		/// </summary>
		private void ActionMakeLinkMetaActiveLocation(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out int intTopSelected);

			MsgActionConfirmMultiple msg = new MsgActionConfirmMultiple
			{
				Name = "Confirm Update Links",
				Message = "Are you sure you want to make the selected link(s) feed(s) Active Locations(s)?",
				Items = listLinks.Select(l => l.Link).ToList()
			};
			ZoneApplication.Current.Mediator.SendOne(this, msg);
			if (msg.Proceed)
			{
				FolderSelectParams editSource = null;

				WindowMainModel wParent = base.Zone.Registery.Locate<WindowMainModel>();
				editSource = new FolderSelectParams(VelriTroDocument, true, false);
				if (base.ViewManager.ShowViewInline<WindowFolderSelectModel>(wParent, re => { re.Parameters = editSource; }) == true)
				{
					if (editSource.FolderSelected != null)
					{
						VelriTroDocument.AsyncUpdate.StartMakeActiveLinks(editSource.FolderSelected, listLinks.Select(l => new LinkURL(l.Model)), true, true);
					}
				}
			}
		}

		private bool CanMakeLinkMetaActiveLocation(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}

			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// Copies (move flag false) the context links into a folder chosen in a dialog. bWithin is
		/// true unless the current source is a Folder or FolderAll view.
		/// </summary>
		private void ActionAddToFolder(object objParams)
		{
			FolderSelectParams editSource = null;

			WindowMainModel wParent = base.Zone.Registery.Locate<WindowMainModel>();
			editSource = new FolderSelectParams(VelriTroDocument, true, true);
			if (base.ViewManager.ShowViewInline<WindowFolderSelectModel>(wParent, re => { re.Parameters = editSource; }) == true)
			{
				if (editSource.FolderSelected != null)
				{
					bool bWithin = _sourceSelection.SourceType != ViewType.Folder && _sourceSelection.SourceType != ViewType.FolderAll;
					IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out _);
					VelriTroDocument.AsyncUpdate.StartMoveLinks(_sourceSelection.SelectionPath, editSource.FolderSelected, listLinks.Select(l => new LinkURL(l.Model)), false, bWithin);
				}
			}
		}

		private bool CanAddToFolder(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}

			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// Moves the context links into the chosen folder; bWithin is true only when the selector's
		/// source type is View, false for Folder and any other type.
		/// </summary>
		private void ActionMoveToFolder(object objParams)
		{
			FolderSelectParams editSource = null;

			WindowMainModel wParent = base.Zone.Registery.Locate<WindowMainModel>();
			editSource = new FolderSelectParams(VelriTroDocument, true, true);
			if (base.ViewManager.ShowViewInline<WindowFolderSelectModel>(wParent, re => { re.Parameters = editSource; }) == true)
			{
				if (editSource.FolderSelected != null)
				{
					bool bWithin = false;
					switch (SourceSelector.SourceType)
					{
						case SourceType.Folder:
							break;
						case SourceType.View:
							bWithin = true;
							break;
					}
					IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out _);
					VelriTroDocument.AsyncUpdate.StartMoveLinks(_sourceSelection.SelectionPath, editSource.FolderSelected, listLinks.Select(l => new LinkURL(l.Model)), true, bWithin);
				}
			}
		}

		/// <summary>
		/// Moving needs update and delete rights. Folder sources always qualify. View sources
		/// qualify only for the folder-like open types listed; a missing OpenType is read as the
		/// enum default. Every other source type disables the command.
		/// </summary>
		private bool CanMoveToFolder(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}
			if (!_sourceSelection.CanDelete())
			{
				return false;
			}

			switch (SourceSelector.SourceType)
			{
				case SourceType.Folder:
					break;
				case SourceType.View:
					OpenType otBase = SourceSelector.Selection.OpenType.GetValueOrDefault();
					switch (otBase)
					{
						case OpenType.NewItems:
						case OpenType.Folder:
						case OpenType.FolderDeep:
						case OpenType.FolderAll:
						case OpenType.FolderBase:
						case OpenType.FolderCollapse:
							break;
						default:
							return false;
					}
					break;
				default:
					return false;
			}

			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// Pushes the context links into the construct named "Quick Links"; the last argument is
		/// false for add and true for move.
		/// </summary>
		private void ActionAddToQuickLinks(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out _);

			VelriTroDocument.AsyncUpdate.StartConstructLinksPush("Quick Links", _sourceSelection.SelectionPath, listLinks.Select(l => new LinkURL(l.Model)), false);
		}

		private bool CanAddToQuickLinks(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}

			return HaveContextLinks(objParams);
		}

		private void ActionMoveToQuickLinks(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out _);

			VelriTroDocument.AsyncUpdate.StartConstructLinksPush("Quick Links", _sourceSelection.SelectionPath, listLinks.Select(l => new LinkURL(l.Model)), true);
		}

		/// <summary>
		/// Moving out also needs delete permission on the current selection, unlike adding.
		/// </summary>
		private bool CanMoveToQuickLinks(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}
			if (!_sourceSelection.CanDelete())
			{
				return false;
			}

			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// Same as the quick-links pair, targeting the construct named "Landing Zone".
		/// </summary>
		private void ActionAddToLandingZone(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out _);

			VelriTroDocument.AsyncUpdate.StartConstructLinksPush("Landing Zone", _sourceSelection.SelectionPath, listLinks.Select(l => new LinkURL(l.Model)), false);
		}

		private bool CanAddToLandingZone(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}

			return HaveContextLinks(objParams);
		}

		private void ActionMoveToLandingZone(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams, out _);

			VelriTroDocument.AsyncUpdate.StartConstructLinksPush("Landing Zone", _sourceSelection.SelectionPath, listLinks.Select(l => new LinkURL(l.Model)), true);
		}

		private bool CanMoveToLandingZone(object objParams)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}
			if (!_sourceSelection.CanDelete())
			{
				return false;
			}
			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// Erases the stored layout for the current location by saving null, then applies the
		/// default layout built for the current selection.
		/// </summary>
		private void ActionLayoutClear(object objParams)
		{
			if (_sourceSelector != null)
			{
				_sourceSelector.SaveLayout(null);
				SetLayout(LocationMetaHelper.CreateDefaultLayout(_sourceSelection));
			}
		}

		private bool CanLayoutClear(object objParams)
		{
			return _sourceSelector != null;
		}

		/// <summary>
		/// Stores the current layout, sort, direction and grouping for the current location.
		/// </summary>
		private void ActionLayoutSave(object objParams)
		{
			if (_sourceSelector != null)
			{
				LocationLayout locationLayout = new LocationLayout
				{
					Layout = _listLayout,
					SortType = _listSort,
					SortDirection = _sortDirection,
					GroupType = _listGroup
				};
				_sourceSelector.SaveLayout(locationLayout);
			}
		}

		private bool CanLayoutSave(object objParams)
		{
			return _sourceSelector != null;
		}

		#endregion

		#region Link Editing

		/// <summary>
		/// Builds editor parameters: a new link gets only the selection path; an existing one also
		/// gets the context link's path. LinkUpdatedCallback is passed in so saved edits are
		/// broadcast.
		/// </summary>
		private void ShowEditLink(object objParams, bool bNew)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return;
			}
			EditLinkParams editSource = null;

			WindowMainModel wParent = base.Zone.Registery.Locate<WindowMainModel>();
			if (bNew)
			{
				editSource = new EditLinkParams(VelriTroDocument, _sourceSelection.SelectionPath, LinkUpdatedCallback);
			}
			else
			{
				LinkViewIcon listLink = ResolveContextLink(objParams);
				if (listLink != null)
				{
					editSource = new EditLinkParams(VelriTroDocument, _sourceSelection.SelectionPath, listLink.Link.FullPath, LinkUpdatedCallback);
				}
			}
			base.ViewManager.ShowViewInline<WindowEditLinkModel>(wParent, re => { re.EditSource = editSource; });
		}

		/// <summary>
		/// Opens the editor for one context link using the model's path; does nothing when no
		/// single context link resolves.
		/// </summary>
		private void ActionLinkEdit(object objParams)
		{
			LinkViewIcon listLink = ResolveContextLink(objParams);
			if (listLink != null)
			{
				EditLinkParams editSource = null;

				WindowMainModel wParent = base.Zone.Registery.Locate<WindowMainModel>();
				editSource = new EditLinkParams(VelriTroDocument, _sourceSelection.SelectionPath, listLink.Model.FullPath, LinkUpdatedCallback);
				base.ViewManager.ShowViewInline<WindowEditLinkModel>(wParent, re => { re.EditSource = editSource; });
			}
		}

		/// <summary>
		/// With BrowserCommandParams every link opens in the chosen browser and mode; otherwise
		/// each link uses its own stored browser and open mode. The message bubbles up the zone
		/// hierarchy.
		/// </summary>
		private void ActionLinkOpen(object objParams)
		{
			IList<LinkViewIcon> listLinks = ResolveContextLinks(objParams).ToList();
			if (listLinks.Count > 0)
			{
				if (objParams is BrowserCommandParams browserParams)
				{
					base.Zone.SendOneBubble(this, new MsgOpenBrowserLinks(listLinks.Select(lv => new OpenLinkRef { LinkUrl = lv.Model.FullPath, BrowserID = browserParams.BrowserEntry.Identity, OpenMode = browserParams.OpenMode })));
				}
				else
				{
					base.Zone.SendOneBubble(this, new MsgOpenBrowserLinks(listLinks.Select(lv => new OpenLinkRef { LinkUrl = lv.Model.FullPath, BrowserID = lv.Model.BrowserID, OpenMode = lv.Model.OpenMode })));
				}
			}
		}

		/// <summary>
		/// A browser parameter is not a LinkViewIcon, so the links come from the selection and the
		/// check is just the selection count.
		/// </summary>
		private bool CanLinkOpen(object objParams)
		{
			if (objParams is BrowserCommandParams)
			{
				return _linkViewIconCollection.SelectedCount > 0;
			}
			return HaveContextLinks(objParams);
		}

		/// <summary>
		/// The parameter carries the tag, not the links; the links are always the current
		/// selection.
		/// </summary>
		private void ActionLinkTag(object objParams)
		{
			if (!(objParams is TagView tView))
			{
				return;
			}

			IList<LinkViewIcon> listLinks = ResolveContextLinks(null).ToList();
			if (listLinks.Count > 0)
			{
				VelriTroDocument.AsyncUpdate.StartUpdateLinkTags(listLinks.Select(l => new LinkURL(l.Model)), new[] { tView }, true);
			}
		}

		private bool CanLinkTag(object objParams)
		{
			return objParams is TagView;
		}

		#endregion

		#region Ratings Update

		/// <summary>
		/// null means "use the selection" and needs exactly one selected link; a LinkViewIcon
		/// counts on its own; any other object gives false.
		/// </summary>
		private bool HaveContextLink(object objParams)
		{
			if (!HaveDocument)
			{
				return false;
			}

			if (objParams is null)
			{
				return _linkViewIconCollection.SelectedCount == 1;
			}

			return objParams is LinkViewIcon;
		}

		/// <summary>
		/// A non-null parameter that is not a LinkViewIcon yields null; null falls back to the
		/// selection only when exactly one link is selected.
		/// </summary>
		private LinkViewIcon ResolveContextLink(object objParams)
		{
			if (!HaveDocument)
			{
				return null;
			}

			if (objParams != null)
			{
				return objParams as LinkViewIcon;
			}
			else
			{
				if (_linkViewIconCollection.SelectedCount == 1)
				{
					return _linkViewIconCollection.FirstSelectedEntry();
				}
			}
			return null;
		}

		/// <summary>
		/// Like HaveContextLink, but null needs at least one selected link.
		/// </summary>
		private bool HaveContextLinks(object objParams)
		{
			if (!HaveDocument)
			{
				return false;
			}

			if (objParams is null)
			{
				return _linkViewIconCollection.SelectedCount > 0;
			}

			return objParams is LinkViewIcon;
		}

		/// <summary>
		/// Resolve the selection into clicked, selected or all components.
		/// </summary>
		/// <param name="objParams"></param>
		/// <returns></returns>
		private IEnumerable<LinkViewIcon> ResolveContextLinks(object objParams)
		{
			if (!HaveDocument)
			{
				yield break;
			}

			if (objParams is LinkViewIcon lvi && lvi.IsSelected != true)
			{
                yield return lvi;
            }
			else
			{
				foreach (LinkViewIcon l in _linkViewIconCollection.GetSelected())
				{
					yield return l;
				}
			}
		}

		/// <summary>
		/// Materialized form that also reports the first selected index, used to reselect after
		/// deletions; it stays -1 for a lone unselected link. Returns null rather than an empty
		/// list without a document or for an unrecognized parameter.
		/// </summary>
		private IList<LinkViewIcon> ResolveContextLinks(object objParams, out int intTopSelected)
		{
			intTopSelected = -1;

			if (!HaveDocument)
			{
				return null;
			}

			if (objParams is null)
			{
				intTopSelected = _linkViewIconCollection.FirstSelectedIndex();
				return _linkViewIconCollection.GetSelected().ToList();
			}

			if (objParams is LinkViewIcon lvi)
			{
				if (lvi.IsSelected)
				{
					intTopSelected = _linkViewIconCollection.FirstSelectedIndex();
					return _linkViewIconCollection.GetSelected().ToList();
				}
				else
				{
					return new List<LinkViewIcon> { lvi };
				}
			}

			return null;
		}

		/// <summary>
		/// For the selection, the feed count is computed once and reused until a selection change
		/// marks it stale; a clicked link counts only if its content type could be a feed.
		/// </summary>
		private bool HaveActiveLinks(object objParams)
		{
			if (!HaveDocument)
			{
				return false;
			}

			if (objParams is null)
			{
				if (_feedSelectedCount == -1)
				{
					_feedSelectedCount = _linkViewIconCollection.CountSelected(m => m.ContentType.CouldBeFeed());
				}
				return _feedSelectedCount > 0;
			}

			if (objParams is LinkViewIcon lvi && lvi.Model.ContentType.CouldBeFeed())
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Feed-only counterpart of ResolveContextLinks; a clicked unselected link that cannot be a
		/// feed gives null.
		/// </summary>
		private IList<LinkViewIcon> ResolveActiveLinks(object objParams, out int intTopSelected)
		{
			intTopSelected = -1;

			if (!HaveDocument)
			{
				return null;
			}

			if (objParams is null)
			{
				intTopSelected = _linkViewIconCollection.FirstSelectedIndex(m => m.ContentType.CouldBeFeed());
				return _linkViewIconCollection.GetSelected(m => m.ContentType.CouldBeFeed()).ToList();
			}

			if (objParams is LinkViewIcon lvi)
			{
				if (lvi.IsSelected)
				{
					intTopSelected = _linkViewIconCollection.FirstSelectedIndex(m => m.ContentType.CouldBeFeed());
					return _linkViewIconCollection.GetSelected(m => m.ContentType.CouldBeFeed()).ToList();
				}
				if (lvi.Model.ContentType.CouldBeFeed())
				{
					return new List<LinkViewIcon> { lvi };
				}
			}

			return null;
		}

		/// <summary>
		/// Only removals made during a delete batch are recorded, each Remove event adding the
		/// first of its old items; removals outside a batch, such as fetch updates, are not
		/// persisted.
		/// </summary>
		private void _linkViewCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			if (args.Action == NotifyCollectionChangedAction.Remove)
			{
				if (_listDelete != null)
				{
					LinkViewIcon li1 = args.OldItems[0] as LinkViewIcon;
					_listDelete.Add(new LinkURL(li1.Model));
				}
			}
		}

		/// <summary>
		/// When a RatingView changes, applies that rating to the clicked link or, if it is
		/// selected, the whole selection, and persists it in one update. Example: with three links
		/// selected, rating one as 4 writes 4 to all three and sends three URLs. The flag stops the
		/// writes below from re-entering.
		/// </summary>
		private void _linkViewIconCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<LinkView, LinkViewIcon> args)
		{
			if (_bInRatingUpdate)
			{
				return;
			}
			if (args.PropertyName != "RatingView")
			{
				return;
			}

			int? intRating = args.ViewModel.Model.RatingView;

			_bInRatingUpdate = true;

			IList<LinkViewIcon> listLinks = ResolveContextLinks(args.ViewModel, out _);
			VelriTroDocument.AsyncUpdate.StartUpdateLinkRating(listLinks.Select(l => new LinkURL(l.Model)), true, intRating);
			foreach (LinkViewIcon lvRate in listLinks)
			{
				lvRate.Model.RatingView = intRating;
			}
			_bInRatingUpdate = false;
		}

		#endregion

		#region Selection Management

		/// <summary>
		/// Ignored during a delete batch because Delete_End sends its own notification. Otherwise
		/// marks the feed count stale and lets the timer send the change later.
		/// </summary>
		private void _linkViewIconCollection_SelectionChanged(BoundItemCollectionSync<long, LinkView, LinkViewIcon> sender, BoundSelectChangeSyncEventArgs<long, LinkView> args)
		{
			if (_listDelete != null)
			{
				return;
			}
			_bSelectionChanged = true;
			_feedSelectedCount = -1;
			_timerUpdate.IsEnabled = true;
		}

		#endregion

		/// <summary>
		/// Given to the link editor; broadcasts the IDs of the links it changed to every listener.
		/// </summary>
		private void LinkUpdatedCallback(ILinkID[] linkIDs)
        {
			base.Zone.Mediator.SendAll(this, new MsgLinkUpdated(linkIDs));
        }

		/// <summary>
		/// Periodic refresh never forces a full load; the structure sync is requested only when the
		/// Status flag is among the requested elements.
		/// </summary>
		void IRefreshable.StartRefresh(Engine.Constant.DisplayElements displayElements)
		{
			bool bStructureUpdate = (displayElements & Engine.Constant.DisplayElements.Status) == Engine.Constant.DisplayElements.Status;

			StartFetchDeltaLinks(false, bStructureUpdate);
		}

		/// <summary>
		/// Start a fetch delta links,
		/// </summary>
		/// <param name="bFullLoad">If true then will force a full load.</param>
		private void StartFetchDeltaLinks(bool bFullLoad, bool syncItems)
		{
			if (!HaveDocument)
			{
				return;
			}
			if ((_trackerLoad == null) || (bFullLoad == true))
			{
				if (bFullLoad == true)
				{
					_linkViewIconCollection.Clear();
					_deltaRecord = null;
				}
				_trackerLoad?.Cancel();
				_trackerLoad = VelriTroDocument.AsyncRead.StartFetchDeltaLinks(_sourceSelection, _sourceFilter, _deltaRecord, syncItems, AsyncFetchDeltaLinksComplete);
				RaisePropertyChanged("LoadingMessage");
				RaisePropertyChanged("IsLoading");
			}
		}

		/// <summary>
		/// Moves completion onto the application dispatcher so the collection is only changed
		/// there.
		/// </summary>
		private void AsyncFetchDeltaLinksComplete(ITracker<FetchDeltaLinksResult> tracker)
		{
			Delegate dlgUpdate = new Action<ITracker<FetchDeltaLinksResult>>(SyncFetchDeltaLinksComplete);
			Application.Current.Dispatcher.BeginInvoke(dlgUpdate, tracker);
		}

		/// <summary>
		/// Results from a superseded or cancelled tracker are discarded. Reset clears the list,
		/// Append loads new links, and Update refreshes matching items and then removes any not in
		/// LinkSync. The new change monitor is kept for the next delta, and after a change an item
		/// is auto-selected if none is and listeners are told.
		/// </summary>
		private void SyncFetchDeltaLinksComplete(ITracker<FetchDeltaLinksResult> tracker)
		{
			if (_linkViewIconCollection == null)
			{
				return;
			}
			if (tracker != _trackerLoad)
			{
				return;
			}
			_trackerLoad = null;

			FetchDeltaLinksResult result = tracker.Result;

			bool bUpdateSelect = false;
			switch (result.Change)
			{
				case DeltaChange.Reset:
					bUpdateSelect = _linkViewIconCollection.Clear();
					break;
				case DeltaChange.Append:
					_linkViewIconCollection.Load(result.LinksUpdate);
					bUpdateSelect = true;
					break;
				case DeltaChange.Update:
					bUpdateSelect = _linkViewIconCollection.Update(result.LinksUpdate, (s, d) => d.UpdateFrom(s));
					if (_linkViewIconCollection.RemoveNot(result.LinkSync) > 0)
					{
						bUpdateSelect = true;
					}
					break;
			}
			_deltaRecord = result.ChangeMonitor;

			if (bUpdateSelect)
			{
				Selection_Check(0);
				Selection_SendChanged();
				LinksIDsChanged?.Invoke(this, EventArgs.Empty);
			}
			RaisePropertyChanged("LoadingMessage");
			RaisePropertyChanged("IsLoading");
		}

		#region Private Selection Management

		/// <summary>
		/// Selects one item only when the list is non-empty and nothing is selected, clamping the
		/// index into range. Example: with 5 items, index 7 becomes 4 and -1 becomes 0. Returns
		/// whether it selected anything.
		/// </summary>
		private bool Selection_Check(int intIndex)
		{
			if (_linkViewIconCollection.Count == 0)
			{
				return false;
			}

			if (_linkViewIconCollection.SelectedCount > 0)
			{
				return false;
			}

			intIndex = Math.Max(intIndex, 0);
			intIndex = Math.Min(intIndex, _linkViewIconCollection.Count - 1);
			if (_linkViewIconCollection[intIndex].IsSelected)
			{
				return false;
			}
			_linkViewIconCollection[intIndex].IsSelected = true;
			return true;
		}

		private void Selection_SendChanged()
		{
			base.Zone.Mediator.SendAll(this, new MsgSelectedLinksChanged());
		}

		#endregion

		#region Delayed Updates

		/// <summary>
		/// Opens a delete batch; collection removals from now on are recorded in this list.
		/// </summary>
		private void Delete_Begin()
		{
			_listDelete = new List<LinkURL>();
        }

		/// <summary>
		/// Persists the recorded URLs, possibly none, against the current selection, and closes the
		/// batch before the selection check so selection events raised afterwards are handled
		/// normally. Then announces the selection at once.
		/// </summary>
		private void Delete_End(int intIndex)
		{
			if (_listDelete != null)
			{
				VelriTroDocument.AsyncUpdate.StartDeleteLinks(_sourceSelection, _listDelete);
				_listDelete = null;
			}

			Selection_Check(intIndex);
			Selection_SendChanged();
		}

		#endregion

		#region Delay Limit Text Filer

		/// <summary>
		/// Sends one notification for a whole burst of selection changes, then stops the timer.
		/// </summary>
		private void _timerUpdate_Tick(object sender, EventArgs e)
		{
			if (_bSelectionChanged)
			{
				_bSelectionChanged = false;
				Selection_SendChanged();
				_timerUpdate.IsEnabled = false;
			}
		}

		#endregion

		#region Sorts

		/// <summary>
		/// Builds a two-way comparison for the chosen sort; any sort value not listed compares
		/// display names. Rating treats a missing rating as 0, and date sorts use the project's
		/// Compare helper. Direction is applied by the wrapping comparer.
		/// </summary>
		private void UpdateSort(LinkViewSort viewSort, ListSortDirection sortDirection)
		{
			Func<LinkView, LinkView, int> comparerModel;

			switch (viewSort)
			{
				default:
					comparerModel = (linkView1, linkView2) => { return string.Compare(linkView1.DisplayName, linkView2.DisplayName, StringComparison.CurrentCulture); };
					break;
				case LinkViewSort.ByRating:
					comparerModel = (linkView1, linkView2) => { return (linkView1.Rating.GetValueOrDefault() - linkView2.Rating.GetValueOrDefault()); };
					break;
				case LinkViewSort.ByUrl:
					comparerModel = (linkView1, linkView2) => { return string.Compare(linkView1.FullPath, linkView2.FullPath, StringComparison.CurrentCulture); };
					break;
				case LinkViewSort.BySite:
					comparerModel = (linkView1, linkView2) => { return string.Compare(linkView1.SiteName, linkView2.SiteName, StringComparison.CurrentCulture); };
					break;
				case LinkViewSort.ByCreated:
					comparerModel = (linkView1, linkView2) => { return ((DateTime?)linkView1.Created).Compare(linkView2.Created); };
					break;
				case LinkViewSort.ByPublished:
					comparerModel = (linkView1, linkView2) => { return linkView1.PublishedEffective.Compare(linkView2.PublishedEffective); };
					break;
				case LinkViewSort.ByLastCheck:
					comparerModel = (linkView1, linkView2) => { return linkView1.LastCheck.Compare(linkView2.LastCheck); };
					break;
				case LinkViewSort.ByLastClick:
					comparerModel = (linkView1, linkView2) => { return linkView1.LastClick.Compare(linkView2.LastClick); };
					break;
			}

			_linkViewIconCollection.SortComparer = new LinkViewComparer(comparerModel, sortDirection == ListSortDirection.Descending);
		}

		/// <summary>
		/// Wraps a key comparison so that equal keys are ordered ordinally by SitePath, then
		/// PagePath, which gives a stable order for ties.
		/// </summary>
		private class LinkViewComparer : IComparer<LinkView>
		{
			private readonly Func<LinkView, LinkView, int> _comparerModel;
			private readonly bool _bInvert;

			public LinkViewComparer(Func<LinkView, LinkView, int> comparerModel, bool bInvert)
			{
				_comparerModel = comparerModel;
				_bInvert = bInvert;
			}

			public int Compare(LinkView x, LinkView y)
			{
				int intCompare = _comparerModel(x, y);
				if (intCompare == 0)
				{
					intCompare = string.CompareOrdinal(x.SitePath, y.SitePath);
					if (intCompare == 0)
					{
						intCompare = string.CompareOrdinal(x.PagePath, y.PagePath);
					}
				}
				if (!_bInvert)
				{
					return intCompare;
				}
				// The inversion is applied after the tie-breaks, so ties reverse too. Example: two
				// links rated 3 with site paths "a" and "b" compare as -1 ascending and +1
				// descending.
				return intCompare * -1;
			}
		}

		#endregion

		#region Grouping

		/// <summary>
		/// Always clears the old grouping first; BySite, Status and Rating each add one
		/// LinkGroupDescription, and None or any other value leaves the view ungrouped.
		/// </summary>
		private void UpdateGroup(LinkViewGroup viewGroup)
		{
			_linkCollectionView.GroupDescriptions.Clear();
			switch (viewGroup)
			{
				case LinkViewGroup.None:
					break;
				case LinkViewGroup.BySite:
				case LinkViewGroup.Status:
				case LinkViewGroup.Rating:
					_linkCollectionView.GroupDescriptions.Add(new LinkGroupDescription(viewGroup));
					break;
			}
		}

		#endregion

		#region Message Handlers

		/// <summary>
		/// Takes the selector's new selection; returns whether a selection is now set.
		/// </summary>
		private bool Handler_SourceSelectorChanged(object sender, MsgSourceSelectorChanged sourceChanged)
		{
			RefreshSourceSelection();
			if (SourceSelection != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Reacts only when the sender is the filter. Outside the filter page, ApplyAll is set when
		/// the filter is enabled with a search text, which makes RefreshSourceSelection search a
		/// deep folder selection. A fetch started by the selection setter still uses the old
		/// filter; the final full load cancels it and restarts with the new one.
		/// </summary>
		private bool Handler_SourceFilterChanged(object sender, MsgSourceFilterChanged filterChanged)
		{
			if (!(sender is ISourceLinkFilter lFilter))
			{
				return false;
			}
			bool bFilterPage = SourceSelector.SourcePage == SourcePage.Filter;
			if (!bFilterPage)
			{
				lFilter.ApplyAll = lFilter.Enabled && !string.IsNullOrEmpty(lFilter.Search);
			}
			RefreshSourceSelection();
			if (lFilter.FilterActive)
			{
				_sourceFilter = new SourceFilter(lFilter.Search, lFilter.OnlineState, lFilter.RatingMin, lFilter.RatingMax, lFilter.TagsInclude, lFilter.TagsExclude);
			}
			else
			{
				_sourceFilter = null;
			}
			StartFetchDeltaLinks(true, false);
			return true;
		}

		/// <summary>
		/// Imports the pasted text into the current selection path using the message's disposition.
		/// </summary>
		private bool Handler_AddLinksText(object sender, MsgAddLinksText addLinksText)
		{
			if (!VelriTroDocument.CanUpdate())
			{
				return false;
			}

			VelriTroDocument.AsyncUpdate.StartImportText(_sourceSelection.SelectionPath, string.Empty, addLinksText.SourceText, addLinksText.Disposition);
			return true;
		}

		#endregion

		#region Refresher

		/// <summary>
		/// The refresher asks this panel for Status elements, at a frequency of 250.
		/// </summary>
		Engine.Constant.DisplayElements IRefreshable.Elements => Engine.Constant.DisplayElements.Status;

		int IRefreshable.Frequency => 250;

		/// <summary>
		/// Lazy projection over the live collection, so it reflects the items at the time it is
		/// enumerated.
		/// </summary>
		IEnumerable<long> IRefreshableLinks.GetLinkIDs()
		{
			return _linkViewIconCollection.Select(link => link.ID);
		}

		#endregion

		#region Refresh Selection

		/// <summary>
		/// When the filter applies to everything, a new FolderDeep selection replaces the
		/// selector's own.
		/// </summary>
		private void RefreshSourceSelection()
		{
			if (SourceFilter != null && SourceFilter.ApplyAll)
			{
				SourceSelection = new SourceSelection(OpenType.FolderDeep);
			}
			else
			{
				SourceSelection = SourceSelector.Selection;
			}
		}

		/// <summary>
		/// Applies each part of a stored layout only when it differs. Fields are written directly
		/// rather than through the properties, so the sort and layout popups are left alone and the
		/// change notifications are raised here by hand.
		/// </summary>
		private void SetLayout(LocationLayout locationLayout)
		{
			if (_listSort != locationLayout.SortType || _sortDirection != locationLayout.SortDirection)
			{
				_listSort = locationLayout.SortType;
				_sortDirection = locationLayout.SortDirection;
				UpdateSort(_listSort, _sortDirection);
				RaisePropertyChanged(nameof(SortType));
				RaisePropertyChanged(nameof(SortDirection));
			}
			if (_listLayout != locationLayout.Layout)
			{
				_listLayout = locationLayout.Layout;
				RaisePropertyChanged(nameof(Layout));
			}
			if (_listGroup != locationLayout.GroupType)
			{
				_listGroup = locationLayout.GroupType;
				UpdateGroup(_listGroup);
				RaisePropertyChanged(nameof(GroupType));
			}
		}

		#endregion

	}
}
