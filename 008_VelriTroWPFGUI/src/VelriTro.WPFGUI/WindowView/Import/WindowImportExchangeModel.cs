/*
 * Drives a four-page import wizard that reads links from exchange files and places them into a
 * target document, either a file on disk or an already open document. The Parameters setter loads
 * the candidate exchange files and open documents and subscribes to their change events. The Next
 * and Previous commands move CurrentPage, and each page change either opens the target document
 * for the folder and tag pickers or starts a background extraction for the preview. A
 * DispatcherTimer polls the extraction tracker for progress until the result is marshalled back to
 * the UI thread. CompleteOperation with "Import" writes the chosen document, checked links, folder
 * and tags back into the parameters object.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Threading;
using VelriTro.Engine.Actions.Exchange.Import.General;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Model;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.WindowView.EnterPassword;
using VelriTro.WPFGUI.WindowView.EnterPassword.Constant;
using VelriTro.WPFGUI.WindowView.EnterPassword.Params;
using VelriTro.WPFGUI.WindowView.Import.Component;
using VelriTro.WPFGUI.WindowView.Import.Mapper;
using VelriTro.WPFGUI.WindowView.Import.Params;
using VelriTro.WPFGUI.WindowView.Options.Constants;
using VelriTro.WPFGUI.WindowView.Shared;
using IO = System.IO;

namespace VelriTro.WPFGUI.WindowView.Import
{
    public class WindowImportExchangeModel : VelriTroWindowViewModel
    {
        #region Properties (Members)

        //------------------------------------------------------------------------
        private ImportParamsExchange _importParams;
        /// <summary>
        /// Exchange files offered as import sources; entries are check items, and only checked
        /// entries are extracted or count towards Source_HaveSource.
        /// </summary>
        private readonly FileSelectCollection _importFiles;
        /// <summary>
        /// Documents already open in the application, offered as targets when ImportMode is
        /// DocumentOpen; selection is kept to a single entry by the SelectionChanged handler.
        /// </summary>
        private readonly VelriTroDocumentCollection _openDocuments;

        //------------------------------------------------------------------------
        private VelriTroDocument _linkerDocument;
        /// <summary>
        /// True only when Target_OpenRefine opened the document itself, so Target_Close closes it;
        /// documents borrowed from _openDocuments stay open.
        /// </summary>
        private bool _documentOpened;

        //------------------------------------------------------------------------
        private ImportTarget _importTarget;
        /// <summary>
        /// Target path as typed or browsed, possibly without the ".linker" extension; every use
        /// passes it through EnsureExtension first.
        /// </summary>
        private string _strFilePath;

        //------------------------------------------------------------------------
        private ImportPage _importPage;
        private string _strImportDescription;
        private string _strImportMessage;
        private string _strPasswordStatus;

        //------------------------------------------------------------------------
        private LinkExCollection _listLinks;
        /// <summary>
        /// Folder picker bound to the current target document through its Parameters, which the
        /// VelriTroDocument setter replaces on each document change.
        /// </summary>
        private readonly FolderSelectSingleModel _folderSelectSingle;
        private readonly TagSelectModel _tagSelect;

        //------------------------------------------------------------------------
        private ListLinksAnchorModel _linksAnchorModel;
        /// <summary>
        /// Whether the preview tree shows folder nodes; loaded from and saved to the view settings.
        /// </summary>
        private bool _bIncludeFolders = true;

        //------------------------------------------------------------------------
        private RelayCommand _relayCmdAddExchange;
        private RelayCommand _relayCmdBrowseDocument;
        private RelayCommand _cmdUpdatePassword;
        private RelayCommand _relayCmdPrevious;
        private RelayCommand _relayCmdNext;

        private RelayCommand _relayCmdExpandFolders;
        private RelayCommand _relayCmdPreviewCheck;
        private RelayCommand _relayCmdPreviewExpand;
        private RelayCommand _cmdOpenLink;

        //------------------------------------------------------------------------
        private ITracker _trackerLinks;

        //------------------------------------------------------------------------
        private string _progressMessage = string.Empty;
        /// <summary>
        /// Task position of the running extraction, copied from the tracker on each timer tick.
        /// </summary>
        private int _progressLinkCount;
        /// <summary>
        /// Polls the extraction tracker every 100 ms while TaskTrack is set, because progress is
        /// read by polling rather than pushed to this model.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        #endregion        //------------------------------------------------------------------------

        #region Constructor and disposal

        public WindowImportExchangeModel()
        {
            // Settings are loaded before the collections exist, so SettingsLoad writes the fields
            // directly; going through the FilePath setter here would run Target_UpdateMessage
            // against a null _importFiles.
            SettingsLoad();

            _importFiles = new FileSelectCollection();
            _openDocuments = new VelriTroDocumentCollection();

            _folderSelectSingle = new FolderSelectSingleModel( );
            _tagSelect = new TagSelectModel( );

            // The timer starts disabled and is switched on only by the TaskTrack setter once an
            // extraction is running.
            _timerUpdate.Tick += _timerUpdate_Tick;
            _timerUpdate.Interval = TimeSpan.FromMilliseconds( 100 );
            _timerUpdate.IsEnabled = false;
        }

        //------------------------------------------------------------------------
        protected override void DisposeObject( )
        {
            // Detaching the tick handler stops the timer from calling back into a disposed model.
            _timerUpdate.Tick -= _timerUpdate_Tick;

            // Setting Parameters to null unhooks the collection event handlers and clears both
            // collections before the base disposal.
            Parameters = null;

            base.DisposeObject( );
        }

        //------------------------------------------------------------------------
        protected override void OnZoneChanging( )
        {
            if (Zone != null)
            {
                // The links anchor model is tied to a zone, so it is dropped before the zone
                // changes; the LinksAnchorModel setter removes the check-change subscription from
                // the old instance.
                LinksAnchorModel = null;
            }

            base.OnZoneChanging( );
        }

        //------------------------------------------------------------------------
        protected override void OnZoneChanged( )
        {
            if (Zone != null)
            {
                // A fresh anchor model is built for the new zone; until a zone is set,
                // _linksAnchorModel stays null and preview-related members that use it cannot run.
                LinksAnchorModel = new ListLinksAnchorModel( AreaZone );
            }

            base.OnZoneChanged( );
        }

        #endregion        //------------------------------------------------------------------------

        #region Properties (General)

        //------------------------------------------------------------------------
        public ImportParamsExchange Parameters
        {
            get
            {
                return _importParams;
            }
            set
            {
                // Reassigning the same parameters object does nothing, so collections are not
                // reloaded and events are not double-subscribed.
                if (!Equals( _importParams, value ))
                {
                    if (_importParams != null)
                    {
                        // Handlers are detached before Clear so that clearing the old lists does
                        // not run the check and message logic against a parameters object that is
                        // being replaced.
                        _importFiles.CollectionChanged -= _importFiles_CollectionChanged;
                        _importFiles.CheckChanged -= _importFiles_CheckChanged;
                        _openDocuments.SelectionChanged -= _openDocuments_SelectionChanged;

                        _importFiles.Clear( );
                        _openDocuments.Clear( );
                        // This branch relies on a zone having created LinksAnchorModel, because it
                        // clears the preview tree through it.
                        _linksAnchorModel.Links = null;
                    }

                    _importParams = value;

                    if (_importParams != null)
                    {
                        // Handlers are attached before Load so that the CollectionChanged handler
                        // marks every loaded exchange file as checked.
                        _importFiles.CollectionChanged += _importFiles_CollectionChanged;
                        _importFiles.CheckChanged += _importFiles_CheckChanged;
                        _openDocuments.SelectionChanged += _openDocuments_SelectionChanged;

                        _importFiles.Load( _importParams.ExchangeFiles );
                        _openDocuments.Load( _importParams.Documents );

                        // Once the open documents are loaded, the first one is selected if none
                        // is, so DocumentOpen mode starts with a usable target.
                        Target_CheckSelection( );
                    }

                    // Messages and password status are refreshed even when the new value is null,
                    // so the window never keeps text from the previous parameters.
                    UpdateMessage( );
                    Secret_UpdateStatus( );
                    Target_UpdateMessage( );

                    // DocumentOpenListEnabled depends on the count of _openDocuments, which has
                    // just been reloaded.
                    RaisePropertyChanged( "DocumentOpenListEnabled" );
                }
            }
        }

        //------------------------------------------------------------------------
        public FileSelectCollection ImportFiles
        {
            get
            {
                return _importFiles;
            }
        }

        //------------------------------------------------------------------------
        public VelriTroDocumentCollection OpenDocuments
        {
            get
            {
                return _openDocuments;
            }
        }

        //------------------------------------------------------------------------
        public VelriTroDocument VelriTroDocument
        {
            get
            {
                return _linkerDocument;
            }
            private set
            {
                // Changing the target document rebinds the folder and tag pickers, so the Select
                // Folder and Select Tags pages always browse the current target.
                if (!Equals( _linkerDocument, value ))
                {
                    if (_linkerDocument != null)
                    {
                        // The pickers are detached from the old document first; with a null new
                        // value they remain without parameters, and UpdateReturnParams then
                        // reports no folder or tags.
                        _folderSelectSingle.Parameters = null;
                        _tagSelect.Parameters = null;
                    }

                    _linkerDocument = value;

                    if (_linkerDocument != null)
                    {
                        _folderSelectSingle.Parameters = new FolderSelectSingleParams( _linkerDocument, true );
                        _tagSelect.Parameters = new TagSelectParams( _linkerDocument, true );
                    }

                    RaisePropertyChanged( );

                    // Password status depends on the document's Secrets, so it is recomputed for
                    // each document change.
                    Secret_UpdateStatus( );
                }
            }
        }

        //------------------------------------------------------------------------
        public FolderSelectSingleModel FolderSelectSingle
        {
            get
            {
                return _folderSelectSingle;
            }
        }
        public bool FolderSelectEnabled
        {
            get
            {
                // The folder picker is always enabled, whatever the target mode.
                return true;
            }
        }

        //------------------------------------------------------------------------
        public TagSelectModel TagSelect
        {
            get
            {
                return _tagSelect;
            }
        }

        //------------------------------------------------------------------------
        public ListLinksAnchorModel LinksAnchorModel
        {
            get
            {
                return _linksAnchorModel;
            }
            set
            {
                // Swapping anchor models moves the LinkCheckChangedChanged subscription, so only
                // the current instance can trigger command requery.
                if (!Equals( _linksAnchorModel, value ))
                {
                    if (_linksAnchorModel != null)
                    {
                        _linksAnchorModel.LinkCheckChangedChanged -= _linksAnchorModel_LinkCheckChangedChanged;
                    }

                    _linksAnchorModel = value;

                    if (_linksAnchorModel != null)
                    {
                        _linksAnchorModel.LinkCheckChangedChanged += _linksAnchorModel_LinkCheckChangedChanged;
                    }

                    RaisePropertyChanged( );
                }
            }
        }

        #endregion        //------------------------------------------------------------------------

        #region Properties (Windows)

        //------------------------------------------------------------------------
        public enum ImportPage
        {
            /// <summary>
            /// Values are explicit because PageIndex exposes them as integers, for example
            /// PreviewLinks as 3.
            /// </summary>
            SelectTarget = 0,
            SelectFolder = 1,
            SelectTags = 2,
            PreviewLinks = 3
        }
        public int PageIndex
        {
            get
            {
                // Casts the current page to its enum number, so the sequence SelectTarget through
                // PreviewLinks gives indices 0 to 3.
                return (int)_importPage;
            }
        }
        public ImportPage CurrentPage
        {
            get
            {
                return _importPage;
            }
            set
            {
                // Side effects run only when the page really changes; SetAndNotify returns false
                // for an unchanged value.
                if (SetAndNotify( ref _importPage, value ))
                {
                    RaisePropertyChanged( "ImportTitle" );
                    RaisePropertyChanged( "PageIndex" );
                    UpdateMessage( );

                    switch (_importPage)
                    {
                        case ImportPage.SelectTarget:
                            // Leaving the preview cancels any running extraction and discards the
                            // extracted links, so returning to PreviewLinks extracts again from
                            // the currently checked files.
                            Background_Cancel( true );

                            Target_UpdateMessage( );

                            break;

                        case ImportPage.SelectFolder:
                            Background_Cancel( true );

                            // The refine pages need an opened target document for the folder and
                            // tag pickers, so it is opened here if not already set.
                            Target_OpenRefine( );

                            ImportMessage = string.Empty;

                            break;

                        case ImportPage.SelectTags:
                            Background_Cancel( true );

                            Target_OpenRefine( );

                            ImportMessage = string.Empty;

                            break;

                        case ImportPage.PreviewLinks:
                            // The preview does not cancel existing work; Source_CheckFetch starts
                            // an extraction only when no links are cached.
                            Source_CheckFetch( );

                            ImportMessage = string.Empty;

                            break;
                    }
                }
            }
        }

        //------------------------------------------------------------------------
        public string ImportTitle
        {
            get
            {
                // The title is the current page enum name passed through AddSpace; it is raised
                // whenever CurrentPage changes.
                var sb = new StringBuilder( );
                sb.Append( _importPage.ToString( ).AddSpace( ) );

                return sb.ToString( );
            }
        }
        public string ImportDescription
        {
            get
            {
                return _strImportDescription;
            }
            set
            {
                SetAndNotify( ref _strImportDescription, value );
            }
        }
        public string PasswordStatus
        {
            get
            {
                return _strPasswordStatus;
            }
            set
            {
                SetAndNotify( ref _strPasswordStatus, value );
            }
        }

        //------------------------------------------------------------------------
        public bool HavePassword
        {
            get
            {
                // With no target document, or a document without Secrets, there is no password, so
                // the result is false.
                var secrets = _linkerDocument?.Secrets;
                if (secrets == null)
                    return false;

                return secrets.HaveKey;
            }
        }

        //------------------------------------------------------------------------
        public string ImportMessage
        {
            get
            {
                return _strImportMessage;
            }
            set
            {
                // ShowImportMessage is derived from this text, so it is raised only when the
                // message actually changes.
                if (SetAndNotify( ref _strImportMessage, value ))
                {
                    RaisePropertyChanged( "ShowImportMessage" );
                }
            }
        }
        public bool ShowImportMessage
        {
            get
            {
                // Null and empty both hide the message area.
                return !string.IsNullOrEmpty( _strImportMessage );
            }
        }

        #endregion        //------------------------------------------------------------------------

        #region Properties (Target)

        //------------------------------------------------------------------------
        public enum ImportTarget
        {
            /// <summary>
            /// DocumentFile targets a path on disk, which may name a missing file to be created;
            /// DocumentOpen targets the selected entry in OpenDocuments.
            /// </summary>
            DocumentFile,
            DocumentOpen
        }
        public ImportTarget ImportMode
        {
            get
            {
                return _importTarget;
            }
            set
            {
                // Switching mode closes any document opened for the previous mode, then refreshes
                // the message, password status and the two mode flags bound by the view.
                if (SetAndNotify( ref _importTarget, value ))
                {
                    Target_Close( );
                    Target_UpdateMessage( );

                    Secret_UpdateStatus( );

                    RaisePropertyChanged( "DocumentFileEnabled" );
                    RaisePropertyChanged( "DocumentOpenEnabled" );
                }
            }
        }

        //------------------------------------------------------------------------
        public string FilePath
        {
            get
            {
                return _strFilePath;
            }
            set
            {
                // A new path invalidates the current target, so any document opened from the old
                // path is closed before the status is recomputed.
                if (SetAndNotify( ref _strFilePath, value ))
                {
                    Target_Close( );
                    Target_UpdateMessage( );

                    Secret_UpdateStatus( );
                }
            }
        }

        //------------------------------------------------------------------------
        public bool DocumentFileEnabled
        {
            get
            {
                return _importTarget == ImportTarget.DocumentFile;
            }
        }
        public bool DocumentOpenEnabled
        {
            get
            {
                return _importTarget == ImportTarget.DocumentOpen;
            }
        }
        public bool DocumentOpenListEnabled
        {
            get
            {
                // The open-documents list is enabled only when it has at least one entry.
                return _openDocuments.Count > 0;
            }
        }

        #endregion        //------------------------------------------------------------------------

        #region Properties (Preview)

        //------------------------------------------------------------------------
        public bool IncludeFolders
        {
            get
            {
                return _bIncludeFolders;
            }
            set
            {
                // When links have already been extracted, the preview tree is rebuilt from the
                // cached list, so toggling folders never runs a new extraction.
                if (SetAndNotify( ref _bIncludeFolders, value ))
                {
                    // Update
                    if (_listLinks != null)
                        _linksAnchorModel.Links = LinkExToTreeMapper.Transform( _listLinks, _bIncludeFolders, false );
                }
            }
        }

        #endregion        //------------------------------------------------------------------------

        #region Properties (Operations)

        //------------------------------------------------------------------------
        public ITracker TaskTrack
        {
            get
            {
                return _trackerLinks;
            }
            set
            {
                // Any change of tracker resets the progress display; the timer runs only while a
                // tracker is set, so clearing TaskTrack stops polling.
                if (SetAndNotify( ref _trackerLinks, value ))
                {
                    ProgressMessage = string.Empty;
                    ProgressLinkCount = 0;

                    _timerUpdate.IsEnabled = ( _trackerLinks != null );

                    // ShowLinkProgress is raised only here, so the view learns about completion
                    // when the tracker is replaced or cleared.
                    RaisePropertyChanged( "ShowLinkProgress" );
                }
            }
        }

        //------------------------------------------------------------------------
        public int ProgressLinkCount
        {
            get
            {
                return _progressLinkCount;
            }
            set
            {
                SetAndNotify( ref _progressLinkCount, value );
            }
        }
        public string ProgressMessage
        {
            get
            {
                return _progressMessage;
            }
            set
            {
                SetAndNotify( ref _progressMessage, value );
            }
        }
        public bool ShowLinkProgress
        {
            get
            {
                if (_trackerLinks == null)
                    return false;

                // Progress is shown while a tracker exists and reports that it has not completed.
                return !_trackerLinks.IsCompleted();
            }
        }

        #endregion        //------------------------------------------------------------------------

        #region ICompletableTask

        //------------------------------------------------------------------------
        public bool? CompleteOperation( string parameter )
        {
            // Settings are saved whichever way the window closes, so the last path and folder
            // option survive a cancel too.
            SettingsSave();

            if (parameter == "Import")
            {
                // On import the chosen document is handed over in the parameters and not closed
                // here, even when this model opened it.
                UpdateReturnParams( );

                return true;
            }

            // On any other parameter, any document this model opened is closed and false is
            // returned.
            Target_Close( );

            return false;
        }

        //------------------------------------------------------------------------
        public bool CanCompleteOperation( string parameter )
        {
            // Commands other than "Import" can always complete.
            if (parameter != "Import")
                return true;

            // Import is allowed only on the preview page, with no extraction tracker set and at
            // least one checked link; requery is triggered by link check changes and extraction
            // completion.
            return (_importPage == ImportPage.PreviewLinks && !Background_IsActive( ) && _linksAnchorModel.LinksChecked.Count > 0);
        }

        #endregion        //------------------------------------------------------------------------

        #region Commands

        //------------------------------------------------------------------------
        public RelayCommand CommandAddExchange => _relayCmdAddExchange ?? ( _relayCmdAddExchange = new RelayCommand( ActionAddExchange, ActionCanAddExchange ) );
        /// <summary>
        /// Commands are created lazily on first access and cached in their backing fields, so the
        /// view always binds to the same instance.
        /// </summary>
        public RelayCommand CommandBrowseDocument => _relayCmdBrowseDocument ?? ( _relayCmdBrowseDocument = new RelayCommand( ActionBrowseDocument, ActionCanBrowseDocument ) );
        public RelayCommand CommandUpdatePassword => _cmdUpdatePassword ?? ( _cmdUpdatePassword = new RelayCommand( ActionUpdatePassword, CanUpdatePassword ) );

        //------------------------------------------------------------------------
        public RelayCommand CommandPrevious => _relayCmdPrevious ?? ( _relayCmdPrevious = new RelayCommand( ActionPrevious, ActionCanPrevious ) );
        public RelayCommand CommandNext => _relayCmdNext ?? ( _relayCmdNext = new RelayCommand( ActionNext, ActionCanNext ) );

        //------------------------------------------------------------------------
        public RelayCommand CommandExpandFolders => _relayCmdExpandFolders ?? ( _relayCmdExpandFolders = new RelayCommand( ActionExpandFolders, ActionCanExpandFolders ) );
        public RelayCommand CommandPreviewCheck => _relayCmdPreviewCheck ?? ( _relayCmdPreviewCheck = new RelayCommand( ActionPreviewCheck, ActionCanPreviewCheck ) );
        public RelayCommand CommandPreviewExpand => _relayCmdPreviewExpand ?? ( _relayCmdPreviewExpand = new RelayCommand( ActionPreviewExpand, ActionCanPreviewExpand ) );
        /// <summary>
        /// Opening a link has no CanExecute delegate; ActionOpenLink ignores parameters that are
        /// not non-empty strings.
        /// </summary>
        public RelayCommand CommandOpenLink => _cmdOpenLink ?? ( _cmdOpenLink = new RelayCommand( ActionOpenLink ) );

        //------------------------------------------------------------------------
        private void ActionAddExchange(object objParams)
        {
            // Multiselect lets the user add several exchange files in one dialog.
            var msgShowOpenFile = new MsgShowOpenFile
            {
                Title = "Open Exchange File",
                Filter = "VelriTro Exchange File (*.lnkxch)|*.lnkxch|All Files (*.*)|*.*",
                FileName = string.Empty,
                Multiselect = true
            };

            // SendOne returns whether a handler took the message, and Proceed tells whether the
            // user confirmed; both must be true before files are added.
            if (ZoneApplication.Current.Mediator.SendOne( this, msgShowOpenFile ))
            {
                if (msgShowOpenFile.Proceed)
                {
                    // Each picked name goes through AddReplace; the CollectionChanged handler then
                    // checks the new entries.
                    foreach(var fileName in msgShowOpenFile.FileNames)
                        _importFiles.AddReplace( fileName );
                }
            }
        }

        //------------------------------------------------------------------------
        private bool ActionCanAddExchange(object objParam)
        {
            return true;
        }

        //------------------------------------------------------------------------
        private void ActionBrowseDocument(object objParams)
        {
            // CheckFileExists is off so that the user can name a document that does not yet exist,
            // which the wizard then creates; the folder must still exist.
            var msgShowOpenFile = new MsgShowOpenFile
            {
                Title = "Open VelriTro File",
                Filter = "VelriTro File (*.linker)|*.linker|All Files (*.*)|*.*",
                FileName = FilePath,
                CheckFileExists = false,
                CheckPathExists = true
            };

            if (ZoneApplication.Current.Mediator.SendOne( this, msgShowOpenFile ))
            {
                if (msgShowOpenFile.Proceed)
                {
                    // Assigning through the FilePath setter closes any document opened for the old
                    // path and refreshes the status messages.
                    FilePath = msgShowOpenFile.FileName;
                }
            }
        }

        //------------------------------------------------------------------------
        private bool ActionCanBrowseDocument(object objParam)
        {
            // Browsing applies only in DocumentFile mode.
            return DocumentFileEnabled;
        }

        //------------------------------------------------------------------------
        private void ActionUpdatePassword(object objParam)
        {
            // May need to open the new/existing document
            if (_linkerDocument == null && Target_HaveTarget())
            {
                // The first click only opens the target so its Secrets can be read; the status
                // then changes from "Click to check" and a second click prompts for the password.
                Target_OpenRefine( );

                Secret_UpdateStatus( );

                return;
            }

            var secrets = _linkerDocument?.Secrets;
            if ( secrets != null )
            {
                // Secret_CheckKey may show a password prompt or the options page; status and
                // HavePassword are refreshed only when a key is then present.
                if ( Secret_CheckKey() )
                {
                    Secret_UpdateStatus();
                    RaisePropertyChanged( "HavePassword" );
                }
            }
        }
        private bool CanUpdatePassword(object objParam)
        {
            // May need to open the new/existing document
            if (_linkerDocument == null && Target_HaveTarget())
            {
                // The command is enabled when a target exists but has not been opened yet, so
                // clicking opens it.
                return true;
            }

            var secrets = _linkerDocument?.Secrets;
            if ( secrets == null )
                return false;

            // Once the document has a key, nothing is left to update, so the command disables
            // itself.
            return ( secrets.HaveKey == false );
        }

        //------------------------------------------------------------------------
        private void ActionPrevious(object objParams)
        {
            switch (_importPage)
            {
                case ImportPage.SelectFolder:
                    CurrentPage = ImportPage.SelectTarget;

                    break;

                case ImportPage.SelectTags:
                    CurrentPage = ImportPage.SelectFolder;

                    break;

                case ImportPage.PreviewLinks:
                    // Going back from the preview mirrors ActionNext: when the target cannot be
                    // refined, for example a new file, the folder and tag pages were skipped, so
                    // it returns straight to SelectTarget.
                    CurrentPage = Target_CanRefine( ) ? ImportPage.SelectTags : ImportPage.SelectTarget;

                    break;
            }
        }
        private bool ActionCanPrevious(object objParam)
        {
            // Every page except the first has a previous page.
            switch (_importPage)
            {
                case ImportPage.SelectFolder:
                case ImportPage.SelectTags:
                case ImportPage.PreviewLinks:
                    return true;

            }

            return false;
        }

        //------------------------------------------------------------------------
        private void ActionNext(object objParam)
        {
            switch (_importPage)
            {
                case ImportPage.SelectTarget:
                    // Folder and tag selection need an existing document to browse, so a target
                    // that cannot be refined goes straight to the preview; for example, a path
                    // whose file does not exist skips pages 1 and 2.
                    CurrentPage = Target_CanRefine( ) ? ImportPage.SelectFolder : ImportPage.PreviewLinks;

                    break;

                case ImportPage.SelectFolder:
                    CurrentPage = ImportPage.SelectTags;

                    break;

                case ImportPage.SelectTags:
                    CurrentPage = ImportPage.PreviewLinks;

                    break;
            }
        }
        private bool ActionCanNext(object objParam)
        {
            switch (_importPage)
            {
                case ImportPage.SelectTarget:
                    // Leaving the first page needs at least one checked exchange file and a valid
                    // target.
                    return Source_HaveSource( ) && Target_HaveTarget( );

                case ImportPage.PreviewLinks:
                    // The preview is the last page; completing it is handled by the "Import"
                    // operation.
                    return false;

                case ImportPage.SelectFolder:
                case ImportPage.SelectTags:
                default:
                    // On the refine pages each CanExecute query also clears the import message, so
                    // messages from the first page do not linger there.
                    ImportMessage = string.Empty;

                    return true;
            }
        }

        //------------------------------------------------------------------------
        private void ActionExpandFolders(object objParams)
        {
            // The parameter names how many levels to show, and a missing parameter falls back to
            // "none"; each level name maps to one more layer, so "none" expands 1 layer, "l2"
            // expands 3 and "all" expands int.MaxValue. Unknown values do nothing.
            switch (objParams.GetParameter( "none" ))
            {
                case "all":
                    _folderSelectSingle.ExpandLayers( int.MaxValue );

                    break;

                case "none":
                    _folderSelectSingle.ExpandLayers( 1 );

                    break;

                case "l1":
                    _folderSelectSingle.ExpandLayers( 2 );

                    break;

                case "l2":
                    _folderSelectSingle.ExpandLayers( 3 );

                    break;

                case "l3":
                    _folderSelectSingle.ExpandLayers( 4 );

                    break;

                case "l4":
                    _folderSelectSingle.ExpandLayers( 5 );

                    break;
            }
        }
        private bool ActionCanExpandFolders(object objParam)
        {
            return true;
        }

        //------------------------------------------------------------------------
        private void ActionPreviewCheck(object objParam)
        {
            // Preview check and expand commands forward to the anchor model's own commands, so its
            // rules decide both execution and availability.
            _linksAnchorModel.CommandCheckItems.Execute( objParam );
        }
        private bool ActionCanPreviewCheck(object objParam)
        {
            return _linksAnchorModel.CommandCheckItems.CanExecute( objParam );
        }

        //------------------------------------------------------------------------
        private void ActionPreviewExpand(object objParam)
        {
            _linksAnchorModel.CommandExpandFolders.Execute( objParam );
        }
        private bool ActionCanPreviewExpand(object objParam)
        {
            return _linksAnchorModel.CommandExpandFolders.CanExecute( objParam );
        }

        //------------------------------------------------------------------------
        private void ActionOpenLink(object objParams)
        {
            // The link is opened with an empty BrowserID and sent bubbling up through the zone.
            var linkUrl = objParams as string;
            if (!string.IsNullOrEmpty( linkUrl ))
            {
                Zone.SendOneBubble( this, new MsgOpenBrowserLinks( new OpenLinkRef( ) { LinkUrl = linkUrl, BrowserID = string.Empty } ) );
            }
        }

        #endregion        //------------------------------------------------------------------------

        #region Event process

        //------------------------------------------------------------------------
        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            // The timer disables itself if the tracker has been cleared, in case a tick arrives
            // after TaskTrack was reset.
            if (_trackerLinks == null)
            {
                _timerUpdate.IsEnabled = false;

                return;
            }

            // Status text and position are copied from the tracker on the UI thread at each 100 ms
            // tick.
            ProgressMessage = _trackerLinks.GetStatusMessage( );
            ProgressLinkCount = _trackerLinks.TaskPosition;
        }

        //------------------------------------------------------------------------
        private void _importFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Newly added exchange files start checked, so a file added through the dialog
                    // is selected for import without a further click.
                    foreach (var item in e.NewItems)
                    {
                        var entry = item as ItemCheck<string>;
                        if (entry != null)
                            entry.IsChecked = true;
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    // A Reset carries no item list, so every entry in the collection is checked
                    // instead.
                    foreach (var entry in _importFiles)
                    {
                        entry.IsChecked = true;
                    }

                    break;
            }

            // Adding or removing files changes whether a source exists, so the first-page message
            // is rebuilt.
            Target_UpdateMessage( );
        }

        //------------------------------------------------------------------------
        private void _importFiles_CheckChanged( BoundItemCollection<string, ItemCheck<string>> sender, BoundCheckChangeEventArgs<string> args )
        {
            Target_UpdateMessage( );
        }

        //------------------------------------------------------------------------
        private void _openDocuments_SelectionChanged(BoundItemCollection<VelriTroDocument, ItemSelect<VelriTroDocument>> sender, BoundSelectChangeEventArgs<VelriTroDocument> args)
        {
            // Events without an item are ignored.
            if (args.Item == null)
                return;

            // A different open document becomes the target, so any document previously assigned is
            // released first.
            Target_Close( );
            // Only the item that raised the event stays selected, which keeps SelectedCount at 1
            // as Target_HaveTarget requires.
            _openDocuments.SetSelectedItems( item => Equals( item, args.Item.Model ) );
        }

        //------------------------------------------------------------------------
        private void _linksAnchorModel_LinkCheckChangedChanged(object sender, EventArgs e)
        {
            // Checking or unchecking links changes CanCompleteOperation, so WPF is asked to
            // re-query every command's CanExecute.
            CommandManager.InvalidateRequerySuggested( );
        }

        #endregion        //------------------------------------------------------------------------

        #region Source methods

        //------------------------------------------------------------------------
        private bool Source_HaveSource()
        {
            // A source exists when at least one exchange file is checked; added but unchecked
            // files do not count.
            return ( _importFiles.CheckedCount > 0 );
        }

        #endregion        //------------------------------------------------------------------------

        #region Target methods

        //------------------------------------------------------------------------
        private void Target_CheckSelection()
        {
            // Selects the first open document only when documents exist and none is selected,
            // leaving any existing choice alone.
            if (_openDocuments.Count > 0 && _openDocuments.SelectedCount == 0)
            {
                _openDocuments[0].IsSelected = true;
            }
        }

        //------------------------------------------------------------------------
        private bool Target_HaveTarget()
        {
            switch (_importTarget)
            {
                case ImportTarget.DocumentFile:
                    // A file target is valid when the file exists or when its folder exists, so a
                    // new document can be created there.
                    var targetFileName = _strFilePath.EnsureExtension( ".linker" );
                    if (string.IsNullOrEmpty( targetFileName ))
                        return false;
                    
                    if (IO.File.Exists( targetFileName ))
                        return true;
                    
                    if (IO.Directory.Exists( IO.Path.GetDirectoryName( targetFileName ) ))
                        return true;
                    
                    break;

                case ImportTarget.DocumentOpen:
                    // In open-document mode exactly one selection is required; zero or several
                    // selected entries mean no target.
                    return (_openDocuments.SelectedCount == 1);
            }

            return false;
        }

        //------------------------------------------------------------------------
        private bool? Target_IsNew()
        {
            // Tri-state result: null when not in file mode, when the path is empty or when its
            // folder is missing; false when the file exists; true when only the folder exists.
            if (ImportMode != ImportTarget.DocumentFile)
                return null;

            var targetFileName = _strFilePath;
            if (string.IsNullOrEmpty( targetFileName ))
                return null;

            targetFileName = _strFilePath.EnsureExtension( ".linker" );

            // For example, an existing folder with no matching ".linker" file gives true, and
            // Target_UpdateMessage then reports that a new document will be created.
            if (IO.File.Exists( targetFileName ))
                return false;

            if (IO.Directory.Exists( IO.Path.GetDirectoryName( targetFileName ) ))
                return true;

            return null;
        }

        //------------------------------------------------------------------------
        private bool Target_CanRefine()
        {
            // Refining needs a document with folders and tags to choose from: an existing file or
            // a selected open document; a file still to be created gives false.
            switch (_importTarget)
            {
                case ImportTarget.DocumentFile:
                    var targetFileName = _strFilePath.EnsureExtension( ".linker" );

                    if (IO.File.Exists( targetFileName ))
                        return true;

                    break;

                case ImportTarget.DocumentOpen:
                    return true;
            }

            return false;
        }

        //------------------------------------------------------------------------
        private bool Target_OpenRefine()
        {
            // A target already assigned is reused, so moving between the folder and tag pages does
            // not reopen it.
            if (VelriTroDocument != null)
                return true;

            VelriTroDocument document = null;
            var documentOpened = false;

            var targetFileName = string.Empty;
            switch (_importTarget)
            {
                case ImportTarget.DocumentFile:
                    targetFileName = _strFilePath.EnsureExtension( ".linker" );

                    if (IO.File.Exists( targetFileName ))
                    {
                        // An existing file that is already open is matched by file name ignoring
                        // case and shared, so the same document is not opened twice;
                        // _documentOpened stays false so Target_Close leaves it open.
                        document = _openDocuments.Find( doc => string.Equals( doc.FileName, targetFileName, StringComparison.InvariantCultureIgnoreCase ) );
                        if (document == null)
                        {
                            try
                            {
                                // A document opened here is marked as owned, so Target_Close
                                // closes it later.
                                document = DocumentMacros.OpenDocument( targetFileName );
                                documentOpened = true;
                            }
                            catch (Exception ex)
                            {
                                // When opening fails, the error is logged and shown to the user,
                                // and no document is assigned, so the pickers stay empty.
                                document = null;
                                documentOpened = false;

                                AppLog.Output.WriteError( $"Creating '{targetFileName}'.", ex );

                                var msgShowMessage = new MsgShowMessage( );

                                msgShowMessage.Name = "Contoso VelriTro Error";
                                msgShowMessage.Message = "The following error occurred whilst creating the document:\n\n" + ex.GetInnerException( ).Message;

                                ZoneApplication.Current.Mediator.SendOne( this, msgShowMessage );
                            }
                        }
                    }

                    break;

                case ImportTarget.DocumentOpen:
                    // In open-document mode the first selected entry becomes the target; with no
                    // selection the target stays unset.
                    document = _openDocuments.FirstSelectedEntry()?.Model;

                    break;
            }

            // The owned flag is copied only when a document was found, so a failed open keeps the
            // earlier flag.
            if (document != null)
            {
                VelriTroDocument = document;
                _documentOpened = documentOpened;
            }

            return false;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Returns the target document, creating a new one when the target file does not exist
        /// </summary>
        private VelriTroDocument Target_Check()
        {
            // An assigned target, opened for refining, is returned as is.
            if (VelriTroDocument != null)
                return VelriTroDocument;

            switch (_importTarget)
            {
                case ImportTarget.DocumentFile:
                    var targetFileName = _strFilePath.EnsureExtension(".linker");

                    // For a missing file a new document is created and returned without being
                    // assigned to VelriTroDocument, so Target_Close never closes it; if creation
                    // fails, the error is shown and null is returned.
                    if (!IO.File.Exists( targetFileName ))
                    {
                        try
                        {
                            return DocumentMacros.CreateDocument( targetFileName );
                        }
                        catch (Exception ex)
                        {
                            AppLog.Output.WriteError( $"Creating '{targetFileName}'.", ex );

                            var msgShowMessage = new MsgShowMessage();

                            msgShowMessage.Name = "Contoso VelriTro Error";
                            msgShowMessage.Message = "The following error occurred whilst creating the document:\n\n" + ex.GetInnerException( ).Message;

                            ZoneApplication.Current.Mediator.SendOne( this, msgShowMessage );
                        }
                    }

                    break;

                case ImportTarget.DocumentOpen:
                    break;
            }

            // Reached for an existing file that was never opened, for open-document mode without
            // an assigned document, and after a failed creation; the import parameters then get no
            // target document.
            return null;
        }

        //------------------------------------------------------------------------
        private void Target_Close()
        {
            if (VelriTroDocument == null)
                return;

            // Only a document this model opened itself is closed; shared open documents are just
            // released.
            if (_documentOpened)
            {
                _documentOpened = false;
                _linkerDocument.Close();
            }

            // Clearing through the setter also detaches the folder and tag pickers and refreshes
            // the password status.
            VelriTroDocument = null;
        }

        //------------------------------------------------------------------------
        private void Target_UpdateMessage( )
        {
            var sb = new StringBuilder( );

            // The source line reports either no files at all or files with none checked; with a
            // checked file no source line is added.
            if (_importFiles.Count == 0)
            {
                sb.Append( "Please add a source VelriTro exchange file" );
            }
            else if (_importFiles.CheckedCount == 0)
            {
                sb.Append( "Please select a source VelriTro exchange file" );
            }

            switch (_importTarget)
            {
                case ImportTarget.DocumentFile:
                    // The target line follows Target_IsNew; each later line is preceded by a line
                    // break only when text is already present. For example, no files and a valid
                    // new path give the add-file line, a line break, then the new-document line.
                    var isNew = Target_IsNew();
                    if ( isNew != null )
                    {
                        if ( isNew.GetValueOrDefault( ) )
                        {
                            if ( sb.Length > 0 )
                                sb.AppendLine( );
                            sb.Append( "A new VelriTro document will be created" );
                        }
                        else
                        {
                            if ( sb.Length > 0 )
                                sb.AppendLine( );
                            sb.Append( "The VelriTro document will be opened" );
                        }
                    }
                    else
                    {
                        if ( sb.Length > 0 )
                            sb.AppendLine( );
                        sb.Append( "Please enter a VelriTro document file" );
                    }

                    break;

                // Open-document mode adds no target line, so with a checked source the message is
                // empty and hidden.
                case ImportTarget.DocumentOpen:
                    break;
            }

            // Assigning the text also updates ShowImportMessage through the ImportMessage setter.
            ImportMessage = sb.ToString( );
        }

        #endregion        //------------------------------------------------------------------------
         
        #region Preview links and tags

        //------------------------------------------------------------------------
        private void Source_CheckFetch()
        {
            // Download the links if necessary
            if (_listLinks == null)
                StartImportExtract( _importFiles.GetCheckedItems().ToArray() );
        }

        #endregion        //------------------------------------------------------------------------

        #region Background operation

        //------------------------------------------------------------------------
        /// <summary>
        /// Checks if some background operation is running
        /// </summary>
        private bool Background_IsActive()
        {
            return _trackerLinks != null;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Cancels the current background operation
        /// </summary>
        private void Background_Cancel( bool killData )
        {
            // Cancel is requested on the tracker, but the tracker stays set until the completion
            // callback clears TaskTrack, so Background_IsActive remains true until then.
            if ( _trackerLinks != null )
                _trackerLinks.Cancel( );

            if ( killData )
            {
                // Discarding the cached links makes the next visit to the preview start a fresh
                // extraction.
                _listLinks = null;
            }
        }

        #endregion        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        #region Secret methods

        //------------------------------------------------------------------------
        private void Secret_UpdateStatus( )
        {
            // May need to open the new/existing document
            if ( _linkerDocument == null && Target_HaveTarget( ) )
            {
                // An unopened target cannot report its secrets yet, so the status invites a click
                // on the password command, which opens it.
                PasswordStatus = "Click to check";

                return;
            }

            var secrets = _linkerDocument?.Secrets;
            if ( secrets == null )
            {
                PasswordStatus = "Not available";

                return;
            }

            // Status order: an available key first, then a stored hash meaning a password must be
            // entered, otherwise no password has been configured for the document.
            if ( secrets.HaveKey )
            {
                PasswordStatus = "Available";
            }
            else if ( secrets.HaveHash )
            {
                PasswordStatus = "To import enter password";
            }
            else
            {
                PasswordStatus = "To import configure password";
            }
        }

        //------------------------------------------------------------------------
        private bool Secret_CheckKey()
        {
            var secrets = _linkerDocument?.Secrets;
            if ( secrets == null )
                return false;

            // Without a key, a stored hash leads to an inline password prompt for this document,
            // and no hash leads to the document maintenance options page.
            if ( secrets.HaveKey == false )
            {
                if ( secrets.HaveHash )
                {
                    // Prompt for password
                    var enterPasswordParams = new EnterPasswordParams
                    {
                        Mode = PasswordMode.Enter,
                        Document = _linkerDocument
                    };

                    ViewManager.ShowViewInline<WindowEnterPasswordModel>( this, re => re.Parameters = enterPasswordParams );
                }
                else
                {
                    // Redirect to the option page
                    ZoneApplication.Current.Mediator.SendOne( this, ( ) => new MsgShowOptions( OptionPage.Doc_Maintenance, _linkerDocument ) );
                }
            }

            // HaveKey is read again after the prompt or options page, so the result reflects any
            // key set while it was shown.
            return ( secrets.HaveKey );
        }

        #endregion        //------------------------------------------------------------------------
        
        #region Update browser message

        //------------------------------------------------------------------------
        private void UpdateMessage()
        {
            // Sets the description text for each of the four pages; it runs on every page change
            // and when Parameters is assigned.
            switch (_importPage)
            {
                case ImportPage.SelectTarget:
                    ImportDescription = "Select the exchange file from which to import and target document";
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

        #endregion        //------------------------------------------------------------------------
        #region Asynchronous fetch

        //------------------------------------------------------------------------
        private void StartImportExtract( string[] strSourcePaths )
        {
            // The returned tracker is stored through TaskTrack, which starts the progress timer;
            // the callback receives the tracker when extraction ends.
            TaskTrack = AsyncExchangeShared.StartImportExtract( strSourcePaths, null, ImportSource.SingleFile, AsyncImportExtractComplete );
        }

        //------------------------------------------------------------------------
        private void AsyncImportExtractComplete( ITracker<ImportExtractResult> tracker )
        {
            // BeginInvoke queues the handling onto the application's UI dispatcher, so bound
            // properties change on the UI thread whatever thread runs the callback.
            Delegate invokeDelegate = new Action<ITracker<ImportExtractResult>>( SyncImportExtractComplete );
            System.Windows.Application.Current.Dispatcher.BeginInvoke( invokeDelegate,
                                                                                new object[] { tracker } );
        }
        private void SyncImportExtractComplete( ITracker<ImportExtractResult> tracker )
        {
            // With no anchor model there is no preview to fill, so the result is dropped.
            if ( _linksAnchorModel == null )
            {
                return;
            }

            ImportExtractResult result = null;

            // Clearing TaskTrack stops the progress timer and makes Background_IsActive false,
            // which can enable the import.
            TaskTrack = null;
            result = tracker?.Result;

            if ( result != null )
            {
                // The raw links are cached so that IncludeFolders changes can rebuild the tree
                // without extracting again.
                _listLinks = result.Links;
                _linksAnchorModel.Links = LinkExToTreeMapper.Transform( _listLinks, IncludeFolders, false );

                // An empty result leaves an empty tree and a message instead, and
                // CanCompleteOperation stays false because no link can be checked.
                if ( _listLinks.Count == 0 )
                {
                    ImportMessage = "No links found.";
                }
            }

            // Commands are re-queried because completion changes whether Import can run.
            CommandManager.InvalidateRequerySuggested( );
        }

        #endregion        //------------------------------------------------------------------------
        #region Persistence (Load/Save)

        //------------------------------------------------------------------------
        private void SettingsLoad()
        {
            // Defaults apply when no setting is stored: an empty path and folders included in the
            // preview.
            _strFilePath = ViewSettings.GetValue<string>( "FilePath", string.Empty );
            _bIncludeFolders = ViewSettings.GetValue<bool>( "IncludeFolders", true );
        }

        //------------------------------------------------------------------------
        private void SettingsSave()
        {
            // The path is saved with its ".linker" extension, so the next session starts with a
            // full file name.
            var fileName = _strFilePath.EnsureExtension( ".linker" );

            ViewSettings[ "FilePath" ] = fileName;
            ViewSettings[ "IncludeFolders" ] = _bIncludeFolders;
        }

        #endregion        //------------------------------------------------------------------------

        #region Operations

        //------------------------------------------------------------------------
        private void UpdateReturnParams( )
        {
            // Target_Check supplies the document opened for refining, or a newly created one for a
            // missing file.
            _importParams.TargetDocument = Target_Check( );

            // The checked links are wrapped in a ReadOnlySet before being handed to the caller.
            _importParams.LinksChecked = new ReadOnlySet<LinkEx>( _linksAnchorModel.LinksChecked, true );
            _importParams.FolderSelected = _folderSelectSingle.Parameters?.FolderSelected;
            // Folder and tags are null when the pickers have no parameters, as when a new file
            // target skipped the refine pages.
            _importParams.TagsSelected = _tagSelect.Parameters?.MakeTagPath( );
        }

        #endregion        //------------------------------------------------------------------------
    }
}
