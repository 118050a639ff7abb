/*
 * View model behind the edit-folder window. Setting EditSource loads the folder's active-location
 * record from storage and chooses the active type. The active type then picks a config, and the
 * config drives the tag selector, the refresh-day checkboxes, the panel model and the warning
 * message. One config per concrete type is cached, so switching types back and forth keeps edits
 * made during the session. Saving writes the location record through the store and then notifies
 * the folder params.
 */
namespace VelriTro.WPFGUI.WindowView.EditFolder;

using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;

using VelriTro.Engine.Function.LocationActiveStore;
using VelriTro.Engine.Function.LocationActiveStore.Interface;
using VelriTro.Engine.Function.LocationActiveStore.Model;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Common;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.WindowView.EditFolder.Mapper;
using VelriTro.WPFGUI.WindowView.EditFolder.Params;
using VelriTro.WPFGUI.WindowView.Shared;

public class WindowEditFolderModel : VelriTroWindowViewModel
{
    private EditFolderParams _editFolderParams;
    private ILocationActiveStore _activeStorage;
    /// <summary>
    /// Kept as an int so PageIndex binds to it directly, while CurrentPage reads the same field as
    /// EditFolderPage.
    /// </summary>
    private int _activeFolderPage;

    private string _strWindowMessage;
    private ActiveLocationType _activeType;
    private List<ListEntry<ActiveLocationType>> _activeTypeList;

    private LocationActiveRef _activeLocation;
    private ActiveConfigBase _activeConfig;
    private Interface.IActivePanel _activePanel;
    private List<ListEntry<ActiveConfigBase.TimePeriod>> _refreshPeriodList;
    /// <summary>
    /// True means refresh on every day, which the config stores as RefreshDays being null. False
    /// means refresh only on the checked days.
    /// </summary>
    private bool _matchAllDays = true;


    private readonly TagSelectModel _tagSelect;
    private readonly BoundItemCollectionCheck<ListEntry<DayOfWeek>, ItemCheck<ListEntry<DayOfWeek>>> _dayOfWeekList;

    /// <summary>
    /// Keyed by the config's concrete type, so one instance per type survives switching ActiveType
    /// during an edit.
    /// </summary>
    private Dictionary<System.Type, ActiveConfigBase> _configCache = new Dictionary<System.Type, ActiveConfigBase>();
    /// <summary>
    /// True while LoadRefreshDays syncs the checkboxes from the config, so the CheckChanged handler
    /// does not write those same values back.
    /// </summary>
    private bool _loadingStates;
    private RelayCommand _relayCmdSave;

    public WindowEditFolderModel()
    {
        _activeTypeList = Enum<ActiveLocationType>.GetDisplayList().ToList();
        _refreshPeriodList = Enum<ActiveConfigBase.TimePeriod>.GetDisplayList().ToList();

        _tagSelect = new TagSelectModel();

        _dayOfWeekList = new BoundItemCollectionCheck<ListEntry<DayOfWeek>, ItemCheck<ListEntry<DayOfWeek>>>(item =>
        {
            return new ItemCheck<ListEntry<DayOfWeek>>(item);
        });
        _dayOfWeekList.Load(Enum<DayOfWeek>.GetDisplayList());
        _dayOfWeekList.CheckChanged += _dayOfWeekList_CheckChanged;

        // Starts with the empty panel, because there is no config until EditSource is set and the
        // mapper returns PanelActiveNoneModel for null.
        ActivePanel = ActiveViewMapper.CreateActiveViewModel(null);
    }

    protected override void DisposeObject()
    {
        _dayOfWeekList.CheckChanged -= _dayOfWeekList_CheckChanged;
        // Clearing EditSource sets ActiveType to None, which nulls ActiveConfig and so unhooks the
        // config's PropertyChanged handler.
        EditSource = null;

        base.DisposeObject();
    }

    #region Bindable

    public int PageIndex
    {
        get => _activeFolderPage;
        set => SetAndNotify(ref _activeFolderPage, value);
    }

    public EditFolderPage CurrentPage
    {
        get => (EditFolderPage)_activeFolderPage;
        set
        {
            // Only PageIndex is raised because both properties read one field. For example,
            // setting Config while on SelectTags changes the field from 2 to 0.
            if (_activeFolderPage != (int)value)
            {
                _activeFolderPage = (int)value;

                RaisePropertyChanged(nameof(PageIndex));
            }
        }
    }

