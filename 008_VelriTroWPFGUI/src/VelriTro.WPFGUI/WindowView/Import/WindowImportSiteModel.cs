/*
 * Runs a five-page wizard that crawls a web site for links and lets the user pick which ones to
 * import, along with a target folder and tags. The CurrentPage setter drives the flow: entering
 * ScanSite starts a crawl through SiteScanManager if no result is kept, and entering PreviewLinks
 * maps the kept ScanResult into the links tree. Crawl events arrive through handlers that re-post
 * themselves onto the application dispatcher before they touch bound collections. A 100 ms
 * DispatcherTimer refreshes the progress counters and the rate gauge. Changing any crawl input
 * stops the crawl and drops the result, so the next visit to ScanSite scans again.
 * CompleteOperation("Import") saves the view settings and copies the chosen links, folder and tags
 * back into Parameters.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WPFGUI.Messages;
using VelriTro.Engine.AsyncOperation.SiteScan;
using VelriTro.Engine.AsyncOperation.SiteScan.Events;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
using VelriTro.Engine.Exchange.Model;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Import.Component;
using VelriTro.WPFGUI.WindowView.Import.Mapper;
using VelriTro.WPFGUI.WindowView.Import.Params;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.Import
{
    /// <summary>
    /// View model behind the site-import window; its lifetime owns the scan manager and the update
    /// timer, and both are released in DisposeObject.
    /// </summary>
    public class WindowImportSiteModel : VelriTroWindowViewModel
    {
				#region Page Enum

        /// <summary>
        /// The numeric values are exposed through PageIndex, and the page order that ActionPrevious
        /// and ActionNext step through follows these values from 0 to 4.
        /// </summary>
        public enum ImportPage
        {
            SelectSource = 0,
            SelectFolder = 1,
            SelectTags = 2,
            ScanSite = 3,
            PreviewLinks = 4
        }

				#endregion

        #region Field

        /// <summary>
        /// Caller-supplied import parameters; the setter wires the folder and tag pickers to its
        /// Document and UpdateReturnParams writes the wizard's results back into it.
        /// </summary>
        private ImportParamsSite _importParams;

        private ImportPage _importPage;
        private string _strImportDescription;
        private string _strImportMessage;
        private string _strSitePath;

        //Model/View fields
        private readonly FolderSelectSingleModel _folderSelectSingle;
        private readonly TagSelectModel _tagSelect;
        private ListLinksAnchorModel _linksAnchorModel;
        private SiteScanManager _siteScanManager;
        private ScanResult _scanResult;
        /// <summary>
        /// Default "*" matches what SettingsLoad falls back to; this value is passed to each new
        /// ScanResult when a crawl starts.
        /// </summary>
        private string _strLinkFilter = "*";
        private bool _bIncludeInternal = true;
        private bool _bIncludeExternal = true;
        private bool _bIncludeFolders = true;
        /// <summary>
        /// Pages found by the crawl that are flagged Internal, sorted by URL; ExternalPages holds
        /// the rest.
        /// </summary>
        private readonly BoundItemCollectionSelect<SitePage, ItemEdit<SitePage>> _viewInternalPages;
        private ItemSelect<SitePage> _sitePageSelectedInternal;
        private bool _bIsPageSelected;
        private readonly BoundItemCollectionSelect<SitePage, ItemEdit<SitePage>> _viewExternalPages;
        private ItemSelect<SitePage> _sitePageSelectedExternal;
        /// <summary>
        /// Drives the live progress display; started by Scan_Start and stopped by its own Tick
        /// handler once the crawl ends and the rate gauge has fallen to zero.
        /// </summary>
        private DispatcherTimer _timerUpdate;
        private double _dblPagesPerSecond;
        /// <summary>
        /// Upper bound of the rate gauge; reset to 10 at each crawl start and raised by the timer
        /// whenever the measured rate exceeds it.
        /// </summary>
        private double _dblMaxPagesPerSecond = 100d;

        //Cached Relay Command
        private RelayCommand _cmdOpenLink;

        private RelayCommand _relayCmdThreadsInc;
        private RelayCommand _relayCmdThreadsDec;

        //Buttons
        private RelayCommand _relayCmdPrevious;
        private RelayCommand _relayCmdNext;
        private RelayCommand _relayCmdStart;
        private RelayCommand _relayCmdStop;
        private RelayCommand _relayCmdExpandFolders;

        //Links preview
        private RelayCommand _relayCmdPreviewCheck;
        private RelayCommand _relayCmdPreviewExpand;

        #endregion

        #region Constructor

        /// <summary>
        /// SettingsLoad runs before the models exist and writes the backing fields directly, so
        /// none of the setters fire; going through SitePath or the Include setters here would call
        /// Scan_Stop on a manager not yet created.
        /// </summary>
        public WindowImportSiteModel()
        {
            //Settings
            SettingsLoad();

            //Apply
            _folderSelectSingle = new FolderSelectSingleModel();
            _tagSelect = new TagSelectModel();

            // The factory wraps each SitePage added to the collection in an ItemEdit for the view.
            _viewInternalPages = new BoundItemCollectionSelect<SitePage, ItemEdit<SitePage>>((SitePage t) => new ItemEdit<SitePage>(t));
            _viewInternalPages.SortComparer = new WelmeLio.Core.Text.Serialisation.Extensions
                    .CollectionExtensions.ComparisonComparer<SitePage>(
                (page, sitePage) => string.Compare(page.URL, sitePage.URL, StringComparison.OrdinalIgnoreCase));

            _viewExternalPages = new BoundItemCollectionSelect<SitePage, ItemEdit<SitePage>>((SitePage t) => new ItemEdit<SitePage>(t));
            _viewExternalPages.SortComparer = new WelmeLio.Core.Text.Serialisation.Extensions
                    .CollectionExtensions.ComparisonComparer<SitePage>(
                (page, sitePage) => string.Compare(page.URL, sitePage.URL, StringComparison.OrdinalIgnoreCase));

            // One manager serves every crawl for this window; ThreadStopped is how the view learns
            // that a crawl has ended on its own.
            _siteScanManager = new SiteScanManager();
            _siteScanManager.ThreadStopped += TestManager_ThreadStopped;

            // The interval is 100 ms, so counters refresh ten times a second and the gauge decay
            // in updatedTimer_Tick is measured in those ticks.
            _timerUpdate = new DispatcherTimer();
            _timerUpdate.Tick += updatedTimer_Tick;
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
        }

				#endregion

				#region Dispose

        /// <summary>
        /// The timer is stopped first so no tick reads the manager after it is disposed; the result
        /// handler is then detached before the manager is stopped and released.
        /// </summary>
        protected override void DisposeObject()
        {
            if (_timerUpdate != null)
            {
                _timerUpdate.Tick -= updatedTimer_Tick;
                _timerUpdate.Stop();
                _timerUpdate = null;
            }

            // Passing true also drops the kept ScanResult.
            Scan_Close(true);
            if (_siteScanManager != null)
            {
                _siteScanManager.ThreadStopped -= TestManager_ThreadStopped;
                _siteScanManager.Stop();
                _siteScanManager.Dispose();
                _siteScanManager = null;
            }

            // Going through the setter detaches the folder and tag pickers and clears the links
            // tree.
            Parameters = null;

            base.DisposeObject();
        }

        /// <summary>
        /// The links model is built for a specific zone, so it is released before the zone changes
        /// and a new one is made afterwards.
        /// </summary>
        protected override void OnZoneChanging()
        {
            //Erase the active view, on zone change
            if (Zone != null)
            {
                LinksAnchorModel = null;
            }

            base.OnZoneChanging();
        }

        protected override void OnZoneChanged()
        {
            //Set the active view, after zone change
            if (Zone != null)
            {
                // The setter subscribes to the new model's check-changed event.
                LinksAnchorModel = new ListLinksAnchorModel(AreaZone);
            }

            base.OnZoneChanged();
        }
				#endregion

				#region Public Properties

        /// <summary>
        /// Only runs when a different object is assigned; the old parameters are detached from both
        /// pickers and the links tree before the new ones are attached.
        /// </summary>
        public ImportParamsSite Parameters
        {
            get { return _importParams; }
            set
            {
                if (!Equals(_importParams, value))
                {
                    //Remove
                    if (_importParams != null)
                    {
                        _folderSelectSingle.Parameters = null;
                        _tagSelect.Parameters = null;

                        _linksAnchorModel.Links = null;
                    }

                    //Change
                    _importParams = value;

                    //Apply
                    if (_importParams != null)
                    {
                        // Each picker gets fresh bind parameters built over the same Document, and
                        // the folder picker then opens at the folder path taken from Location.
                        _folderSelectSingle.Parameters = new
                            VelriTro.WPFGUI.Model.DataBind.FolderSelectSingleParams(_importParams.Document, true);

                        _tagSelect.Parameters = new
                            VelriTro.WPFGUI.Model.DataBind.TagSelectParams(_importParams.Document, true);

                        _folderSelectSingle.OpenPath(_importParams.Location.FolderPath);
                    }

                    //Update
                    RaisePropertyChanged("FolderSelectSingle");
                    RaisePropertyChanged("TagSelect");
                    UpdateMessage();
                }
            }
        }

        public int PageIndex
        {
            // Casts the enum, giving 0 for SelectSource through 4 for PreviewLinks.
            get { return (int)_importPage; }
        }

        public ImportPage CurrentPage
        {
            get { return _importPage; }
            set
            {
                // Side effects run only when the page really changes, so setting the same page
                // again does not restart a crawl.
                if (SetAndNotify(ref _importPage, value, "CurrentPage"))
                {
                    //Update
                    RaisePropertyChanged("ImportTitle");
                    RaisePropertyChanged("PageIndex");
                    UpdateMessage();

                    //Special event handler, based on page selection
                    switch (_importPage)
                    {
												// Source_CheckFetch starts a crawl only when no
												// result is kept, so moving back and forward again
												// keeps earlier results.
												case ImportPage.ScanSite:
                            Source_CheckFetch();
                            break;

                        // Rebuilds the tree from the kept result; does nothing if no crawl has
                        // produced one.
                        case ImportPage.PreviewLinks:
                            Source_TransformResult();
                            break;
                    }
                }
            }
        }

        public string ImportTitle
        {
            get
            {
                var sb = new StringBuilder();
                // The title is the current page's enum name passed through AddSpace.
                sb.Append(_importPage.ToString().AddSpace());

                return sb.ToString();
            }
        }

        public string ImportDescription
        {
            get { return _strImportDescription; }
            set
            {
                if (SetAndNotify(ref _strImportDescription, value, "ImportDescription"))
                {
                }
            }
        }

        public string ImportMessage
        {
            get { return _strImportMessage; }
            set
            {
                if (SetAndNotify(ref _strImportMessage, value, "ImportMessage"))
                {
                    RaisePropertyChanged("ShowImportMessage");
                }
            }
        }

        public bool ShowImportMessage
        {
            // Derived from ImportMessage, whose setter raises this property's change as well.
            get { return !string.IsNullOrEmpty(_strImportMessage); }
        }

        public string SitePath
        {
            get { return _strSitePath; }
            set
            {
                // A new address makes the kept result stale, so the crawl is stopped and the
                // result dropped; the next entry to ScanSite will scan again.
                if (SetAndNotify(ref _strSitePath, value, "SitePath"))
                {
                    Scan_Stop();
                    Scan_Close(true);
                }
            }
        }

        public string LinkFilter
        {
            get { return _strLinkFilter; }
            set
            {
                // The filter is fixed into ScanResult when a crawl starts, so a new value needs a
                // new crawl.
                if (SetAndNotify(ref _strLinkFilter, value, "LinkFilter"))
                {
                    Scan_Stop();
                    Scan_Close(true);
                }
            }
        }

        public bool IncludeInternal
        {
            get { return _bIncludeInternal; }
            set
            {
                // Internal and external inclusion also go into the ScanResult constructor, so
                // changing either drops the result as the site path does.
                if (SetAndNotify(ref _bIncludeInternal, value, "IncludeInternal"))
                {
                    Scan_Stop();
                    Scan_Close(true);
                }
            }
        }

        public bool IncludeExternal
        {
            get { return _bIncludeExternal; }
            set
            {
                if (SetAndNotify(ref _bIncludeExternal, value, "IncludeExternal"))
                {
                    Scan_Stop();
                    Scan_Close(true);
                }
            }
        }

        public bool IncludeFolders
        {
            get { return _bIncludeFolders; }
            set
            {
                // Folders only affect the tree mapping, not the crawl, so the kept result is
                // simply mapped again instead of being discarded.
                if (SetAndNotify(ref _bIncludeFolders, value, "IncludeFolders"))
                {
                    //Convert the result again into results - ie, filter out/add folders
                    if (_scanResult != null)
                    {
                        _linksAnchorModel.Links = ScanResultToTreeMapper.Transform(_scanResult, _bIncludeFolders);
                    }
                }
            }
        }

        public FolderSelectSingleModel FolderSelectSingle
        {
            get { return _folderSelectSingle; }
        }

        public TagSelectModel TagSelect
        {
            get { return _tagSelect; }
        }

        public SiteScanManager Manager
        {
            get { return _siteScanManager; }
        }

        public ListLinksAnchorModel LinksAnchorModel
        {
            get { return _linksAnchorModel; }
            set
            {
                // Swaps the check-changed subscription from the old model to the new one so the
                // old model does not keep calling into this view.
                if (!Equals(_linksAnchorModel, value))
                {
                    //Remove
                    if (_linksAnchorModel != null)
                    {
                        _linksAnchorModel.LinkCheckChangedChanged -= _linksAnchorModel_LinkCheckChangedChanged;
                    }

                    //Change
                    _linksAnchorModel = value;

                    //Apply
                    if (_linksAnchorModel != null)
                    {
                        _linksAnchorModel.LinkCheckChangedChanged += _linksAnchorModel_LinkCheckChangedChanged;
                    }

                    RaisePropertyChanged("LinksAnchorModel");
                }
            }
        }

        public int RequiredThreads
        {
            // The thread counters read zero once the manager has been released in DisposeObject.
            get { return _siteScanManager == null ? 0 : _siteScanManager.Executor.RequiredThreads; }
        }

        public int RuningThreads
        {
            get { return _siteScanManager == null ? 0 : _siteScanManager.Executor.Count; }
        }

        public int PagesQueued
        {
            // Pages still queued plus those being worked on by busy threads; for example 12 queued
            // and 3 busy threads shows 15.
            get { return _siteScanManager == null ? 0 : (_siteScanManager.TasksQueued + _siteScanManager.Executor.UsedThreads); }
        }

        public int PagesChecked
        {
            get { return _siteScanManager == null ? 0 : _siteScanManager.TasksExecuted; }
        }

        public double PagesPerSecond
        {
            get
            {
                return _dblPagesPerSecond;
            }
            set
            {
                // Negative values are clamped to 0 so the decay in the timer tick cannot push the
                // gauge below zero; the stored value is rounded to two decimals, and the unrounded
                // input is compared against it.
                value = Math.Max(value, 0d);
                if (!Equals(_dblPagesPerSecond, value))
                {
                    _dblPagesPerSecond = Math.Round(value, 2);
                    RaisePropertyChanged("PagesPerSecond");
                }
            }
        }

        public double MaximumPagesPerSecond
        {
            get { return _dblMaxPagesPerSecond; }
            set
            {
                if (!Equals(_dblMaxPagesPerSecond, value))
                {
                    // Rounded to two decimals like PagesPerSecond, so both gauge values use the
                    // same precision.
                    _dblMaxPagesPerSecond = Math.Round(value, 2);
                    RaisePropertyChanged("MaximumPagesPerSecond");
                }
            }
        }

        public BoundItemCollectionSelect<SitePage, ItemEdit<SitePage>> InternalPages
        {
            get { return _viewInternalPages; }
        }

        public ItemSelect<SitePage> SelectedSitePage
        {
            get { return _sitePageSelectedInternal; }
            set
            {
                if (!Equals(_sitePageSelectedInternal, value))
                {
                    _sitePageSelectedInternal = value;
                    RaisePropertyChanged("SelectedSitePage");
                }
            }
        }

        public bool IsPageSelected
        {
            get { return _bIsPageSelected; }
            private set
            {
                if (!Equals(_bIsPageSelected, value))
                {
                    _bIsPageSelected = value;
                    RaisePropertyChanged("IsPageSelected");
                }
            }
        }

        public BoundItemCollectionSelect<SitePage, ItemEdit<SitePage>> ExternalPages
        {
            get { return _viewExternalPages; }
        }

        public ItemSelect<SitePage> SelectedExternalPage
        {
            get { return _sitePageSelectedExternal; }
            set
            {
                if (!Equals(_sitePageSelectedExternal, value))
                {
                    _sitePageSelectedExternal = value;
                    RaisePropertyChanged("SelectedExternalPage");
                }
            }
        }

				#endregion

        #region CompleteOperation

        /// <summary>
        /// Only "Import" saves settings and writes results into Parameters and returns true; any
        /// other parameter does nothing and returns false.
        /// </summary>
        public bool? CompleteOperation(string parameter)
        {
            switch (parameter)
            {
                case "Import":
                    SettingsSave();
                    UpdateReturnParams();

                    return true;
            }

            return false;
        }

        /// <summary>
        /// Import is allowed only on the last page; any other operation name is always allowed.
        /// </summary>
        public bool CanCompleteOperation(string parameter)
        {
            switch (parameter)
            {
                case "Import":
                    return _importPage == ImportPage.PreviewLinks;
            }

            return true;
        }

				#endregion

        #region Commands


        public RelayCommand CommandOpenLink
        {
            // Each command is built on first access and cached, so the view always binds to the
            // same instance.
            get { return _cmdOpenLink ?? (_cmdOpenLink = new RelayCommand(ActionOpenLink)); }
        }

        public RelayCommand CommandThreadsIncrease
        {
            get { return _relayCmdThreadsInc ?? (_relayCmdThreadsInc = new RelayCommand(ActionThreadsIncrease, ActionCanThreadsIncrease)); }
        }

        public RelayCommand CommandThreadsDecrease
        {
            get { return _relayCmdThreadsDec ?? (_relayCmdThreadsDec = new RelayCommand(ActionThreadsDecrease, ActionCanThreadsDecrease)); }
        }

        public RelayCommand CommandPrevious
        {
            get { return _relayCmdPrevious ?? (_relayCmdPrevious = new RelayCommand(ActionPrevious, ActionCanPrevious)); }
        }

        public RelayCommand CommandNext
        {
            get { return _relayCmdNext ?? (_relayCmdNext = new RelayCommand(ActionNext, ActionCanNext)); }
        }

        public RelayCommand CommandStart
        {
            get { return _relayCmdStart ?? (_relayCmdStart = new RelayCommand(ActionStart, ActionCanStart)); }
        }

        public RelayCommand CommandStop
        {
            get { return _relayCmdStop ?? (_relayCmdStop = new RelayCommand(ActionStop, ActionCanStop)); }
        }

        public RelayCommand CommandExpandFolders
        {
            get { return _relayCmdExpandFolders ?? (_relayCmdExpandFolders = new RelayCommand(ActionExpandFolders, ActionCanExpandFolders)); }
        }

        public RelayCommand CommandPreviewCheck
        {
            get { return _relayCmdPreviewCheck ?? (_relayCmdPreviewCheck = new RelayCommand(ActionPreviewCheck, ActionCanPreviewCheck)); }
        }

        public RelayCommand CommandPreviewExpand
        {
            get { return _relayCmdPreviewExpand ?? (_relayCmdPreviewExpand = new RelayCommand(ActionPreviewExpand, ActionCanPreviewExpand)); }
        }

        #endregion

        #region Command Action

        private void ActionOpenLink(object objParams)
        {
            string strLinkURL = objParams as string;
            // Null, empty or non-string parameters are ignored; otherwise the link is sent up
            // through the zone as an open-browser message with an empty BrowserID.
            if (!string.IsNullOrEmpty(strLinkURL))
            {
                Zone.SendOneBubble(this, new MsgOpenBrowserLinks(new OpenLinkRef() { LinkUrl = strLinkURL, BrowserID = string.Empty }));
            }
        }

        private void ActionThreadsIncrease(object obj)
        {
            // Changes the executor's target thread count; how the running crawl reacts to the new
            // value is up to the executor.
            _siteScanManager.Executor.RequiredThreads++;
        }

        /// <summary>
        /// The thread buttons are always enabled, with no bound checked here.
        /// </summary>
        private bool ActionCanThreadsIncrease(object obj)
        {
            return true;
        }

        private void ActionThreadsDecrease(object obj)
        {
            _siteScanManager.Executor.RequiredThreads--;
        }

        private bool ActionCanThreadsDecrease(object obj)
        {
            return true;
        }

        /// <summary>
        /// Steps one page back; on SelectSource there is no earlier page and ActionCanPrevious
        /// disables the command.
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

                case ImportPage.ScanSite:
                    CurrentPage = ImportPage.SelectTags;
                    break;

                case ImportPage.PreviewLinks:
                    CurrentPage = ImportPage.ScanSite;
                    break;
            }
        }

        /// <summary>
        /// False only on SelectSource.
        /// </summary>
        private bool ActionCanPrevious(object objParam)
        {
            switch (_importPage)
            {
                case ImportPage.SelectFolder:
                case ImportPage.SelectTags:
                case ImportPage.ScanSite:
                case ImportPage.PreviewLinks:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Steps one page forward; entering ScanSite or PreviewLinks triggers the CurrentPage side
        /// effects.
        /// </summary>
        private void ActionNext(object objParam)
        {
            switch (_importPage)
            {
                case ImportPage.SelectSource:
                    CurrentPage = ImportPage.SelectFolder;
                    break;

                case ImportPage.SelectFolder:
                    CurrentPage = ImportPage.SelectTags;
                    break;

                case ImportPage.SelectTags:
                    CurrentPage = ImportPage.ScanSite;
                    break;

                case ImportPage.ScanSite:
                    CurrentPage = ImportPage.PreviewLinks;
                    break;
            }
        }

        /// <summary>
        /// SelectSource needs a valid URL with internal or external links included; ScanSite needs
        /// a finished crawl with at least one result; PreviewLinks is the last page.
        /// </summary>
        private bool ActionCanNext(object objParam)
        {
            switch (_importPage)
            {
                case ImportPage.SelectSource:
                    return Source_IsValid();

                case ImportPage.ScanSite:
                    return !Scan_IsActive() && _scanResult != null && _scanResult.Count > 0;

                case ImportPage.PreviewLinks:
                    return false;

                default:
                    // On SelectFolder and SelectTags any earlier message is cleared each time the
                    // command state is queried, and Next stays enabled.
                    ImportMessage = string.Empty;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Start and Stop only act on the ScanSite page; elsewhere both commands are disabled.
        /// </summary>
        private void ActionStart(object objParam)
        {
            switch (_importPage)
            {
                case ImportPage.ScanSite:
                    // After a stop that was not caused by an input change the result is kept, so
                    // this does nothing until an input change drops the result.
                    Source_CheckFetch();
                    break;
            }
        }

        private bool ActionCanStart(object objParam)
        {
            switch (_importPage)
            {
                case ImportPage.ScanSite:
                    return !Scan_IsActive();
            }

            return false;
        }

        private void ActionStop(object objParam)
        {
            switch (_importPage)
            {
                case ImportPage.ScanSite:
                    Scan_Stop();
                    break;
            }
        }

        private bool ActionCanStop(object objParam)
        {
            switch (_importPage)
            {
                case ImportPage.ScanSite:
                    return Scan_IsActive();
            }

            return false;
        }

        /// <summary>
        /// Maps the parameter read through GetParameter, called with "none", to a depth: "none" is
        /// 1 layer, "l1" to "l4" are 2 to 5 layers and "all" is int.MaxValue; any other value does
        /// nothing.
        /// </summary>
        private void ActionExpandFolders(object objParams)
        {
            switch (objParams.GetParameter("none"))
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

        /// <summary>
        /// Both preview commands forward execution and availability to the current links model.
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

        #region Link Anchor Model

        /// <summary>
        /// Ticking or unticking links changes which commands can run, so WPF is asked to query
        /// CanExecute on every command again.
        /// </summary>
        private void _linksAnchorModel_LinkCheckChangedChanged(object sender, EventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

				#endregion

        #region Source Scan

        /// <summary>
        /// Checks only the inputs needed to start a crawl; the link filter is not validated here.
        /// </summary>
        private bool Source_IsValid()
        {
            return URLHelper.IsValidURL(_strSitePath) 
                && (_bIncludeInternal || _bIncludeExternal);
        }

        private void Source_CheckFetch()
        {
            if (_scanResult == null)
            {
                Scan_Start();
            }
        }

        /// <summary>
        /// The folders flag decides whether folder nodes appear in the mapped tree.
        /// </summary>
        private void Source_TransformResult()
        {
            //Convert the result into the tree, if one exists
            if (_scanResult != null)
            {
                _linksAnchorModel.Links = ScanResultToTreeMapper.Transform(_scanResult, _bIncludeFolders);
            }
        }

        /// <summary>
        /// Any running crawl is stopped and its result dropped before starting, so only one
        /// ScanResult is ever subscribed.
        /// </summary>
        private void Scan_Start()
        {
            Scan_Stop();
            Scan_Close(true);

            // The gauge starts from 0 with a maximum of 10, and the timer raises the maximum as
            // faster rates are measured.
            PagesPerSecond = 0d;
            MaximumPagesPerSecond = 10d;

            // Both lists are emptied before the new result begins raising PageUpdated, so stale
            // pages never mix with new ones.
            _viewInternalPages.Clear();
            _viewExternalPages.Clear();


            //Create required report and comparison objects
            _scanResult = new ScanResult(_strLinkFilter, _bIncludeInternal, _bIncludeExternal);
            // Subscribed before Start so no page found by the crawl is missed.
            _scanResult.PageUpdated += Report_PageUpdated;

            //Start the test manager
            _siteScanManager.SiteURL = new Url(_strSitePath, "http");
            _siteScanManager.Start(_scanResult);
            // The timer starts after the manager so the first tick already sees a running crawl.
            _timerUpdate.Start();
        }

        public bool Scan_IsActive()
        {
            // Used by the Next, Start and Stop command checks.
            return _siteScanManager.Running;
        }

        private void Scan_Stop()
        {
            _siteScanManager.Stop();
            // Start, Stop and Next depend on the crawl state, so their enabled state is queried
            // again.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Always detaches the page handler; passing false keeps the result so a finished crawl can
        /// still be previewed.
        /// </summary>
        private void Scan_Close(bool killResult)
        {
            if (_scanResult != null)
            {
                _scanResult.PageUpdated -= Report_PageUpdated;
            }
            if (killResult)
            {
                _scanResult = null;
            }
        }

        /// <summary>
        /// The event may not arrive on the UI thread, so handling is posted to the application
        /// dispatcher; the bound collections and CommandManager belong to that thread.
        /// </summary>
        private void Report_PageUpdated(object sender, PageUpdateEventArgs e)
        {
            PageUpdateEventHandler syncPagesUpdated = Report_PageUpdated_Sync;
            Application.Current.Dispatcher.BeginInvoke(syncPagesUpdated, new object[] {sender, e});
        }

        private void Report_PageUpdated_Sync(object sender, PageUpdateEventArgs e)
        {
            // Only found results are added to a list, by their Internal flag; other change types
            // only refresh the command states.
            if (e.Change == ChangeType.ResultFound)
            {
                if (e.Page.Internal)
                {
                    _viewInternalPages.Add(e.Page);
                }
                else
                {
                    _viewExternalPages.Add(e.Page);
                }
            }
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Posted to the dispatcher for the same reason as the page-updated handler.
        /// </summary>
        private void TestManager_ThreadStopped(object sender, EventArgs e)
        {
            EventHandler threadStoppedSync = TestManager_ThreadStopped_Sync;
            Application.Current.Dispatcher.BeginInvoke(threadStoppedSync, new object[] {sender, e});
        }

        private void TestManager_ThreadStopped_Sync(object sender, EventArgs e)
        {
            // A crawl that stops on its own keeps its result, which is what lets ActionCanNext
            // move on to PreviewLinks.
            Scan_Stop();
            Scan_Close(false);
        }

        /// <summary>
        /// Re-raises the counter properties and drives the rate gauge: it follows the live rate
        /// while the crawl runs, then decays toward zero.
        /// </summary>
        private void updatedTimer_Tick(object sender, EventArgs e)
        {
            //Update
            double dblPagesPerSecond = _siteScanManager.PagesPerSecond;

            RaisePropertyChanged("PagesQueued");
            RaisePropertyChanged("PagesChecked");
            RaisePropertyChanged("RequiredThreads");
            RaisePropertyChanged("RuningThreads");

            // The gauge maximum follows any higher rate; for example a measured 12.3 with a
            // maximum of 10 raises the maximum to 12.3.
            if (dblPagesPerSecond > _dblMaxPagesPerSecond)
            {
                MaximumPagesPerSecond = (dblPagesPerSecond/10d*10d);
            }

            // After the crawl ends the gauge drops by a 7.5th of the maximum per tick; with a
            // maximum of 15 the step is 2, so a reading of 10 reaches 0 after five ticks, about
            // half a second.
            if (_siteScanManager.IsRunning())
            {
                PagesPerSecond = dblPagesPerSecond;
            }
            else
            {
                //Return to zero
                PagesPerSecond -= _dblMaxPagesPerSecond/7.5d;
            }

            //Shutdown?
            if (!_siteScanManager.IsRunning() && PagesPerSecond <= 0d)
            {
                // The timer ends itself once the crawl is over and the gauge is at zero;
                // Scan_Start starts it again.
                _timerUpdate.Stop();
            }
        }

				#endregion

        #region Initial

        /// <summary>
        /// Runs on every page change and when Parameters changes.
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

                case ImportPage.ScanSite:
                    ImportDescription = "Scanning the site for links";
                    break;

                case ImportPage.PreviewLinks:
                    ImportDescription = "Check the links before import";
                    break;
            }
        }

				#endregion

        #region Configuration

        /// <summary>
        /// Missing keys fall back to an empty site path, filter "*" and every inclusion flag on.
        /// </summary>
        private void SettingsLoad()
        {
            _strSitePath = ViewSettings.GetValue("SitePath", string.Empty);
            _strLinkFilter = ViewSettings.GetValue("LinkFilter", "*");
            _bIncludeInternal = ViewSettings.GetValue("IncludeInternal", true);
            _bIncludeExternal = ViewSettings.GetValue("IncludeExternal", true);
            _bIncludeFolders = ViewSettings.GetValue("IncludeFolders", true);
        }

        /// <summary>
        /// Runs only on a completed import, so settings changed in a cancelled wizard are not kept.
        /// </summary>
        private void SettingsSave()
        {
            ViewSettings["SitePath"] = _strSitePath;
            ViewSettings["LinkFilter"] = _strLinkFilter;
            ViewSettings["IncludeInternal"] = _bIncludeInternal;
            ViewSettings["IncludeExternal"] = _bIncludeExternal;
            ViewSettings["IncludeFolders"] = _bIncludeFolders;
        }

        private void UpdateReturnParams()
        {
            // Copies the ticked links out of the links model into a ReadOnlySet, then takes the
            // folder picked and the tag path built from the tag picker.
            _importParams.LinksChecked = new ReadOnlySet<LinkEx>(_linksAnchorModel.LinksChecked, true);
            _importParams.FolderSelected = _folderSelectSingle.Parameters.FolderSelected;
            _importParams.TagsSelected = _tagSelect.Parameters.MakeTagPath();
        }

				#endregion

    }
}
