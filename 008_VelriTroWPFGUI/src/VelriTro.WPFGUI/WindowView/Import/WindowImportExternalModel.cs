/*
 * Drives a four-page import wizard that collects links from a chosen source and hands the checked
 * ones back to the caller. The user picks a source (clipboard, web page, file, directory, Outlook
 * folder, favourites or a browser profile) and, when a document is supplied, a target folder and
 * tags. Entering the preview page starts a background extract through a tracker that a 100 ms
 * timer polls for progress. The completion callback is marshalled onto the dispatcher, and its
 * result is cached in the link list and mapped into a tree for checking. On "Import" the checked
 * links, folder, tags and document path are written back into the parameters object, and the
 * source settings are persisted.
 */
namespace VelriTro.WPFGUI.WindowView.Import
{
	// WelmeLio : ApplicationCore : VelriTro
	using WPFGUI.ComponentView;
	using WPFGUI.Messages;
	using WPFGUI.Model.DataBind;
	using WPFGUI.WindowView.Import.Component;
	using WPFGUI.WindowView.Import.Mapper;
	using WPFGUI.WindowView.Import.Params;
	using WPFGUI.WindowView.Shared;
	using Constants = VelriTro.Storage.Chrome.Contract.Constants;
	using ExchangeProcessor = Engine.Exchange.ExchangeProcessor;
	using ImportSource = Engine.Exchange.ImportSource;
	using InteractiveExchange = Engine.Exchange.InteractiveExchange;
	using LinkEx = Engine.Exchange.Model.LinkEx;
	using LinkExCollection = Engine.Exchange.Model.LinkExCollection;
	using PathType = Engine.Exchange.PathType;
	using ImportExtractResult = Engine.Actions.Exchange.Import.General.ImportExtractResult;
	using GUIOperation = Engine.AsyncOperation.GUIOperation;

    // WelmeLio : VelriTro : WPFGUI
	using VelriTro.WPFGUI.Contract;

	// WelmeLio : ApplicationCore : WPF
	using WelmeLio.ApplicationCore.WPF.Windows;

	// WelmeLio : ApplicationCore : Windows : API
	using COMWrapper = WelmeLio.Windows.COMWrapper;
	using Application = WelmeLio.Windows.COMWrapper.Outlook.Application;
	using AppWrapperExtensions = WelmeLio.Windows.COMWrapper.Outlook.Extensions;
	using Instance = WelmeLio.Windows.COMWrapper.Outlook.Instance;

    // WelmeLio : Core : Architecture
    using WelmeLio.Core.Architecture.Interface;
    using WelmeLio.Core.Architecture.Logging;
    using WelmeLio.Core.Architecture.Logging.Extentions;
    using WelmeLio.Core.Architecture.ZoneManager;

	// WelmeLio : Core
	using WelmeLio.Core.Collections;
	using WelmeLio.Core.Extensions;
	using WelmeLio.Core.IO.Common;
    using WelmeLio.Core.Text.Extensions;

	// WelmeLio : Core : WPFGUI
	using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
	using WelmeLio.Core.WPFGUI.Messages;

    // WelmeLio : Core : WEB
	using WelmeLio.Core.WEB.Common;

	// WelmeLio : Core : WebEngine
	using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

    // WelmeLio : Core : MVVM
    using WelmeLio.Core.MVVM.Extensions;
	using WelmeLio.Core.MVVM.Helper;

	// Public : Sibling : WebSpace
	using VelriTro.Storage.Chrome.Persistence;
	using VelriTro.Storage.FireFox.Persistence;

	// C#
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Threading;

	#region Import window model .................................................................................................................
	/// <summary>
	/// View model for the import window; its wizard state lives in the current page, the selected
	/// source with its paths, and the cached extract result that any source change discards.
	/// </summary>
	public class WindowImportExternalModel : VelriTroWindowViewModel
	{
		#region public enum ImportPage ..........................................................................................................

		/// <summary>
		/// Wizard pages in display order; PageIndex is the numeric value of the current page, so
		/// this order must match the page order of the view.
		/// </summary>
		public enum ImportPage
		{
			SelectSource,
			SelectFolder,
			SelectTags,
			PreviewLinks
		}

		#endregion

		#region Ivar's ..........................................................................................................................

		/// <summary>
		/// Caller-owned exchange object: it supplies the document, location and initial source, and
		/// UpdateReturnParams writes the results back into it.
		/// </summary>
		private ImportParamsExternal _importParams;

		/// <summary>
		/// Starts on the first page; the CurrentPage setter is the only path that runs the
		/// page-change side effects.
		/// </summary>
		private ImportPage _importPage = ImportPage.SelectSource;
		private string _strImportDescription;
		private string _strImportMessage;

		private string _strDocumentFilePath;
		/// <summary>
		/// Selected source; together with the matching path field it decides the path type, the
		/// validation, the fetch and the message shown.
		/// </summary>
		private ImportSource _importSource;
		/// <summary>
		/// Classification of the active source path from ExchangeProcessor, recomputed by
		/// UpdatePathType whenever the source or one of its paths changes.
		/// </summary>
		private PathType _pathType;
		private string _strWebPage;
		private string _strFilePath;
		private string _strDirectoryPath;
		private string _strOutlookPath;

		/// <summary>
		/// Whether folder nodes appear in the preview tree; toggling it rebuilds the tree from the
		/// cached link list without fetching again.
		/// </summary>
		private bool _bIncludeFolders = true; 

		/// <summary>
		/// Extract result cached until the source changes; null means the preview page must fetch
		/// again, and Background_Cancel(true) resets it.
		/// </summary>
		private LinkExCollection _listLinks;

		private readonly FolderSelectSingleModel _folderSelectSingle;
		private readonly TagSelectModel _tagSelect;
		/// <summary>
		/// Created per zone in OnZoneChanged and cleared in OnZoneChanging, so it is null while the
		/// model has no zone.
		/// </summary>
		private ListLinksAnchorModel _linksAnchorModel;

		#endregion

		#region Ivar's .......................... Relay Commands ..................................................................................

		private RelayCommand _cmdOpenLink;

