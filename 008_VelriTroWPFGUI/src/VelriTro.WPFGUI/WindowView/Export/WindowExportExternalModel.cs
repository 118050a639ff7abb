/*
 * Runs a four-page export wizard that gathers the link source, the optional folder or tag filter,
 * the output format, the target and the include options. It then writes those choices back into
 * the ExportParams object it was given. Assigning Parameters hands the document to the folder and
 * tag picker models and chooses a starting source from the current selection. Any change of source
 * or of picked folders or tags raises a stale-path flag, and reaching SelectTarget turns that flag
 * into a freshly built file name. CompleteOperation("Export") saves the options through
 * ViewSettings and then fills in the parameters, so Parameters must be set before the wizard is
 * used.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Structure;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.WindowView.EnterPassword;
using VelriTro.WPFGUI.WindowView.EnterPassword.Constant;
using VelriTro.WPFGUI.WindowView.EnterPassword.Params;
using VelriTro.WPFGUI.WindowView.Export.Params;
using VelriTro.WPFGUI.WindowView.Options.Constants;
using VelriTro.WPFGUI.WindowView.Shared;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Collections.TreeNamed;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WPFGUI.Messages;

namespace VelriTro.WPFGUI.WindowView.Export
{
    public class WindowExportExternalModel : VelriTroWindowViewModel
    {
        // ---------------------------------------------------------------
        // Enumerations
        // ---------------------------------------------------------------

        #region Enumerations

        public enum ExportPage
        {
            /// <summary>
            /// Declaration order sets PageIndex: SelectSource is 0, SelectFolder 1, SelectTags 2
            /// and SelectTarget 3, so reordering these values changes the index the view receives.
            /// </summary>
            SelectSource,
            SelectFolder,
            SelectTags,
            SelectTarget,
        }
        #endregion
        // ---------------------------------------------------------------
        // Members
        // ---------------------------------------------------------------

        #region Members

        // general

        ExportParams              _exportParams;

        // parameters

        ExportSource              _exportSource        = ExportSource.View;
        /// <summary>
        /// SettingsLoad passes these initial values to ViewSettings.GetValue as the values to fall
        /// back on for the Source, Format and Target keys.
        /// </summary>
        ExportFormat              _exportFormat        = ExportFormat.Exchange;
        /// <summary>
        /// Marks the suggested file path as stale. It is set when ExportSource changes or when
        /// picked folders or tags change, and SettingsLoad also sets it when the stored path names
        /// an existing file. It is consumed once when CurrentPage becomes SelectTarget.
        /// </summary>
        bool                      _updateFilePath;
        ExportTarget              _exportTarget        = ExportTarget.File;

        // ui status

        ExportPage                _exportPage;
        /// <summary>
        /// Holds the per-page instruction text that UpdateMessage picks, while _strExportMessage
        /// holds validation feedback that is shown only when it is non-empty.
        /// </summary>
        string                    _strExportDescription;
        string                    _strExportMessage;

        // out

        bool                      _bIncludeSubFolders  = true;
        string                    _strFilePath;
        bool                      _bIncludeFolderTree  = true;
        bool                      _bIncludeFolders     = true;
        bool                      _bIncludeTags        = true;
        bool                      _bIncludeNotes       = true;
        /// <summary>
        /// This flag is neither loaded nor saved by the settings methods, so it starts as false
        /// each time the model is created.
        /// </summary>
        bool                      _bIncludeNotesSecret = false;
        /// <summary>
        /// Set back to null whenever ExportTarget changes.
        /// </summary>
        TreeRoot<LinkEx>          _listLinksAnchor;
        string                    _strPasswordStatus;
        /// <summary>
        /// The pickers are created once in the constructor and are readonly, so the event handlers
        /// attached there stay on the same collections until DisposeObject removes them.
        /// </summary>
        readonly FolderSelectMultiModel   _folderSelectMulti;
        readonly TagSelectModel   _tagSelect;

        // commands

        RelayCommand              _cmdBrowseFile;
        RelayCommand              _cmdUpdatePassword;
        RelayCommand              _cmdPrevious;
        RelayCommand              _cmdNext;

        #endregion
        // ---------------------------------------------------------------
        // Construction
        // ---------------------------------------------------------------

        #region Construction

        public WindowExportExternalModel()
        {
            // SettingsLoad writes plain fields only, so it can run before the pickers exist and it
            // raises no change notifications. It writes _strFilePath directly, which skips the
            // cleaning done in the FilePath setter.
            SettingsLoad();

            // create lists

            _folderSelectMulti = new FolderSelectMultiModel();
            _tagSelect = new TagSelectModel();

            // subscribe

            _folderSelectMulti.FoldersSelected.CollectionChanged += FoldersSelected_CollectionChanged;
            _tagSelect.TagsSelected.CollectionChanged            += TagsSelected_CollectionChanged;
        }

        protected override void DisposeObject()
        {
            // unsubscribe

            _folderSelectMulti.FoldersSelected.CollectionChanged -= FoldersSelected_CollectionChanged;
            _tagSelect.TagsSelected.CollectionChanged            -= TagsSelected_CollectionChanged;

            // clear

            Parameters = null;

            base.DisposeObject();
        }
        #endregion
        // ---------------------------------------------------------------
        // Properties
        // ---------------------------------------------------------------

        #region Properties - General

        public ExportParams Parameters
        {
            get => _exportParams;
            set
            {
                // Assigning the object that is already held does nothing, so the starting source
                // is not chosen again for the same parameters.
                if (!Equals(_exportParams, value))
                {
                    if (_exportParams != null)
                    {
                        // Clears the old document from both pickers before they are given the new
                        // one.
                        _folderSelectMulti.Parameters = null;
                        _tagSelect.Parameters = null;
                    }

                    _exportParams = value;

                    if (_exportParams != null)
                    {
                        _folderSelectMulti.Parameters = new FolderSelectMultiParams(_exportParams.Document, false);
                        _tagSelect.Parameters = new TagSelectParams(_exportParams.Document, false);
                    }

                    // selection

                    if (SourceSelectionEnabled)
                    {
                        // The chosen source replaces the one read from settings. A selection with
                        // at least one selected link gives Selection; otherwise, any links in the
                        // selection give View; otherwise Folder is used. For example, a selection
                        // with SelectionCount 0 and LinkCount 5 gives View.
                        ExportSource = ExportSource.Selection;
                    }
                    else if (SourceViewEnabled)
                    {
                        ExportSource = ExportSource.View;
                    }
                    else
                    {
                        ExportSource = ExportSource.Folder;
                    }

                    // update

                    RaisePropertyChanged(nameof(SourceSelectionEnabled));
                    // These properties are computed from _exportParams, so they are raised by hand
                    // after the swap.
                    RaisePropertyChanged(nameof(SourceViewEnabled));
                    RaisePropertyChanged(nameof(FolderSelectMulti));
                    RaisePropertyChanged(nameof(TagSelect));

                    // update status

                    UpdateMessage();
                    // Refreshes PasswordStatus for the new document's secrets, or reports "Not
                    // available" when there are none.
                    Secret_UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Exposes the enum's numeric value (0 to 3) for the view.
        /// </summary>
        public int PageIndex => (int) _exportPage;

        public ExportPage CurrentPage
        {
            get => _exportPage;
            set
            {
                if (SetAndNotify(ref _exportPage, value))
                {
                    // The flag is cleared before FilePath is assigned, so the path is rebuilt only
                    // once per stale period. MakeExportPath dereferences _exportParams.Document,
                    // so this branch assumes Parameters is set.
                    if (_exportPage == ExportPage.SelectTarget && _updateFilePath)
                    {
                        _updateFilePath = false;
                        // The built name passes through the FilePath setter and so gets
                        // CleanExportName for the current format.
                        FilePath = MakeExportPath();
                    }

                    RaisePropertyChanged(nameof(ExportTitle));
                    RaisePropertyChanged(nameof(PageIndex));

                    // update

                    UpdateMessage();
                }
            }
        }

        public string ExportTitle
        {
            get
            {
                StringBuilder bld = new StringBuilder();

                // Uses the enum name run through AddSpace, so "SelectTarget" is the input for the
                // page title.
                bld.Append((_exportPage).ToString().AddSpace());
                return bld.ToString();
            }
        }

        public string ExportDescription
        {
            get => _strExportDescription;
            set => SetAndNotify(ref _strExportDescription, value);
        }

        public string ExportMessage
        {
            get => _strExportMessage;
            set
            {
                // ShowExportMessage is computed from this field, so it is raised only when the
                // message actually changes.
                if (SetAndNotify(ref _strExportMessage, value))
                {
                    RaisePropertyChanged(nameof(ShowExportMessage));
                }
            }
        }

        public bool ShowExportMessage => !String.IsNullOrEmpty(_strExportMessage);

        public ExportSource ExportSource
        {
            get => _exportSource;
            set
            {
                if (SetAndNotify(ref _exportSource, value))
                {
                    // Only marks the path stale. The path itself is rebuilt later, when
                    // SelectTarget is entered.
                    _updateFilePath = true;
                }
            }
        }

        /// <summary>
        /// Both flags are false without parameters or without a selection object. View needs any
        /// links at all (LinkCount), while Selection needs selected ones (SelectionCount).
        /// </summary>
        public bool SourceViewEnabled
        {
            get
            {
                if (_exportParams == null) return false;

                if (_exportParams.Selection == null) return false;

                return _exportParams.Selection.LinkCount > 0;
            }
        }

        public bool SourceSelectionEnabled
        {
            get
            {
                if (_exportParams == null) return false;

                if (_exportParams.Selection == null) return false;

                return _exportParams.Selection.SelectionCount > 0;
            }
        }

        #endregion
        #region Properties - Destination

        public ExportFormat ExportFormat
        {
            get => _exportFormat;
            set
            {
                if (SetAndNotify(ref _exportFormat, value))
                {
                    // Reassigning the same value runs the setter again, so the current path is
                    // re-cleaned by CleanExportName for the newly chosen format.
                    FilePath = FilePath;
                    
                    // switches

                    RaisePropertyChanged(nameof(EnableIncludeFolderTree));
                    // The four Enable flags are computed from _exportFormat, so all of them are
                    // raised when the format changes.
                    RaisePropertyChanged(nameof(EnableIncludeFolders));
                    RaisePropertyChanged(nameof(EnableIncludeTags));
                    RaisePropertyChanged(nameof(EnableIncludeNotes));
                }
            }
        }

        public ExportTarget ExportTarget
        {
            get => _exportTarget;
            set
            {
                if (SetAndNotify(ref _exportTarget, value))
                {
                    // Changing the target drops any anchor tree and refreshes whether the path box
                    // is enabled.
                    AnchorLinks = null;
                    RaisePropertyChanged(nameof(FilePathEnabled));
                }
            }
        }

        public string FilePath
        {
            get => _strFilePath;
            set
            {
                // Every assignment is normalised for the current format, so the stored value can
                // differ from the one assigned.
                string strValue = ExchangeProcessor.CleanExportName(_exportFormat, value);

                SetAndNotify(ref _strFilePath, strValue);
            }
        }

        public bool FilePathEnabled => _exportTarget == ExportTarget.File;

        public bool IncludeSubFolders
        {
            get => _bIncludeSubFolders;
            set => SetAndNotify(ref _bIncludeSubFolders, value);
        }

        /// <summary>
        /// Each format enables a fixed set of switches. For example, Csv enables folders, tags and
        /// notes but not the folder tree, while AnchorText enables none of the four.
        /// </summary>
        public bool EnableIncludeFolderTree => _exportFormat == ExportFormat.Bookmark ||
                                               _exportFormat == ExportFormat.XmlCrossRef ||
                                               _exportFormat == ExportFormat.Xml;

        public bool EnableIncludeFolders => _exportFormat == ExportFormat.Exchange ||
                                            _exportFormat == ExportFormat.Xml ||
                                            _exportFormat == ExportFormat.Csv;

        public bool EnableIncludeTags => _exportFormat == ExportFormat.Exchange ||
                                         _exportFormat == ExportFormat.Xml ||
                                         _exportFormat == ExportFormat.XmlCrossRef ||
                                         _exportFormat == ExportFormat.Bookmark ||
                                         _exportFormat == ExportFormat.Csv;

        public bool EnableIncludeNotes => _exportFormat == ExportFormat.Exchange ||
                                          _exportFormat == ExportFormat.Xml ||
                                          _exportFormat == ExportFormat.Bookmark || 
                                          _exportFormat == ExportFormat.Csv;

        public bool IncludeFolderTree
        {
            get => _bIncludeFolderTree;
            set => SetAndNotify(ref _bIncludeFolderTree, value);
        }

        public bool IncludeFolders
        {
            get => _bIncludeFolders;
            set => SetAndNotify(ref _bIncludeFolders, value);
        }

        public bool IncludeTags
        {
            get => _bIncludeTags;
            set => SetAndNotify(ref _bIncludeTags, value);
        }

        public bool IncludeNotes
        {
            get => _bIncludeNotes;
            set => SetAndNotify(ref _bIncludeNotes, value);
        }

        public bool IncludeNotesSecret
        {
            get => _bIncludeNotesSecret;
            set => SetAndNotify(ref _bIncludeNotesSecret, value);
        }

        public string PasswordStatus
        {
            get => _strPasswordStatus;
            set => SetAndNotify(ref _strPasswordStatus, value);
        }

        /// <summary>
        /// False when the parameters, the document or its secrets are null. It is true only once a
        /// key is held.
        /// </summary>
        public bool HavePassword => _exportParams?.Document?.Secrets is { HaveKey: true };

        public TreeRoot<LinkEx> AnchorLinks
        {
            get => _listLinksAnchor;
            set
            {
                // Uses Equals and raises the change by hand instead of calling SetAndNotify; the
                // result is the same.
                if (!Equals(_listLinksAnchor, value))
                {
                    _listLinksAnchor = value;
                    RaisePropertyChanged(nameof(AnchorLinks));
                }
            }
        }

        public FolderSelectMultiModel FolderSelectMulti => _folderSelectMulti;

        public TagSelectModel TagSelect => _tagSelect;

        #endregion
        // --------------------------------------------------------------------
        // Overrides
        // --------------------------------------------------------------------

        #region Overrides

        public bool? CompleteOperation(string parameter)
        {
            // Only "Export" does any work. It saves settings first and then copies the wizard's
            // choices into _exportParams. Any other parameter returns false and changes nothing.
            if (parameter == "Export")
            {
                // update settings

                SettingsSave();

                // create return params

                UpdateReturnParams();

                // complete operation

                return true;
            }

            // base

            return false;
        }

        public bool CanCompleteOperation(string parameter)
        {
            if (parameter == "Export")
            {
                // Export is offered only on the last page with a valid destination. Calling
                // Dest_IsValid also rewrites ExportMessage, so each query refreshes the shown
                // warning or error. Any other parameter returns true.
                return _exportPage == ExportPage.SelectTarget && Dest_IsValid();
            }

            // base

            return true;
        }
        #endregion
        // --------------------------------------------------------------------
        // Commands - Properties
        // --------------------------------------------------------------------

        #region Commands - Properties

        public RelayCommand CommandBrowseFile => _cmdBrowseFile ?? (_cmdBrowseFile = new RelayCommand(ActionBrowseFile, ActionCanBrowseFile));

        /// <summary>
        /// Each command is created on its first read and then cached in its field.
        /// </summary>
        public RelayCommand CommandUpdatePassword => _cmdUpdatePassword ?? (_cmdUpdatePassword = new RelayCommand(ActionUpdatePassword, CanUpdatePassword));

        public RelayCommand CommandPrevious => _cmdPrevious ?? (_cmdPrevious = new RelayCommand(ActionPrevious, ActionCanPrevious));

        public RelayCommand CommandNext => _cmdNext ?? (_cmdNext = new RelayCommand(ActionNext, ActionCanNext));
        #endregion
        // ---------------------------------------------------------------
        // Commands - Workers
        // ---------------------------------------------------------------

        #region Commands - Workers

        private void ActionBrowseFile(object objParams)
        {
            // The format-specific entry is placed in front of "All Files", so it is listed first.
            // For Csv the filter becomes "CSV File (*.csv)|*.csv|All Files (*.*)|*.*", and any
            // format without a case keeps only "All Files".
            string filter = "All Files (*.*)|*.*";

            switch (_exportFormat)
            {
                case ExportFormat.Bookmark:
                case ExportFormat.XmlCrossRef:
                case ExportFormat.AnchorText:
                    filter = "HTML Documents (*.htm,*.html)|*.htm;*.html|" + filter;
                    break;
                case ExportFormat.Xml:
                    filter = "XML Document (*.xml)|*.xml|" + filter;
                    break;
                case ExportFormat.Exchange:
                    filter = "VelriTro Exchange File (*.lnkxch)|*.lnkxch|" + filter;
                    break;
                case ExportFormat.Csv:
                    filter = "CSV File (*.csv)|*.csv|" + filter;
                    break;
            }

            // ActionCanBrowseFile already disables the command for other targets. This check also
            // keeps a direct call from opening the dialog.
            if (_exportTarget == ExportTarget.File)
            {
                // show save as

                MsgShowSaveFile msgSaveAs = new MsgShowSaveFile
                    {
                        Title = "Export Link File",
                        Filter = filter,
                        FileName = FilePath,
                    };

                // The path is taken only when the mediator delivered the message and the dialog
                // reported Proceed. The chosen name then goes through the FilePath setter's
                // cleaning.
                if (WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Mediator.SendOne(this, msgSaveAs) && msgSaveAs.Proceed)
                {
                    FilePath = msgSaveAs.FileName;
                }
            }
        }

        private bool ActionCanBrowseFile(object objParam)
        {
            if (_exportTarget == ExportTarget.File)
            {
                return true;
            }

            return false;
        }

        private void ActionUpdatePassword(object objParam)
        {
            // Status and HavePassword are refreshed only if a key is held after Secret_CheckKey
            // returns; otherwise they are left as they were.
            if (_exportParams?.Document?.Secrets != null)
            {
                if (Secret_CheckKey())
                {
                    Secret_UpdateStatus();
                    RaisePropertyChanged(nameof(HavePassword));
                }
            }
        }

        private bool CanUpdatePassword(object objParam)
        {
            // Enabled only while the document has secrets but no key, so the command turns off
            // once a key is held.
            return _exportParams?.Document?.Secrets is { HaveKey: false };
        }

        private void ActionPrevious(object objParams)
        {
            // Folder and tag pages always return to SelectSource. SelectTarget returns to
            // whichever page the current source passed through on the way forward. SelectSource
            // has no case, so nothing happens there.
            switch (_exportPage)
            {
                case ExportPage.SelectFolder:

                    CurrentPage = ExportPage.SelectSource;

                    break;
                case ExportPage.SelectTags:

                    CurrentPage = ExportPage.SelectSource;

                    break;
                case ExportPage.SelectTarget:

                    // Mirrors the routing in ActionNext: Folder came through SelectFolder, Tag
                    // through SelectTags, and the other sources went straight from SelectSource.
                    switch (_exportSource)
                    {
                        case ExportSource.Document:
                        case ExportSource.Selection:
                        case ExportSource.View:
                        case ExportSource.LandingZone:

                            CurrentPage = ExportPage.SelectSource;

                            break;

                        case ExportSource.Folder:

                            CurrentPage = ExportPage.SelectFolder;

                            break;

                        case ExportSource.Tag:

                            CurrentPage = ExportPage.SelectTags;

                            break;
                    }

                    break;
            }
        }

        private bool ActionCanPrevious(object objParam)
        {
            // Going back is allowed from every page except the first.
            switch (_exportPage)
            {
                case ExportPage.SelectFolder:
                case ExportPage.SelectTags:
                case ExportPage.SelectTarget:

                    return true;
            }

            return false;
        }

        private void ActionNext(object objParam)
        {
            switch (_exportPage)
            { 
                case ExportPage.SelectSource:

                    // Only Folder and Tag need a picker page; the other sources go straight to
                    // SelectTarget.
                    switch (_exportSource)
                    {
                        case ExportSource.Document:
                        case ExportSource.Selection:
                        case ExportSource.View:
                        case ExportSource.LandingZone:

                            CurrentPage = ExportPage.SelectTarget;

                            break;

                        case ExportSource.Folder:

                            CurrentPage = ExportPage.SelectFolder;

                            break;

                        case ExportSource.Tag:

                            CurrentPage = ExportPage.SelectTags;

                            break;
                    }

                    break;

                case ExportPage.SelectFolder:

                    CurrentPage = ExportPage.SelectTarget;

                    break;

                case ExportPage.SelectTags:

                    CurrentPage = ExportPage.SelectTarget;

                    break;
            }
        }

        private bool ActionCanNext(object objParam)
        {
            // Without parameters Next is disabled on every page, which also keeps Source_Selected
            // away from pickers that have no parameters.
            if (_exportParams == null) return false;

            switch (_exportPage)
            {
                case ExportPage.SelectSource :

                    // Querying CanExecute on the first page clears any validation text left from a
                    // later page.
                    ExportMessage = String.Empty;
                    return true;
                        
                case ExportPage.SelectFolder :

                    // Validates the pick and, as a side effect, sets or clears ExportMessage.
                    return Source_Selected();

                case ExportPage.SelectTags:

                    return Source_Selected();

                case ExportPage.SelectTarget:

                    // The last page has no Next; it is finished through CompleteOperation instead.
                    return false;
            }

            return false;
        }
        #endregion
        #region Commands - Support

        /// <summary>
        /// Folder and Tag sources need at least one entry in the picker's Parameters collection,
        /// and failing that sets an explanatory message. Every other source passes, and success
        /// clears the message. The picker Parameters are dereferenced, so they must have been set
        /// through the Parameters setter.
        /// </summary>
        private bool Source_Selected()
        {
            switch (_exportSource)
            {
                case ExportSource.Folder:

                    if (_folderSelectMulti.Parameters.FoldersSelected.Count == 0)
                    {
                        ExportMessage = "At least one folder needs to be selected";

                        return false;
                    }

                    break;

                case ExportSource.Tag:

                    if (_tagSelect.Parameters.TagsSelected.Count == 0)
                    {
                        ExportMessage = "At least one tag needs to be selected";

                        return false;
                    }

                    break;
            }

            ExportMessage = String.Empty;

            return true;
        }

        private bool Dest_IsValid()
        {
            bool result = true;
            string strMesg = String.Empty;

            switch (_exportTarget)
            {
                case ExportTarget.File:

                    // An invalid path for the chosen format makes the result false.
                    if (!ExchangeProcessor.ExportPathIsValid(_exportFormat, _strFilePath))
                    {
                        strMesg = "A valid file needs to be chosen";
                        result = false;
                    }

                    // check if the file exists

                    if (File.Exists(_strFilePath))
                    {
                        strMesg = "The file '" + _strFilePath + "' exists and will be overwritten";
                    }

                    break;

                // A Window target needs no path and always passes with an empty message.
                case ExportTarget.Window:
                    break;
            }

            // The message is always assigned, so a valid destination clears earlier feedback.
            ExportMessage = strMesg;

            return result;
        }

        private void FoldersSelected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _updateFilePath = true;
        }

        private void TagsSelected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _updateFilePath = true;
        }

        /// <summary>
        /// Chooses the instruction text for the current page. It is called whenever the page or the
        /// parameters change.
        /// </summary>
        private void UpdateMessage()
        {
            switch (_exportPage)
            {
                case ExportPage.SelectSource:
                    
                    ExportDescription = "Choose the source of the links to export";
                    break;

                case ExportPage.SelectFolder:
                    
                    ExportDescription = "Select a folder containing the links to export";
                    break;

                case ExportPage.SelectTags:
                    
                    ExportDescription = "Select the tags attached to the links to export";
                    break;

                case ExportPage.SelectTarget:
                    
                    ExportDescription = "Choose the export output format and options";
                    break;
            }
        }

        /// <summary>
        /// Builds a suggested path. The folder comes from the current FilePath and falls back to
        /// the user's Personal folder when that folder is missing or cannot be read. The name is
        /// the document file name without its extension plus a suffix for the source; for a Folder
        /// source with "A" and "B" and a document file "Work.dat", it becomes "Work - A, B".
        /// CleanFileName("-") is then applied to that name, and no extension is appended here.
        /// </summary>
        private string MakeExportPath()
        {
            string strPath;
            StringBuilder bld = new StringBuilder();

            // Counts the non-empty names appended so far. The first name is preceded by " - " and
            // every later one by ", ", and empty entries are skipped.
            int iCent = 0;

            try
            {
                // GetDirectoryName can throw for a malformed path. A null or empty path leads to a
                // result that fails the Directory.Exists check, so the Personal folder is used
                // instead.
                strPath = Path.GetDirectoryName(_strFilePath);
            }
            catch
            {
                strPath = string.Empty;
            }

            if (Directory.Exists(strPath) == false)
            {
                strPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // Document has no case below, so a document export uses the bare file name.
            bld.Append(Path.GetFileNameWithoutExtension(_exportParams.Document.FileName));

            switch (_exportSource)
            {
                case ExportSource.Selection:

                    bld.Append(" - Selection");
                    break;

                case ExportSource.View:
                    
                    bld.Append(" - View");
                    break;

                case ExportSource.LandingZone:
                    
                    bld.Append(" - Landing Zone");
                    break;

                case ExportSource.Folder:

                    foreach (String strFolder in _folderSelectMulti.Parameters.FoldersSelected)
                    {
                        if (!String.IsNullOrEmpty(strFolder))
                        {
                            if (iCent == 0)
                            {
                                bld.Append(" - ");
                            }
                            else
                            {
                                bld.Append(", ");
                            }

                            bld.Append(strFolder);

                            iCent++;
                        }
                    }

                    break;

                case ExportSource.Tag:

                    foreach(String strTag in _tagSelect.Parameters.TagsSelected)
                    {
                        if(!String.IsNullOrEmpty(strTag))
                        {
                            if(iCent == 0)
                            {
                                bld.Append(" - ");
                            }
                            else
                            {
                                bld.Append(", ");
                            }

                            bld.Append(strTag);

                            iCent++;
                        }
                    }

                    break;
            }

            return Path.Combine(strPath, bld.ToString().CleanFileName("-"));
        }

        private void Secret_UpdateStatus()
        {
            // The checks run in order: no secrets, key held, password hash present, and finally
            // neither, which means no password has been set up.
            SecretManager secrets = _exportParams?.Document?.Secrets;
            if  (secrets == null)
            {
                PasswordStatus = "Not available";

                return;
            }

            if (secrets.HaveKey)
            {
                PasswordStatus = "Available";

                return;
            }

            if (secrets.HaveHash)
            {
                PasswordStatus = "To export enter password";

                return;
            }
            
            PasswordStatus = "To export configure password";
        }

        /// <summary>
        /// With a stored hash, it opens the inline password view for the document; without one, it
        /// asks the mediator to show the options page at Doc_Maintenance. The result is HaveKey
        /// read after those calls, so it is true only if a key is held by then.
        /// </summary>
        private bool Secret_CheckKey()
        {
            SecretManager secrets = _exportParams?.Document?.Secrets;
            if (secrets == null) return false;

            if (!secrets.HaveKey)
            {
                if (secrets.HaveHash)
                {
                    // enter password

                    EnterPasswordParams passwordParams = new EnterPasswordParams
                        {
                            Mode = PasswordMode.Enter,
                            Document = _exportParams.Document,
                        };

                    ViewManager.ShowViewInline<WindowEnterPasswordModel>(this, re =>
                        {
                            re.Parameters = passwordParams;
                        }
                    );
                }
                else
                {
                    WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Mediator.SendOne(this, () => new MsgShowOptions(OptionPage.Doc_Maintenance));
                }
            }

            return secrets.HaveKey;
        }
        #endregion
        #region Settings

        /// <summary>
        /// Fields are written directly, without notifications or FilePath cleaning.
        /// IncludeNotesSecret is not read, so it keeps its false initial value.
        /// </summary>
        private void SettingsLoad()
        {
            // read settings

            _exportSource        = ViewSettings.GetValue("Source",           _exportSource);
            _exportFormat        = ViewSettings.GetValue("Format",           _exportFormat);
            _exportTarget        = ViewSettings.GetValue("Target",           _exportTarget);

            _strFilePath         = ViewSettings.GetValue("FilePath",         String.Empty);
            _bIncludeSubFolders  = ViewSettings.GetValue("IncludeSubFolders", true);
            _bIncludeFolderTree  = ViewSettings.GetValue("IncludeFolderTree", true);
            _bIncludeFolders     = ViewSettings.GetValue("IncludeFolders",    true);
            _bIncludeTags        = ViewSettings.GetValue("IncludeTags",       true);
            _bIncludeNotes       = ViewSettings.GetValue("IncludeNotes",      true);

            // A stored path that points at an existing file causes a new name to be built on the
            // first arrival at SelectTarget; otherwise the stored path is kept until the source or
            // the picks change.
            _updateFilePath      = File.Exists(_strFilePath);
        }

        /// <summary>
        /// Uses the same keys that SettingsLoad reads. IncludeNotesSecret is not written.
        /// </summary>
        private void SettingsSave()
        {
            // write settings
            
            ViewSettings["Source"]               = _exportSource;
            ViewSettings["Format"]               = _exportFormat;
            ViewSettings["Target"]               = _exportTarget;
            
            ViewSettings["FilePath"]             = _strFilePath;
            ViewSettings["IncludeSubFolders"]    = _bIncludeSubFolders;
            ViewSettings["IncludeFolderTree"]    = _bIncludeFolderTree;
            ViewSettings["IncludeFolders"]       = _bIncludeFolders;
            ViewSettings["IncludeTags"]          = _bIncludeTags;
            ViewSettings["IncludeNotes"]         = _bIncludeNotes;
        }

        /// <summary>
        /// Writes the wizard's choices into the same ExportParams instance that was passed in.
        /// Selection and View turn links into a LinkURL list, Folder and Tag supply a path string
        /// built by the picker, and Document clears both fields. LandingZone has no case here, so
        /// SelectedLinks and SourcePath keep whatever values they already had.
        /// </summary>
        private void UpdateReturnParams()
        {
            // source

            _exportParams.ExportSource = _exportSource;

            switch (_exportSource)
            {
                case ExportSource.Document:

                    _exportParams.SelectedLinks = null;
                    _exportParams.SourcePath = null;

                    break;

                case ExportSource.Selection :

                    _exportParams.SelectedLinks = _exportParams.Selection.GetSelectedLinks().Select(l => new LinkURL(l)).ToList();
                    _exportParams.SourcePath = null;

                    break;

                case ExportSource.View:

                    _exportParams.SelectedLinks = _exportParams.Selection.GetAllLinks().Select(l => new LinkURL(l)).ToList();
                    _exportParams.SourcePath = null;
                    break;

                case ExportSource.Folder:

                    _exportParams.SelectedLinks = null;
                    _exportParams.SourcePath =  _folderSelectMulti.Parameters.MakeFolderPath();

                    break;

                case ExportSource.Tag:
                    
                    _exportParams.SelectedLinks = null;
                    _exportParams.SourcePath = _tagSelect.Parameters.MakeTagPath();

                    break;
            }

            // destination

            switch (_exportTarget)
            {
                // A Window target leaves TargetPath null; a File target uses the already cleaned
                // FilePath.
                case ExportTarget.Window:

                    _exportParams.TargetPath = null;
                    break;

                case ExportTarget.File:

                    _exportParams.TargetPath = FilePath;
                    break;
            }

            _exportParams.ExportFormat     = _exportFormat;

            // The switches are copied as they stand, even when the chosen format's Enable flag is
            // false for that switch.
            _exportParams.IncludeFolderTree   = IncludeFolderTree;
            _exportParams.IncludeFolders      = IncludeFolders;
            _exportParams.IncludeTags         = IncludeTags;
            _exportParams.IncludeNotes        = IncludeNotes;

            _exportParams.IncludeNotesSecret  = IncludeNotesSecret;
        }
        #endregion
    }
}