    public EditFolderParams EditSource
    {
        get => _editFolderParams;
        set
        {
            if (!object.Equals(_editFolderParams, value))
            {
                if (_editFolderParams != null)
                {
                    _tagSelect.Parameters = null;
                    _dayOfWeekList.CheckChanged += _dayOfWeekList_CheckChanged;
                    _activeLocation = null;
                }

                _editFolderParams = value;

                if (_editFolderParams != null)
                {
                    // Order matters here. The record is loaded and the cache is seeded with its
                    // stored config before ActiveType is set, so ConfigCache_Fetch returns the
                    // stored config instead of a new one.
                    _activeLocation = LocationActiveStorage.LoadLocationActive(_editFolderParams.Folder.ID);
                    ConfigCache_Load();

                    // Setting ActiveType cascades into ActiveConfig, the tag selector, the day
                    // checkboxes, the panel and the message.
                    ActiveType = _activeLocation.Record.SourceType;
                }
                else
                {
                    ActiveType = ActiveLocationType.None;
                }

                RaisePropertyChanged(nameof(FolderNameEditing));
                CheckMessage();
            }
        }
    }

    public string FolderNameEditing
    {
        get => _editFolderParams?.FolderEditing?.Name;
        set
        {
            // The name is cleaned before the comparison, so input that cleans to the current name
            // changes nothing and raises nothing.
            value = FolderHelper.CleanFolderNameEdit(value);

            if (!string.Equals(value, _editFolderParams?.FolderEditing?.Name))
            {
                _editFolderParams.FolderEditing.Name = value;

                RaisePropertyChanged(nameof(FolderNameEditing));
            }
        }
    }

    #region Export Rules

    public List<ListEntry<ActiveLocationType>> ActiveTypeList => _activeTypeList;

    public ActiveLocationType ActiveType
    {
        get => _activeType;
        set
        {
            if (!object.Equals(_activeType, value))
            {
                // The outgoing config is cached under its type first. Switching from Feed to None
                // and back to Feed therefore returns the same edited instance, not a fresh
                // ActiveConfigFeed.
                ConfigCache_Save(_activeConfig);

                _activeType = value;

                if (_activeLocation?.Record != null)
                {
                    // Keeps the record's type in step with the choice, so a save stores the chosen
                    // type.
                    _activeLocation.Record.SourceType = _activeType;
                }

                // Only None and Feed are handled. Any other type leaves ActiveConfig as it was.
                switch (_activeType)
                {
                    case ActiveLocationType.None:
                        ActiveConfig = null;
                        break;

                    case ActiveLocationType.Feed:
                        ActiveConfig = ConfigCache_Fetch(typeof(ActiveConfigFeed), () => new ActiveConfigFeed());
                        break;
                }

                RaisePropertyChanged(nameof(ActiveType));

                // Every type change moves the view to the Config page.
                CurrentPage = EditFolderPage.Config;
            }
        }
    }

    public bool HaveConfig => _activeConfig != null;

    public ActiveConfigBase ActiveConfig
    {
        get => _activeConfig;
        private set
        {
            // A reference comparison, so re-assigning the same instance does nothing.
            if (_activeConfig != value)
            {
                if (_activeConfig != null)
                {
                    _tagSelect.Parameters = null;
                    // The old config is unhooked before the swap so its later edits no longer
                    // recheck the message here.
                    _activeConfig.PropertyChanged -= _activeConfig_PropertyChanged;
                }

                _activeConfig = value;

                if (_activeLocation != null)
                {
                    // The config attached to the location reference is what a save persists. Null
                    // here means the folder's active configuration is removed.
                    _activeLocation.Config = _activeConfig;
                }

                if (_activeConfig != null)
                {
                    _activeConfig.PropertyChanged += _activeConfig_PropertyChanged;

                    // The tag selector edits the config's own Tags collection in the context of
                    // the folder's document.
                    _tagSelect.Parameters = new TagSelectParams(_editFolderParams.Document, _activeConfig.Tags, true);
                }

                LoadRefreshDays();

                RaisePropertyChanged(nameof(ActiveConfig));
                RaisePropertyChanged(nameof(HaveConfig));

                // A new panel model is built on each config change, chosen by the mapper from the
                // config's type.
                ActivePanel = ActiveViewMapper.CreateActiveViewModel(_activeConfig);

                CheckMessage();
            }
        }
    }