		private RelayCommand _relayCmdBrowseDocument;

		private RelayCommand _relayCmdBrowseFile;

		private RelayCommand _relayCmdBrowseDirectory;

		private RelayCommand _relayCmdBrowseOutlook;


		private RelayCommand _relayCmdPrevious;

		private RelayCommand _relayCmdNext;

		private RelayCommand _relayCmdExpandFolders;

		private RelayCommand _relayCmdPreviewCheck;
		private RelayCommand _relayCmdPreviewExpand;
		#endregion

		#region Ivar's ............................ Long running operations ......................................................................

		/// <summary>
		/// Lazily created Outlook wrapper, reused across validation and browsing and disposed when
		/// the parameters change.
		/// </summary>
		private Application _appOutlook;
		/// <summary>
		/// Null until first probed; it is set to false after a failed Outlook start so that later
		/// calls stop trying.
		/// </summary>
		private bool? _outlookEnabled;

		/// <summary>
		/// Tracker of the one running background task; completion handlers drop any result whose
		/// tracker is not this one.
		/// </summary>
		private ITracker _trackerLinks;
		/// <summary>
		/// Polls the tracker for status text and position while a task runs; the TaskTrack setter
		/// switches it on and off.
		/// </summary>
		private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
		private int _progressLinkCount;
		private string _progressMessage = string.Empty;
		#endregion

		#region Constructor(s) ..................................................................................................................

		/// <summary>
		/// Restores the saved choices and derives the path type before the child models exist; the
		/// anchor model is still null here until a zone is set.
		/// </summary>
		public WindowImportExternalModel()
		{
			// Writes fields directly, which skips the setters' side effects such as messages,
			// cancellation and change notifications.
			SettingsLoad();
			UpdatePathType();

			// Children
			_folderSelectSingle = new FolderSelectSingleModel();
			_tagSelect = new TagSelectModel();

			// Timers
			_timerUpdate.Tick += _timerUpdate_Tick;
			// Interval of 100 ms gives ten progress refreshes a second; the timer stays off until
			// a tracker is assigned.
			_timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
			_timerUpdate.IsEnabled = false;
		}

		/// <summary>
		/// Detaches the timer handler; setting Parameters to null closes Outlook and detaches the
		/// child models from the old parameters.
		/// </summary>
		protected override void DisposeObject()
		{
			// Hooks
			_timerUpdate.Tick -= _timerUpdate_Tick;

			// Children
			Parameters = null;

			// Finally
			base.DisposeObject();
		}

		/// <summary>
		/// Drops the links anchor model before the zone changes; the setter unhooks its
		/// check-changed event.
		/// </summary>
		protected override void OnZoneChanging()
		{
			if (Zone != null)
			{
				// Children
				LinksAnchorModel = null;
			}

			// Finally
			base.OnZoneChanging();
		}

		/// <summary>
		/// Builds a fresh links anchor model for the new area zone; the setter hooks its
		/// check-changed event.
		/// </summary>
		protected override void OnZoneChanged()
		{
			if (Zone != null)
			{
				// Children
				LinksAnchorModel = new ListLinksAnchorModel(AreaZone);
			}

			// Finally
			base.OnZoneChanged();
		}

		#endregion

		#region Properties ......................................................................................................................

		/// <summary>
		/// Swapping parameters closes any Outlook instance, clears the children bound to the old
		/// parameters, then binds folder and tag selection only when a document exists and applies
		/// the initial source settings.
		/// </summary>
		public ImportParamsExternal Parameters
		{
			get => _importParams;
			set
			{
				if (!Equals(_importParams, value))
				{
					// Outlook is closed first so that no instance outlives the parameters it was
					// opened for.
					Outlook_Close();

					// Reset
					if (_importParams != null)
					{
						// The old bindings are cleared only when there were previous parameters;
						// the first assignment goes straight to initialisation.
						_folderSelectSingle.Parameters = null;
						_tagSelect.Parameters = null;

						_linksAnchorModel.Links = null;
					}

					_importParams = value;

					// Initialise
					if (_importParams != null)
					{
						// Folder and tag pages rely on these bindings; without a document the
						// wizard skips those pages.
						if (_importParams.HaveDocument)
						{
							_folderSelectSingle.Parameters = new FolderSelectSingleParams(_importParams.Document, true);
							_tagSelect.Parameters = new TagSelectParams(_importParams.Document, true);

							// Opens the folder tree at the caller's location so the target folder
							// starts preselected.
							_folderSelectSingle.OpenPath(_importParams.Location.FolderPath);
						}

						// May change the source and paths through their setters, which also
						// refresh the path type and cancel any fetch.
						Source_Initialise(_importParams);
					}

					// ShowDestination depends on whether the parameters carry a document, so it is
					// raised on every change of parameters.
					RaisePropertyChanged(nameof(ShowDestination));

					UpdateMessage();
					Source_UpdateMessage();
				}
			}
		}

		public FolderSelectSingleModel FolderSelectSingle => _folderSelectSingle;

		public bool FolderSelectEnabled => true;


		public TagSelectModel TagSelect => _tagSelect;

		/// <summary>
		/// Moves the check-changed subscription from the old anchor model to the new one so command
		/// states follow link checking.
		/// </summary>
		public ListLinksAnchorModel LinksAnchorModel
		{
			get => _linksAnchorModel;
			set
			{
				if (!Equals(_linksAnchorModel, value))
				{
					if (_linksAnchorModel != null)
						_linksAnchorModel.LinkCheckChangedChanged -= _linksAnchorModel_LinkCheckChangedChanged;

					// Update
					_linksAnchorModel = value;

					// Hooks
					if (_linksAnchorModel != null)
						_linksAnchorModel.LinkCheckChangedChanged += _linksAnchorModel_LinkCheckChangedChanged;

					// Notify
					RaisePropertyChanged(nameof(LinksAnchorModel));
				}
			}
		}

		#endregion

		#region Properties : Options ............................................................................................................

		// General
		public int PageIndex => (int)_importPage;

