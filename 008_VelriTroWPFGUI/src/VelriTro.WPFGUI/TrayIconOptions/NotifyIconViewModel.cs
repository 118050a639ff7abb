/*
 * Backs a tray icon menu that lists quick links from a landing-zone document and a set of
 * documents, and offers commands to open them, show the start page or options, close windows or
 * exit. A 100 ms dispatcher timer polls the shared resource service until a landing-zone document
 * exists, binds to it and starts an asynchronous delta fetch of links. The fetch result is
 * marshalled back to the UI dispatcher and applied to the icon collection as a full reload or as
 * an update plus removal, and its change record is kept for the next fetch. Each time the menu
 * becomes visible it rebuilds the document list and asks for another delta fetch. Most commands
 * hide the menu once they have run.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.IO;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using VelriTro.Engine.Actions.ReadDelta;
using VelriTro.Engine.Document;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.WPFGUI.Constant;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Macro;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView;
using VelriTro.WPFGUI.WindowView.Options.Params;

namespace VelriTro.WPFGUI.TrayIconOptions
{
	public class NotifyIconViewModel : NotificationObject
	{
        private readonly IAppFacilitiesService _facilitiesService;
        private readonly IVelriTroResourceService _sharedResource;
        private readonly IVelriTroWindowManagerService _velriTroWindowManager;
        /// <summary>
        /// Bound landing-zone document; change it only through VelriTroDocumentLZ so that the image
        /// cache and the source selection follow it.
        /// </summary>
        private VelriTroDocument _linkerDocumentLZ;
        /// <summary>
        /// Selection over the "Quick Links" folder of the bound document that is passed to every
        /// fetch; null while no document is bound.
        /// </summary>
        private SourceSelection _sourceSelectionLZ = null;

		private LinkViewIconCollection _linkViewIconCollection = null;
        private readonly ObservableCollection<Model.DocumentItem> _listStartUpFiles = new ObservableCollection<Model.DocumentItem>();

        /// <summary>
        /// Change record from the last completed fetch, handed back into the next fetch; null until
        /// a fetch has completed.
        /// </summary>
        private DeltaRecord _deltaRecord = null;

        /// <summary>
        /// Tracker of the fetch in progress; while it is non-null no second fetch starts and the
        /// loading properties report loading, and completions from any other tracker are ignored.
        /// </summary>
        private ITracker _trackerLoad = null;

        private Boolean _isVisible = false;

        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
        /// <summary>
        /// Services are resolved once here, and the timer is enabled immediately so polling for the
        /// landing zone starts as soon as the view model exists.
        /// </summary>
        public NotifyIconViewModel()
        {
            _facilitiesService = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
            _sharedResource = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
            _velriTroWindowManager = ZoneApplication.Current.Services.Locate<IVelriTroWindowManagerService>();

            // The factory wraps each view handed to the collection in a LinkViewIcon.
            _linkViewIconCollection = new LinkViewIconCollection((view) => new LinkViewIcon(view));

            _timerUpdate.Tick += _timerUpdate_Tick;
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
            _timerUpdate.IsEnabled = true;
        }

        /// <summary>
        /// Order matters: the document is cleared first because the VelriTroDocumentLZ setter calls
        /// into the icon collection, which would already be null if it were released first. The
        /// timer is unhooked rather than stopped.
        /// </summary>
        protected void DisposeObject()
        {
            _timerUpdate.Tick -= _timerUpdate_Tick;

            if (VelriTroDocumentLZ != null)
            {
                VelriTroDocumentLZ = null;
            }

            if (_linkViewIconCollection != null)
            {
                _linkViewIconCollection.ImageCache = null;
                _linkViewIconCollection = null;
            }
        }

        /// <summary>
        /// On a real change the setter drops the old image cache, icons and selection, then builds
        /// a cache over the new document's async reader and a selection on the first "Quick Links"
        /// folder. FirstOrDefault means that selection wraps null when no such folder exists.
        /// </summary>
        private VelriTroDocument VelriTroDocumentLZ
        {
            get { return _linkerDocumentLZ; }
            set
            {
                if (!Object.Equals(_linkerDocumentLZ, value))
                {
                    if (_linkerDocumentLZ != null)
                    {
						_linkViewIconCollection.ImageCache = null;
                        _linkViewIconCollection.Clear();

                        _sourceSelectionLZ = null;
                    }

                    _linkerDocumentLZ = value;

                    if (_linkerDocumentLZ != null)
                    {
                        _linkViewIconCollection.ImageCache = new LocalImageCache(VelriTroDocumentLZ.AsyncRead);

                        Location location = new Location(_linkerDocumentLZ.VelriTroStorage, "Quick Links", true);
                        _sourceSelectionLZ = new SourceSelection(location.Folders.FirstOrDefault(), "Quick Links");
                    }

                    RaisePropertyChanged("Links");
                }
            }
        }

        public LinkViewIconCollection Links
        {
            get { return _linkViewIconCollection; }
        }

        public ObservableCollection<Model.DocumentItem> StartUpFiles
        {
            get { return _listStartUpFiles; }
        }

        /// <summary>
        /// True when the collection is empty, whether or not a fetch is running.
        /// </summary>
        public Boolean HaveNoLinks
        {
            get
            {
                return _linkViewIconCollection.Count == 0;
            }
        }

        /// <summary>
        /// A running fetch takes priority over emptiness. With a tracker set and 5 icons it returns
        /// "Loading...". With no tracker and 0 icons it returns "No Links". With no tracker and any
        /// icons it returns an empty string.
        /// </summary>
        public String LoadingMessage
        {
            get
            {
                if (_trackerLoad != null)
                {
                    return "Loading...";
                }
                else if (_linkViewIconCollection.Count == 0)
                {
                    return "No Links";
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Also reports true when no fetch is running but the collection is empty, so an empty list
        /// counts as loading.
        /// </summary>
        public Boolean IsLoading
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
        /// <summary>
        /// Work happens only when SetAndNotify reports a change to true. Setting true while already
        /// visible does nothing, and hiding does nothing beyond the notification.
        /// </summary>
        public Boolean IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (SetAndNotify(ref _isVisible, value, "IsVisible"))
                {
                    if (_isVisible == true)
                    {
                        PopulateDocumentList();
                        StartFetchDeltaLinks();
                    }
                }
            }
        }

        #region CommandOpenLink

        private RelayCommand _relayCmdOpenLink;
        /// <summary>
        /// Each command is created on first access and cached, so bindings always receive the same
        /// instance.
        /// </summary>
        public RelayCommand CommandOpenLink
        {
            get
            {
                return _relayCmdOpenLink
                    ?? (_relayCmdOpenLink = new RelayCommand(ActionOpenLink, ActionCanOpenLink));
            }
        }

        /// <summary>
        /// Builds a single OpenLinkRef from the link's path, browser and open mode. An exception is
        /// logged and reported through the mediator instead of being rethrown. The menu is hidden
        /// whether opening succeeded or failed, but only when the parameter is a LinkViewIcon.
        /// </summary>
        private void ActionOpenLink(object objParams)
        {
            LinkViewIcon linkViewIcon = objParams as LinkViewIcon;

            if (linkViewIcon != null)
            {
                IVelriTroResourceService service = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();

                var openLinkRefs = new [] { new OpenLinkRef() { LinkUrl = linkViewIcon.Link.FullPath, 
                                                                BrowserID = linkViewIcon.Link.BrowserID, 
                                                                OpenMode = linkViewIcon.Link.OpenMode } };

                try
                {
                    openLinkRefs = service.OpenBrowserLinks(openLinkRefs, LinkOpenMode.Default).ToArray();
                }
                catch (Exception ex)
                {
                    AppLog.Output.WriteError("Opening '" + linkViewIcon.Link.FullPath + "'.", ex);

                    MsgShowMessage msg = new MsgShowMessage() { Name = "Kims VelriTro Error", 
                                                                Message = "The following error occurred whilst opening the link:\n\n" + ex.GetInnerException().Message };
                    ZoneApplication.Current.Mediator.SendOne(this, msg);
                }

                IsVisible = false;
            }
        }

        private Boolean ActionCanOpenLink(object objParam)
        {
            return (objParam as LinkViewIcon) != null;
        }

        #endregion CommandOpenLink

        #region CommandOpenDocument

        private RelayCommand _relayCmdOpenDocument;
        public RelayCommand CommandOpenDocument
        {
            get
            {
                return _relayCmdOpenDocument
                    ?? (_relayCmdOpenDocument = new RelayCommand(ActionOpenDocument, ActionCanOpenDocument));
            }
        }

        /// <summary>
        /// Ignores any parameter that is not a DocumentItem; otherwise opens that item's file and
        /// hides the menu.
        /// </summary>
        private void ActionOpenDocument(object objParams)
        {
            Model.DocumentItem item = objParams as Model.DocumentItem;
            if (item != null)
            {
                DocumentFileMacros.Document_OpenFile(ZoneApplication.Current.Services.Locate<IViewManagerService>(), item.FileName, true, false);
                IsVisible = false;
            }
        }

        private Boolean ActionCanOpenDocument(object objParam)
        {
            return (objParam as Model.DocumentItem) != null;
        }

        #endregion

        #region CommandOpenStartPage

        private RelayCommand _relayCmdOpenStartPage;
        public RelayCommand CommandOpenStartPage
        {
            get
            {
                return _relayCmdOpenStartPage
                    ?? (_relayCmdOpenStartPage = new RelayCommand(ActionOpenStartPage, ActionCanOpenStartPage));
            }
        }

        /// <summary>
        /// Shows the start page and then hides the menu; it can always run.
        /// </summary>
        private void ActionOpenStartPage(object objParams)
        {
            DocumentFileMacros.Document_StartPage(ZoneApplication.Current.Services.Locate<IViewManagerService>());
            IsVisible = false;
        }

        private Boolean ActionCanOpenStartPage(object objParam)
        {
            return true;
        }

        #endregion

        #region CommandOpenOptions

        private RelayCommand _relayCmdOpenOptions;
        public RelayCommand CommandOpenOptions
        {
            get
            {
                return _relayCmdOpenOptions
                    ?? (_relayCmdOpenOptions = new RelayCommand(ActionOpenOptions, ActionCanOpenOptions));
            }
        }

        /// <summary>
        /// Options are shown with the current app and user settings, and the menu is hidden
        /// afterwards.
        /// </summary>
        private void ActionOpenOptions(object objParams)
        {
            IViewManagerService viewManager = ZoneApplication.Current.Services.Locate<IViewManagerService>();
            OptionsParams parmOptions = new OptionsParams(null, _facilitiesService.AppSettings, _facilitiesService.UserSettings);
			ViewMacros.ActionShowOptions(this, viewManager, _facilitiesService, parmOptions);

            IsVisible = false;
        }

        private Boolean ActionCanOpenOptions(object objParam)
        {
            return true;
        }

        #endregion

        #region CommandCloseAll

        private RelayCommand _relayCmdCloseAll;
        public RelayCommand CommandCloseAll
        {
            get
            {
                return _relayCmdCloseAll
                    ?? (_relayCmdCloseAll = new RelayCommand(ActionCloseAll, ActionCanCloseAll));
            }
        }

        /// <summary>
        /// Unlike the open commands, this leaves the menu visible. It cannot run when the window
        /// manager service was not located.
        /// </summary>
        private void ActionCloseAll(object objParams)
        {
            if (_velriTroWindowManager != null)
            {
                _velriTroWindowManager.CloseAllWindows();
            }
        }

        private Boolean ActionCanCloseAll(object objParam)
        {
            return _velriTroWindowManager != null;
        }

        #endregion

        #region CommandApplicationExit

        private RelayCommand _relayCmdApplicationExit;
        public RelayCommand CommandApplicationExit
        {
            get
            {
                return _relayCmdApplicationExit
                    ?? (_relayCmdApplicationExit = new RelayCommand(ActionApplicationExit, ActionCanApplicationExit));
            }
        }

        /// <summary>
        /// Windows are closed before the WPF application is shut down. The command can run even
        /// without a window manager.
        /// </summary>
        private void ActionApplicationExit(object objParams)
        {
			if (_velriTroWindowManager != null)
			{
				_velriTroWindowManager.CloseAllWindows();
			}

			Application.Current.Shutdown();
        }

        private Boolean ActionCanApplicationExit(object objParam)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Runs only while no document is bound. Once the landing zone appears it is bound and a
        /// fetch starts. The timer stays enabled and retries every 100 ms until then, and nothing
        /// here enables it again after that.
        /// </summary>
        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            if (VelriTroDocumentLZ == null)
            {
                if (_sharedResource.LandingZone != null)
                {
                    VelriTroDocumentLZ = _sharedResource.LandingZone;
                    StartFetchDeltaLinks();
                }

                _timerUpdate.IsEnabled = VelriTroDocumentLZ == null;
            }
        }

        /// <summary>
        /// Rebuilds StartUpFiles in this order: files from the startup setting, then MRU files when
        /// allowed, then any open document not yet listed. Duplicates are dropped
        /// case-insensitively, keeping the first occurrence. Each entry is flagged open when it
        /// matches an open window's file name. Example: FileList "a.x|b.x" with c.x open gives a.x
        /// and b.x not open, then c.x open, and no MRU files.
        /// </summary>
        private void PopulateDocumentList()
        {
            StartupFileMode startUpMode = _facilitiesService.UserSettings.GetValue<StartupFileMode>("Application/StartupFileMode", StartupFileMode.None);

            // Only windows that have a document contribute a file name.
            List<String> openFileNames = _velriTroWindowManager.OpenWindows.Where(win => win.VelriTroDocument != null).Select(win => win.VelriTroDocument.FileName).ToList();
            List<String> startUpFiles = new List<String>();
            Boolean loadMRU = true;

            switch (startUpMode)
            {
                case StartupFileMode.LastFileOpened:
                    // LastFileOpened adds one name and leaves loadMRU true, so MRU files follow
                    // it.
                    startUpFiles.Add(_facilitiesService.UserSettings.GetValue<String>("Application/LastFileOpened"));
                    break;

                case StartupFileMode.FileList:
                    // Empty segments are discarded, so "a||b|" yields two names, and an empty
                    // setting yields none, which re-enables MRU loading on the next line.
                    startUpFiles.AddRange(_facilitiesService.UserSettings.GetValue("Application/StartupFiles", String.Empty).Split(new [] {'|'}, StringSplitOptions.RemoveEmptyEntries));
                    loadMRU = startUpFiles.Count == 0;
                    break;
          
                // With no startup mode the list is built from MRU and open files only.
                case StartupFileMode.None:
                    break;
            }

            if (loadMRU == true)
            {
                startUpFiles.AddRange(_sharedResource.MRUFiles.Select(mru => mru.FileName));
            }


            _listStartUpFiles.Clear();
            foreach (String fileName in startUpFiles)
            {
                if (_listStartUpFiles.Any(s => String.Equals(s.FileName, fileName, StringComparison.CurrentCultureIgnoreCase)) == false)
                {
                    // A match in the open window names marks the item as open.
                    Int32 index = openFileNames.FindIndex(s => String.Equals(s, fileName, StringComparison.CurrentCultureIgnoreCase));
                    _listStartUpFiles.Add(new Model.DocumentItem(fileName, index != -1 ? true : false));
                }
            }

            foreach (String fileName in openFileNames)
            {
                if (_listStartUpFiles.Any(s => String.Equals(s.FileName, fileName, StringComparison.CurrentCultureIgnoreCase)) == false)
                {
                    _listStartUpFiles.Add(new Model.DocumentItem(fileName, true));
                }
            }
        }

        /// <summary>
        /// Starts a fetch only when none is running and a document is bound, so calls from both the
        /// timer and IsVisible can overlap without starting two fetches. The loading notifications
        /// let the menu show "Loading..." at once.
        /// </summary>
        private void StartFetchDeltaLinks()
        {
            if (_trackerLoad == null && VelriTroDocumentLZ != null)
            {
                _trackerLoad = VelriTroDocumentLZ.AsyncRead.StartFetchDeltaLinks(_sourceSelectionLZ, null, _deltaRecord, true, AsyncFetchDeltaLinksComplete);
                RaisePropertyChanged("LoadingMessage");
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Marshals the completion onto the application dispatcher so the collection and change
        /// notifications are touched on the UI thread.
        /// </summary>
        private void AsyncFetchDeltaLinksComplete(ITracker<FetchDeltaLinksResult> tracker)
        {
            Action<ITracker<FetchDeltaLinksResult>> action = SyncFetchDeltaLinksComplete;
            Application.Current.Dispatcher.BeginInvoke(action, tracker);
        }

        /// <summary>
        /// Ignores completions after disposal, when the collection is null, and completions from a
        /// tracker that is no longer current. The tracker is cleared before the result is applied
        /// so the next fetch may start.
        /// </summary>
        private void SyncFetchDeltaLinksComplete(ITracker<FetchDeltaLinksResult> tracker)
        {
            if (_linkViewIconCollection == null) { return; }

            if (tracker != _trackerLoad) { return; }
            _trackerLoad = null;

            FetchDeltaLinksResult result = tracker.Result;

            switch (result.Change)
            {
                case DeltaChange.Reload:
                    // Reload replaces the whole collection with the returned links.
                    _linkViewIconCollection.Load(result.LinksUpdate);
                    break;

                case DeltaChange.DeltaChange:
                    // Existing icons are refreshed from the incoming items (d from s); any icon
                    // not in LinkSync is removed on the next line.
                    _linkViewIconCollection.Update(result.LinksUpdate, (s, d) => d.UpdateFrom(s));
                    _linkViewIconCollection.RemoveNot(result.LinkSync);
                    break;

                case DeltaChange.NoChange:                    
                    break;
            }

            // The change record is kept for every change kind, including NoChange.
            _deltaRecord = result.ChangeMonitor;

            // Emptiness and loading state can both have changed, so all three dependent properties
            // are raised.
            RaisePropertyChanged("HaveNoLinks");
            RaisePropertyChanged("LoadingMessage");
            RaisePropertyChanged("IsLoading");
        }
    }
}