    public Interface.IActivePanel ActivePanel
    {
        get => _activePanel;
        private set
        {
            if (_activePanel != value)
            {
                _activePanel = value;

                RaisePropertyChanged(nameof(ActivePanel
                    ));
            }
        }
    }

    #endregion //Export rules

    #region Export settings

    public List<ListEntry<ActiveConfigBase.TimePeriod>> RefreshPeriodList => _refreshPeriodList;

    public TagSelectModel TagSelect => _tagSelect;

    public bool RefreshDaysAll
    {
        get => _matchAllDays;
        set
        {
            if (SetAndNotify(ref _matchAllDays, value))
            {
                RaisePropertyChanged(nameof(RefreshDaysSpecific));

                // A mode switch resets every checkbox: all-days unchecks each day, and
                // specific-days checks each day. Any CheckChanged this raises reaches the handler
                // below, which stores null for all days or the set of checked days.
                _dayOfWeekList.SetCheckedItems(item => !_matchAllDays);
            }
        }
    }

    public bool RefreshDaysSpecific
    {
        get => !_matchAllDays;
        set
        {
            if (SetAndNotify(ref _matchAllDays, !value))
            {
                RaisePropertyChanged(nameof(RefreshDaysAll));

                // Same reset as RefreshDaysAll, seen from the opposite flag.
                _dayOfWeekList.SetCheckedItems(item => !_matchAllDays);
            }
        }
    }

    public BoundItemCollectionCheck<ListEntry<DayOfWeek>, ItemCheck<ListEntry<DayOfWeek>>> DayOfWeekList => _dayOfWeekList;

    #endregion //Export settings

    #region Message

    public string ExportMessage
    {
        get => _strWindowMessage;
        set
        {
            if (SetAndNotify(ref _strWindowMessage, value))
            {
                // ShowExportMessage depends on the same field, so it is raised with it.
                RaisePropertyChanged(nameof(ShowExportMessage));
            }
        }
    }

    public bool ShowExportMessage => !string.IsNullOrEmpty(_strWindowMessage);

    #endregion //Message

    #endregion //Bindable

    private ILocationActiveStore LocationActiveStorage
    {
        get
        {
            if (_activeStorage == null)
            {
                // Created once, on first read, from the current document's storage and kept
                // afterwards. EditSource must therefore be set before this is first used.
                _activeStorage = new LocationActiveStoreStorage(_editFolderParams.Document.VelriTroStorage);
            }

            return _activeStorage;
        }
    }

    public bool? CompleteOperation(string parameter)
    {
        if (parameter == "Save")
        {
            // Only the literal "Save" saves and returns true for the dialog result.
            LocationActive_Save(_activeLocation);

            return true;
        }

        return false;
    }

    public bool CanCompleteOperation(string parameter)
    {
        // Any other parameter is always allowed. Save needs a valid folder name, or no folder
        // params at all.
        return parameter != "Save" || ActionCanSave(null);
    }

    public bool ConfirmClose()
    {
        var proceedToQuit = true;

        //Should prompt for confirmation that things are lost

        if (_activeLocation?.Config != _activeConfig || (_activeConfig != null && _activeConfig.ChangeCount > 0))
        {
            // The prompt appears when the location's config is not the instance being edited, or
            // when the config reports pending changes.
            var objMsgConfirm = new MsgActionConfirmSingle()
            {
                Name = "Confirm Close",
                Message = "The current Active Folder has changed - would you like to save it?",
                ShowCancel = true
            };

            // Proceed and Cancelled are read from the message object right after SendOne returns.
            ZoneApplication.Current.Mediator.SendOne(this, objMsgConfirm);

            if (objMsgConfirm.Proceed)
            {
                LocationActive_Save(_activeLocation);
                proceedToQuit = true;
            }
            else
            {
                // Declining without cancelling closes without saving, while cancelling keeps the
                // window open.
                proceedToQuit = !objMsgConfirm.Cancelled;
            }
        }

        return proceedToQuit;
    }

    /// <summary>
    /// Built on first read and reused, with ActionCanSave deciding when the command is enabled.
    /// </summary>
    public RelayCommand CommandSave => _relayCmdSave ?? (_relayCmdSave =
        new RelayCommand(ActionSave, ActionCanSave));

