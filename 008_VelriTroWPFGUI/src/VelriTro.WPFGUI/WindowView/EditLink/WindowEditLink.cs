/*
 * Backs a WPF window for editing one stored link. Setting the edit parameters parses the location
 * and reads the stored record in the background, then builds an editable clone. A mask of
 * EditCheck flags records which field groups differ from the stored copy; it drives the save,
 * location-lock and close-confirmation logic. When nothing is stored for the URL, the page is
 * analysed online and candidate images are downloaded to pick a preview. Every background
 * completion is posted back to the UI dispatcher and checked against the current tracker, so stale
 * results are dropped. A 150 ms timer polls the storage change ID and reloads the link when it
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.Windows;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WEB;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Error;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Interface;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Result;
using VelriTro.Engine.Helper;
using VelriTro.Engine.Mapper;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Model.Browser;
using VelriTro.Engine.Constant;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.Constant;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.WindowView.EditLink.Params;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.EditLink
{
    public class WindowEditLinkModel : VelriTroWindowViewModel
    {
        /// <summary>
        /// Each bit marks one field group whose editable value differs from the stored one, and
        /// _editCheckDiffs holds their union. None means there is nothing unsaved. All is the OR of
        /// every named flag: 2+4+8+...+4096 = 8190. For example, an edited title plus edited tags
        /// gives 2|4096 = 4098.
        /// </summary>
        [Flags]
        private enum EditCheck
        {
            None = 0b0000_0000_0000, 
            Title = 0b0000_0000_0010,                  //2
            PageDescription = 0b0000_0000_0100,        //4
            PageRating = 0b0000_0000_1000,             //8
            PageBrowser = 0b0000_0001_0000,            //16
            PageOpenMode = 0b0000_0010_0000,           //32
            SiteDescription = 0b0000_0100_0000,        //64
            SiteRating = 0b0000_1000_0000,             //128
            Image = 0b0001_0000_0000,                  //256
            PageOnlineLastCheck = 0b0010_0000_0000,    //512
            Note = 0b0100_0000_0000,                   //1024
            Folders = 0b1000_0000_0000,                //2048
            Tags = 0b1_0000_0000_0000,                 //4096
            All =  0b1_1111_1111_1110,                 //8190
        }

        //# Source
        private EditLinkParams _linkEditSource;
        /// <summary>
        /// Filled once in the constructor from the installed browsers and exposed read-only for
        /// binding.
        /// </summary>
        private readonly BrowserSourceCollection _browsersDefault;

        //# Stored Link
        private readonly SyncableSorted<string> _listFoldersStored = new SyncableSorted<string>();
        /// <summary>
        /// Together with _listFoldersStored, holds the folder paths and tag names as loaded from
        /// storage. Comparing them by set equality with _listFolders and _listTags drives the
        /// Folders and Tags flags.
        /// </summary>
        private readonly SyncableSorted<string> _listTagsStored = new SyncableSorted<string>();
        /// <summary>
        /// Opened lazily through LinkEditStorage from the current source's document and then
        /// reused.
        /// </summary>
        private ILinkStorage _linkEditStorage;
        /// <summary>
        /// Rebuilt each time EditSource changes; it supplies the tag storage for the tag selector
        /// and is wrapped in a ContextLink when locations are saved.
        /// </summary>
        private ContextLocation _contextLocation;
        /// <summary>
        /// Parsed form of _strLinkURL. It stays null when the text does not parse, which stops
        /// fetching and disables saving.
        /// </summary>
        private LinkURL _linkUrlCurrent;
        private string _strLinkURL;
        /// <summary>
        /// The record as last read from storage, or null when none exists for the URL. Assigning it
        /// through LinkStored also starts or stops the poll timer.
        /// </summary>
        private LinkEdit _linkStored;
        private List<OnlineMeta> _linkMetaStored;
        private PageNote _pageNoteStored;

        //# Editable Link
        private LinkEdit _linkEdit;
        /// <summary>
        /// Note text being edited. Null means no note is loaded, and Editable_Save writes the note
        /// only when this is non-null.
        /// </summary>
        private string _strLinkNote;
        /// <summary>
        /// The current union of EditCheck bits, kept in sync by EditCheckDiff and EditCheckFlagIf.
        /// </summary>
        private EditCheck _editCheckDiffs;
        /// <summary>
        /// True while the lists are filled by code, so the collection-changed handlers do not count
        /// the loading as a user edit.
        /// </summary>
        private bool _bLoading;

        //# Image
        private List<OnlineImage> _imageList;
        /// <summary>
        /// Null makes ImageImage fall back to the default icon resource.
        /// </summary>
        private ImageSource _bitmapImage;

        //# Folders And Tags
        private readonly SyncableSorted<string> _listFolders = new SyncableSorted<string>();
        /// <summary>
        /// Editable folder and tag lists, handed to the selector models as their targets.
        /// </summary>
        private readonly SyncableSorted<string> _listTags = new SyncableSorted<string>();
        private readonly FolderSelectMultiModel _folderSelectMulti;
        private readonly TagSelectModel _tagSelect;

        //# Commands
        private RelayCommand _cmdOpenLink;
        /// <summary>
        /// Each command is created on first access by its property and then reused.
        /// </summary>
        private RelayCommand _cmdCopyLink;
        private RelayCommand _relayCmdOnlineRefresh;
        private RelayCommand _relayCmdOnlineUseTitle;
        private RelayCommand _relayCmdOnlineUseDesc;
        private RelayCommand _relayCmdSave;

        //# Background Activity Linkage
        private readonly DispatcherTimer _timerUpdate;
        /// <summary>
        /// Change ID captured after a load or a save; the timer compares it with the storage's
        /// current value. While it is null, polling does nothing.
        /// </summary>
        private long? _lngLastChange;
        /// <summary>
        /// A non-null tracker means that fetch is in flight. Completions are accepted only from the
        /// tracker still held here.
        /// </summary>
        private ITracker _trackerFetchLink;
        private ITracker _trackerFetchPage;
        /// <summary>
        /// Set when a new fetch was requested while one was running. The running fetch is
        /// cancelled, and its completion handler then starts StartFetchLinkEdit again.
        /// </summary>
        private bool _bReprocess;
        /// <summary>
        /// One tracker per image download. A completion is handled only if its tracker can still be
        /// removed from this set.
        /// </summary>
        private readonly HashSet<ITracker> _setImageTracker = new HashSet<ITracker>();

        /// <summary>
        /// The timer is configured here but does not tick until a stored link is assigned to
        /// LinkStored.
        /// </summary>
        public WindowEditLinkModel()
        {
            IVelriTroResourceService resources = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();

            _browsersDefault = new BrowserSourceCollection();
            _browsersDefault.LoadBrowsers (resources.InstalledBrowsers, true);

            _folderSelectMulti = new FolderSelectMultiModel();
            _tagSelect = new TagSelectModel();

            _timerUpdate = new DispatcherTimer();
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(150);
        }


        /// <summary>
        /// Setting EditSource to null detaches the list handlers and selector parameters. It also
        /// sets LinkLocation to an empty string, which closes the stored and editable state and
        /// stops the timer.
        /// </summary>
        protected override void DisposeObject()
        {
            EditSource = null;
            base.DisposeObject();
        }

        public BrowserSourceCollection BrowsersDefault
        {
            get => _browsersDefault;
        }

        public IEnumerable<ListEntry<LinkOpenMode>> OpenModes
        {
            get => Enum<LinkOpenMode>.GetDisplayList();
        }

        /// <summary>
        /// Swapping the source unhooks the old lists and selectors, rebuilds the context and
        /// selector parameters for the new document, and finally sets LinkLocation, which starts
        /// loading.
        /// </summary>
        public EditLinkParams EditSource
        {
            get => _linkEditSource;
            set
            {
                if (!Equals(_linkEditSource, value))
                {
                    string strNewURL = string.Empty;
                    _contextLocation = null;

                    // The handlers and selector parameters are detached before the source changes,
                    // so list edits during the switch never reach the old document's selectors.
                    if (_linkEditSource != null)
                    {
                        _folderSelectMulti.Parameters = null;
                        _tagSelect.Parameters = null;

                        _listFolders.CollectionChanged -= _listFolders_CollectionChanged;
                        _listTags.CollectionChanged -= _listTags_CollectionChanged;
                    }

                    _linkEditSource = value;


                    if (_linkEditSource != null)
                    {
                        // The context must exist before the tag selector is built, because that
                        // selector takes its TagStorage.
                        _contextLocation = new ContextLocation(_linkEditSource.Document.VelriTroStorage);
                        strNewURL = _linkEditSource.LinkLocation;

                        _listFolders.CollectionChanged += _listFolders_CollectionChanged;
                        _listTags.CollectionChanged += _listTags_CollectionChanged;

                        _folderSelectMulti.Parameters = new FolderSelectMultiParams(
                            _linkEditSource.Document, 
                            _listFolders, 
                            true);

                        _tagSelect.Parameters = new TagSelectParams (
                            _linkEditSource.Document, 
                            _contextLocation.TagStorage, 
                            _listTags, 
                            true);
                    }


                    // Set last so that every handler and parameter is in place when the fetch
                    // starts. If the new source has the same location string as before, the setter
                    // sees no change and nothing is reloaded.
                    LinkLocation = strNewURL;
                    RaisePropertyChanged("CanEditStoredLocation");
                }
            }
        }
        /// <summary>
        /// A new location tears down the previous link, parses the text and either starts a storage
        /// read or, when parsing fails, recomputes the flags directly.
        /// </summary>
        public string LinkLocation
        {
            get => _strLinkURL;
            set
            {
                if (!Equals(_strLinkURL, value))
                {
                    // Stored_Close(true) clears LinkStored, which also stops the poll timer, and
                    // Editable_Close drops the editable copy before the new URL is parsed.
                    if (_linkUrlCurrent != null)
                    {
                        Stored_Close (true);
                        Editable_Close();

                        _strLinkURL = string.Empty;
                        _linkUrlCurrent = null;
                    }


                    _strLinkURL = value;

                    _linkUrlCurrent = LinkURL.TryParse (value);
                    if (_linkUrlCurrent != null)
                    {
                        StartFetchLinkEdit (_linkUrlCurrent);
                    }
                    else
                    {
                        // No fetch runs without a parsed URL, so the flags are refreshed here.
                        // With no editable copy, Link_UpdateDiffs drops them to None.
                        Link_UpdateDiffs();
                        LinkExtras_UpdateDiffs();
                    }

                    RaisePropertyChanged("LinkLocation");
                }
            }
        }
        /// <summary>
        /// The location can be changed when there is no source, the source is new, nothing is
        /// unsaved, or nothing is stored. Example: an existing stored link with an edited title has
        /// flags = Title, so this is false and the location stays locked until the change is saved.
        /// </summary>
        public bool CanEditLinkLocation
        {
            get => _linkEditSource == null 
                || (_linkEditSource.IsNew() || 
                    _editCheckDiffs == EditCheck.None || 
                    !HaveStoredLink);
        }

        /// <summary>
        /// The poll timer runs only while a stored link exists. Its Tick handler is attached and
        /// detached together with the assignment, so it is never subscribed twice.
        /// </summary>
        public LinkEdit LinkStored
        {
            get => _linkStored;
            private set
            {
                if (!ReferenceEquals(_linkStored, value))
                {
                    if (_linkStored != null)
                    {
                        _timerUpdate.IsEnabled = false;
                        _timerUpdate.Tick -= _timerUpdate_Tick;
                    }

                    _linkStored = value;

                    if (_linkStored != null)
                    {
                        _timerUpdate.Tick += _timerUpdate_Tick;
                        _timerUpdate.IsEnabled = true;
                    }

                    RaisePropertyChanged("LinkStored");
                    RaisePropertyChanged("HaveStoredLink");
                }
            }
        }
        public bool HaveStoredLink
        {
            get => _linkStored != null;
        }

        public bool HaveEditLink
        {
            get => _linkEdit != null;
        }
        /// <summary>
        /// Needs an editable copy and a source that is not in construct mode. It assumes
        /// _linkEditSource is set whenever _linkEdit is.
        /// </summary>
        public bool CanEditStoredLocation
        {
            get => _linkEdit != null && 
                   !_linkEditSource.IsConstruct;
        }

        /// <summary>
        /// True while any storage read, page analysis or image download is pending.
        /// </summary>
        public bool HasBackground
        {
            get => _trackerFetchLink != null || 
                   _trackerFetchPage != null || 
                   _setImageTracker.Count > 0;
        }
        /// <summary>
        /// The order of checks matters: any pending work reports Checking even when stored data
        /// exists. After that, stored data wins over a successful online check.
        /// </summary>
        public StoredStatus StoredLinkStatus
        {
            get
            {
                if (HasBackground) return StoredStatus.Checking;
                if (HaveStoredLink) return StoredStatus.LocalData;
                if (_linkEdit?.PageOnline?.OnlineStatus == OnlineState.Ok) return StoredStatus.Internet;
                return StoredStatus.None;
            }
        }
        /// <summary>
        /// Raises the change notification whenever a different list instance is assigned.
        /// </summary>
        public List<OnlineMeta> Meta
        {
            get => _linkMetaStored;
            private set
            {
                if (!Equals(_linkMetaStored, value) || !ReferenceEquals(_linkMetaStored, value))
                {
                    _linkMetaStored = value;
                    RaisePropertyChanged("Meta");
                }
            }
        }
        /// <summary>
        /// Subscribing to both Page and Site makes every field edit rerun Link_UpdateDiffs.
        /// Unsubscribing the old copy keeps a discarded copy from touching the flags.
        /// </summary>
        public LinkEdit LinkEdit
        {
            get => _linkEdit;
            private set
            {
                if (!ReferenceEquals(_linkEdit, value))
                {
                    if (_linkEdit != null)
                    {
                        _linkEdit.Page.PropertyChanged -= LinkEdit_PropertyChanged;
                        _linkEdit.Site.PropertyChanged -= LinkEdit_PropertyChanged;
                    }

                    _linkEdit = value;

                    if (_linkEdit != null)
                    {
                        _linkEdit.Page.PropertyChanged += LinkEdit_PropertyChanged;
                        _linkEdit.Site.PropertyChanged += LinkEdit_PropertyChanged;
                    }

                    RaisePropertyChanged("LinkEdit");
                    RaisePropertyChanged("HaveEditLink");
                    RaisePropertyChanged("CanEditStoredLocation");
                }
            }
        }
        /// <summary>
        /// Falls back to the "hyperlink-small" resource, so assigning null shows the default icon.
        /// </summary>
        public ImageSource ImageImage
        {
            get
            {
                if (_bitmapImage == null)
                {
                    return (ImageSource)System.Windows.Application.Current.FindResource("hyperlink-small");
                }

                return _bitmapImage;
            }
            private set => SetAndNotify (ref _bitmapImage, value);
        }

        public TagSelectModel TagSelect
        {
            get => _tagSelect;
        }
        public FolderSelectMultiModel FolderSelectMulti
        {
            get => _folderSelectMulti;
        }

        /// <summary>
        /// The stored note is normalised so that null and empty compare the same, and the
        /// comparison is ordinal and case-sensitive. Example: stored null with edit "" leaves Note
        /// clear; edit "x" sets it.
        /// </summary>
        public string LinkNote
        {
            get => _strLinkNote;
            set
            {
                if (SetAndNotify (ref _strLinkNote, value))
                {
                    string currentNote = string.IsNullOrEmpty(_pageNoteStored?.Note) ? string.Empty : _pageNoteStored.Note;

                    EditCheckFlagIf (EditCheck.Note,
                        () => string.CompareOrdinal(_strLinkNote, currentNote) != 0);

                    RaisePropertyChanged("CanEditLinkLocation");
                }
            }
        }

        /// <summary>
        /// Opened on first use from the current source's document. _linkEditSource must therefore
        /// be set before the first access.
        /// </summary>
        private ILinkStorage LinkEditStorage 
        {
            get
            {
                if (_linkEditStorage == null)
                {
                    _linkEditStorage = _linkEditSource.Document.OpenLinkStorage();
                }
                
                return _linkEditStorage;
            }
        }


        #region *CompleteOperation Implementation
        /// <summary>
        /// "Save" saves, clears the flags and returns true; any other parameter returns false.
        /// </summary>
        public bool? CompleteOperation(string parameter)
        {
            if ("Save".Equals (parameter))
            {
                Editable_Save(true);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Only "Save" is gated, by the same rule as the Save command; any other parameter is
        /// always allowed.
        /// </summary>
        public bool CanCompleteOperation(string parameter)
        {
            return "Save".Equals (parameter) ? ActionCanSave(null) : true;
        }
        #endregion

        #region *ConfirmClose Implementation
        /// <summary>
        /// Prompts only when something is unsaved. The reply is read from the message's Proceed and
        /// Cancelled after SendOne returns: accepting saves and returns the save result, while
        /// declining allows the close unless the user chose Cancel.
        /// </summary>
        public bool ConfirmClose()
        {
            bool bResult = true;

            if (_editCheckDiffs != EditCheck.None)
            {
                MsgActionConfirmSingle msg = new MsgActionConfirmSingle()
                {
                    Name = "Confirm Close",
                    Message = "The current Link has changed - would you like to save it?",
                    ShowCancel = true
                };

                ZoneApplication.Current.Mediator.SendOne(this, msg);
                if (msg.Proceed)
                {
                    bResult = Editable_Save(true);
                }
                else
                {
                    bResult = !msg.Cancelled;
                }
            }

            return bResult;
        }
        #endregion


        public RelayCommand CommandOpenLink
        {
            get => _cmdOpenLink ?? (_cmdOpenLink = new RelayCommand(ActionOpenLink));
        }
        public ICommand CommandCopyLink
        {
            get => _cmdCopyLink ?? (_cmdCopyLink = new RelayCommand(ActionCopyLink, CanCopyLink));
        }

        public RelayCommand CommandOnlineRefresh
        {
            get => _relayCmdOnlineRefresh ?? (_relayCmdOnlineRefresh = new RelayCommand(ActionOnlineRefresh, ActionCanOnlineRefresh));
        }
        public RelayCommand CommandOnlineUseTitle
        {
            get => _relayCmdOnlineUseTitle ?? (_relayCmdOnlineUseTitle = new RelayCommand(ActionOnlineUseTitle, ActionCanOnlineUseTitle));
        }
        public RelayCommand CommandOnlineUseDesc
        {
            get => _relayCmdOnlineUseDesc ?? (_relayCmdOnlineUseDesc = new RelayCommand(ActionOnlineUseDesc, ActionCanOnlineUseDesc));
        }

        public RelayCommand CommandSave
        {
            get => _relayCmdSave ?? (_relayCmdSave = new RelayCommand(ActionSave, ActionCanSave));
        }

        /// <summary>
        /// The command parameter is the URL text. The browser and open mode come from the editable
        /// page, and the open mode defaults to AccordingTo when there is no editable copy.
        /// </summary>
        private void ActionOpenLink (object objParams)
        {
            string strLink = objParams as string;
            string strBrowserID = _linkEdit?.Page?.BrowserID;

            if (!string.IsNullOrEmpty (strLink))
            {
                OpenLinkRef openLinkRef = new OpenLinkRef()
                {
                    LinkUrl = strLink,
                    BrowserID = strBrowserID,
                    OpenMode = _linkEdit?.Page?.OpenMode ?? LinkOpenMode.AccordingTo,
                };

                Zone.SendOneBubble(
                    this, 
                    new MsgOpenBrowserLinks(openLinkRef));
            }
        }
        /// <summary>
        /// Puts three formats on the clipboard: an HTML anchor built from the encoded URL, and the
        /// raw URL as both plain and Unicode text. Empty or non-string parameters do nothing.
        /// </summary>
        private void ActionCopyLink (object objParams)
        {
            string strLink = objParams as string;
            string strHTML;

            if (!string.IsNullOrEmpty (strLink))
            {
                strHTML = HTMLText.HtmlEncode (strLink);

                DataObject data = new DataObject();
                Functions.CopyHtmlToDataObject (data, "<a href=" + strHTML + ">" + strHTML + "</a>");
                data.SetData(DataFormats.Text, strLink);
                data.SetData(DataFormats.UnicodeText, strLink);
                ClipboardHelper.SetDataObjectSafe(data, false);
            }
        }
        private bool CanCopyLink (object objParams)
        {
            return !string.IsNullOrEmpty (objParams as string);
        }

        /// <summary>
        /// "L" re-runs the online page analysis. "I" cancels the pending image downloads and
        /// restarts one download per known image. Any other value is ignored.
        /// </summary>
        private void ActionOnlineRefresh (object objParams)
        {
            string strUpdateType = objParams as string;

            if (string.IsNullOrEmpty (strUpdateType))
            {
                return;
            }

            switch (strUpdateType)
            {
                case "L":
                    if (_linkUrlCurrent != null)
                    {
                        StartFetchOnlineLink (_linkUrlCurrent);
                    }
                    break;

                case "I":
                    if (_linkEdit != null && !_imageList.IsNullOrEmpty())
                    {
                        StopFetchOnlineImage();

                        foreach (OnlineImage img in _imageList)
                        {
                            StartFetchOnlineImage (img.ImageURL.FullPath);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// "L" is disabled while a page analysis runs or no URL parses. "I" is disabled while any
        /// image downloads run, or when there is no editable copy, no online data or no image list.
        /// Unknown values are always disabled.
        /// </summary>
        private bool ActionCanOnlineRefresh (object objParams)
        {
            string strUpdateType = objParams as string;

            if (string.IsNullOrEmpty (strUpdateType))
            {
                return false;
            }

            switch (strUpdateType)
            {
                case "L":
                    if (_trackerFetchPage != null || _linkUrlCurrent == null) return false;
                    break;

                case "I":
                    if (_setImageTracker.Count > 0) return false;
                    if (_linkEdit == null) return false;
                    if (!_linkEdit.HasOnline()) return false;
                    if (_imageList.IsNullOrEmpty()) return false;
                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Assigning the page name raises PropertyChanged on the page, which recomputes the Title
        /// flag through LinkEdit_PropertyChanged.
        /// </summary>
        private void ActionOnlineUseTitle (object obj)
        {
            if (_linkEdit == null) return;
            if (!_linkEdit.HasOnline()) return;

            _linkEdit.Page.Name = _linkEdit.PageOnline.Name;
        }
        private bool ActionCanOnlineUseTitle (object obj)
        {
            if (_linkEdit == null) return false;
            if (!_linkEdit.HasOnline()) return false;
            if (string.IsNullOrEmpty (_linkEdit.PageOnline.Name)) return false;

            return true;
        }

        /// <summary>
        /// Writes both the site and page descriptions from the online data. Whether the command is
        /// enabled depends only on the online page description.
        /// </summary>
        private void ActionOnlineUseDesc (object obj)
        {
            if (_linkEdit == null) return;
            if (!_linkEdit.HasOnline()) return;

            _linkEdit.Site.Description = _linkEdit.SiteOnline.Name;
            _linkEdit.Page.Description = _linkEdit.PageOnline.Description;
        }
        private bool ActionCanOnlineUseDesc (object obj)
        {
            if (_linkEdit == null) return false;
            if (!_linkEdit.HasOnline()) return false;
            if (string.IsNullOrEmpty (_linkEdit.PageOnline.Description)) return false;

            return true;
        }

        /// <summary>
        /// Saves without clearing the flags, then rereads the link so that the flags are recomputed
        /// against the freshly stored copy.
        /// </summary>
        private void ActionSave (object objParam)
        {
            Editable_Save (false);
            StartFetchLinkEdit (_linkUrlCurrent);
        }
        /// <summary>
        /// Enabled when a URL parses and either some field differs or the edited URL differs from
        /// the source's URL.
        /// </summary>
        private bool ActionCanSave (object objParam)
        {
            if (_linkUrlCurrent == null || 
               (_editCheckDiffs == EditCheck.None && _linkEditSource.HasLinkURLChanged(_linkStored) == false)) return false;
            return true;
        }

        /// <summary>
        /// Runs on the UI thread every 150 ms while a stored link exists. Example: another window
        /// saves the link, moving its ID from 41 to 42; the tick sees the mismatch, records 42 and
        /// rereads the link. StartFetchLinkEdit clears _lngLastChange, so polling pauses until
        /// Stored_Open sets it again.
        /// </summary>
        private void _timerUpdate_Tick (object sender, EventArgs e)
        {
            if (_linkUrlCurrent != null && _lngLastChange.HasValue)
            {
                long? lastChange = LinkEditStorage.FetchLastChangeID(_linkUrlCurrent);
                if (_lngLastChange != lastChange)
                {
                    _lngLastChange = lastChange;
                    StartFetchLinkEdit (_linkUrlCurrent);
                }
            }
        }
        private void LinkEdit_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Link_UpdateDiffs();
        }
        /// <summary>
        /// Ignored while lists are loaded by code. Otherwise the Folders flag is set when the
        /// stored and edited sets differ, whatever their order.
        /// </summary>
        private void _listFolders_CollectionChanged (
            WelmeLio.Core.Collections.Interfaces.IObservableCollectionIndexed<string> sender, 
            CollectionChangeEventIndexedEventArgs<string> args)
        {
            if (_bLoading)
                return;

            EditCheckFlagIf (EditCheck.Folders,
                () => !_listFoldersStored.SetEquals (_listFolders));

            RaisePropertyChanged("CanEditLinkLocation");
        }
        /// <summary>
        /// Same rule as the folder handler, applied to tags.
        /// </summary>
        private void _listTags_CollectionChanged (
            WelmeLio.Core.Collections.Interfaces.IObservableCollectionIndexed<string> sender, 
            CollectionChangeEventIndexedEventArgs<string> args)
        {
            if (_bLoading)
                return;

            EditCheckFlagIf (EditCheck.Tags,
                () => !_listTagsStored.SetEquals (_listTags));

            RaisePropertyChanged("CanEditLinkLocation");
        }

        /// <summary>
        /// Applies a storage read result. A different or missing stored link builds a fresh
        /// editable copy. The same link keeps the current editable copy and merges only folders and
        /// tags, so field edits in progress survive a reload.
        /// </summary>
        private void Stored_Open(FetchLinkEditResult fetchLinkEdit)
        {
            bool bLocationChanged = !Equals(LinkStored, fetchLinkEdit.Link) || fetchLinkEdit.Link == null;

            LinkStored = fetchLinkEdit.Link;
            if (LinkStored != null)
            {
                Meta = fetchLinkEdit.Meta;
                _pageNoteStored = fetchLinkEdit.PageNote;
                // The stored lists were cleared by Stored_Close(false) in StartFetchLinkEdit
                // before this read, so they now hold only this result.
                _listFoldersStored.Add (fetchLinkEdit.ListFolders);
                _listTagsStored.Add (fetchLinkEdit.ListTags);

                if (fetchLinkEdit.Image != null)
                {
                    ImageImage = AsyncExchangeRead.OpenImage (fetchLinkEdit.Image.Image);
                }
                else
                {
                    ImageImage = null;
                }

                // Records the change ID so that the timer can detect later external saves.
                _lngLastChange = LinkEditStorage.FetchLastChangeID (LinkStored);
            }


            // LinkStored and the stored lists must be filled before this point, because
            // Editable_Open clones and copies them.
            if (bLocationChanged)
            {
                Editable_Open();
            }
            else
            {
                Stored_ToEditable (true);
            }

            // Both diff passes run after the editable copy is in place, so they compare against
            // the new stored state.
            Link_UpdateDiffs();
            LinkExtras_UpdateDiffs();
        }
        /// <summary>
        /// With foldersOnly false, copies each stored field into the editable copy unless that
        /// field's flag is set, so user edits take precedence. Folders and tags are merged in
        /// either case.
        /// </summary>
        private void Stored_ToEditable (bool foldersOnly)
        {
            if (LinkStored != null && LinkEdit != null)
            {
                if (!foldersOnly)
                {
                    DoIfNotSet (EditCheck.Title, 
                        () => _linkEdit.Page.Name = _linkStored.Page.Name);

                    DoIfNotSet (EditCheck.PageDescription, 
                        () => _linkEdit.Page.Description = _linkStored.Page.Description);

                    DoIfNotSet (EditCheck.PageRating, 
                        () => _linkEdit.Page.Rating = _linkStored.Page.Rating);

                    DoIfNotSet (EditCheck.PageBrowser, 
                        () => _linkEdit.Page.BrowserID = _linkStored.Page.BrowserID);

                    DoIfNotSet (EditCheck.PageOpenMode, 
                        () => _linkEdit.Page.OpenMode = _linkStored.Page.OpenMode);

                    DoIfNotSet (EditCheck.SiteDescription, 
                        () => _linkEdit.Site.Description = _linkStored.Site.Description);

                    DoIfNotSet (EditCheck.SiteRating, 
                        () => _linkEdit.Site.Rating = _linkStored.Site.Rating);

                    DoIfNotSet (EditCheck.PageOnlineLastCheck,
                        () => _linkEdit.UpdateOnline (_linkStored));
                }


                // Adds the stored entries to the editable lists, then tells the selectors to
                // reselect them.
                _listFolders.Add (_listFoldersStored);
                _listTags.Add (_listTagsStored);

                _folderSelectMulti.RefreshSelected();
                _tagSelect.RefreshSelected();
            }
        }
        /// <summary>
        /// With updateLink false, LinkStored and the timer stay in place so that Stored_Open can
        /// compare the next read with it. The other cached stored data is cleared either way,
        /// including the online image list.
        /// </summary>
        private void Stored_Close(bool updateLink)
        {
            if (updateLink)
                LinkStored = null;

            Meta = null;
            _pageNoteStored = null;
            _listFoldersStored.Clear();
            _listTagsStored.Clear();
            _imageList = null;
            _lngLastChange = null;
        }


        /// <summary>
        /// _bLoading is held across the list fills and the note assignment, so the collection
        /// handlers do not flag them. With nothing stored, a new LinkEdit for the parsed URL is
        /// created, and Link_UpdateDiffs will then mark it All.
        /// </summary>
        private void Editable_Open()
        {
            _bLoading = true;
            if (LinkStored != null)
            {
                LinkEdit = (LinkEdit)LinkStored.Clone();

                _listFolders.Add (_listFoldersStored);
                _listTags.Add (_listTagsStored);

                _folderSelectMulti.RefreshSelected();
                _tagSelect.RefreshSelected();


            }
            else
            {
                LinkEdit = new LinkEdit (_linkUrlCurrent);
            }

            if (_pageNoteStored != null)
            {
                LinkNote = _pageNoteStored.Note;
            }
            else
            {
                LinkNote = null;
            }
            _bLoading = false;
        }
        /// <summary>
        /// The order of steps matters: save the link, record the change ID, write the note, update
        /// the folder and tag locations, apply any URL change, notify the views, queue a page
        /// check, then broadcast a refresh. The return value is always true.
        /// </summary>
        private bool Editable_Save(bool closeingEdit)
        {
            List<LinkURL> updatedLinks = new List<LinkURL>();
            DisplayElements refreshElements = DisplayElements.Link;


            //## Update LinkEdit
            LinkEditStorage.SaveLink (_linkEdit);
            // Captured right after the save, so the next timer tick sees the same ID and does not
            // treat this save as an external change.
            _lngLastChange = LinkEditStorage.FetchLastChangeID (_linkUrlCurrent);

            //## Update LinkNote
            if (_strLinkNote != null)
            {
                LinkEditStorage.UpdateNote (_linkEdit, _strLinkNote);
            }

            //## Update Locations
            ContextLink context = new ContextLink (_contextLocation, LinkEdit);
            context.SetFolderPaths(_listFolders, true);
            context.SetTagNames (_listTags, true);
            // When locations changed, the refresh also covers folders and tags; for example, Link
            // becomes Link|Folder|Tag.
            if (context.UpdateLocations() > 0)
            {
                refreshElements |= (DisplayElements.Folder | DisplayElements.Tag);
            }

            //## Update LinkURL
            if (_linkEditSource.HasLinkURLChanged (_linkEdit))
            {
                ILinkViewUpdate updateTo = _linkEditSource.Location.CreateUpdateStorage();

                
                if (!_linkEditSource.IsNew())
                {
                    updateTo.DeleteLink (_linkEditSource.Link);
                    updatedLinks.Add (new LinkURL (_linkEditSource.Link));
                }

                updateTo.AddLink (_linkEdit);
                _linkEditSource.UpdateLinkURL (_linkEdit);
            }


            updatedLinks.Add (new LinkURL (_linkEdit));
            _linkEditSource.NotifyLinkChanged (updatedLinks.ToArray());
            // Queues an online check of the saved page through the document's link check manager.
            _linkEditSource.Document.LinkCheckManager.CheckPage (_linkEdit, true, false);

            // Only a closing save clears the flags here; ActionSave leaves them to be recomputed
            // by the reload.
            if (closeingEdit) _editCheckDiffs = EditCheck.None;
            Zone.SendAllBubble(this, new MsgRefreshView(refreshElements));
            return true;
        }
        /// <summary>
        /// Clears the editable state under _bLoading, so emptying the lists is not counted as an
        /// edit. Setting ImageImage to null shows the default icon again.
        /// </summary>
        private void Editable_Close()
        {
            _bLoading = true;
            LinkEdit = null;
            _listFolders.Clear();
            _listTags.Clear();
            LinkNote = null;
            ImageImage = null;
            _bLoading = false;
        }

        /// <summary>
        /// Each field is compared with its own equality rule: strings by current culture, ratings
        /// and open mode by value, and the last-check date with two nulls counted as equal.
        /// Example: stored name "Home" and edited "Home " set Title; retyping "Home" clears it. No
        /// stored link gives All; no editable copy gives None.
        /// </summary>
        private void Link_UpdateDiffs()
        {
            if (_linkEdit != null)
            {
                if (_linkStored != null)
                {
                    EditCheckDiff<string> (EditCheck.Title, _linkEdit, _linkStored, link => link.Page.Name, 
                        (string l, string r) => string.Equals (l, r, StringComparison.CurrentCulture));

                    EditCheckDiff<string> (EditCheck.PageDescription, _linkEdit, _linkStored, link => link.Page.Description, 
                        (string l, string r) => string.Equals (l, r, StringComparison.CurrentCulture));

                    EditCheckDiff<int?> (EditCheck.PageRating, _linkEdit, _linkStored, link => link.Page.Rating, 
                        (int? l, int? r) => l == r);

                    EditCheckDiff<string> (EditCheck.PageBrowser, _linkEdit, _linkStored, link => link.Page.BrowserID, 
                                            (string l, string r) => string.Equals (l, r, StringComparison.CurrentCulture));

                    EditCheckDiff<LinkOpenMode> (EditCheck.PageOpenMode, _linkEdit, _linkStored, link => link.Page.OpenMode, 
                        (LinkOpenMode l, LinkOpenMode r) => l == r);

                    EditCheckDiff<string> (EditCheck.SiteDescription, _linkEdit, _linkStored, link => link.Site.Description, 
                        (string l, string r) => string.Equals (l, r, StringComparison.CurrentCulture));

                    EditCheckDiff<int?> (EditCheck.SiteRating, _linkEdit, _linkStored, link => link.Site.Rating, 
                        (int? l, int? r) => l == r);

                    EditCheckDiff<DateTime?> (EditCheck.PageOnlineLastCheck, _linkEdit, _linkStored, link => link.PageOnline?.DateLastCheck, 
                        (DateTime? l, DateTime? r) =>
                           {
                               // If exactly one side has a date, they differ; if both are null,
                               // they match.
                               if (l.HasValue != r.HasValue) return false;
                               if (!l.HasValue) return true;
                               return l.Value == r.Value;
                           });
                }
                else
                {
                    _editCheckDiffs = EditCheck.All;
                }

            }
            else
            {
                _editCheckDiffs = EditCheck.None;
            }

            RaisePropertyChanged("CanEditLinkLocation");
        }
        /// <summary>
        /// The Image flag is set whenever an online image list exists. The Note flag is set only
        /// when a stored note exists and differs. Without a stored link, all four extras are
        /// flagged, and without an editable copy the flags are left untouched.
        /// </summary>
        private void LinkExtras_UpdateDiffs()
        {
            if (_linkEdit != null)
            {
                if (_linkStored != null)
                {
                    EditCheckFlagIf (EditCheck.Image, () => _imageList != null);

                    EditCheckFlagIf (EditCheck.Note, 
                        () => _pageNoteStored != null && 
                              string.CompareOrdinal (_strLinkNote, _pageNoteStored.Note) != 0);

                    EditCheckFlagIf (EditCheck.Folders, () => !_listFoldersStored.SetEquals (_listFolders));
                    EditCheckFlagIf (EditCheck.Tags, () => !_listTagsStored.SetEquals (_listTags));
                }
                else
                {
                    _editCheckDiffs |= EditCheck.Image | EditCheck.Note | EditCheck.Folders | EditCheck.Tags;
                }
            }

            RaisePropertyChanged("CanEditLinkLocation");
        }

        /// <summary>
        /// Only one storage read runs at a time. A second request cancels the running read and sets
        /// _bReprocess, and the restart happens in SyncFetchLinkEditComplete. A null URL is
        /// ignored.
        /// </summary>
        private void StartFetchLinkEdit (LinkURL linkUrl)
        {
            if (linkUrl != null)
            {
                if (_trackerFetchLink == null)
                {
                    _bReprocess = false;

                    // Clears the cached stored data but keeps LinkStored, which Stored_Open
                    // compares against.
                    Stored_Close (false);
                    _trackerFetchLink = _linkEditSource.Document.AsyncRead.StartFetchLinkEdit (linkUrl, true, true, AsyncFetchLinkEditComplete);
                    RaisePropertyChanged("StoredLinkStatus");
                    RaisePropertyChanged("HasBackground");
                }
                else
                {
                    _trackerFetchLink.Cancel();
                    _bReprocess = true;
                }
            }
        }
        /// <summary>
        /// May be called off the UI thread, so the work is posted to the application dispatcher and
        /// all model state is touched only there.
        /// </summary>
        private void AsyncFetchLinkEditComplete(ITracker tracker)
        {
            Action<ITracker> actionSync = SyncFetchLinkEditComplete;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(actionSync, tracker);
        }
        /// <summary>
        /// Results from replaced trackers are dropped. The field is cleared before processing so
        /// that a restart can begin. Failures are swallowed, and the status and reprocess steps
        /// still run.
        /// </summary>
        private void SyncFetchLinkEditComplete(ITracker tracker)
        {
            if (!ReferenceEquals (tracker, _trackerFetchLink)) return;
            _trackerFetchLink = null;

            try
            {
                FetchLinkEditResult fetchLink = tracker.Result as FetchLinkEditResult;
                if (fetchLink != null)
                {
                    Stored_Open (fetchLink);

                    // An online analysis starts only when nothing is stored and no restart is
                    // pending.
                    if (_bReprocess == false && fetchLink.Link == null)
                    {
                        StartFetchOnlineLink (_linkUrlCurrent);
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }

            RaisePropertyChanged("StoredLinkStatus");
            RaisePropertyChanged("HasBackground");
            if (_bReprocess) StartFetchLinkEdit (_linkUrlCurrent);

            // Makes WPF re-query CanExecute, because the command states depend on fields that
            // changed here.
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Uses the same one-at-a-time and cancel-then-restart pattern as the storage read, sharing
        /// the same _bReprocess flag.
        /// </summary>
        private void StartFetchOnlineLink (LinkURL linkUrl)
        {
            if (linkUrl != null)
            {
                if (_trackerFetchPage == null)
                {
                    IVelriTroResourceService resources = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();

                    _bReprocess = false;
                    _trackerFetchPage = resources.AquisitionManager.FetchAnalysis (_linkUrlCurrent.FullPath, AsyncFetchOnlineLinkComplete);
                    RaisePropertyChanged("StoredLinkStatus");
                    RaisePropertyChanged("HasBackground");
                }
                else
                {
                    _trackerFetchPage.Cancel();
                    _bReprocess = true;
                }
            }
        }
        private void AsyncFetchOnlineLinkComplete(ITracker tracker)
        {
            Action<ITracker> actionSync = SyncFetchOnlineLinkComplete;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(actionSync, tracker);
        }
        /// <summary>
        /// On success, maps the page info into the editable copy, builds the image list and meta,
        /// and starts image downloads when no image is shown yet. A NotFound or redirect response
        /// marks the page Missing with the current time, and marks the site Missing if its status
        /// is None.
        /// </summary>
        private void SyncFetchOnlineLinkComplete(ITracker tracker)
        {
            if (!ReferenceEquals (tracker, _trackerFetchPage)) return;
            _trackerFetchPage = null;

            try
            {
                IResultAnalysisAquired pageInfo = tracker.Result as IResultAnalysisAquired;
                if (pageInfo != null && _linkEdit != null && pageInfo.PageInfo != null)
                {
                    LinkEditMapper.UpdateOnlineInformation (_linkEdit, pageInfo.PageInfo);
                    LinkEditMapper.UpdateOnlineLocation (_linkEdit, pageInfo.PageInfo.ResponseUrl);
                    LinkEditMapper.SyncOfflineInformation (_linkEdit, false);

                    _imageList = OnlineMetaMapper.FetchImageInfo (_linkEdit, pageInfo.PageInfo).ToList();
                    Meta = OnlineMetaMapper.ToOnlineMeta (_linkEdit, pageInfo.PageInfo);

                    // Downloads start only when no image is displayed and no restart is pending,
                    // so a stored image is not replaced.
                    if (_bReprocess == false && _bitmapImage == null)
                    {
                        StopFetchOnlineImage();

                        foreach (OnlineImage img in _imageList)
                        {
                            StartFetchOnlineImage (img.ImageURL.FullPath);
                        }
                    }
                }
            }
            catch (InternetFetchException netEx)
            {
                if (netEx.Result.Status == ResponseStatus.NotFound || netEx.Result.Status == ResponseStatus.RespondRedirect)
                {
                    if (_linkEdit != null)
                    {
                        _linkEdit.EnsureOnline();

                        _linkEdit.PageOnline.OnlineStatus = OnlineState.Missing;
                        _linkEdit.PageOnline.DateLastCheck = DateTime.Now;

                        if (_linkEdit.SiteOnline.OnlineStatus == OnlineState.None)
                        {
                            _linkEdit.SiteOnline.OnlineStatus = OnlineState.Missing;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }

            // The online data may have changed the last-check date and other fields, so the field
            // flags are recomputed.
            Link_UpdateDiffs();
            RaisePropertyChanged("StoredLinkStatus");
            RaisePropertyChanged("HasBackground");
            // A restart pending from this analysis rereads the stored link, not the online page.
            if (_bReprocess) StartFetchLinkEdit (_linkUrlCurrent);

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Each image gets its own tracker in the set; an empty URL is skipped.
        /// </summary>
        private void StartFetchOnlineImage (string strImageUrl)
        {
            if (!string.IsNullOrEmpty (strImageUrl))
            {
                IVelriTroResourceService resources = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();

                _setImageTracker.Add (resources.AquisitionManager.FetchImage (strImageUrl, AsyncFetchOnlineImageComplete));
                RaisePropertyChanged("StoredLinkStatus");
                RaisePropertyChanged("HasBackground");

            }
        }
        /// <summary>
        /// Clearing the set after cancelling makes any late completion fail the Remove check and be
        /// ignored.
        /// </summary>
        private void StopFetchOnlineImage()
        {
            if (_setImageTracker.Count == 0) return;

            foreach (ITracker tracker in _setImageTracker)
            {
                tracker.Cancel();
            }

            _setImageTracker.Clear();
            RaisePropertyChanged("HasBackground");
        }
        private void AsyncFetchOnlineImageComplete(ITracker tracker)
        {
            Action<ITracker> actionSync = SyncFetchOnlineImageComplete;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(actionSync, tracker);
        }
        /// <summary>
        /// Stores the downloaded bytes on the entry whose URL matches exactly, then displays
        /// whichever entry GetBestImage picks. A fetch error removes the entries with the failing
        /// URL, and any other failure falls back to the default icon.
        /// </summary>
        private void SyncFetchOnlineImageComplete(ITracker tracker)
        {
            if (_setImageTracker.Remove (tracker) == false) return;

            try
            {
                ResultImageAquired imageDownload = tracker.Result as ResultImageAquired;
                if (imageDownload != null)
                {
                    OnlineImage onlineImage = _imageList?.FirstOrDefault
                                        (img => string.Equals (img.ImageURL.FullPath, imageDownload.URL));

                    if (onlineImage != null)
                    {
                        onlineImage.Image = imageDownload.Image;
                    }


                    OnlineImage bestImage = _imageList?.GetBestImage();
                    if (bestImage?.Image != null)
                    {
                        ImageImage = AsyncExchangeRead.OpenImage (bestImage.Image);
                    }
                }
            }
            catch (InternetFetchException fetchError)
            {
                _imageList?.RemoveAll (img => string.Equals (img.ImageURL.FullPath, fetchError.Result?.URL));
            }
            catch (Exception)
            {
                ImageImage = null;
            }

            LinkExtras_UpdateDiffs();
            RaisePropertyChanged("StoredLinkStatus");
            RaisePropertyChanged("HasBackground");

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Reads the same property from both copies and sets the flag on a mismatch or clears it
        /// otherwise, so each call keeps exactly its own bit current.
        /// </summary>
        private void EditCheckDiff<TValue> (EditCheck flag, LinkEdit editLinkOne, LinkEdit editLinkTwo, 
                                              Func<LinkEdit, TValue> funcGet, Func<TValue, TValue, bool> funcEquals)
        {
            TValue valueOne = funcGet (editLinkOne);
            TValue valueTwo = funcGet (editLinkTwo);

            if (!funcEquals (valueOne, valueTwo))
            {
                _editCheckDiffs |= flag;
                return;
            }

            _editCheckDiffs &= ~flag;
        }
        /// <summary>
        /// Runs the action only while the flag's bit is clear, that is, while the user has not
        /// changed that field.
        /// </summary>
        private void DoIfNotSet (EditCheck flag, Action actionDo)
        {
            if ((_editCheckDiffs & flag) == 0)
            {
                actionDo();
            }
        }
        /// <summary>
        /// Sets or clears one bit from the condition. Example: with flags = Title (2), a true Tags
        /// condition gives 4098; a later false condition returns it to 2.
        /// </summary>
        private void EditCheckFlagIf (EditCheck flag, Func<bool> funcCondition)
        {
            if (funcCondition())
            {
                _editCheckDiffs |= flag;
                return;
            }

            _editCheckDiffs &= ~flag;
        }
    }
}