		/// <summary>
		/// Changing page refreshes the title, index and description, then either starts the preview
		/// fetch or cancels background work and drops cached links.
		/// </summary>
		public ImportPage CurrentPage
		{
			get => _importPage;
			set
			{
				if (SetAndNotify(ref _importPage, value))
				{
					RaisePropertyChanged(nameof(ImportTitle));
					RaisePropertyChanged(nameof(PageIndex));
					UpdateMessage();

					// Any page before the preview discards the extract, so returning to the
					// preview always fetches again with the current choices.
					switch (_importPage)
					{
						case ImportPage.SelectSource:
							Background_Cancel(true);
							break;

						case ImportPage.SelectFolder:
							Background_Cancel(true);
							break;

						case ImportPage.SelectTags:
							Background_Cancel(true);
							break;

						// Fetches only if no cached list exists; see Source_CheckFetch.
						case ImportPage.PreviewLinks:
							Source_CheckFetch();
							break;
					}
				}
			}
		}

		/// <summary>
		/// Title is the current page's enum name passed through AddSpace.
		/// </summary>
		public string ImportTitle
		{
			get
			{
				var build = new StringBuilder();
				build.Append(_importPage.ToString().AddSpace());
				return build.ToString();
			}
		}

		public string ImportDescription
		{
			get => _strImportDescription;
			set => SetAndNotify(ref _strImportDescription, value);
		}

		/// <summary>
		/// Destination choice is shown only when no document was supplied, since the import then
		/// creates a new document at DocumentFilePath.
		/// </summary>
		public bool ShowDestination => !HaveDocument;

		public bool HaveDocument => _importParams?.HaveDocument == true;


		public string ImportMessage
		{
			get => _strImportMessage;
			set
			{
				if (SetAndNotify(ref _strImportMessage, value))
					RaisePropertyChanged(nameof(ShowImportMessage));
			}
		}
		public bool ShowImportMessage => !string.IsNullOrEmpty(_strImportMessage);

		// Source
		public string DocumentFilePath
		{
			get => _strDocumentFilePath;
			set
			{
				if (SetAndNotify(ref _strDocumentFilePath, value))
					Source_UpdateMessage();
			}
		}

		/// <summary>
		/// A new source clears the preview tree, recomputes the path type and validation message,
		/// refreshes which path fields are enabled and cancels any fetch.
		/// </summary>
		public ImportSource ImportMode
		{
			get => _importSource;
			set
			{
				if (SetAndNotify(ref _importSource, value))
				{
					// Dereferences the anchor model, so the source should only change after a zone
					// has created it.
					_linksAnchorModel.Links = null;

					UpdatePathType();
					Source_UpdateMessage();

					RaisePropertyChanged(nameof(WebPageEnabled));
					RaisePropertyChanged(nameof(FilePathEnabled));
					RaisePropertyChanged(nameof(DirectoryPathEnabled));

					Background_Cancel(true);
				}
			}
		}

		public string WebPage
		{
			get => _strWebPage;
			set
			{
				if (SetAndNotify(ref _strWebPage, value))
				{
					UpdatePathType();
					Source_UpdateMessage();

					Background_Cancel(true);
				}
			}
		}

		public bool WebPageEnabled => _importSource == ImportSource.WebPage;


		public string FilePath
		{
			get => _strFilePath;
			set
			{
				if (SetAndNotify(ref _strFilePath, value))
				{
					UpdatePathType();
					Source_UpdateMessage();

					Background_Cancel(true);
				}
			}
		}
		public bool FilePathEnabled => _importSource == ImportSource.File;


		public string DirectoryPath
		{
			get => _strDirectoryPath;
			set
			{
				if (SetAndNotify(ref _strDirectoryPath, value))
				{
					UpdatePathType();
					Source_UpdateMessage();

					Background_Cancel(true);
				}
			}
		}
		public bool DirectoryPathEnabled => _importSource == ImportSource.Directory;


		public bool OutlookEnabled
		{
			get
			{
				// Probes Outlook only on first read and caches the answer; the private setter lets
				// Outlook_Ensure turn it off after a failed start.
				if (!_outlookEnabled.HasValue)
					_outlookEnabled = COMWrapper.Outlook.Instance.IsAvailable();

				return _outlookEnabled.GetValueOrDefault(false);
			}
			private set => SetAndNotify(ref _outlookEnabled, value);
		}

		public string OutlookPath
		{
			get => _strOutlookPath;
			set
			{
				if (SetAndNotify(ref _strOutlookPath, value))
				{
					UpdatePathType();
					Source_UpdateMessage();

					Background_Cancel(true);
				}
			}
		}

		// Preview
		public bool IncludeFolders
		{
			get => _bIncludeFolders;
			set
			{
				// Rebuilds the tree from the cached list only when one exists; otherwise the next
				// extract uses the new value.
				if (SetAndNotify(ref _bIncludeFolders, value))
				{
					if (_listLinks != null)
						_linksAnchorModel.Links = LinkExToTreeMapper.Transform(_listLinks, _bIncludeFolders, UseLinkPath);
				}
			}
		}


		/// <summary>
		/// True only for the File source whose path was classified as a URL; every other source,
		/// and any unlisted one, returns false.
		/// </summary>
		public bool UseLinkPath
		{
			get
			{
				switch (_importSource)
				{
					case ImportSource.File:
						return (_pathType == PathType.URL);

					case ImportSource.Clipboard:
					case ImportSource.WebPage:
					case ImportSource.Directory:
					case ImportSource.Outlook:
					case ImportSource.Firefox:
					case ImportSource.Chrome:
					case ImportSource.Edge:
					case ImportSource.Brave:
					case ImportSource.Vivaldi:
					default:
						return false;
				}
			}
		}
		#endregion

		#region Properties : Background .........................................................................................................

		/// <summary>
		/// Assigning a tracker resets the progress display and starts the poll timer; assigning
		/// null stops it and marks the background as idle.
		/// </summary>
		public ITracker TaskTrack
		{
			get => _trackerLinks;
			set
			{
				if (SetAndNotify(ref _trackerLinks, value))
				{
					ProgressMessage = string.Empty;
					ProgressLinkCount = 0;
					// Timer runs exactly while a tracker is held, so the tick handler has
					// something to poll.
					_timerUpdate.IsEnabled = (_trackerLinks != null);

					RaisePropertyChanged(nameof(ShowLinkProgress));
				}
			}
		}