    private void ActionSave(object objParam)
    {
        LocationActive_Save(_activeLocation);
    }

    private bool ActionCanSave(object objParam)
    {
        if (_editFolderParams == null)
        {
            // With no folder params there is no name to check, so saving is allowed.
            return true;
        }

        return _editFolderParams.CheckNameValid();
    }

    #region Export Days

    private void _dayOfWeekList_CheckChanged(BoundItemCollection<ListEntry<DayOfWeek>, ItemCheck<ListEntry<DayOfWeek>>> sender, BoundCheckChangeEventArgs<ListEntry<DayOfWeek>> args)
    {
        // Ignores checkbox changes made by LoadRefreshDays itself.
        if (_loadingStates) return;

        // All-days mode stores null. Otherwise the checked values are stored, so checking Monday
        // and Friday stores {Monday, Friday}.
        ActiveConfig.RefreshDays = _matchAllDays ? null : new HashSet<DayOfWeek>(_dayOfWeekList.GetCheckedItems().Select(item => item.Value));
    }

    #endregion

    #region Export Rules

    private void _activeConfig_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ActiveConfigBase.RefreshDays))
        {
            // A RefreshDays change can switch the mode, so both radio properties are re-raised.
            RaisePropertyChanged(nameof(RefreshDaysAll));
            RaisePropertyChanged(nameof(RefreshDaysSpecific));
        }

        // Any config property can change the result of CanExecute, so the warning is rechecked on
        // every change.
        CheckMessage();
    }

    private void LocationActive_Save(LocationActiveRef locationActive)
    {
        LocationActiveStorage.SaveLocationActive(locationActive);

        // The folder params are notified after the store write, so listeners see the saved state.
        _editFolderParams.NotifyFolderChanged();
    }

    #endregion //Export Rules

    #region Export Cache

    private void ConfigCache_Load()
    {
        // The cache is rebuilt for each loaded folder and holds only the stored config, if there
        // is one.
        _configCache.Clear();

        if (_activeLocation?.Config != null)
        {
            var config = _activeLocation.Config;
            _configCache.Add(config.GetType(), config);
        }
    }

    private void ConfigCache_Save(ActiveConfigBase activeConfig)
    {
        if (activeConfig == null)
        {
            // None has no config, so there is nothing to keep.
            return;
        }

        _configCache[activeConfig.GetType()] = activeConfig;
    }

    private ActiveConfigBase ConfigCache_Fetch(System.Type activeType, System.Func<ActiveConfigBase> funcCreate)
    {
        // On a miss, the factory creates the config and it is cached at once, so later fetches for
        // that type return the same instance.
        if (!_configCache.TryGetValue(activeType, out var config))
        {
            config = funcCreate();

            _configCache[activeType] = config;
        }

        return config;
    }

    #endregion //Export Cache

    private void CheckMessage()
    {
        string strMessage = null;

        // The warning shows when there is no config or the config cannot run, because saving in
        // that state drops the active configuration.
        if (_activeConfig == null || (!_activeConfig.CanExecute()))
        {
            strMessage = "The current settings cannot be used - the folder will have any active configuration removed if saved.";
        }

        ExportMessage = strMessage;
    }

    private void LoadRefreshDays()
    {
        // The guard must be cleared at the end, or later checkbox edits would never reach the
        // config.
        _loadingStates = true;

        if (_activeConfig?.RefreshDays != null)
        {
            _dayOfWeekList.SetCheckedItems(item => ActiveConfig.RefreshDays.Contains(item.Value));
            // The field is written directly instead of through RefreshDaysAll, so the mode change
            // does not reset the checkboxes just loaded.
            _matchAllDays = false;
        }
        else
        {
            _dayOfWeekList.SetCheckedItems(item => false);
            _matchAllDays = true;
        }

        RaisePropertyChanged(nameof(RefreshDaysAll));
        RaisePropertyChanged(nameof(RefreshDaysSpecific));

        _loadingStates = false;
    }

    /// <summary>
    /// Values match the page index held in PageIndex.
    /// </summary>
    public enum EditFolderPage : int
    {
        Config = 0,
        Schedule = 1,
        SelectTags = 2
    }
}
