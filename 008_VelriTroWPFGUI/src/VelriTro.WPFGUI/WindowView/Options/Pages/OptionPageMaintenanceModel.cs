/*
 * Drives the document maintenance page: setting or changing the secrets password through the
 * inline password view, destroying secret notes after a typed confirmation phrase, and cleaning
 * selected data categories while showing their sizes. Each long job is started on the document's
 * AsyncUpdate or AsyncRead and returns a tracker kept in a field; a non-null tracker means the job
 * is pending, blocks a second start and feeds IsSecretActionActive, IsDataSizeActive and the Can*
 * checks. Completion callbacks are posted to the application dispatcher, where a Sync handler
 * drops stale trackers, clears the field, updates bound properties and requeries commands.
 * PageOpen must run first, since it loads the secret manager and starts the size fetch.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.Actions.Update.LinksContent;
using VelriTro.Engine.Actions.Update.Notes;
using VelriTro.Engine.Document;
using VelriTro.WPFGUI.WindowView.Options.Component;
using VelriTro.WPFGUI.WindowView.Options.ViewModelShared;
using WL_ENTERPASSWORD = VelriTro.WPFGUI.WindowView.EnterPassword;

namespace VelriTro.WPFGUI.WindowView.Options.Pages;

public class OptionPageMaintenanceModel : OptionPageBase
{
    /// <summary>
    /// Set in ViewOpen and cleared in ViewClose; while it is null the password and destroy actions
    /// return early and their commands report disabled.
    /// </summary>
    private SecretManager _secretManager;

    private bool _showDisclaimer;
    /// <summary>
    /// Text typed by the user; destroy is allowed only when it equals CHECK_PHRASE exactly
    /// (ordinal, case-sensitive). Reset to "-" after a delete completes.
    /// </summary>
    private string _notesConfirmDestroy = "-";
    private bool _cleanOfflineData;
    private bool _cleanMetaData;
    private bool _cleanPageIcon;
    private bool _cleanPageImage;
    private bool _cleanHistory;
    /// <summary>
    /// Display strings for each data category; "-" means not fetched yet or unknown.
    /// </summary>
    private string _sizeOfflineData = "-";
    private string _sizeMetaData    = "-";
    private string _sizePageIcon    = "-";
    private string _sizePageImage   = "-";
    private string _sizeHistory     = "-";

    private RelayCommand _relayCmdPasswordSet;
    private RelayCommand _relayCmdPasswordReset;
    private RelayCommand _relayCmdSecretsDestroy;
    private RelayCommand _relayCmdDataClean;

    /// <summary>
    /// Each tracker is non-null only while its job is pending; the null check in each Start method
    /// allows one job of each kind at a time.
    /// </summary>
    private ITracker _trackerSecretDelete;
    private ITracker _trackerSecretEncrypt;
    private ITracker _trackerDataSize;
    private ITracker _trackerDataClean;

    private TrackerModel _trackerModelEncrypt;

    /// <summary>
    /// Polls the encryption tracker model every 100 ms while EncryptTracker is set.
    /// </summary>
    private readonly DispatcherTimer _timerUpdate = new();

    private const string CHECK_PHRASE = "Delete my secrets";

    public OptionPageMaintenanceModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
    {
    }

    public override string Title
    {
        get => "Document Maintenance";
    }

    // Action Button use this so they can block UI while running
    public bool IsSecretActionActive
    {
        get => _trackerSecretDelete != null || _trackerSecretEncrypt != null;
    }
    /// <summary>
    /// True while a size fetch or a cleanup is pending; CanDataClean blocks a new cleanup then.
    /// </summary>
    public bool IsDataSizeActive
    {
        get => _trackerDataSize != null || _trackerDataClean != null;
    }

    public TrackerModel EncryptTracker
    {
        get => _trackerModelEncrypt;
        set
        {
            if (SetAndNotify(ref _trackerModelEncrypt, value))
            {
                // The timer runs only while a tracker model exists; when SetAndNotify reports no
                // change, the timer is left as it was.
                _timerUpdate.IsEnabled = _trackerModelEncrypt != null;
            }
        }
    }

    protected internal override void PageOpen()
    {
        ViewOpen();
    }

    protected internal override void PageClose()
    {
        ViewClose();
        base.PageClose();
    }

    public bool ShowDisclaimer
    {
        get => _showDisclaimer;
        set => SetAndNotify(ref _showDisclaimer, value);
    }

    public string NotesConfirmDestroy
    {
        get => _notesConfirmDestroy;
        set => SetAndNotify(ref _notesConfirmDestroy, value);
    }

    public bool CleanOfflineData
    {
        get => _cleanOfflineData;
        set => SetAndNotify(ref _cleanOfflineData, value);
    }
    public bool CleanMetaData
    {
        get => _cleanMetaData;
        set => SetAndNotify(ref _cleanMetaData, value);
    }
    public bool CleanPageIcon
    {
        get => _cleanPageIcon;
        set => SetAndNotify(ref _cleanPageIcon, value);
    }
    public bool CleanPageImage
    {
        get => _cleanPageImage;
        set => SetAndNotify(ref _cleanPageImage, value);
    }
    public bool CleanHistory
    {
        get => _cleanHistory;
        set => SetAndNotify(ref _cleanHistory, value);
    }

    public string SizeOfflineData
    {
        get => _sizeOfflineData;
        set => SetAndNotify(ref _sizeOfflineData, value);
    }
    public string SizeMetaData
    {
        get => _sizeMetaData;
        set => SetAndNotify(ref _sizeMetaData, value);
    }
    public string SizePageIcon
    {
        get => _sizePageIcon;
        set => SetAndNotify(ref _sizePageIcon, value);
    }
    public string SizePageImage
    {
        get => _sizePageImage;
        set => SetAndNotify(ref _sizePageImage, value);
    }
    public string SizeHistory
    {
        get => _sizeHistory;
        set => SetAndNotify(ref _sizeHistory, value);
    }

    public RelayCommand CommandPasswordSet
    {
        // Each command is created on first access and then cached, pairing an action with its Can
        // check.
        get => _relayCmdPasswordSet ?? (_relayCmdPasswordSet = new RelayCommand(ActionPasswordSet, CanPasswordSet));
    }

    public RelayCommand CommandPasswordReset
    {
        get => _relayCmdPasswordReset ?? (_relayCmdPasswordReset = new RelayCommand(ActionPasswordReset, CanPasswordReset));
    }

    public RelayCommand CommandSecretsDestroy
    {
        get => _relayCmdSecretsDestroy ?? (_relayCmdSecretsDestroy = new RelayCommand(ActionSecretsDestroy, CanSecretsDestroy));
    }

    public RelayCommand CommandDataClean
    {
        get => _relayCmdDataClean ?? (_relayCmdDataClean = new RelayCommand(ActionDataClean, CanDataClean));
    }

    private void ActionPasswordSet(object objParam)
    {
        if (_secretManager == null) return;

        WL_ENTERPASSWORD.Params.EnterPasswordParams passwordParams = new()
        {
            Mode = WL_ENTERPASSWORD.Constant.PasswordMode.Initialise,
            Document = SettingsContainer?.Document
        };

        // Opens the password view inline in Initialise mode for this document; UpdateDisclaimer
        // then reads HaveHash again once the call returns.
        SettingsContainer?.ViewManager.ShowViewInline<WL_ENTERPASSWORD.WindowEnterPasswordModel>(SettingsContainer, (re) =>
        {
            re.Parameters = passwordParams;
        });
        UpdateDisclaimer();
    }

    private bool CanPasswordSet(object objParam)
    {
        if (_secretManager == null) return false;
        // Set is offered only when no password hash exists and Reset only when one does, so at
        // most one of the two is enabled.
        return !IsSecretActionActive && !_secretManager.HaveHash;
    }

    private void ActionPasswordReset(object objParam)
    {
        if (_secretManager == null) return;

        WL_ENTERPASSWORD.Params.EnterPasswordParams passwordParams = new()
        {
            Mode = WL_ENTERPASSWORD.Constant.PasswordMode.Change,
            Document = SettingsContainer?.Document
        };

        // Same view in Change mode; it may fill OldKey in passwordParams, which is read below.
        SettingsContainer?.ViewManager.ShowViewInline<WL_ENTERPASSWORD.WindowEnterPasswordModel>(SettingsContainer, (re) =>
        {
            re.Parameters = passwordParams;
        });
        UpdateDisclaimer();

        // Re-encryption starts only when both keys exist and differ byte by byte; if OldKey stays
        // null or equals the current key, nothing starts.
        if (passwordParams.OldKey != null && _secretManager.Key != null && !passwordParams.OldKey.SequenceEqual(_secretManager.Key))
        {
            StartNotesSecretEncrypt(passwordParams.OldKey, _secretManager.Key);
        }
    }

    private bool CanPasswordReset(object objParam)
    {
        if (_secretManager == null) return false;
        return !IsSecretActionActive && _secretManager.HaveHash;
    }

    private void ActionSecretsDestroy(object objParam)
    {
        if (_secretManager == null) return;
        // Repeats the phrase check from CanSecretsDestroy, so the action does nothing unless the
        // exact phrase was typed.
        if (!string.Equals(CHECK_PHRASE, _notesConfirmDestroy)) return;

        StartNotesSecretDelete();
    }

    private bool CanSecretsDestroy(object objParam)
    {
        if (_secretManager == null) return false;
        if (!string.Equals(CHECK_PHRASE, _notesConfirmDestroy)) return false;
        return !IsSecretActionActive;
    }

    private void ActionDataClean(object objParam)
    {
        StartCleanupData();
    }

    private bool CanDataClean(object objParam)
    {
        return !IsDataSizeActive;
    }

    private void _timerUpdate_Tick(object sender, EventArgs e)
    {
        // While a tracker model exists each tick calls CheckChanged on it; with none left the
        // timer switches itself off.
        if (_trackerModelEncrypt != null)
        {
            _trackerModelEncrypt.CheckChanged();
            return;
        }
        _timerUpdate.IsEnabled = false;
    }

    // Async Request Methods -------------------------------------------------------------
    private void StartNotesSecretEncrypt(byte[] oldKey, byte[] newKey)
    {
        if (_trackerSecretEncrypt == null)
        {
            // The completion callback is handed to the document and later posted to the UI
            // dispatcher by AsyncNotesSecretEncryptComplete.
            _trackerSecretEncrypt = SettingsContainer?.Document.AsyncUpdate.StartNotesSecretEncrypt(oldKey, newKey, AsyncNotesSecretEncryptComplete);
            EncryptTracker        = new TrackerModel(_trackerSecretEncrypt);

            RaisePropertyChanged(nameof(IsSecretActionActive));
        }
    }
    private void AsyncNotesSecretEncryptComplete(ITracker<NotesSecretEncryptResult> tracker)
    {
        Action<ITracker<NotesSecretEncryptResult>> sync = SyncNotesSecretEncryptComplete;
        // BeginInvoke queues the Sync handler on the UI thread, so fields and bound properties
        // change only there.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(sync, tracker);
    }
    private void SyncNotesSecretEncryptComplete(ITracker<NotesSecretEncryptResult> tracker)
    {
        // A result from a tracker that is no longer current is ignored.
        if (tracker != _trackerSecretEncrypt) return;
        _trackerSecretEncrypt = null;
        try
        {
            // If reading Result throws, the exception is swallowed and the steps after the try
            // still run, so the active state is still cleared.
            NotesSecretEncryptResult result = tracker.Result;
        }
        catch { }

        // Makes WPF re-evaluate every Can* check now that the tracker field is null.
        CommandManager.InvalidateRequerySuggested();
        RaisePropertyChanged(nameof(IsSecretActionActive));
    }

    private void StartNotesSecretDelete()
    {
        if (_trackerSecretDelete == null)
        {
            _trackerSecretDelete = SettingsContainer?.Document.AsyncUpdate.StartNotesSecretDelete(AsyncNotesSecretDeleteComplete);
            RaisePropertyChanged(nameof(IsSecretActionActive));
        }
    }
    private void AsyncNotesSecretDeleteComplete(ITracker<NotesSecretDeleteResult> tracker)
    {
        Action<ITracker<NotesSecretDeleteResult>> sync = SyncNotesSecretDeleteComplete;
        System.Windows.Application.Current.Dispatcher.BeginInvoke(sync, tracker);
    }
    private void SyncNotesSecretDeleteComplete(ITracker<NotesSecretDeleteResult> tracker)
    {
        if (tracker != _trackerSecretDelete) return;
        _trackerSecretDelete = null;
        try
        {
            NotesSecretDeleteResult result = tracker.Result;
            // Clearing the phrase disables destroy again until it is retyped.
            NotesConfirmDestroy            = "-";
            UpdateDisclaimer();
        }
        catch { }

        CommandManager.InvalidateRequerySuggested();
        RaisePropertyChanged(nameof(IsSecretActionActive));
    }

    private void StartCleanupData()
    {
        if (_trackerDataClean == null)
        {
            // Passes the five checkbox flags as they stand when the command runs.
            _trackerDataClean = SettingsContainer?.Document.AsyncUpdate.StartCleanupData(_cleanOfflineData, _cleanMetaData, _cleanPageIcon, _cleanPageImage, _cleanHistory, AsyncCleanupDataComplete);
            RaisePropertyChanged(nameof(IsDataSizeActive));
        }
    }
    private void AsyncCleanupDataComplete(ITracker<CleanupDataResult> tracker)
    {
        Action<ITracker<CleanupDataResult>> sync = SyncCleanupDataComplete;
        System.Windows.Application.Current.Dispatcher.BeginInvoke(sync, tracker);
    }
    private void SyncCleanupDataComplete(ITracker<CleanupDataResult> tracker)
    {
        if (tracker != _trackerDataClean) return;
        _trackerDataClean = null;
        try
        {
            CleanupDataResult result = tracker.Result;
            // Sizes are blanked and then fetched again, so the page shows "-" until new figures
            // arrive; if a fetch is already pending, StartFetchDataSizes starts none.
            SizeOfflineData          = "-";
            SizeMetaData             = "-";
            SizePageIcon             = "-";
            SizePageImage            = "-";
            SizeHistory              = "-";
            StartFetchDataSizes();
        }
        catch { }

        CommandManager.InvalidateRequerySuggested();
        RaisePropertyChanged(nameof(IsDataSizeActive));
    }

    private void StartFetchDataSizes()
    {
        if (_trackerDataSize == null)
        {
            _trackerDataSize = SettingsContainer?.Document.AsyncRead.StartFetchDataSizes(AsyncFetchDataSizesComplete);
            RaisePropertyChanged(nameof(IsDataSizeActive));
        }
    }
    private void AsyncFetchDataSizesComplete(ITracker<FetchDataSizesResult> tracker)
    {
        Action<ITracker<FetchDataSizesResult>> sync = SyncFetchDataSizesComplete;
        System.Windows.Application.Current.Dispatcher.BeginInvoke(sync, tracker);
    }
    private void SyncFetchDataSizesComplete(ITracker<FetchDataSizesResult> tracker)
    {
        if (tracker != _trackerDataSize) return;
        _trackerDataSize = null;
        try
        {
            FetchDataSizesResult result = tracker.Result;
            // Each size is turned into display text by SizeDescription; if anything here throws,
            // all five fall back to "-" below.
            SizeOfflineData             = result.PageOfflineSize.SizeDescription();
            SizeMetaData                = result.PageMetaSize.SizeDescription();
            SizePageIcon                = result.PageIconsSize.SizeDescription();
            SizePageImage               = result.PageImagesSize.SizeDescription();
            SizeHistory                 = result.HistorySize.SizeDescription();
        }
        catch 
        {
            SizeOfflineData             = "-";
            SizeMetaData                = "-";
            SizePageIcon                = "-";
            SizePageImage               = "-";
            SizeHistory                 = "-";
        }

        CommandManager.InvalidateRequerySuggested();
        RaisePropertyChanged(nameof(IsDataSizeActive));
    }

    private void ViewOpen()
    {
        // Calling ViewClose first removes a Tick handler left from an earlier open, so reopening
        // the page does not subscribe twice.
        ViewClose();
        _secretManager = SettingsContainer?.Document?.Secrets;
        StartFetchDataSizes();
        UpdateDisclaimer();

        _timerUpdate.Tick     += _timerUpdate_Tick;
        _timerUpdate.Interval  = TimeSpan.FromMilliseconds(100);
        // The timer stays off until EncryptTracker is set.
        _timerUpdate.IsEnabled = false;
    }

    private void ViewClose()
    {
        _timerUpdate.Tick -= _timerUpdate_Tick;
        _secretManager    = null;
    }

    private void UpdateDisclaimer()
    {
        // Shows the disclaimer when no password hash exists, and also when no secret manager is
        // loaded, because a null HaveHash falls back to true.
        ShowDisclaimer = !_secretManager?.HaveHash ?? true;
    }
}