		public int ProgressLinkCount
		{
			get => _progressLinkCount;
			set => SetAndNotify(ref _progressLinkCount, value);
		}

		public string ProgressMessage
		{
			get => _progressMessage;
			set => SetAndNotify(ref _progressMessage, value);
		}

		/// <summary>
		/// Progress shows only while a tracker is held and reports that it is not yet complete.
		/// </summary>
		public bool ShowLinkProgress
		{
			get
			{
				if (_trackerLinks == null)
					return false;

				return !_trackerLinks.IsCompleted();
			}
		}

		#endregion

		#region Properties : Availability .......................................................................................................

		public bool HaveFirefox
		{
			get
			{
				return FirefoxStorage.HaveFirefox();
			}
		}

		/// <summary>
		/// Availability is queried on every read; Chrome, Edge, Brave and Vivaldi share one storage
		/// check keyed by browser class.
		/// </summary>
		public bool HaveChrome
		{
			get
			{
				return ChromeStorage.HaveChrome(Constants.BrowserClass.Chrome);
			}
		}

		public bool HaveEdge
		{
			get
			{
				return ChromeStorage.HaveChrome(Constants.BrowserClass.Edge);
			}
		}

		public bool HaveBrave
		{
			get
			{
				return ChromeStorage.HaveChrome(Constants.BrowserClass.Brave);
			}
		}

		public bool HaveVivaldi
		{
			get
			{
				return ChromeStorage.HaveChrome(Constants.BrowserClass.Vivaldi);
			}
		}

		#endregion

		#region Public Methods ..................................................................................................................

