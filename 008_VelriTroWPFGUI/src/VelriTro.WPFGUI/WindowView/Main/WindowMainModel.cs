using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.ApplicationCore.WPF;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Events;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.TextTable.Storage;
using TextStoreEditable = WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Common;
using WelmeLio.Core.WPFGUI.Messages;
using VelriTro.Engine.Actions.Exchange.Export;
using VelriTro.Engine.Actions.Update.Automated;
using VelriTro.Engine.Actions.Update.LinksContent;
using VelriTro.Engine.AsyncOperation.OnlineCheck;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Events;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Constant;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.AutoFilerStore.Helper;
using VelriTro.Engine.Helper;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Structure;
using VelriTro.WPFGUI.Constant;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.Macro;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Export;
using VelriTro.WPFGUI.WindowView.Export.Params;
using VelriTro.WPFGUI.WindowView.Import;
using VelriTro.WPFGUI.WindowView.Import.Params;
using VelriTro.WPFGUI.WindowView.ImportOther;
using VelriTro.WPFGUI.WindowView.ImportOther.Params;
using VelriTro.WPFGUI.WindowView.ImportText;
using VelriTro.WPFGUI.WindowView.ImportText.Params;
using VelriTro.WPFGUI.WindowView.Main.Constant;
using VelriTro.WPFGUI.WindowView.Main.Control;
using VelriTro.WPFGUI.WindowView.Main.Interface;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.Notification.MessageBar;
using VelriTro.WPFGUI.WindowView.Main.PanelLink;
using VelriTro.WPFGUI.WindowView.Main.PanelMain;
using VelriTro.WPFGUI.WindowView.Main.PanelPopup;
using VelriTro.WPFGUI.WindowView.Options;
using VelriTro.WPFGUI.WindowView.Options.Component;
using VelriTro.WPFGUI.WindowView.Options.Params;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.Main
{
	public class WindowMainModel : VelriTroWindowViewModel, IDocumentSource, IViewModel, IDropable
	{
		#region Fields

		/// <summary>
		/// Empty until a document opens. Document_Close sets it to null, and the title treats both
		/// as having no document.
		/// </summary>
		private string _strFileName = string.Empty;
		private string _strInstanceTitle = "Garridor VelriTro";

		//document access
		private VelriTroDocument _linkerDocument;
		/// <summary>
		/// The landing-zone document is attached by the timer from ResourceService.LandingZone.
		/// Only its task events are observed, and this model never closes it.
		/// </summary>
		private VelriTroDocument _linkerDocumentLZ;

		//MRU
		private MRUFileCollection _mruFiles;

		//message bar
		private MessageBarHostModel _messageBarHostModel;
		/// <summary>
		/// Requests are only marked here; Pump on the timer tick applies them.
		/// </summary>
		private readonly RefreshManager _refreshManager = new RefreshManager();

		//resource service
		private IVelriTroResourceService _linkerResourceService;

		//Panels
		private LinkSourceViewModel _sourceSelector;
		private ICenterPanel _currentCenterPanel;
		private ILinkPanel _currentLinkPanel;
		private QuickPanelType _userQuickPanelType = QuickPanelType.None;
		private IPopupPanel _currantPopupPanel;

		//link added services
		private DateTime _lastLZLinksAdded = DateTime.MinValue;

		//network services
		private readonly NotificationModel _trackerCollection = new NotificationModel();
		/// <summary>
		/// Starts true, so link checks and icon fetches are allowed until the traffic monitor
		/// reports a status.
		/// </summary>
		private bool _bHaveInternet = true;
		private ITrafficMonitorService _trafficMonitorService;

		//popups
		private readonly Popup_BackgroundActivityModel _popupBackgroundActivity;

		//background activity
		private readonly ThreadActivityCollection _threadActivity;

		//view settings
		private int _intCurrentCommandTab;
		private GridLength _intSourcePanelWidth;
		private GridLength _intLinkPanelWidthSmall;
		private GridLength _intLinkPanelWidthLarge;
		private GridLength _intQuickPanelHeight;
		#endregion

		#region Commands

		/// <summary>
		/// Every command is created on first read and cached, so bindings always see the same
		/// instance.
		/// </summary>
		public ICommand CommandMessageBarClose
		{
			get
			{
				return _cmdMessageBarClose ?? (_cmdMessageBarClose = new RelayCommand(
						             ActionMessageBarClose, CanMessageBarClose));
			}
		}
		private RelayCommand _cmdMessageBarClose;

		public ICommand CommandNew
		{
			get { return _cmdNew ?? (_cmdNew = new RelayCommand(ActionNew)); }
		}
		private RelayCommand _cmdNew;

		public ICommand CommandOpen
		{
			get { return _cmdOpen ?? (_cmdOpen = new RelayCommand(ActionOpen)); }
		}
		private RelayCommand _cmdOpen;

		public ICommand CommandClose
		{
			get { return _cmdClose ?? (_cmdClose = new RelayCommand(ActionClose, CanClose)); }
		}
		private RelayCommand _cmdClose;

		public ICommand CommandCheckLinks
		{
			get
			{
				return _cmdStartCheckLinks ?? (_cmdStartCheckLinks = new RelayCommand(
						             ActionCheckLinks, CanCheckLinks));
			}
		}
		private RelayCommand _cmdStartCheckLinks;

		public ICommand CommandFetchIcons
		{
			get
			{
				return _cmdStartFetchIcons ?? (_cmdStartFetchIcons = new RelayCommand(
						             ActionFetchIcons, CanFetchIcons));
			}
		}
		private RelayCommand _cmdStartFetchIcons;

		public ICommand CommandAutoFileLinks
		{
			get
			{
				return _cmdStartAutoFileLinks ??
				       (_cmdStartAutoFileLinks = new RelayCommand(ActionAutoFileLinks, CanAutoFileLinks));
			}
		}
		private RelayCommand _cmdStartAutoFileLinks;

		public ICommand CommandDeleteAll
		{
			get { return _cmdDeleteAll ?? (_cmdDeleteAll = new RelayCommand(ActionDeleteAll, CanDeleteAll)); }
		}
		private RelayCommand _cmdDeleteAll;

		public ICommand CommandShowSourcePanel
		{
			get
			{
				return _cmdShowSourcePanel ?? (_cmdShowSourcePanel = new RelayCommand(ActionShowSourcePanel, CanShowSourcePanel));
			}
		}
		private RelayCommand _cmdShowSourcePanel;

		public ICommand CommandShowUtilityPanel
		{
			get
			{
				return _cmdShowUtilityPanel ??
				       (_cmdShowUtilityPanel = new RelayCommand(ActionShowUtilityPanel, CanActionShowUtilityPanel));
			}
		}
		private RelayCommand _cmdShowUtilityPanel;

		public ICommand CommandShowLinkPanel
		{
			get
			{
				return _cmdShowLinkPanel ?? (_cmdShowLinkPanel = new RelayCommand(
						             ActionShowLinkPanel, CanShowLinkPanel));
			}
		}
		private RelayCommand _cmdShowLinkPanel;
		
		public ICommand CommandAddTagShowLinkPanel
		{
			get
			{
				return _cmdAddTagShowLinkPanel ?? (_cmdAddTagShowLinkPanel = new RelayCommand(
						             ActionAddTagShowLinkPanel, CanAddTagShowLinkPanel));
			}
		}
		private RelayCommand _cmdAddTagShowLinkPanel;

		public ICommand CommandNavigateToFolder
		{
			get
			{
				return _cmdNavigateToFolder ?? (_cmdNavigateToFolder = new RelayCommand(
						             ActionNavigateToFolder, CanNavigateToFolder));
			}
		}
		RelayCommand _cmdNavigateToFolder;

		public ICommand CommandNavigateToTag
		{
			get
			{
				return _cmdNavigateToTag ?? (_cmdNavigateToTag = new RelayCommand(
						             ActionNavigateToTag, CanNavigateToTag));
			}
		}
		RelayCommand _cmdNavigateToTag;

		public ICommand CommandShowEditAutoFile
		{
			get
			{
				return _cmdShowEditAutoFile ?? (_cmdShowEditAutoFile = new RelayCommand(
						             ActionShowEditAutoFile, CanShowEditAutoFile));
			}
		}
		private RelayCommand _cmdShowEditAutoFile;

		public ICommand CommandShowExportExternal
		{
			get
			{
				return _cmdShowExportExternal ??
				       (_cmdShowExportExternal = new RelayCommand(ActionShowExportExternal, CanShowExportExternal));
			}
		}
		private RelayCommand _cmdShowExportExternal;

		public ICommand CommandShowImportExchange
		{
			get
			{
				return _cmdShowImportExchange ??
				       (_cmdShowImportExchange = new RelayCommand(ActionShowImportExchange, CanShowImportExchange));
			}
		}
		private RelayCommand _cmdShowImportExchange;

		public ICommand CommandShowImportExternal
		{
			get
			{
				return _cmdShowImportExternal ??
				       (_cmdShowImportExternal = new RelayCommand(ActionShowImportExternal, CanShowImportExternal));
			}
		}
		private RelayCommand _cmdShowImportExternal;

		public ICommand CommandShowImportText
		{
			get
			{
				return _cmdShowImportText ??
				       (_cmdShowImportText = new RelayCommand(ActionShowImportText, CanShowImportText));
			}
		}
		private RelayCommand _cmdShowImportText;

		public ICommand CommandShowImportSite
		{
			get
			{
				return _cmdShowImportSite ??
				       (_cmdShowImportSite = new RelayCommand(ActionShowImportSite, CanShowImportSite));
			}
		}
		private RelayCommand _cmdShowImportSite;

		public ICommand CommandShowImportTags
		{
			get
			{
				return _cmdShowImportTags ??
				       (_cmdShowImportTags = new RelayCommand(ActionShowImportTags, CanShowImportTags));
			}
		}
		private RelayCommand _cmdShowImportTags;

		public ICommand CommandShowOptions
		{
			get
			{
				return _cmdShowOptions ??
				       (_cmdShowOptions = new RelayCommand(ActionShowOptions, CanShowOptions));
			}
		}
		private RelayCommand _cmdShowOptions;

		public ICommand CommandAbout
		{
			get { return _cmdAbout ?? (_cmdAbout = new RelayCommand(ActionAbout)); }
		}
		private RelayCommand _cmdAbout;

		public ICommand CommandCheckLicense
		{
			get
			{
				return _cmdCheckLicense ?? (_cmdCheckLicense = new RelayCommand(
						             ActionCheckLicense, CanCheckLicense));
			}
		}
		private RelayCommand _cmdCheckLicense;

		public ICommand CommandCheckVersion
		{
			get { return _cmdCheckVersion ?? (_cmdCheckVersion = new RelayCommand(ActionCheckVersion)); }
		}
		private RelayCommand _cmdCheckVersion;

		public ICommand CommandCheckNetwork
		{
			get
			{
				return _cmdCheckNetwork ?? (_cmdCheckNetwork = new RelayCommand(
						             ActionCheckNetwork, CanCheckNetwork));
			}
		}
		private RelayCommand _cmdCheckNetwork;

		public ICommand CommandManageLicenses
		{
			get
			{
				return _cmdManageLicenses ??
				       (_cmdManageLicenses = new RelayCommand(ActionManageLicenses));
			}
		}
		private RelayCommand _cmdManageLicenses;

		public RelayCommand CommandExpandFolders
		{
			// Forwards to the source folders' own expand command. Both delegates allow a missing
			// SourceFolders but need SourceSelector to be set.
			get { return _relayCmdExpandFolders ?? (_relayCmdExpandFolders = new RelayCommand(ActionExpandFolders, ActionCanExpandFolders)); }
		}
		private RelayCommand _relayCmdExpandFolders;
		#endregion

		#region Constructors

		public WindowMainModel()
		{
			// TryLocate may give null; OnViewActivated checks for that before any use.
			_appUpdateService = ZoneApplication.Current.Services.TryLocate<IAppUpdateService>();
			_messageBarHostModel = new MessageBarHostModel();
			SettingsMainLoad();
			_threadActivity = new ThreadActivityCollection();
			_popupBackgroundActivity = new Popup_BackgroundActivityModel(_trackerCollection);
			// The timer is left off in the designer, so the design surface never runs the tick.
			if (!BaseCoreViewModel.InDesignMode())
			{
				_timerUpdate.Tick += _timerUpdate_Tick;
				// With a 100 ms period, the deferred UI work runs at most ten times a second: the
				// mode refresh, landing-zone pickup, refresh pump and notification purge.
				_timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
				_timerUpdate.IsEnabled = true;
			}
		}

		#endregion Constructors

		#region Methods

		// Protected methods (3)

		protected override void DisposeObject()
		{
			//remove external registry references
			VelriTroDocumentLZ = null;

			//save settings
			SettingsMainSave();

			//dispose document
			Document_Close();

			//release resources if created
			if (!BaseCoreViewModel.InDesignMode())
			{
				_timerUpdate.Tick -= _timerUpdate_Tick;
			}
			_appUpdateService = null;
			if (_messageBarHostModel != null)
			{
				_messageBarHostModel.CurrentBarItem = null; //dereference items first
				_messageBarHostModel = null;
			}
			base.DisposeObject();
		}
		protected override void OnViewActivated()
		{
			DisplayElements uiElements = DisplayElements.Panels |
			                             DisplayElements.Messages;
			_refreshManager.MarkForRefresh(null, uiElements);

			MRUClean();
			// The notice is shown only when the service exists and reports both that an update
			// should be shown and that one is available. PauseUpdate follows the notice.
			if (_appUpdateService != null && _appUpdateService.ShouldShowUpdate() && _appUpdateService.HaveUpdate())
			{
				_messageBarHostModel.ShowNewVersionMessage();
				_appUpdateService.PauseUpdate();
			}
			base.OnViewActivated();
		}
		protected override void OnZoneChanging()
		{
			// The panels are detached while the old zone is still set, because their setters go
			// through Zone.Registery.
			if (Zone != null)
			{
				//detach components
				SourceSelector = null;
				CenterPanel = null;
			}
			base.OnZoneChanging();
		}
		protected override void OnZoneChanged()
		{
			// Handlers and the source selector are created only once a zone exists, since
			// LinkSourceViewModel needs AreaZone.
			if (base.Zone != null)
			{
				//register event handlers
				base.Zone.Mediator.Register<MsgOpenBrowserLinks>(this, Handler_OpenLink);
				base.Zone.Mediator.Register<MsgSourceSelectorChanged>(this, Handler_SourceSelectorChanged);
				base.Zone.Mediator.Register<MsgSelectedLinksChanged>(this, Handler_LinkSelectionChanged);
				base.Zone.Mediator.Register<MsgRefreshView>(this, Handler_RefreshView);
				base.Zone.Mediator.Register<MsgLinkUpdated>(this, Handler_LinkUpdated);

				//register in registry
				base.Zone.Registery.Set(this);

				//child view models
				SourceSelector = new LinkSourceViewModel(AreaZone);
			}

			//forward event to base classes
			base.OnZoneChanged();
		}
		/// <summary>
		/// The flag makes the next timer tick apply the licence mode again and re-query the
		/// commands.
		/// </summary>
		protected override void OnLicenseChanged(MsgLicenseChanged licenseChanged)
		{
			//set update view mode to refresh buttons
			_bUpdateMode = true;

			//forward event to base classes
			base.OnLicenseChanged(licenseChanged);
		}

		// Properties

		/// <summary>
		/// Get the current document file name.
		/// </summary>
		public string CurrentDocumentFile
		{
			get { return _strFileName; }
		}

		/// <summary>
		/// Get/Set if messages bar is available.
		/// </summary>
		public MessageBarHostModel MessageBar
		{
			get { return _messageBarHostModel; }
		}

		/// <summary>
		/// Get the current open document.
		/// </summary>
		public VelriTroDocument VelriTroDocument
		{
			get { return _linkerDocument; }
			// The old document's handlers are removed and its closing is handed to the resource
			// service before the new document is attached. The same handlers are then re-added to
			// the new one. Assigning null switches to the start page, drops the traffic monitor
			// and closes the quick and link panels.
			private set
			{
				// Assigning the document that is already open does nothing: it is neither closed
				// nor re-attached.
				if (!Equals(_linkerDocument, value))
				{
					//close old document
					if (_linkerDocument != null)
					{
						//release services
						IVelriTroResourceService resourceService =
							ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();

						//unregister link check events
						_linkerDocument.LinkCheckManager.ActiveLocationCheck -= LinkCheckManager_ActiveLocationCheck;

						//unregister task events
						_linkerDocument.AsyncUpdate.Processor.TaskStarting -= Processor_TaskStarting;
						_linkerDocument.AsyncUpdate.Processor.TaskComplete -= Processor_TaskComplete;

						//unregister document changes
						_linkerDocument.LinkCountChanged -= _linkerDocument_LinkCountChanged;

						//remove background activity processor
						_threadActivity.LinkCheckManager = null;

						//close document
						resourceService.StartCloseDocument(_linkerDocument);

						//remove weak references
						_linkerDocument = null;
					}

					//open new document
					_linkerDocument = base.Zone.Registery.Set(value);
					if (_linkerDocument != null)
					{
						//update document license config
						_linkerDocument.ApplicationMode = AppLicenses.ApplicationMode;

						//register with link check events
						_linkerDocument.LinkCheckManager.ActiveLocationCheck += LinkCheckManager_ActiveLocationCheck;

						//listen for work events
						_linkerDocument.AsyncUpdate.Processor.TaskStarting += Processor_TaskStarting;
						_linkerDocument.AsyncUpdate.Processor.TaskComplete += Processor_TaskComplete;

						//listen for document changes
						_linkerDocument.LinkCountChanged += _linkerDocument_LinkCountChanged;

						//background activity processor
						_threadActivity.LinkCheckManager = _linkerDocument.LinkCheckManager;

						//monitor traffic
						if (_trafficMonitorService == null)
						{
							// The monitor is located once and kept while documents change. It is
							// released only when the document becomes null.
							_trafficMonitorService = ZoneApplication.Current.Services.Locate<ITrafficMonitorService>();
							_trafficMonitorService.StatusChanged += _trafficMonitorService_StatusChanged;
						}

						//open centre
						if (!(CenterPanel is CenterLinkListModel))
						{
							// The link list is rebuilt only when a different centre panel is
							// showing, so switching documents keeps the existing list model.
							CenterPanel = new CenterLinkListModel(AreaZone);
						}

						//update count
						StartFetchTotalLinkCount();
					}
					else
					{
						//end traffic monitor
						if (_trafficMonitorService != null)
						{
							_trafficMonitorService.StatusChanged -= _trafficMonitorService_StatusChanged;
							_trafficMonitorService = null;
						}

						//close panels
						UserQuickPanelType = QuickPanelType.None;
						CurrentLinkPanel = null;

						//start page
						if (!(CenterPanel is CenterStartPageModel))
						{
							CenterPanel = new CenterStartPageModel(AreaZone);
						}
					}

					//update mode
					_bUpdateMode = true;

					//view changes
					RaisePropertyChanged(nameof(CenterPanel));
					// These properties all read _linkerDocument, so they are raised after it
					// changes.
					RaisePropertyChanged(nameof(LinkCheckEnabled));
					RaisePropertyChanged(nameof(LinkBackgroundCheckEnabled));
					RaisePropertyChanged(nameof(ImageDownloadEnabled));
					RaisePropertyChanged(nameof(VelriTroDocument));
					RaisePropertyChanged(nameof(HaveDocument));
					RaisePropertyChanged(nameof(HaveDocumentUpdate));
					RaisePropertyChanged(nameof(CanUpdateView));
					RaisePropertyChanged(nameof(LinkCountTotal));
				}
			}
		}

		/// <summary>
		/// Get/Set the landing zone document.
		/// </summary>
		public VelriTroDocument VelriTroDocumentLZ
		{
			get { return _linkerDocumentLZ; }
			// Only task events are moved between documents. Assigning the current value does
			// nothing.
			set
			{
				if (!Equals(_linkerDocumentLZ, value))
				{
					//remove old document
					if (_linkerDocumentLZ != null)
					{
						//unregister task events
						_linkerDocumentLZ.AsyncUpdate.Processor.TaskStarting -= LZProcessor_TaskStarting;
						_linkerDocumentLZ.AsyncUpdate.Processor.TaskComplete -= LZProcessor_TaskComplete;
					}

					//attach new document
					_linkerDocumentLZ = value;
					if (_linkerDocumentLZ != null)
					{
						//listen for work events
						_linkerDocumentLZ.AsyncUpdate.Processor.TaskStarting += LZProcessor_TaskStarting;
						_linkerDocumentLZ.AsyncUpdate.Processor.TaskComplete += LZProcessor_TaskComplete;
					}
				}
			}
		}

		public string InstanceTitle
		{
			get { return _strInstanceTitle; }
			set { this.SetAndNotify(ref _strInstanceTitle, value, "InstanceTitle"); }
		}

		/// <summary>
		/// Get the most recently used files.
		/// </summary>
		public MRUFileCollection MRUFiles
		{
			// Reading this loads the MRU list from the resource service on first use.
			get
			{
				//ensure MRU is loaded
				MRULoad();

				//return MRUCollection
				return _mruFiles;
			}
		}

		/// <summary>
		/// Get the model to select the current document source.
		/// </summary>
		public LinkSourceViewModel SourceSelector
		{
			get { return _sourceSelector; }
			set
			{
				if (!Equals(_sourceSelector, value))
				{
					//dereference old value
					if (_sourceSelector != null)
					{
						// The three source models are swapped in and out of the refresh manager
						// together, so refreshes always target the current selector.
						_refreshManager.Remove(_sourceSelector.SourceFolders);
						_refreshManager.Remove(_sourceSelector.SourceTags);
						_refreshManager.Remove(_sourceSelector.SourceFilter);
					}

					//apply value
					_sourceSelector = base.Zone.Registery.Set(value);

					//reference new value
					if (_sourceSelector != null)
					{
						_refreshManager.Add(_sourceSelector.SourceFolders);
						_refreshManager.Add(_sourceSelector.SourceTags);
						_refreshManager.Add(_sourceSelector.SourceFilter);
					}

					//property has changed
					RaisePropertyChanged(nameof(SourceSelector));
				}
			}
		}
		
		/// <summary>
		/// Get/Set the current model for the central panel.
		/// </summary>
		public ICenterPanel CenterPanel
		{
			get { return _currentCenterPanel; }
			set
			{
				if (!Equals(_currentCenterPanel, value))
				{
					//dereference old value
					if (_currentCenterPanel != null)
					{
						_refreshManager.Remove(_currentCenterPanel);
					}
					
					//apply value
					_currentCenterPanel = base.Zone.Registery.Set(value);

					//reference new value
					if (_currentCenterPanel != null)
					{
						_refreshManager.Add(_currentCenterPanel);
					}

					//property has changed
					RaisePropertyChanged(nameof(CenterPanel));
					RaisePropertyChanged(nameof(LinkCountView));
					RaisePropertyChanged(nameof(LinkCountSelection));
				}
			}
		}

		/// <summary>
		/// Get the Link View as a LinkContainer for accessing links.
		/// </summary>
		public CenterLinkListModel LinkContainer
		{
			// Null whenever the start page is showing; callers use that to tell there is no link
			// list.
			get { return _currentCenterPanel as CenterLinkListModel; }
		}

		/// <summary>
		/// Get/Set the current panel
		/// </summary>
		public ILinkPanel CurrentLinkPanel
		{
			get { return _currentLinkPanel; }
			set
			{
				if (!Equals(_currentLinkPanel, value))
				{
					//dereference old value
					if (_currentLinkPanel != null)
					{
						_refreshManager.Remove(_currentLinkPanel);
					}
					//apply value
					_currentLinkPanel = base.Zone.Registery.Set(value);

					//reference new value
					if (_currentLinkPanel != null)
					{
						_refreshManager.Add(_currentLinkPanel);
					}

					//property has changed
					RaisePropertyChanged(nameof(CurrentLinkPanel));
					RaisePropertyChanged(nameof(CurrentLinkPanelType));
					RaisePropertyChanged(nameof(LinkPanelVisible));
					RaisePropertyChanged(nameof(LinkPanelWidth));

					//main panel change
					CenterLinkListModel linkList = CenterPanel as CenterLinkListModel;
					if (linkList != null)
					{
						// Descriptions in the link list are expanded only while no link panel is
						// open.
						linkList.ExpandDescription = _currentLinkPanel == null;
					}
				}
			}
		}

		/// <summary>
		/// Get the current panel type.
		/// </summary>
		public LinkPanelType CurrentLinkPanelType
		{
			get { return _currentLinkPanel == null ? LinkPanelType.None : _currentLinkPanel.PanelType;  }
		}

		/// <summary>
		/// Get if the link panel is visible.
		/// </summary>
		public bool LinkPanelVisible
		{
			get { return CurrentLinkPanel != null;  }
		}

		/// <summary>
		/// Get if a document is loaded.
		/// </summary>
		public bool HaveDocument
		{
			get { return _linkerDocument != null; }
		}

		/// <summary>
		/// Get if a document can be modified.
		/// </summary>
		public bool HaveDocumentUpdate
		{
			get { return DocumentCapabilities.CanUpdate(_linkerDocument); }
		}

		/// <summary>
		/// Get if the doccument capabilites allow for editing.
		/// </summary>
		public bool CanUpdateView
		{
			// The source selection is read without a null check, so this needs a source selector,
			// which exists once a zone is set.
			get { return DocumentCapabilities.CanUpdate(_linkerDocument) && _sourceSelector.Selection.CanAdd(); }
		}

		/// <summary>
		/// Get/Set if internet is connected.
		/// </summary>
		public bool HaveInternet
		{
			get { return _bHaveInternet; }
			set { this.SetAndNotify(ref _bHaveInternet, value,"HaveInternet"); }
		}

		/// <summary>
		/// Get/Set if link checking is enabled.
		/// </summary>
		public bool LinkCheckEnabled
		{
			get
			{
				//disabled in lie mode
				if (!DocumentCapabilities.CanView(VelriTroDocument))
				{
					return false;
				}

				//return setting
				return _linkerDocument.LinkCheckManager.LinkCheckNewEnabled;
			}
			// Writes only on an actual change, then calls StartServices so the document applies
			// the new flag. The two properties below follow the same pattern.
			set
			{
				//disabled in lie mode
				if (!DocumentCapabilities.CanView(VelriTroDocument))
				{
					return;
				}

				//only act on changes
				if (_linkerDocument.LinkCheckManager.LinkCheckNewEnabled != value)
				{
					//save setting
					_linkerDocument.LinkCheckManager.LinkCheckNewEnabled = value;

					//enable services
					_linkerDocument.StartServices();

					//view changes
					RaisePropertyChanged(nameof(LinkCheckEnabled));
				}
			}
		}

		/// <summary>
		/// Get/Set if background link checking is enabled.
		/// </summary>
		public bool LinkBackgroundCheckEnabled
		{
			get
			{
				//disabled in lie mode
				if (!DocumentCapabilities.CanView(VelriTroDocument))
				{
					return false;
				}

				//return setting
				return _linkerDocument.LinkCheckManager.LinkCheckBackgroundEnabled;
			}
			set
			{
				//disabled in lie mode
				if (!DocumentCapabilities.CanView(VelriTroDocument))
				{
					return;
				}

				//only act on changes
				if (_linkerDocument.LinkCheckManager.LinkCheckBackgroundEnabled != value)
				{
					//save setting
					_linkerDocument.LinkCheckManager.LinkCheckBackgroundEnabled = value;

					//enable services
					_linkerDocument.StartServices();

					//view changes
					RaisePropertyChanged(nameof(LinkBackgroundCheckEnabled));
				}
			}
		}

		/// <summary>
		/// Get/Set if image download is enabled.
		/// </summary>
		public bool ImageDownloadEnabled
		{
			get
			{
				//disabled in lie mode
				if (!DocumentCapabilities.CanView(VelriTroDocument))
				{
					return false;
				}

				//return setting
				return _linkerDocument.LinkCheckManager.ImageDownloadEnabled;
			}
			set
			{
				//disabled in lie mode
				if (!DocumentCapabilities.CanView(VelriTroDocument))
				{
					return;
				}

				//only act on changes
				if (_linkerDocument.LinkCheckManager.ImageDownloadEnabled != value)
				{
					//save setting
					_linkerDocument.LinkCheckManager.ImageDownloadEnabled = value;

					//enable services
					_linkerDocument.StartServices();

					//view changes
					RaisePropertyChanged(nameof(ImageDownloadEnabled));
				}
			}
		}

		/// <summary>
		/// Get the number of items in the background tasks list.
		/// </summary>
		public int BackgroundTaskCount
		{
			get { return _trackerCollection.Trackers.Count; }
		}

		/// <summary>
		/// Get the backgronud activity popup.
		/// </summary>
		public Popup_BackgroundActivityModel BackgroundActivity
		{
			get { return _popupBackgroundActivity; }
		}

		/// <summary>
		/// Get the current total link count.
		/// </summary>
		public int? LinkCountTotal
		{
			get { return _linkerDocument?.LinkCount; }
		}

		/// <summary>
		/// Get the number of links
		/// </summary>
		public int? LinkCountView
		{
			get { return LinkContainer?.LinkCount; }
		}

		/// <summary>
		/// Get the number of selected links.
		/// </summary>
		public int? LinkCountSelection
		{
			get { return LinkContainer?.SelectionCount; }
		}

		/// <summary>
		/// Get/Set the current popup panel.
		/// </summary>
		public IPopupPanel CurrentPopupPanel
		{
			get { return _currantPopupPanel; }
			// visibilityChange is worked out before the assignment, because the old value is lost
			// after it. It is true only when a panel appears or disappears; swapping one panel for
			// another skips the visibility and height notifications.
			set
			{
				//set visibility change state
				bool visibilityChange = value == null || _currantPopupPanel == null;

				//set value
				if (SetAndNotifyDispose(ref _currantPopupPanel, value, "CurrentPopupPanel"))
				{
					RaisePropertyChanged(nameof(CurrentQuickPanelType));
					RaisePropertyChanged(nameof(CurrentQuickPanelName));

					//refresh visibility
					if (visibilityChange)
					{
						RaisePropertyChanged(nameof(QuickPanelVisible));
						RaisePropertyChanged(nameof(QuickPanelHeight));
					}

					RaisePropertyChanged(nameof(QuickPanelTasksVisible));
					RaisePropertyChanged(nameof(QuickPanelQuickAddVisible));
				}
			}
		}

		/// <summary>
		/// Get the current panel type.
		/// </summary>
		public QuickPanelType CurrentQuickPanelType
		{
			get { return _userQuickPanelType; }
		}

		/// <summary>
		/// Get/Set the user selected panel type.
		/// </summary>
		public QuickPanelType UserQuickPanelType
		{
			get { return _userQuickPanelType; }
			// Setting the type that is already shown toggles it off: for example, QuickAdd while
			// QuickAdd is showing becomes None. current is captured first so QuickPanel_Update can
			// compare the old type with the new one.
			set
			{
				//get current panel
				QuickPanelType current = CurrentQuickPanelType;
				
				//toggle mode
				if (_userQuickPanelType == value)
					value = QuickPanelType.None;
				
				//set value
				if (value != _userQuickPanelType)
				{
					//save type
					_userQuickPanelType = value;

					//update panel
					QuickPanel_Update(current);
				}
			}
		}

		/// <summary>
		/// Get/Set the name of the popup panel.
		/// </summary>
		public string CurrentQuickPanelName
		{
			get
			{
				switch (CurrentQuickPanelType)
				{
					case QuickPanelType.QuickAdd:
						return "Quickly Add Links";
					case QuickPanelType.QuickAddText:
						return "Tasks and Messages";
					default:
						return string.Empty;
				}
			}
		}

		/// <summary>
		/// Get if the quick panel is visible.
		/// </summary>
		public bool QuickPanelVisible
		{
			get { return CurrentQuickPanelType != QuickPanelType.None; }
		}

		/// <summary>
		/// Get/Set if the quick tasks panel is visible.
		/// </summary>
		public bool QuickPanelTasksVisible
		{
			get { return CurrentQuickPanelType == QuickPanelType.QuickAddText; }
			// Any value, true or false, requests QuickAddText. Through the toggle, asking again
			// while it is shown hides it.
			set { UserQuickPanelType = QuickPanelType.QuickAddText; }
		}

		/// <summary>
		/// Get/Set if the quick add panel is visible.
		/// </summary>
		public bool QuickPanelQuickAddVisible
		{
			get { return CurrentQuickPanelType == QuickPanelType.QuickAdd; }
			// Takes effect only when the document can be updated. Otherwise the request is
			// ignored.
			set
			{
				//check mode
				if (DocumentCapabilities.CanUpdate(VelriTroDocument))
				{
					UserQuickPanelType = QuickPanelType.QuickAdd;
				}
			}
		}

		/// <summary>
		/// Get/Set the current command tab.
		/// </summary>
		public int CurrentCommandTab
		{
			get { return _intCurrentCommandTab; }
			set { this.SetAndNotify(ref _intCurrentCommandTab, value, "CurrentCommandTab"); }
		}

		/// <summary>
		/// Get/Set the column with for the source panel.
		/// </summary>
		public GridLength SourcePanelWidth
		{
			get { return _intSourcePanelWidth; }
			set
			{
				//limit width
				if (value.Value < 200)
				{
					value = new GridLength(200);
				}

				//set value
				this.SetAndNotify(ref _intSourcePanelWidth, value, "SourcePanelWidth");
			}
		}

		/// <summary>
		/// Get/Set the column width for the link panel.
		/// </summary>
		public GridLength LinkPanelWidth
		{
			get
			{
				// Auto lets the column shrink to fit its content when no panel is open.
				if (CurrentLinkPanel == null)
				{
					return GridLength.Auto;
				}
				// Large and small link panels each keep their own width, and the setter writes
				// whichever one the current panel uses.
				return CurrentLinkPanel.IsLarge ? _intLinkPanelWidthLarge : _intLinkPanelWidthSmall;
			}
			set
			{
				//import panel is visble
				if (CurrentLinkPanel == null)
				{
					// Ignored while no link panel is open. The 320 minimum applies to both widths.
					return;
				}

				//limit width
				if (value.Value < 320)
				{
					value = new GridLength(320);
				}

				//save value
				if (CurrentLinkPanel.IsLarge)
				{
					this.SetAndNotify(ref _intLinkPanelWidthLarge, value, "LinkPanelWidth");
				}
				else
				{
					this.SetAndNotify(ref _intLinkPanelWidthSmall, value, "LinkPanelWidth");
				}
			}
		}

		/// <summary>
		/// Get/Set the height of the quick panel.
		/// </summary>
		public GridLength QuickPanelHeight
		{
			get
			{
				//import panel is visble
				if (CurrentQuickPanelType == QuickPanelType.None)
				{
					return GridLength.Auto;
				}

				//return value
				return _intQuickPanelHeight;
			}
			set
			{
				//import panel is hidden
				if (CurrentQuickPanelType == QuickPanelType.None)
				{
					// Ignored while no quick panel is shown, because the getter then returns Auto
					// instead of the stored height.
					return;
				}

				//limit width
				if (value.Value < 120)
				{
					value = new GridLength(120);
				}

				//save value
				this.SetAndNotify(ref _intQuickPanelHeight, value, "QuickPanelHeight");
			}
		}

		/// <summary>
		/// Get the background activity.
		/// </summary>
		public ThreadActivityCollection ThreadActivity
		{
			get { return _threadActivity; }
		}

		/// <summary>
		/// Get the resource service.
		/// </summary>
		public IVelriTroResourceService ResourceService
		{
			get
			{
				// Located on first use and cached for the life of the model.
				if (_linkerResourceService == null)
				{
					_linkerResourceService = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
				}
				return _linkerResourceService;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Start the mode.
		/// </summary>
		public void StartMode(bool startPage)
		{
			if (startPage)
			{
				CenterPanel = new CenterStartPageModel(AreaZone);
			}
			else
			{
				CenterPanel = new CenterLinkListModel(AreaZone);
			}
		}

		/// <summary>
		/// Set the background activity state to match current state.
		/// </summary>
		public void ShowBackgroundActivityPopup(bool visible)
		{
			if (BackgroundActivity != null)
			{
				BackgroundActivity.IsOpen = visible;
			}
		}

		/// <summary>
		/// Reset the panel widths to their default values.
		/// </summary>
		public void ResetPanelWidths()
		{
			// These match the SettingsMainLoad defaults. The fields are written directly, skipping
			// the setters' clamps, which these values already satisfy.
			_intSourcePanelWidth = new GridLength(200);
			_intLinkPanelWidthSmall = new GridLength(320);
			_intLinkPanelWidthLarge = new GridLength(450);
			_intQuickPanelHeight = new GridLength(150);

			//property has changed
			RaisePropertyChanged(nameof(SourcePanelWidth));
			RaisePropertyChanged(nameof(LinkPanelWidth));
			RaisePropertyChanged(nameof(QuickPanelHeight));
		}

		/// <summary>
		/// Check state of document before closing.
		/// </summary>
		public bool ConfirmClose()
		{
			// Always true, so the window's Closing handler never cancels.
			return true;
		}

		#endregion

		#region Timer

		/// <summary>
		/// Periodic view updates.
		/// </summary>
		private void _timerUpdate_Tick(object sender, EventArgs e)
		{
			//refresh mode dependent state
			if (_bUpdateMode)
			{
				// The flag is cleared before the work, so a request raised during this tick is
				// kept for the next one.
				_bUpdateMode = false;

				//update document license config
				if (_linkerDocument != null)
				{
					// The licence mode is applied again on every flagged tick, not only when the
					// document changes, so a licence change reaches the open document.
					_linkerDocument.ApplicationMode = AppLicenses.ApplicationMode;
					VelriTroDocument.StartServices();
				}

				//view changes
				RaisePropertyChanged(nameof(HaveDocumentUpdate));
				RaisePropertyChanged(nameof(CanUpdateView));
				Document_UpdateMessage();
				// Makes WPF run every CanExecute again, so capability changes show up on the
				// buttons.
				CommandManager.InvalidateRequerySuggested();
			}

			//attach the landing zone
			if (_linkerDocumentLZ == null)
			{
				// Retried on every tick until the resource service provides a landing zone.
				VelriTroDocumentLZ = ResourceService.LandingZone;
			}

			//show newly added landing zone links
			if (HaveDocument && ResourceService.LastLZLinksAdded > _lastLZLinksAdded)
			{
				// The landing-zone list opens only when links newer than the last ones seen have
				// arrived and a document is open. An already open landing-zone panel is kept.
				_lastLZLinksAdded = ResourceService.LastLZLinksAdded;
				if (!(CurrentLinkPanel is SharedLZLinkListModel))
				{
					CurrentLinkPanel = new SharedLZLinkListModel(AreaZone);
				}
			}

			//pump pending refreshes
			_refreshManager.Pump();
			_threadActivity.RefreshStatus();

			//purge old notifications
			_trackerCollection.PurgeOldMessages(VisualTiming.TIME_KEEP_MESSAGES);
			// BackgroundTaskCount is raised only when tasks were actually purged.
			if (_trackerCollection.PurgeOldTasks(VisualTiming.TIME_KEEP_TASKS))
			{
				RaisePropertyChanged(nameof(BackgroundTaskCount));
			}
		}
		#endregion

		#region Document Methods

		/// <summary>
		/// Create new document.
		/// </summary>
		internal void Document_New(string strFileName)
		{
			//create new document
			try
			{
				//remove old file
				if (File.Exists(strFileName))
				{
					// An existing file at the path is deleted before the document is created. In
					// ActionNew the save dialog asks about overwriting beforehand.
					File.Delete(strFileName);
				}

				//create document
				VelriTroDocument newDocument = DocumentMacros.CreateDocument(strFileName);
				// There is no explicit close first, because assigning VelriTroDocument closes any
				// previous document.
				if (newDocument != null)
				{
					//apply defaults
					DocumentMacros.InitialiseDefaultSettings(newDocument, AppFacilities.UserSettings.AddPath("Defaults"));

					//create the new document reference
					VelriTroDocument = newDocument;
					// The name is set after the document, because the last-file setting, the MRU
					// entry and the title all read _strFileName.
					_strFileName = strFileName;

					//save startup file
					Document_CheckLastFile(_strFileName);

					//add to MRU
					MRULoad(); //be sure the most recently used is loaded
					// _mruFiles stays null until MRULoad runs, so the load must come first.
					_mruFiles.AddEntry(_strFileName);
					RaisePropertyChanged(nameof(MRUFiles));

					//load document file user config
					SettingsFileLoad();

					//update title
					Document_UpdateTitle();
				}
			}
			catch (Exception caught)
			{
				//dereference  the new document
				Document_Close();

				//log
				AppLog.Output.WriteError("Creating '" + strFileName + "'.", caught);

				//user alert
				MsgShowMessage tmpMessage = new MsgShowMessage
				{
					Name = "Garridor VelriTro Error",
					Message = "The following error occurred whilst creating the document:\n\n" +
					          caught.GetInnerException().Message
				};
				((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, tmpMessage);
			}
		}

		/// <summary>
		/// Open a standard document.
		/// </summary>
		internal void Document_Open(string strFileName, bool showError)
		{
			//create new document
			try
			{
				//remove old doucment
				Document_Close();

				//open document
				VelriTroDocument tmpDocument = DocumentMacros.OpenDocument(strFileName);
				// The previous document is already closed at this point, so a null result leaves
				// the window with no document.
				if (tmpDocument != null)
				{
					//loaded
					VelriTroDocument = tmpDocument;
					_strFileName = strFileName;

					//save startup file
					Document_CheckLastFile(_strFileName);

					//add to MRU
					MRULoad(); //be sure the most recently used is loaded
					_mruFiles.AddEntry(_strFileName);
					RaisePropertyChanged(nameof(MRUFiles));

					//load document file user config
					SettingsFileLoad();

					//update title
					Document_UpdateTitle();
				}
			}
			catch (Exception caught)
			{
				//log event
				Document_Close();
				AppLog.Output.WriteError("Opening '" + strFileName + "'.", caught);

				//let UI know about the error
				if (showError)
				{
					MsgShowMessage tmpMessage = new MsgShowMessage
					{
						Name = "Garridor VelriTro Error",
						Message = "The following error occurred whilst loading the document:\n\n" +
						          caught.GetInnerException().Message
					};
					((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, tmpMessage);
				}
				else
				{
					// With showError false, the caller gets the exception after the document has
					// been closed and the error logged.
					throw;
				}
			}
		}

		/// <summary>
		/// Open a standard document.
		/// </summary>
		internal void Document_Open(VelriTroDocument linkerDocument)
		{
			//create new document
			try
			{
				//remove old doucment
				Document_Close();

				//open document
				if (linkerDocument != null)
				{
					//loaded mode
					VelriTroDocument = linkerDocument;
					// The name comes from the document itself, not from a path argument.
					_strFileName = linkerDocument.FileName;

					//save startup file
					Document_CheckLastFile(_strFileName);

					//add to MRU
					MRULoad();
					_mruFiles.AddEntry(_strFileName);
					RaisePropertyChanged(nameof(MRUFiles));

					//load document file user config
					SettingsFileLoad();

					//update title
					Document_UpdateTitle();
				}
			}
			catch (Exception caught)
			{
				//log event
				Document_Close();
				AppLog.Output.WriteError("Opening '" + linkerDocument?.FileName + "'.", caught);

				//let UI know about the error
				MsgShowMessage tmpMessage = new MsgShowMessage
				{
					Name = "Garridor VelriTro Error",
					Message = "The following error occurred whilst loading the document:\n\n" +
					          caught.GetInnerException().Message
				};
				((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, tmpMessage);
			}
		}

		/// <summary>
		/// Close the current document.
		/// </summary>
		internal void Document_Close()
		{
			// Settings are saved before the document is released, because SettingsFileSave reads
			// _linkerDocument. A failure is logged and rethrown, which skips the title update and
			// the command re-query.
			try
			{
				//save internal settings
				SettingsFileSave();

				//close document and release memory
				VelriTroDocument = null;
				// This is set to null, not empty; Document_UpdateTitle treats both as having no
				// document.
				_strFileName = null;
			}
			catch (Exception caught)
			{
				AppLog.Output.WriteError("Closing", caught);
				throw;
			}

			//close or free document & name
			Document_UpdateTitle();

			//update UI
			CommandManager.InvalidateRequerySuggested();
		}

		private void Document_CheckLastFile(string fileName)
		{
			// The same value later becomes the starting folder of the open and new dialogs.
			AppFacilities.UserSettings["Application/LastFileOpened"] = fileName;
			// Saved at once, not when the window closes.
			AppFacilities.SaveSettings();
		}

		/// <summary>
		/// Update the document view title.
		/// </summary>
		private void Document_UpdateTitle()
		{
			//title
			InstanceTitle = TitleHelper.MakeApplicationTitle("Garridor VelriTro", string.IsNullOrEmpty(_strFileName) ? "No document" : Path.GetFileNameWithoutExtension(_strFileName), false);
		}

		/// <summary>
		/// Update license message.
		/// </summary>
		private void Document_UpdateMessage()
		{
			// CanUpdate is tested before CanSave, and the first failing check shows its message
			// and returns. When there is no document, or both checks pass, an empty string clears
			// the message.
			if (HaveDocument)
			{
				if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
				{
					DocumentFileMacros.Document_ShowMessage(ViewManager, this,
						string.Format("VelriTro LITE cannot exceed {0} links. The Document has been set to READ ONLY.\nGet Garridor VelriTro PRO for full usage.",
							500));
					return;
				}
				if (!DocumentCapabilities.CanSave(VelriTroDocument))
				{
					DocumentFileMacros.Document_ShowMessage(ViewManager, this,
						string.Format("VelriTro LITE cannot exceed {0} links. If the document is closed containing more than {1} links, the changes won't be saved.\nGet Garridor VelriTro PRO for full usage.",
							500, 500));
					return;
				}
			}

			//clear
			DocumentFileMacros.Document_ShowMessage(ViewManager, this, string.Empty);
		}
		#endregion

		#region Main Macros

		/// <summary>
		/// Check the selected links.
		/// </summary>
		private void SelectedLinks_Check(bool bAll, bool bOverwrite)
		{
			//check
			if (LinkContainer == null)
			{
				return;
			}

			//get links to check
			IEnumerable<LinkView> links = bAll ? LinkContainer.GetAllLinks() : LinkContainer.GetSelectedLinks();

			//check all slections
			VelriTroDocument.LinkCheckManager.CheckPages(links.Select(link => new LinkURL(link)).ToList(), true, bOverwrite);
		}

		/// <summary>
		/// Fetch the links favicon/thumbnails.
		/// </summary>
		private void SelectedLinks_FetchImages(bool bAll)
		{
			//check
			if (LinkContainer == null)
			{
				return;
			}

			//get links to check
			IEnumerable<LinkView> links = bAll ? LinkContainer.GetAllLinks() : LinkContainer.GetSelectedLinks();

			//fetch images
			VelriTroDocument.AsyncUpdate.StartRefreshLinkImage(links.Select(l => new LinkURL(l)), null);
		}

		/// <summary>
		/// Pass selected links through the AutoFiler.
		/// </summary>
		private void SelectedLinks_AutoFile(bool bAll)
		{
			//check
			if (LinkContainer == null)
			{
				return;
			}
			
			//create filer for this document
			FilerExecutor executor = AutoFilerHelper.CreateAutoFilerExecutor(VelriTroDocument, AppEnvironment.MakeUserSubDirectory("Auto Filer"));

			//give the filer the links for analysis
			IEnumerable<LinkView> links = bAll ? LinkContainer.GetAllLinks() : LinkContainer.GetSelectedLinks();

			//run the filer job
			VelriTroDocument.AsyncUpdate.StartAutoFileLinks(executor, links.Select(l => new LinkURL(l)), true, AsyncAutoFileComplete);
		}
		#endregion

		#region Macros

		/// <summary>
		/// Some links have changed, refresh the specified links
		/// </summary>
		private void Links_Refresh(ILinkID[] linkUrls, bool bEdited)
		{
			//check
			if (LinkContainer == null)
			{
				return;
			}

			//base refresh items
			DisplayElements refreshList = DisplayElements.None;

			//get type of viewablity
			LinkViewState viewState = LinkContainer.GetLinkViewState(linkUrls);

			//add extra links refreash data
			if (bEdited)
			{
				refreshList |= DisplayElements.LinkList | DisplayElements.ActiveLink |
				               DisplayElements.LinkListChecklist;
			}

			//refresh
			switch (viewState)
			{
				case LinkViewState.Selected:
					refreshList |= DisplayElements.SelectionHeader | DisplayElements.LinkListChecklist;
					//depending on why refresh is require users checklist might be affected
					if (bEdited)
					{
						refreshList |= DisplayElements.UsersChecklist;
					}
					break;
				case LinkViewState.Visible:
					refreshList |= DisplayElements.LinkListChecklist;
					break;
			}

			//report links as changed
			_refreshManager.MarkForRefresh(null, refreshList, linkUrls);
						
		}
		#endregion

		#region Panels

		/// <summary>
		/// Update the current popup panel.
		/// </summary>
		private void QuickPanel_Update(QuickPanelType previousPanelType)
		{
			// A new panel model is built only when the type actually changes. None, or any other
			// type, clears the popup panel.
			QuickPanelType type = CurrentQuickPanelType;
			if (type != previousPanelType)
			{
				switch (type)
				{
					case QuickPanelType.QuickAdd:
						CurrentPopupPanel = new PanelQuickAddModel(AreaZone);
						break;
					case QuickPanelType.QuickAddText:
						CurrentPopupPanel = new PanelQuickAddTextModel(AreaZone);
						break;
					default:
						CurrentPopupPanel = null;
						break;
				}
			}
		}
		#endregion
		#region Settings Methods

		#region User Settings

		/// <summary>
		/// Load per file user settings.
		/// </summary>
		private void SettingsFileLoad()
		{
		}

		/// <summary>
		/// Save per file user settings.
		/// </summary>
		private void SettingsFileSave()
		{
			_linkerDocument?.SaveSettings();
		}
		#endregion

		#region Main Settings

		/// <summary>
		/// Load the main settings file.
		/// </summary>
		private void SettingsMainLoad()
		{
			// Stored values are raised to the minimums: 200 for the source panel, 320 for both
			// link panel widths and 120 for the quick panel. For example, a stored 100 loads as
			// 200. The large link panel defaults to 450, but its minimum is 320.
			int intWidth = base.ViewSettings.GetValue("SourcePanelWidth", 200);
			int intWidthLinkSmall = base.ViewSettings.GetValue("LinkPanelWidthSmall", 320);
			int intWidthLinkLarge = base.ViewSettings.GetValue("LinkPanelWidthLarge", 450);
			int intHeightQuick = base.ViewSettings.GetValue("QuickPanelHeight", 150);

			//import panel width
			_intSourcePanelWidth = new GridLength(Math.Max(intWidth, 200));
			_intLinkPanelWidthSmall = new GridLength(Math.Max(intWidthLinkSmall, 320));
			_intLinkPanelWidthLarge = new GridLength(Math.Max(intWidthLinkLarge, 320));
			_intQuickPanelHeight = new GridLength(Math.Max(intHeightQuick, 120));
		}

		/// <summary>
		/// Save the main settings file.
		/// </summary>
		private void SettingsMainSave()
		{
			//import panel width
			base.ViewSettings["SourcePanelWidth"] = (int)_intSourcePanelWidth.Value;
			// Values are saved as int, so fractions are dropped: a width of 250.7 is stored as
			// 250.
			base.ViewSettings["LinkPanelWidthSmall"] = (int)_intLinkPanelWidthSmall.Value;
			base.ViewSettings["LinkPanelWidthLarge"] = (int)_intLinkPanelWidthLarge.Value;
			base.ViewSettings["QuickPanelHeight"] = (int)_intQuickPanelHeight.Value;
		}

		#endregion
		#endregion

		#region MRU files

		/// <summary>
		/// ensure MRU is loaded
		/// </summary>
		private void MRULoad()
		{
			//load MRU only if needed
			if (_mruFiles == null)
			{
				//create if needed
				_mruFiles = ResourceService.MRUFiles;
			}
		}

		/// <summary>
		/// Clean MRU
		/// </summary>
		private void MRUClean()
		{
			//if MRU loaded, clean
			if (_mruFiles != null)
			{
				_mruFiles.Clean();
			}
		}
		#endregion

		#region Actions
		#region Main window

		/// <summary>
		/// Remove message from bar.
		/// </summary>
		private void ActionMessageBarClose(object objParam)
		{
			// Reached only when CanMessageBarClose is true, which needs a host with a message.
			_messageBarHostModel.CloseMessageBar();
		}
		private bool CanMessageBarClose(object objParam)
		{
			//is host set
			if (_messageBarHostModel == null)
			{
				return false;
			}

			//are we viewing
			return _messageBarHostModel.HaveMessage;
		}
		#endregion

		#region Main File commands
		/// <summary>
		/// A new document has been made.
		/// </summary>
		private void ActionNew(object objParam)
		{
			//determine mode
			string mode = objParam.GetParameter("normal").ToLower();

			//new mode
			switch (mode)
			{
				// The mode is lower-cased and defaults to "normal". An unknown mode creates
				// nothing, but the memory cleanup still runs.
				case "normal":

					//ask user where document should be created
					MsgShowSaveFile msgSaveFile = new MsgShowSaveFile
					{
						Title = "New VelriTro File",
						Filter = "VelriTro Documents (*.linker)|*.linker|All Files (*.*)|*.*",
						//last save path
						InitialDirectory = AppFacilities.UserSettings.GetValue("Application/LastFileOpened", string.Empty).ValidDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal)),
						OverwritePrompt = true
					};

					//set the filename
					if (((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, msgSaveFile) && msgSaveFile.Proceed)
					{
						//new document
						DocumentFileMacros.Document_NewFile(ViewManager, msgSaveFile.FileName);
					}
					break;
				case "quickstart":

					//known directory
					string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					// The Personal folder is used directly. The folder dialog appears only when
					// that folder is not writable, and a confirmed choice replaces it.
					if (!FilePathCheck.IsDirectoryWritable(folder))
					{
						//folder is not writable so let user set this folder
						MsgShowOpenFolder msgOpenFolder = new MsgShowOpenFolder
						{
							Description = "Select a Location for your new VelriTro file",
							ShowNewFolderButton = true
						};
						if (((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, msgOpenFolder) && msgOpenFolder.Proceed)
						{
							folder = msgOpenFolder.SelectedPath;
						}
					}

					//see if directory valid
					if (Directory.Exists(folder))
					{
						//new document and put in default document folder
						DocumentFileMacros.Document_QuickStartFile(ViewManager, folder);
					}
					break;
			}

			//clean memory usage
			AppEnvironment.StartMemoryCleanup();
		}

		/// <summary>
		/// Open a document.
		/// </summary>
		private void ActionOpen(object objParam)
		{
			//user select file
			string strFile = objParam.GetParameter(string.Empty);

			//ignore the user if we have the file (forces the buttons to work)
			if (!File.Exists(strFile))
			{
				//user select a file
				MsgShowOpenFile tmpMsg = new MsgShowOpenFile
				{
					Title = "Open VelriTro File",
					Filter = "VelriTro Documents (*.linker)|*.linker|All Files (*.*)|*.*",
					//last save path
					InitialDirectory = AppFacilities.UserSettings.GetValue("Application/LastFileOpened", string.Empty).ValidDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal)),
					ValidateNames = false
				};
				// Reached only when the parameter does not name an existing file. The dialog's
				// file replaces it only when the user confirms.
				if (((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, tmpMsg) && tmpMsg.Proceed)
				{
					strFile = tmpMsg.FileName;
				}
			}

			//validate file selected
			if (File.Exists(strFile))
			{
				//attempt to open the file normally first
				bool success = false;
				// Any exception from the normal open, whatever its cause, leads to the
				// external-import path below.
				try
				{
					//try to open as a standard document
					DocumentFileMacros.Document_OpenFile(ViewManager, strFile, true, false);
					success = true;
				}
				catch (Exception)
				{
					//open failed
				}

				//have we opened the file normally
				if (!success)
				{
					//open as an external file
					ImportParamsExternal externalParams = new ImportParamsExternal
					{
						NewDocumentPath = strFile.EnsureExtension(".linker"),
						InitialMode = ImportSource.File,
						InitialPath = strFile
					};
					
					//import from the file, for a new document
					if (ViewManager.ShowViewInline<WindowImportExternalModel>(this, re =>
					{
						//set parameters
						re.Parameters = externalParams;
					}) == true)
					{
						//import result
						WindowMainModel target = null;
						// If creating or opening fails, the window that may have received the
						// document is closed back to no document before the error is shown.
						try
						{
							//create document
							VelriTroDocument document = DocumentMacros.CreateDocument(externalParams.NewDocumentPath);

							//open document
							target = DocumentFileMacros.Document_OpenFile(
								ViewManager, document);

							//start import task
							externalParams.StartImportUpdate(document, null);
						}
						catch (Exception caught)
						{
							//remove potential document reference
							target?.Document_Close();

							//log
							AppLog.Output.WriteError("Creating '" + externalParams.NewDocumentPath + "'.", caught);

							//user alert
							MsgShowMessage tmpMessage = new MsgShowMessage
							{
								Name = "Garridor VelriTro Error",
								Message = "The following error occurred whilst creating the document:\n\n" +
										  caught.GetInnerException().Message
							};
							((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, tmpMessage);
						}
					}
				}
			}

			//clean memory usage
			AppEnvironment.StartMemoryCleanup();
		}

		/// <summary>
		/// Close the current document.
		/// </summary>
		private void ActionClose(object objParam)
		{
			//close
			Document_Close();

			//clean memory usage
			AppEnvironment.StartMemoryCleanup();
		}
		private bool CanClose(object objParam)
		{
			return HaveDocument;
		}
		#endregion

		#region Links Actions

		/// <summary>
		/// Check the current link list.
		/// </summary>
		private void ActionCheckLinks(object objParam)
		{
			//select only, select overwrite or all, all overwrite
			string mode = objParam.GetParameter("select");
			// A missing parameter means "select". Any unrecognised mode does nothing.
			switch (mode)
			{
				case "select":
					SelectedLinks_Check(false, false);
					break;
				case "select-over":
					SelectedLinks_Check(false, true);
					break;
				case "all":
					SelectedLinks_Check(true, false);
					break;
				case "all-over":
					SelectedLinks_Check(true, true);
					break;
				default:
					//fail
					break;
			}
		}
		/// <summary>
		/// The "all" prefix covers both "all" and "all-over" and counts every link; other modes
		/// count the selection. For example, "all-over" with 0 selected and 12 links is enabled
		/// while online.
		/// </summary>
		private bool CanCheckLinks(object objParam)
		{
			//get current source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}

			//validate current links area
			if (LinkContainer == null)
			{
				return false;
			}

			//enable for normal links listing
			return _bHaveInternet && (objParam.GetParameter("select").StartsWith("all") ? LinkContainer.LinkCount : LinkContainer.SelectionCount) > 0;
		}

		/// <summary>
		/// Fetch the link icons.
		/// </summary>
		private void ActionFetchIcons(object objParam)
		{
			//select only, select overwrite or all, all overwrite
			string mode = objParam.GetParameter("select");
			switch (mode)
			{
				case "select":
					SelectedLinks_FetchImages(false);
					break;
				case "all":
					SelectedLinks_FetchImages(true);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// Only the exact value "all" counts every link.
		/// </summary>
		private bool CanFetchIcons(object objParam)
		{
			//get current source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}

			//validate current links area
			if (LinkContainer == null)
			{
				return false;
			}

			//enable
			return _bHaveInternet && (objParam.GetParameter("select") == "all" ? LinkContainer.LinkCount : LinkContainer.SelectionCount) > 0;
		}

		/// <summary>
		/// Auto file the selected links.
		/// </summary>
		private void ActionAutoFileLinks(object objParam)
		{
			//all current links
			string mode = objParam.GetParameter("all");
			switch (mode)
			{
				case "select":
					SelectedLinks_AutoFile(false);
					break;
				case "all":
					SelectedLinks_AutoFile(true);
					break;
			}
		}
		/// <summary>
		/// The default is "all", the same as in ActionAutoFileLinks, so with no parameter both the
		/// action and this check use all links.
		/// </summary>
		private bool CanAutoFileLinks(object objParam)
		{
			//get current source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}

			//validate current links area
			if (LinkContainer == null)
			{
				return false;
			}

			//enable
			return (objParam.GetParameter("all") == "all" ? LinkContainer.LinkCount : LinkContainer.SelectionCount) > 0;
		}

		/// <summary>
		/// Delete all links.
		/// </summary>
		private void ActionDeleteAll(object objParams)
		{
			//confirm with user
			MsgActionConfirmSingle confirm = new MsgActionConfirmSingle
			{
				Name = "Confirm Delete",
				Message = "Are you sure you want to" + (SourceSelector.Selection.IsPerminentDelete() ? " PERMANENTLY" : string.Empty) + " delete all the link(s)?"
			};
			((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, confirm);
			// Links are deleted only after the user confirms. The message adds PERMANENTLY when
			// the selection deletes permanently.
			if (confirm.Proceed)
			{
				//delete all
				LinkContainer.DeletAllLinks();
			}
		}
		/// <summary>
		/// Enabled only when at least one link is selected and the current selection allows
		/// emptying.
		/// </summary>
		private bool CanDeleteAll(object objParams)
		{
			//get current source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}

			//validate user selection
			if (SourceSelector == null)
			{
				return false;
			}

			//validate current links area
			if (LinkContainer == null)
			{
				return false;
			}

			//enable
			return LinkContainer.SelectionCount > 0 && SourceSelector.Selection.CanEmpty();
		}
		#endregion

		#region Panel Actions

		/// <summary>
		/// Show/Hide the source panel.
		/// </summary>
		private void ActionShowSourcePanel(object objParam)
		{
			if (objParam is SourcePage)
			{
				// Parameters that are not a SourcePage are ignored.
				_sourceSelector.NavigatedLocation = (SourcePage)objParam;
			}
		}
		private bool CanShowSourcePanel(object objParam)
		{
			//there is no document held
			if (!HaveDocument)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Show/Hide a utility panel.
		/// </summary>
		private void ActionShowUtilityPanel(object objParam)
		{
			//optional document
			if (!DocumentCapabilities.CanView(VelriTroDocument))
			{
				return;
			}
			//request panel changge
			switch (objParam.GetParameter(QuickPanelType.None))
			{
				// The quick panels need an updatable document. None is always allowed, and through
				// the toggle, asking for the panel already shown hides it.
				case QuickPanelType.QuickAdd:
				case QuickPanelType.QuickAddText:

					//require constructive document
					if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
					{
						return;
					}
					break;
				case QuickPanelType.None:
				default:
					break;
			}

			//update selection
			UserQuickPanelType = objParam.GetParameter(QuickPanelType.None);
		}

		private bool CanActionShowUtilityPanel(object objParam)
		{
			//optional document
			if (!DocumentCapabilities.CanView(VelriTroDocument))
			{
				return false;
			}

			//validate panel change
			switch (objParam.GetParameter(QuickPanelType.None))
			{
				case QuickPanelType.QuickAdd:
				case QuickPanelType.QuickAddText:
					
					//require constructive document
					if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
					{
						return false;
					}
					//can view source
					return SourceSelector.Selection.CanAdd();
				case QuickPanelType.None:
				default:
					return true;
			}
		}

		/// <summary>
		/// Show/Hide the link panel.
		/// </summary>
		private void ActionShowLinkPanel(object objParam)
		{
			//existing link editor
			ILinkPanel tmpStore = null;
			// A parameter that is not a LinkPanelType, or is None, closes the panel. A new model
			// is always created, so asking for the same type again replaces the panel.
			if (objParam is LinkPanelType)
			{
				switch ((LinkPanelType)objParam)
				{
					case LinkPanelType.None:
						tmpStore = null;
						break;
					case LinkPanelType.Link:
						tmpStore = new LinkViewModel(base.AreaZone);
						break;
					case LinkPanelType.Tags:
						tmpStore = new LinkTagsModel(AreaZone);
						break;
					case LinkPanelType.Notes:
						tmpStore = new LinkNotesModel(AreaZone);
						break;
					case LinkPanelType.AutoFile:
						tmpStore = new SharedAutoFileModel(AreaZone);
						break;
					case LinkPanelType.ConstructLZ:
						tmpStore = new SharedLZLinkListModel(AreaZone);
						break;
					case LinkPanelType.ConstructQL:
						tmpStore = new SharedQLLinkListModel(AreaZone);
						break;
					case LinkPanelType.Page:
						tmpStore = new LinkBrowseModel(AreaZone);
						break;
					case LinkPanelType.Content:
						tmpStore = new LinkContentModel(AreaZone);
						break;
					default:
						break;
				}				
			}

			//update selection
			CurrentLinkPanel = tmpStore;
		}
		private bool CanShowLinkPanel(object objParam)
		{
			//get current source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Show/Hide the link tags panel.
		/// </summary>
		private void ActionAddTagShowLinkPanel(object objParam)
		{
			//show the panel if not shown
			if (!(CurrentLinkPanel is ITagContainer))
			{
				// Any panel that is not a tag container is replaced before the parameter is passed
				// on.
				CurrentLinkPanel = new LinkTagsModel(AreaZone);
			}

			//send the command to the panel
			(CurrentLinkPanel as ITagContainer)?.CommandAddTag.Execute(objParam);
		}
		private bool CanAddTagShowLinkPanel(object objParam)
		{
			//get current source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}
			return true;
		}
		#endregion
		#region Navigation Actions

		/// <summary>
		/// Navigate to a folder.
		/// </summary>
		private void ActionNavigateToFolder(object objParam)
		{
			//update UI to show the source panel and the selection edits
			string name = objParam.GetParameter(string.Empty);
			// The filter is reset first; then the folder view is shown and moved to the named
			// folder.
			SourceSelector.SourceFilter.CommandReset.Execute("all");
			SourceSelector.ShowingLocationFolders = true;
			SourceSelector.SourceFolders.MoveTo(name);
		}
		private bool CanNavigateToFolder(object objParam)
		{
			return true;
		}

		/// <summary>
		/// Navigate to a tag.
		/// </summary>
		private void ActionNavigateToTag(object objParam)
		{
		}
		private bool CanNavigateToTag(object objParam)
		{
			return true;
		}
		#endregion

		#region Link Editors

		/// <summary>
		/// Rule edit open.
		/// </summary>
		private void ActionShowEditAutoFile(object objParam)
		{
			//get current source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return;
			}

			//only act in changes
			if (!(CurrentLinkPanel is SharedAutoFileModel))
			{
				//show the panel
				CurrentLinkPanel = new SharedAutoFileModel(AreaZone);
			}
		}
		private bool CanShowEditAutoFile(object objParam)
		{
			//get current source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}
			return true;
		}
		#endregion

		#region Export Actions
		/// <summary>
		/// Show the export dialog.
		/// </summary>
		private void ActionShowExportExternal(object objParam)
		{
			//check
			if (!HaveDocument)
			{
				return;
			}

			//show dialog
			ExportParams exportParams = new ExportParams(_linkerDocument, LinkContainer, string.Empty);
			// Only a result of true starts the export; false or null does nothing. The export runs
			// in the background and its result comes back through AsyncExportComplete.
			if (ViewManager.ShowViewInline<WindowExportExternalModel>(this, re =>
			{
				//set parameters
				re.Parameters = exportParams;
			}) == true)
			{
				//start file update
				exportParams.StartExportUpdate(AsyncExportComplete);
			}
		}
		private bool CanShowExportExternal(object objParam)
		{
			return HaveDocument;
		}
		#endregion

		#region Import Actions

		/// <summary>
		/// Show an import dialog for a VelriTro file.
		/// </summary>
		private void ActionShowImportExchange(object objParam)
		{
			//currently open documents
			List<VelriTroDocument> files = DocumentFileMacros.Document_ListOpen(ViewManager);

			//show dialog
			ImportParamsExchange externalParams = new ImportParamsExchange(null, files);
			// The target document is opened before the import starts on it.
			if (ViewManager.ShowViewInline<WindowImportExchangeModel>(this, re =>
			{
				//set parameters
				re.Parameters = externalParams;
			}) == true)
			{
				//open document
				DocumentFileMacros.Document_OpenFile(
					ViewManager, externalParams.TargetDocument);

				//start file update
				externalParams.StartImportUpdate(null);
			}
		}
		private bool CanShowImportExchange(object objParam)
		{
			//get active source
			return DocumentCapabilities.CanUpdateOpen(VelriTroDocument);
		}

		/// <summary>
		/// Show an import dialog for an external file.
		/// </summary>
		private void ActionShowImportExternal(object objParam)
		{
			//determine mode
			string mode = objParam.GetParameter("current");
			switch (mode)
			{
				case "new":

					//show dialog
					ImportParamsExternal externalParamsNew = new ImportParamsExternal
					{
						NewDocumentPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\New Import.linker"
					};
					if (ViewManager.ShowViewInline<WindowImportExternalModel>(this, re =>
					{
						//set parameters
						re.Parameters = externalParamsNew;
					}) == true)
					{
						//import result
						WindowMainModel target = null;
						try
						{
							//create document
							VelriTroDocument document = DocumentMacros.CreateDocument(externalParamsNew.NewDocumentPath);

							//open document
							target = DocumentFileMacros.Document_OpenFile(
								ViewManager, document);

							//start import task
							externalParamsNew.StartImportUpdate(document, null);
						}
						catch (Exception caught)
						{
							//remove potential document reference
							target?.Document_Close();

							//log
							AppLog.Output.WriteError("Creating '" + externalParamsNew.NewDocumentPath + "'.", caught);

							//user alert
							MsgShowMessage tmpMessage = new MsgShowMessage
							{
								Name = "Garridor VelriTro Error",
								Message = "The following error occurred whilst creating the document:\n\n" +
								          caught.GetInnerException().Message
							};
							((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, tmpMessage);
						}
					}
					break;

				// Imports into the current document at the folder selected in the source panel.
				case "current":

					//no document
					if (!HaveDocument)
					{
						return;
					}

					//show dialog
					ImportParamsExternal externalParams = new ImportParamsExternal(_linkerDocument,
						_sourceSelector.SourceFolders.SelectionPath);
					if (ViewManager.ShowViewInline<WindowImportExternalModel>(this, re =>
					{
						//set parameters
						re.Parameters = externalParams;
					}) == true)
					{
						//start file update
						externalParams.StartImportUpdate(_linkerDocument, null);
					}
					break;
			}
		}
		private bool CanShowImportExternal(object objParam)
		{
			//determine mode
			string mode = objParam.GetParameter("current");
			switch (mode)
			{
				case "new":
					return true;
				case "current":

					//can edit 
					return DocumentCapabilities.CanUpdate(VelriTroDocument);
			}
			// Unknown modes are disabled.
			return false;
		}

		/// <summary>
		/// Show an import dialog for a text file.
		/// </summary>
		private void ActionShowImportText(object objParam)
		{
			//get active source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return;
			}

			//show dialog
			ImportParamsText importParams = new ImportParamsText(_linkerDocument, _sourceSelector.SourceFolders.SelectionPath);
			// The target columns are filled with the header names before the dialog opens.
			TextStoreEditable.ColumnCollection tmpTextList = new TextStoreEditable.ColumnCollection();
			tmpTextList.AddRange(CellHeaderNames.HeaderList());
			importParams.TargetColumns = tmpTextList;
			if (ViewManager.ShowViewInline<WindowImportTextModel>(this, re =>
			{
				//set parameters
				re.Parameters = importParams;
			}) == true)
			{
				//start file update
				importParams.StartImportUpdate(null);
			}
		}
		private bool CanShowImportText(object objParam)
		{
			//get active source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Show an import dialog for a site.
		/// </summary>
		private void ActionShowImportSite(object objParam)
		{
			//get active source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return;
			}

			//show dialog
			ImportParamsSite importParams = new ImportParamsSite(_linkerDocument, _sourceSelector.SourceFolders.SelectionPath);
			if (ViewManager.ShowViewInline<WindowImportSiteModel>(this, re =>
			{
				//set parameters
				re.Parameters = importParams;
			}) == true)
			{
				//start file update
				importParams.StartImportUpdate(null);
			}
		}
		private bool CanShowImportSite(object objParam)
		{
			//get active source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Show an import dialog for tag specification.
		/// </summary>
		private void ActionShowImportTags(object objParam)
		{
			//get active source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return;
			}

			//show dialog
			ImportParamsTags importParams = new ImportParamsTags(_linkerDocument);
			if (ViewManager.ShowViewInline<WindowImportTagsModel>(this, re =>
			{
				//set parameters
				re.Parameters = importParams;
			}) == true)
			{
				//start file update
				importParams.StartImportUpdate(null);
			}
		}
		private bool CanShowImportTags(object objParam)
		{
			//get active source
			if (!DocumentCapabilities.CanUpdate(VelriTroDocument))
			{
				return false;
			}
			return true;
		}
		#endregion

		#region Option Actions

		/// <summary>
		/// Show the document options.
		/// </summary>
		private void ActionShowOptions(object objParam)
		{
			//get the parameter
			MsgShowOptions tmpParam = objParam.GetParameter<MsgShowOptions>(null);

			//show dialog
			OptionsParams optParams;
			// The message's document is used when it has one; otherwise the current document is
			// used. The refresh steps run only if the options dialog reports true.
			if (tmpParam == null)
			{
				optParams = new OptionsParams(_linkerDocument, AppFacilities.AppSettings, AppFacilities.UserSettings);
			}
			else
			{
				optParams = new OptionsParams(tmpParam.Document ?? _linkerDocument, AppFacilities.AppSettings, AppFacilities.UserSettings)
				{
					OptionPageStart = tmpParam.StartPage
				};
			}

			//start file update
			if (ViewMacros.ActionShowOptions(this, ViewManager, AppFacilities, optParams))
			{
				//change the application mode text
				AppEnvironment.RefreshSettings();

				//select checking
				if (HaveDocument)
				{
					RaisePropertyChanged(nameof(LinkCheckEnabled));
					RaisePropertyChanged(nameof(LinkBackgroundCheckEnabled));
					RaisePropertyChanged(nameof(ImageDownloadEnabled));
				}

				//browsers
				Zone.SendAllBubble(this, new MsgRefreshBrowsers());
			}
		}

		private bool CanShowOptions(object objParam)
		{
			return true;
		}
		#endregion

		#region Help Actions

		/// <summary>
		/// Show the about dialog.
		/// </summary>
		private void ActionAbout(object objParam)
		{
			Zone.SendOneBubble
				(this, new MsgShowAbout());
		}
		#endregion
		#region License Actions
		/// <summary>
		/// Show the license dialog.
		/// </summary>
		private void ActionCheckLicense(object objParam)
		{
			Zone.SendOneBubble(this, new MsgShowCheckLicense(true));
		}

		private bool CanCheckLicense(object objParam)
		{
			// Enabled only when full licences are present.
			return AppLicenses.Licenses.HaveFullLicenses();
		}

		/// <summary>
		/// Show the version info dialog.
		/// </summary>
		private void ActionCheckVersion(object objParam)
		{
			MsgShowCheckVersion tmpMsg = new MsgShowCheckVersion();
			// Acts only when the message was handled. Success marks the update to install on
			// close, then closes every window and shuts down; anything else forces the update
			// notice.
			if (Zone.SendOneBubble(this, tmpMsg))
			{
				//has user wished to update?
				if (tmpMsg.Success == true)
				{
					//start services
					IVelriTroWindowManagerService winService =
						ZoneApplication.Current.Services.Locate<IVelriTroWindowManagerService>();
					_appUpdateService.InstallOnClose = true;
					winService?.CloseAllWindows();

					//close app
					Application.Current.Shutdown();
				}
				else
				{
					//force to show update
					_appUpdateService.ShowUpdate();
				}
			}
		}
		/// <summary>
		/// Show the network dialog.
		/// </summary>
		private void ActionCheckNetwork(object objParam)
		{
			Zone.SendOneBubble(this, new MsgShowCheckNetwork(true));
		}

		private bool CanCheckNetwork(object objParam)
		{
			return true;
		}

		/// <summary>
		/// Show the license dialog.
		/// </summary>
		private void ActionManageLicenses(object objParam)
		{
			Zone.SendOneBubble(this,
				(new MsgShowManageLicenses()));
		}
		#endregion

		#region About Panel Actions
		/// <summary>
		/// Expland folders in source tree.
		/// </summary>
		private void ActionExpandFolders(object objParams)
		{
			//check selection accross items
			_sourceSelector.SourceFolders?.CommandExpandFolders?.Execute(objParams);
		}

		private bool ActionCanExpandFolders(object objParam)
		{
			//check selection accross items
			return _sourceSelector.SourceFolders?.CommandExpandFolders?.CanExecute(objParam) ?? false;
		}
		#endregion
		#endregion

		#region Action Handlers
		
		/// <summary>
		/// Launch web link in default browser or tab
		/// </summary>
		private bool Handler_OpenLink(object sender, MsgOpenBrowserLinks openLink)
		{
			//validate state
			if (!HaveDocument)
			{
				// With no document, the message is not handled.
				return false;
			}

			//get services
			IVelriTroResourceService resourceService = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();

			try
			{
				List<ILinkID> linkURLs = new List<ILinkID>();

				//list of items that were launched
				foreach (OpenLinkRef link in resourceService.OpenBrowserLinks(openLink.LinkURLs, LinkOpenMode.Undefined).ToList())
				{
					//import internally opened links into current document
					LinkURL tmpRefresh = LinkURL.TryParse(link.LinkUrl);
					// Links whose URL does not parse are still opened but are not recorded as
					// clicked or refreshed.
					if (tmpRefresh != null)
					{
						_linkerDocument.LinkClicked(tmpRefresh, link.BrowserID);
						linkURLs.Add(tmpRefresh);
					}
				}

				//report results
				Links_Refresh(linkURLs.ToArray(), false);
			}
			catch (Exception caught)
			{
				//log
				AppLog.Output.WriteError("Opening " + openLink.CompileURLs() + ".", caught);

				//user alert
				MsgShowMessage tmpMessage = new MsgShowMessage
				{
					Name = "Garridor VelriTro Error",
					Message = "The following error occurred whilst opening the links:\n\n" +
					          caught.GetInnerException().Message
				};
				((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, tmpMessage);
			}

			//do not handle the message returned, allow for other handlers in the area
			return true;
		}

		/// <summary>
		/// Filter current list of links, based on source selected.
		/// </summary>
		private bool Handler_SourceSelectorChanged(object sender, MsgSourceSelectorChanged sourceChanged)
		{
			//rebuild all stats
			AppEnvironment.StartMemoryCleanup();

			//switch back to details panel
			CurrentCommandTab = 0;

			//auto hide the panels
			if (!CanUpdateView && UserQuickPanelType == QuickPanelType.QuickAdd)
			{
				// The quick-add panel is hidden when the new selection cannot take links.
				UserQuickPanelType = QuickPanelType.None;
			}

			//update UI
			RaisePropertyChanged(nameof(CanUpdateView));

			//update to view
			return true;
		}

		/// <summary>
		/// Update selected link stats.
		/// </summary>
		private bool Handler_LinkSelectionChanged(object sender, MsgSelectedLinksChanged msgSelectedLinks)
		{
			//switch back to details panel
			CurrentCommandTab = 0;

			//update count
			RaisePropertyChanged(nameof(LinkCountView));
			RaisePropertyChanged(nameof(LinkCountSelection));

			//do not hande command
			return true;
		}

		/// <summary>
		/// Update this view data as no communication can occur between other view models.
		/// </summary>
		private bool Handler_RefreshView(object sender, MsgRefreshView refreshView)
		{
			//target sender
			IRefreshable tmpView = sender as IRefreshable;

			//marl for refersh
			_refreshManager.MarkForRefresh(tmpView, refreshView.Elements);

			//continue work
			return true;
		}

		/// <summary>
		/// Refresh the latest link details.
		/// </summary>
		private bool Handler_LinkUpdated(object sender, MsgLinkUpdated linkUpdated)
		{
			//refresh
			Links_Refresh(linkUpdated.LinkURLs, true);

			//update panels that store links total
			StartFetchTotalLinkCount();

			//do not handel
			return true;
		}
		#endregion

		#region Link Check Handlers

		/// <summary>
		/// Check the current active link.
		/// </summary>
		private void LinkCheckManager_ActiveLocationCheck(LinkCheckManager sender, ActiveLocationCheckEventEventArgs args)
		{
			// Only the Started state marks the link list for refresh.
			if (args.State != CheckState.Started)
			{
				return;
			}

			//refresh the link activity
			_refreshManager.MarkForRefresh(null, DisplayElements.LinkList);
		}
		#endregion

		#region Background Activity Handlers
		/// <summary>
		/// Local filler has started on thread.
		/// </summary>
		private void Processor_TaskStarting(Background sender, TaskEventEventArgs args)
		{
			//marshal from background
			Delegate del = new Action<TaskEventEventArgs>(Processor_TaskStartingSync);
			// TaskStarting arrives from the background, and the tracker list is bound to the UI,
			// so it is added on the dispatcher thread. BeginInvoke does not wait, so the tracker
			// appears after this handler returns.
			Application.Current.Dispatcher.BeginInvoke(del, args);
		}

		/// <summary>
		/// Local filler has started on thread.
		/// </summary>
		private void Processor_TaskStartingSync(TaskEventEventArgs args)
		{
			//add to task bar
			_trackerCollection.Trackers.Add(new TrackerModel(args.Tracker));

			//update UI
			RaisePropertyChanged(nameof(BackgroundTaskCount));
		}

		/// <summary>
		/// Local filler task has completed.
		/// </summary>
		private void Processor_TaskComplete(Background sender, TaskEventEventArgs args)
		{
			//validate task was a success
			if (args.Tracker.IsSucessful())
			{
				//extend refresh list
				IRefreshResultLink refreshLinks = args.Tracker.Result as IRefreshResultLink;
				if (refreshLinks != null)
				{
					// A result may implement several of these interfaces, and each test is
					// independent, so one result can mark links, mark elements, post a message,
					// wake the checker and refresh the count.
					_refreshManager.MarkForRefresh(null, refreshLinks.Elements, refreshLinks.LinkUrls);
				}

				//extend refresh list
				IRefreshResult refreshItems = args.Tracker.Result as IRefreshResult;
				if (refreshItems != null)
				{
					_refreshManager.MarkForRefresh(null, refreshItems.Elements);

					//check for check list wake
					if ((refreshItems.Elements & DisplayElements.LinkListChecklist) != 0)
					{
						// The link checker is woken whenever the checklist element is refreshed.
						_linkerDocument.LinkCheckManager.WakeService();
					}
				}

				//has a message to be displayed
				IMessageResult tmpMessage = args.Tracker.Result as IMessageResult;
				if (tmpMessage != null)
				{
					//must be non-empty
					if (!string.IsNullOrEmpty(tmpMessage.Message))
					{
						//marshal from background
						Delegate del = new Action<MessageModel>(SyncAddMessageComplete);
						// Only the message is marshalled; the refresh marks and service wakes in
						// this method run on the raising thread.
						Application.Current.Dispatcher.BeginInvoke(
							del, new MessageModel(tmpMessage.Message));
					}
				}

				//wake on a change in link or filter
				if (args.Tracker.Result is IRefreshResultCheck)
				{
					_linkerDocument.LinkCheckManager.WakeService();
				}

				//must update total link count
				if (args.Tracker.Result is IRefreshResultCount)
				{
					StartFetchTotalLinkCount();
				}
			}
		}

		/// <summary>
		/// Start LZ task.
		/// </summary>
		private void LZProcessor_TaskStarting(Background sender, TaskEventEventArgs args)
		{
			//marshal from background
			Delegate del = new Action<TaskEventEventArgs>(LZProcessor_TaskStartingSync);
			Application.Current.Dispatcher.BeginInvoke(del, args);
		}

		/// <summary>
		/// Indicate LZ task start.
		/// </summary>
		private void LZProcessor_TaskStartingSync(TaskEventEventArgs args)
		{
			//add to task bar
			_trackerCollection.Trackers.Add(new TrackerModel(args.Tracker));

			//update UI
			RaisePropertyChanged(nameof(BackgroundTaskCount));
		}

		/// <summary>
		/// LZ task complete.
		/// </summary>
		private void LZProcessor_TaskComplete(Background sender, TaskEventEventArgs args)
		{
			//validate task was a success
			if (args.Tracker.IsSucessful())
			{

				//has a message to be displayed
				IMessageResult tmpMessage = args.Tracker.Result as IMessageResult;
				// Landing-zone tasks only post messages; they never refresh this document's view.
				if (tmpMessage != null)
				{
					//must be non-empty
					if (!string.IsNullOrEmpty(tmpMessage.Message))
					{
						//marshal from background
						Delegate del = new Action<MessageModel>(SyncAddMessageComplete);
						Application.Current.Dispatcher.BeginInvoke(
							del, new MessageModel(tmpMessage.Message));
					}
				}
			}
		}

		/// <summary>
		/// Add message.
		/// </summary>
		private void SyncAddMessageComplete(MessageModel messageModel)
		{
			_trackerCollection.Messages.Add(messageModel);
		}

		/// <summary>
		/// Filter has changed.
		/// </summary>
		private void _linkerDocument_FilerChanged(object sender, EventArgs e)
		{
			//rebuild links on filter change
			SelectedLinks_AutoFile(true);
		}
		#endregion

		#region Link Count Services
		/// <summary>
		/// Traffic monitor status has changed.
		/// </summary>
		private void _trafficMonitorService_StatusChanged(object sender, EventArgs e)
		{
			//marshal from background
			Delegate del = new Action(SyncTrafficMonitorStatusChanged);
			// SyncTrafficMonitorStatusChanged runs later on the dispatcher thread, which is why it
			// checks for a dropped monitor.
			Application.Current.Dispatcher.BeginInvoke(del);
		}

		/// <summary>
		/// Marshalled method for traffic monitor status changes.
		/// </summary>
		private void SyncTrafficMonitorStatusChanged()
		{
			//document closed since (the monitor is dropped with it)
			if (_trafficMonitorService == null)
			{
				return;
			}

			//internet state
			HaveInternet = _trafficMonitorService.Status == InternetStatus.Online;

			//ensure UI is udpdated
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Fetch current total links in document. (background).
		/// </summary>
		private void StartFetchTotalLinkCount()
		{
			//validate
			if (!HaveDocument)
			{
				return;
			}

			//start background task to fetch count
			_linkerDocument.StartFetchLinkCount();
		}

		/// <summary>
		/// Document link count has changed.
		/// </summary>
		private void _linkerDocument_LinkCountChanged(object sender, EventArgs e)
		{
			//marshal from background
			Delegate del = new Action(SyncDocumentLinkCountChange);
			// The event may come from a background count fetch, so the property change is raised
			// on the dispatcher thread.
			Application.Current.Dispatcher.BeginInvoke(del);
		}

		/// <summary>
		/// Update link count in background updates accross thread.
		/// </summary>
		private void SyncDocumentLinkCountChange()
		{
			//update statistics
			RaisePropertyChanged(nameof(LinkCountTotal));
			// A count change also sets the flag, so the next tick re-checks the document's
			// capabilities and its read-only message.
			_bUpdateMode = true;

			//clean memory usage
			AppEnvironment.StartMemoryCleanup();
		}
		#endregion
		#region Common async
		private void AsyncAutoFileComplete(ITracker<AutoFileLinksResult> tracker)
		{
			//move to main UI thread
			Delegate del = new Action<ITracker<AutoFileLinksResult>>(this.SyncAutoFileComplete);
			Application.Current.Dispatcher.BeginInvoke(del, new object[] { tracker });
		}

		private void SyncAutoFileComplete(ITracker<AutoFileLinksResult> tracker)
		{
			//get results of update
			AutoFileLinksResult result = tracker.Result;
		}

		private void AsyncExportComplete(ITracker<ExportResult> tracker)
		{
			//move to main UI thread
			Delegate del = new Action<ITracker<ExportResult>>(this.SyncExportComplete);
			Application.Current.Dispatcher.BeginInvoke(del, new object[] { tracker });
		}

		/// <summary>
		/// Any failure, whether reading the result or setting the clipboard, is reported as an
		/// export error.
		/// </summary>
		private void SyncExportComplete(ITracker<ExportResult> tracker)
		{
			//operation succeeded
			try
			{
				//get results of update
				ExportResult result = null;
				result = tracker.Result;

				//update clipboard
				InteractiveExchange.SetClipboardText(result.Output,
					result.ExportFormat == ExportFormat.Clipboard);
			}
			catch (Exception caught)
			{
				//user alert
				MsgShowMessage message = new MsgShowMessage
				{
					Name = "Export Error",
					Message = "The following error occurred exporting the links: '" + caught.Message + "'."
				};
				AppLog.Output.WriteError("Export Error", caught);
				((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, message);
			}
		}
		#endregion
		#region IDropable Interface Members

		bool IDropable.DropSupportsMove()
		{
			// Drops are copy-only.
			return false;
		}
		/// <summary>
		/// Every .linker file in the drop is opened in turn, with the extension compared after
		/// lower-casing. Each open closes the previous document, so the last successful one stays
		/// open, and errors are shown for each file.
		/// </summary>
		void IDropable.DropData(IDataObject dataObject, IDropableElement element)
		{
			// Check for files dropped
			if (dataObject.GetDataPresent(DataFormats.FileDrop))
			{
				//validate string
				string[] strArray = dataObject.GetData(DataFormats.FileDrop, true) as string[];
				if (strArray != null)
				{
					//each drop file
					foreach (string path in strArray)
					{
						//validate file name and extension
						if (!string.IsNullOrEmpty(path) && Path.GetExtension(path).ToLower() == ".linker")
						{
							//add file
							Document_Open(path, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Any file drop is accepted whatever its extension; filtering happens in DropData, so
		/// dropping other files shows a drop cursor but opens nothing.
		/// </summary>
		bool IDropable.CanDropData(IDataObject dataObject, IDropableElement element)
		{
			//check if the dataobject is a file
			if (dataObject.GetDataPresent(DataFormats.FileDrop))
			{
				//yes allow a drop
				return true;
			}
			//no file to drop
			return false;
		}

		#endregion
		
		#region Private Members

		//update flag
		private bool _bUpdateMode = false;

		//applicatin servies
		private IAppUpdateService _appUpdateService;

		//miscilanious updates
		private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
		#endregion
	}
}