		/// <summary>
		/// Settings are saved for every parameter; only "Import" fills the return parameters and
		/// yields true, any other value yields false.
		/// </summary>
		public bool? CompleteOperation(string parameter)
		{
			// Settings
			SettingsSave();

			if (parameter == "Import")
			{
				// Update interface
				UpdateReturnParams();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only "Import" is gated; any other parameter can always complete.
		/// </summary>
		public bool CanCompleteOperation(string parameter)
		{
			if (parameter == "Import")
			{
				// Import needs the preview page, no background task held and at least one checked
				// link; for example, three links listed with none checked keeps it disabled.
				return
					_importPage == ImportPage.PreviewLinks &&
					!Background_IsActive() &&
					_linksAnchorModel.LinksChecked.Count > 0;
			}

			return true;
		}
		#endregion

		#region Command Methods .................................................................................................................

		/// <summary>
		/// Commands are created on first access and then reused, so bindings see the same instance
		/// each time.
		/// </summary>
		public RelayCommand CommandOpenLink => _cmdOpenLink ?? (_cmdOpenLink = new RelayCommand(ActionOpenLink));

		public RelayCommand CommandBrowseDocument => _relayCmdBrowseDocument ?? (_relayCmdBrowseDocument = new RelayCommand(ActionBrowseDocument, ActionCanBrowseDocument));
		public RelayCommand CommandBrowseFile => _relayCmdBrowseFile ?? (_relayCmdBrowseFile = new RelayCommand(ActionBrowseFile, ActionCanBrowseFile));
		public RelayCommand CommandBrowseDirectory => _relayCmdBrowseDirectory ?? (_relayCmdBrowseDirectory = new RelayCommand(ActionBrowseDirectory, ActionCanBrowseDirectory));
		public RelayCommand CommandBrowseOutlook => _relayCmdBrowseOutlook ?? (_relayCmdBrowseOutlook = new RelayCommand(ActionBrowseOutlook, ActionCanBrowseOutlook));

		public RelayCommand CommandPrevious => _relayCmdPrevious ?? (_relayCmdPrevious = new RelayCommand(ActionPrevious, ActionCanPrevious));
		public RelayCommand CommandNext => _relayCmdNext ?? (_relayCmdNext = new RelayCommand(ActionNext, ActionCanNext));

		public RelayCommand CommandExpandFolders => _relayCmdExpandFolders ?? (_relayCmdExpandFolders = new RelayCommand(ActionExpandFolders, ActionCanExpandFolders));

		public RelayCommand CommandPreviewCheck => _relayCmdPreviewCheck ?? (_relayCmdPreviewCheck = new RelayCommand(ActionPreviewCheck, ActionCanPreviewCheck));
		public RelayCommand CommandPreviewExpand => _relayCmdPreviewExpand ?? (_relayCmdPreviewExpand = new RelayCommand(ActionPreviewExpand, ActionCanPreviewExpand));

		/// <summary>
		/// Ignores non-string or empty parameters; otherwise bubbles an open request with an empty
		/// browser ID through the zone.
		/// </summary>
		private void ActionOpenLink(object objParams)
		{
			if (objParams is string url)
			{
				if (!string.IsNullOrEmpty(url))
					Zone.SendOneBubble<MsgOpenBrowserLinks>(this, new MsgOpenBrowserLinks(new OpenLinkRef { LinkUrl = url, BrowserID = string.Empty }));
			}
		}

		#region Page 0 ..........................................................................

		/// <summary>
		/// Asks for the new document path through the mediator; the file need not exist but its
		/// folder must.
		/// </summary>
		private void ActionBrowseDocument(object objParams)
		{
			var msgRequest = new MsgShowSaveFile
			{
				Title = "Create VelriTro File",
				Filter = "VelriTro File (*.linker)|*.linker|All Files (*.*)|*.*",
				FileName = DocumentFilePath,
				CheckFileExists = false,
				CheckPathExists = true
			};

			// SendOne reports whether a handler took the request and Proceed whether the user
			// confirmed; both must hold before the path is applied through its setter.
			if (((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, msgRequest))
			{
				if (msgRequest.Proceed)
					DocumentFilePath = msgRequest.FileName;
			}
		}

		private bool ActionCanBrowseDocument(object objParam)
		{
			return true;
		}

		/// <summary>
		/// Acts only for the File source; the chosen path goes through FilePath, so path type,
		/// message and cancellation all update.
		/// </summary>
		private void ActionBrowseFile(object objParams)
		{
			if (_importSource == ImportSource.File)
			{
				var msgRequest = new MsgShowOpenFile
				{
					Title = "Open Import File",
					Filter = "VelriTro Exchange File (*.lnkxch)|*.lnkxch|HTML Documents (*.htm,*.html)|*.htm;*.html|XML Document (*.xml)|*.xml|Outertech Linkman (*.lmd)|*.lmd|All Files (*.*)|*.*",
					FileName = FilePath
				};

				if (((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, msgRequest))
				{
					if (msgRequest.Proceed)
						FilePath = msgRequest.FileName;
				}
			}
		}

		private bool ActionCanBrowseFile(object objParam)
		{
			if (_importSource == ImportSource.File)
				return true;

			return false;
		}

		private void ActionBrowseDirectory(object objParams)
		{
			if (_importSource == ImportSource.Directory)
			{
				var msgRequest = new MsgShowOpenFolder
				{
					Description = "Select a folder to import files from",
					SelectedPath = DirectoryPath
				};

				if (((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, msgRequest))
				{
					if (msgRequest.Proceed)
						DirectoryPath = msgRequest.SelectedPath;
				}
			}
		}

		private bool ActionCanBrowseDirectory(object objParam)
		{
			if (_importSource == ImportSource.Directory)
				return true;

			return false;
		}

		/// <summary>
		/// Starts Outlook if needed, with errors shown, and stores a non-empty selected folder
		/// path.
		/// </summary>
		private void ActionBrowseOutlook(object objParams)
		{
			if (_importSource == ImportSource.Outlook)
			{
				var app = Outlook_Ensure(true);
				if (app != null)
				{
					var result = AppWrapperExtensions.SelectFolder(app);
					if (!string.IsNullOrEmpty(result))
						OutlookPath = result;
				}
			}
		}

		/// <summary>
		/// Requires the Outlook source and a successful or pending availability probe.
		/// </summary>
		private bool ActionCanBrowseOutlook(object objParam)
		{
			return (_importSource == ImportSource.Outlook) && OutlookEnabled;
		}
		#endregion

		#region Page n ...........................................................................

		/// <summary>
		/// Steps back one page; from the preview it returns to tags when a document allows
		/// refining, or to the source page otherwise.
		/// </summary>
		private void ActionPrevious(object objParams)
		{
			switch (_importPage)
			{
				case ImportPage.SelectFolder:
					CurrentPage = ImportPage.SelectSource;
					break;

				case ImportPage.SelectTags:
					CurrentPage = ImportPage.SelectFolder;
					break;

				case ImportPage.PreviewLinks:
					// Mirrors ActionNext, so a wizard without a document toggles between the
					// source and preview pages only.
					CurrentPage = Target_CanRefine() ? ImportPage.SelectTags : ImportPage.SelectSource;
					break;
			}

			ImportMessage = string.Empty;
		}

		private bool ActionCanPrevious(object objParam)
		{
			switch (_importPage)
			{
				case ImportPage.SelectFolder:
				case ImportPage.SelectTags:
				case ImportPage.PreviewLinks:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Steps forward; without a document the source page jumps straight to preview, skipping
		/// folder and tag selection.
		/// </summary>
		private void ActionNext(object objParam)
		{
			switch (_importPage)
			{
				case ImportPage.SelectSource:
					// With a document: SelectSource, SelectFolder, SelectTags, PreviewLinks;
					// without one: SelectSource, PreviewLinks.
					CurrentPage = Target_CanRefine() ? ImportPage.SelectFolder : ImportPage.PreviewLinks;
					break;

				case ImportPage.SelectFolder:
					CurrentPage = ImportPage.SelectTags;
					break;

				case ImportPage.SelectTags:
					CurrentPage = ImportPage.PreviewLinks;
					break;
			}

			ImportMessage = string.Empty;
		}

		/// <summary>
		/// Leaving the source page needs a valid target and source; the preview page is last, so
		/// Next is off there.
		/// </summary>
		private bool ActionCanNext(object objParam)
		{
			switch (_importPage)
			{
				// Both checks can call Outlook_Ensure, which may start Outlook silently while
				// command state is queried.
				case ImportPage.SelectSource:
					return Target_IsValid() && Source_IsValid();

				case ImportPage.SelectFolder:
				case ImportPage.SelectTags:
					return true;

				case ImportPage.PreviewLinks:
					return false;
			}

			return true;
		}
		#endregion

		#region Page-1 ..........................................................................

		/// <summary>
		/// Maps a parameter to a tree depth: "none" (also the default) keeps one layer, "lN"
		/// expands N+1 layers, for example "l2" gives 3, and "all" uses int.MaxValue; unknown
		/// values do nothing.
		/// </summary>
		private void ActionExpandFolders(object objParams)
		{
			switch (objParams.GetParameter<string>("none"))
			{
				case "all":
					_folderSelectSingle.ExpandLayers(int.MaxValue);
					break;

				case "none":
					_folderSelectSingle.ExpandLayers(1);
					break;

				case "l1":
					_folderSelectSingle.ExpandLayers(2);
					break;

				case "l2":
					_folderSelectSingle.ExpandLayers(3);
					break;

				case "l3":
					_folderSelectSingle.ExpandLayers(4);
					break;

				case "l4":
					_folderSelectSingle.ExpandLayers(5);
					break;
			}
		}

		private bool ActionCanExpandFolders(object objParam)
		{
			return true;
		}
		#endregion

		#region Page-3 ..........................................................................

		/// <summary>
		/// Preview check and expand commands delegate to the anchor model's commands, so their
		/// enabled state follows that model.
		/// </summary>
		private void ActionPreviewCheck(object objParam)
		{
			_linksAnchorModel.CommandCheckItems.Execute(objParam);
		}

		private bool ActionCanPreviewCheck(object objParam)
		{
			return _linksAnchorModel.CommandCheckItems.CanExecute(objParam);
		}

		private void ActionPreviewExpand(object objParam)
		{
			_linksAnchorModel.CommandExpandFolders.Execute(objParam);
		}

		private bool ActionCanPreviewExpand(object objParam)
		{
			return _linksAnchorModel.CommandExpandFolders.CanExecute(objParam);
		}
		#endregion

		#endregion

		#region Events ..........................................................................................................................

		/// <summary>
		/// Stops itself once no tracker is held; otherwise copies the tracker's status text and
		/// task position into the bound progress fields.
		/// </summary>
		private void _timerUpdate_Tick(object sender, EventArgs e)
		{
			if (_trackerLinks == null)
			{
				_timerUpdate.IsEnabled = false;
				return;
			}

			ProgressMessage = _trackerLinks.GetStatusMessage();
			ProgressLinkCount = _trackerLinks.TaskPosition;
		}

		/// <summary>
		/// Link checks affect CanCompleteOperation, so WPF is asked to requery all command states.
		/// </summary>
		private void _linksAnchorModel_LinkCheckChangedChanged(object sender, EventArgs e)
		{
			CommandManager.InvalidateRequerySuggested();
		}

		#endregion

		#region Target Properties ...............................................................................................................

		/// <summary>
		/// With a document the target is always valid; otherwise the path, with ".linker" ensured,
		/// must be a valid new location.
		/// </summary>
		private bool Target_IsValid()
		{
			if (HaveDocument)
				return true;

			return FilePathCheck.IsValidNewLocation(FilePathCheck.EnsureExtension(_strDocumentFilePath, ".linker"));
		}

		private bool Target_CanRefine()
		{
			return HaveDocument;
		}

		#endregion

		#region Source Properties ...............................................................................................................

		/// <summary>
		/// Applies the caller's new document path, then, only when an initial path is given, the
		/// initial mode and that path for File, Directory or Outlook; other modes take the mode
		/// alone.
		/// </summary>
		private void Source_Initialise(ImportParamsExternal importParams)
		{
			// Initial path - overrides default
			if (!string.IsNullOrEmpty(importParams.NewDocumentPath))
				DocumentFilePath = importParams.NewDocumentPath;

			// Initial path
			if (!string.IsNullOrEmpty(importParams.InitialPath))
			{
				// Update
				ImportMode = importParams.InitialMode;

				// Path
				switch (ImportMode)
				{
					case ImportSource.File:
						FilePath = importParams.InitialPath;
						break;

					case ImportSource.Directory:
						DirectoryPath = importParams.InitialPath;
						break;

					case ImportSource.Outlook:
						OutlookPath = importParams.InitialPath;
						break;
				}
			}
		}

		/// <summary>
		/// Decides whether Next may leave the source page: clipboard needs data, file and directory
		/// need a classified path, Outlook needs a running instance that accepts the folder path;
		/// web page and other sources pass.
		/// </summary>
		private bool Source_IsValid()
		{
			switch (_importSource)
			{
				case ImportSource.Clipboard:
					return InteractiveExchange.HasClipboardData();

				case ImportSource.WebPage:
					return true;

				case ImportSource.File:
				case ImportSource.Directory:
					return (_pathType != PathType.None);

				// Passes false so that validity polling never pops up an Outlook error dialog.
				case ImportSource.Outlook:
					var app = Outlook_Ensure(false);

					return
						(app != null) &&
						AppWrapperExtensions.FolderIsValidPath(app, OutlookPath);

				default:
					return true;
			}
		}

		/// <summary>
		/// Starts the background work for the preview only when no cached list exists; each start
		/// replaces TaskTrack, which makes any earlier tracker's result stale.
		/// </summary>
		private void Source_CheckFetch()
		{
			if (_listLinks == null)
			{
				switch (_importSource)
				{
					case ImportSource.Clipboard:
						FetchClipboard();
						break;

					case ImportSource.WebPage:
						// Normalises the URL through the WebPage setter, which also cancels
						// background work, before the page is fetched with the cleaned value.
						WebPage = URLHelper.CleanURL(_strWebPage);
						StartFetchLink(_strWebPage);
						break;

					case ImportSource.File:
						StartImportExtract(_strFilePath, null);
						break;

					case ImportSource.Directory:
						StartImportExtract(_strDirectoryPath, null);
						break;

					case ImportSource.Outlook:
						StartImportExtract(_strOutlookPath, null);
						break;

					// Favourites read the user's Favorites special folder rather than a stored
					// path.
					case ImportSource.Favourites:
						StartImportExtract(Environment.GetFolderPath(Environment.SpecialFolder.Favorites), null);
						break;

					// Browser sources pass all link files found for that browser as one extract.
					case ImportSource.Firefox:
						StartImportExtract(FirefoxStorage.GetLinkFiles().ToArray(), null);
						break;

					case ImportSource.Chrome:
						StartImportExtract(ChromeStorage.GetLinkFiles(Constants.BrowserClass.Chrome).ToArray(), null);
						break;

					case ImportSource.Edge:
						StartImportExtract(ChromeStorage.GetLinkFiles(Constants.BrowserClass.Edge).ToArray(), null);
						break;

					case ImportSource.Brave:
						StartImportExtract(ChromeStorage.GetLinkFiles(Constants.BrowserClass.Brave).ToArray(), null);
						break;

					case ImportSource.Vivaldi:
						StartImportExtract(ChromeStorage.GetLinkFiles(Constants.BrowserClass.Vivaldi).ToArray(), null);
						break;

					default:
						return;
				}
			}
		}

		/// <summary>
		/// Builds one validation line per problem, joined by line breaks; for example, no document
		/// plus a File source with a directory path yields two lines.
		/// </summary>
		private void Source_UpdateMessage()
		{
			StringBuilder build= new StringBuilder();

			// Document
			if (!HaveDocument && !FilePathCheck.IsValidNewLocation(FilePathCheck.EnsureExtension(_strDocumentFilePath, ".linker")))
				build.Append("Please enter a valid VelriTro document file");

			// Source
			switch (_importSource)
			{
				case ImportSource.Clipboard:
					if (!InteractiveExchange.HasClipboardData())
					{
						// Separator is added only when an earlier line exists, so a single message
						// carries no leading break.
						if (build.Length > 0) build.AppendLine();
						build.Append("The clipboard is empty - please choose another source");
					}
					break;

				case ImportSource.WebPage:
					if (_pathType != PathType.URL)
					{
						if (build.Length > 0) build.AppendLine();
						build.Append("Please select a source web page");
					}
					break;

				case ImportSource.File:
					if (_pathType != PathType.File)
					{
						if (build.Length > 0) build.AppendLine();
						build.Append("Please select an existing source file");
					}
					break;

				case ImportSource.Directory:
					if (_pathType != PathType.Directory)
					{
						if (build.Length > 0) build.AppendLine();
						build.Append("Please select an existing source directory");
					}
					break;

				case ImportSource.Outlook:
					var app = Outlook_Ensure(false);

					// When Outlook cannot be started no message is added, since only a present
					// instance is asked about the path.
					if ((app != null) && !AppWrapperExtensions.FolderIsValidPath(app, OutlookPath))
					{
						if (build.Length > 0) build.AppendLine();
						build.Append("Please select a valid Outlook source path");
					}
					break;

				case ImportSource.Chrome:
				case ImportSource.Firefox:
				case ImportSource.Favourites:
				default:
					break;
			}

			ImportMessage = build.ToString();
		}
		#endregion

		#region Background Support ..............................................................................................................

		/// <summary>
		/// Active means a tracker is held; TaskTrack goes back to null in the completion handlers.
		/// </summary>
		private bool Background_IsActive()
		{
			return (_trackerLinks != null);
		}

		/// <summary>
		/// Signals cancellation to the running tracker, if any, and with killData forgets the
		/// cached links so the next preview fetches again.
		/// </summary>
		private void Background_Cancel(bool killData)
		{
			if (_trackerLinks != null)
			{
				_trackerLinks.Cancel();
			}

			if (killData)
			{
				_listLinks = null;
			}
		}
		#endregion

		#region Support .........................................................................................................................

		/// <summary>
		/// Classifies only the path that belongs to the selected source; sources without a typed
		/// path get PathType.None.
		/// </summary>
		private void UpdatePathType()
		{
			switch (_importSource)
			{
				case ImportSource.WebPage:
					_pathType = ExchangeProcessor.GetImportPathType(ImportSource.WebPage, _strWebPage);
					break;

				case ImportSource.File:
					_pathType = ExchangeProcessor.GetImportPathType(ImportSource.File, _strFilePath);
					break;

				case ImportSource.Directory:
					_pathType = ExchangeProcessor.GetImportPathType(ImportSource.Directory, _strDirectoryPath);
					break;

				case ImportSource.Favourites:
					_pathType = ExchangeProcessor.GetImportPathType(ImportSource.Favourites, _strDirectoryPath);
					break;

				case ImportSource.Clipboard:
				case ImportSource.Outlook:
				case ImportSource.Firefox:
				case ImportSource.Chrome:
				case ImportSource.Edge:
				case ImportSource.Brave:
				case ImportSource.Vivaldi:
				default:
					_pathType = PathType.None;
					break;
			}
		}

		/// <summary>
		/// Sets the page description; it runs on every page change and parameter change.
		/// </summary>
		private void UpdateMessage()
		{
			switch (_importPage)
			{
				case ImportPage.SelectSource:
					ImportDescription = "Select the source from which to import";
					break;

				case ImportPage.SelectFolder:
					ImportDescription = "Select or create the folder in which to place imported links";
					break;

				case ImportPage.SelectTags:
					ImportDescription = "Select or create any tags to apply to imported links";
					break;

				case ImportPage.PreviewLinks:
					ImportDescription = "Check the links before import";
					break;
			}
		}

		/// <summary>
		/// Reads the clipboard text and does nothing when it is empty; otherwise extracts with the
		/// source URL and content taken from exchange headers.
		/// </summary>
		private void FetchClipboard()
		{
			string strSourceURL = null;
			string clipper = null;

			clipper = InteractiveExchange.GetClipboardText();

			// Extract
			if (!string.IsNullOrEmpty(clipper))
			{
				// Enhanced header - Velritro
				var headers = Functions.ExtractHTMLExchangeHeaders(clipper);
				// SourceURL header value becomes the base source path for the extract.
				strSourceURL = headers["SourceURL"];
				clipper = headers.GetValue("#Content#", clipper);

				// Content from the "#Content#" header replaces the raw text when present;
				// otherwise the whole clipboard text is used.
				StartImportExtract(strSourceURL, clipper);
			}
		}

		/// <summary>
		/// First stage of a web import: fetch the page through the resource service; its tracker
		/// drives the progress display.
		/// </summary>
		private void StartFetchLink(string strURL)
		{
			var serviceResource = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
			TaskTrack = serviceResource.AquisitionManager.FetchPage(strURL, AsyncFetchLinkComplete);
		}

		/// <summary>
		/// Fetch completion can arrive off the UI thread, so handling is queued onto the
		/// application dispatcher.
		/// </summary>
		private void AsyncFetchLinkComplete(ITracker tracker)
		{
			Delegate method = new Action<ITracker>(SyncFetchLinkComplete);
			System.Windows.Application.Current.Dispatcher.BeginInvoke(method, tracker);
		}

		/// <summary>
		/// Ignores results from trackers that are no longer current, then chains an extract of the
		/// fetched text using the response URL as source.
		/// </summary>
		private void SyncFetchLinkComplete(ITracker tracker)
		{
			if (tracker != _trackerLinks)       // we have created a new tracker or cancelled
				return;

			// Clearing the tracker first lets the extract that follows install its own tracker and
			// timer.
			TaskTrack = null;

			try
			{
				ResultFetchTextBuffer result = null;

				string sourceURL = null;
				string strSourceText = null;

				result = tracker.Result as ResultFetchTextBuffer;
				if (result != null)
				{
					// Source URL
					sourceURL = result.ResponseURL;

					// Text Buffer
					strSourceText = result.TextBuffer.ToString();

					// Second stage: the fetched text is extracted like clipboard content, with the
					// final response URL as its source.
					StartImportExtract(sourceURL, strSourceText);

					// Text was already copied into a string, so the fetch buffer can be released
					// after the extract starts.
					result.Dispose();
				}
			}
			catch (Exception)
			{ }

			CommandManager.InvalidateRequerySuggested();
		}
		/// <summary>
		/// Single-path overload wraps the path in a one-element array for the shared extract
		/// operation.
		/// </summary>
		private void StartImportExtract(string strSourcePath, string strSourceText)
		{
			TaskTrack = GUIOperation.AsyncExchangeShared.StartImportExtract(new[] { strSourcePath }, strSourceText, _importSource, AsyncImportExtractComplete);
		}

		/// <summary>
		/// Passes the current source so the extractor knows how to read the paths or text.
		/// </summary>
		private void StartImportExtract(string[] strSourcePaths, string strSourceText)
		{
			TaskTrack = GUIOperation.AsyncExchangeShared.StartImportExtract(strSourcePaths, strSourceText, _importSource, AsyncImportExtractComplete);
		}

		/// <summary>
		/// Extract completion is marshalled onto the dispatcher before it touches bound state.
		/// </summary>
		private void AsyncImportExtractComplete(ITracker<ImportExtractResult> tracker)
		{
			Delegate method = new Action<ITracker<ImportExtractResult>>(SyncImportExtractComplete);
			System.Windows.Application.Current.Dispatcher.BeginInvoke(method, tracker);
		}

		/// <summary>
		/// Skips work when the zone's anchor model is gone or the tracker was replaced, then caches
		/// the links, builds the preview tree and flags an empty result.
		/// </summary>
		private void SyncImportExtractComplete(ITracker<ImportExtractResult> tracker)
		{
			// Check model state
			if (_linksAnchorModel == null)
				return;

			if (tracker != _trackerLinks)       // we have created a new tracker or cancelled
				return;

			ImportExtractResult result = null;

			TaskTrack = null;
			result = tracker?.Result;

			if (result != null)
			{
				// Update
				_listLinks = result.Links;

				// Tree uses the current folder setting and link-path mode; IncludeFolders can
				// rebuild it later from _listLinks.
				_linksAnchorModel.Links = LinkExToTreeMapper.Transform(_listLinks, IncludeFolders, UseLinkPath);

				// Check
				if (_listLinks.Count == 0) ImportMessage = "No links found.";

			}
			CommandManager.InvalidateRequerySuggested();
		}
		#endregion

		#region Outlook Support .................................................................................................................

		/// <summary>
		/// Returns the cached Outlook instance, creating it once when available; on failure it
		/// logs, marks Outlook unavailable and, if asked, shows the error.
		/// </summary>
		private Application Outlook_Ensure(bool showError)
		{
			// Check
			if ((_appOutlook == null) && OutlookEnabled)
			{
				// Open
				try
				{
					// Creation happens only while OutlookEnabled is true, so after a failure no
					// later call retries.
					_appOutlook = Instance.Create();
				}
				catch (Exception ex)
				{
					_appOutlook = null;
					// Turning availability off also disables the Outlook browse command and makes
					// Outlook validity checks fail.
					OutlookEnabled = false;

					AppLog.Output.WriteError("Opening Outlook", ex);

					// Browsing passes true to show a message; validity checks pass false so
					// polling stays silent.
					if (showError)
					{
						var msg = new MsgShowMessage
						{
							Name = "Garridor VelriTro Error",
							Message = "The following error occurred whilst opening Outlook:\n\n" + ex.GetInnerException().Message
						};
						((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, msg);
					}
				}
			}

			return _appOutlook;
		}

		/// <summary>
		/// Disposes the wrapper and clears the field so the next Outlook_Ensure starts a fresh
		/// instance.
		/// </summary>
		private void Outlook_Close()
		{
			if (_appOutlook != null)
			{
				((IDisposable)_appOutlook).Dispose();

				_appOutlook = null;
			}
		}
		#endregion

		#region Settings ........................................................................................................................

		/// <summary>
		/// Defaults apply when no saved value exists: clipboard source, empty paths and folders
		/// included.
		/// </summary>
		private void SettingsLoad()
		{
			_strDocumentFilePath = ViewSettings.GetValue<string>("DocumentPath", string.Empty);
			_importSource = ViewSettings.GetValue<ImportSource>("Source", ImportSource.Clipboard);
			_strWebPage = ViewSettings.GetValue<string>("WebPage", string.Empty);
			_strFilePath = ViewSettings.GetValue<string>("FilePath", string.Empty);
			_strDirectoryPath = ViewSettings.GetValue<string>("DirectoryPath", string.Empty);
			_strOutlookPath = ViewSettings.GetValue<string>("OutlookPath", string.Empty);
			_bIncludeFolders = ViewSettings.GetValue<bool>("IncludeFolders", true);
		}

		/// <summary>
		/// Persists the same keys SettingsLoad reads; called from CompleteOperation whatever the
		/// parameter.
		/// </summary>
		private void SettingsSave()
		{
			ViewSettings["DocumentPath"] = _strDocumentFilePath;
			ViewSettings["Source"] = _importSource;
			ViewSettings["WebPage"] = _strWebPage;
			ViewSettings["FilePath"] = _strFilePath;
			ViewSettings["DirectoryPath"] = _strDirectoryPath;
			ViewSettings["OutlookPath"] = _strOutlookPath;
			ViewSettings["IncludeFolders"] = _bIncludeFolders;
		}
		#endregion

		#region Return Properties ...............................................................................................................

		/// <summary>
		/// Copies the checked links into a read-only set, takes the folder and tag path from the
		/// child models when bound, and returns the document path with ".linker" ensured.
		/// </summary>
		private void UpdateReturnParams()
		{
			// Return parameters
			_importParams.LinksChecked = new ReadOnlySet<LinkEx>(_linksAnchorModel.LinksChecked, true);
			// Null-conditional access leaves folder and tags null when no document was supplied
			// and the children were never bound.
			_importParams.FolderSelected = _folderSelectSingle?.Parameters?.FolderSelected;
			_importParams.TagsSelected = _tagSelect?.Parameters?.MakeTagPath();

			// Return document
			_importParams.NewDocumentPath = FilePathCheck.EnsureExtension(_strDocumentFilePath, ".linker");
		}
		#endregion
	}
	#endregion
}
