/*
 * View model of the group edit dialog. Assigning EditSource loads the group for its id from
 * storage, or starts an empty group when none is stored. It then hands the group's folders and
 * tags to the folder and tag selector models and subscribes to the group and to the online-state
 * checklist; clearing or replacing EditSource undoes those steps. The online-state filter is held
 * in two forms kept in step: the group's StatesMatch set, where null means any state, and the
 * match-all flag together with the checklist shown to the user. Saves write the group through a
 * storage object built lazily from the document, then fire the caller's update callback.
 */
using WelmeLio.Core;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Data;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using System.Linq;
using VelriTro.Engine.Function.LocationGroupStore.Interface;
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.Storage.Contract.Constant;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.WindowView.EditGroup.Params;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.EditGroup
{
    public class WindowEditGroupModel : VelriTroWindowViewModel
    {
        private readonly FolderSelectMultiModel _folderSelectMulti;
        private readonly TagSelectModel _tagSelect;
        /// <summary>
        /// Checklist of every OnlineState display entry.
        /// </summary>
        private readonly BoundItemCollectionCheck<ListEntry<OnlineState>, ItemCheck<ListEntry<OnlineState>>> _onlineStateList;
        private EditGroupParams _editGroupParams;
        private ILocationGroupStore _groupStore;
        private LocationGroup _locationGroup;
        /// <summary>
        /// True means no state filter, with StatesMatch null. StatesMatchSpecific exposes the
        /// inverse of this same field.
        /// </summary>
        private bool _matchAllStates = true;
        /// <summary>
        /// Set while LoadStatesMatch rewrites the checkboxes, so the CheckChanged events it causes
        /// are not written back to the group.
        /// </summary>
        private bool _loadingStates;


        public WindowEditGroupModel()
        {
            _folderSelectMulti = new FolderSelectMultiModel();
            _tagSelect = new TagSelectModel();
            _onlineStateList = new BoundItemCollectionCheck<ListEntry<OnlineState>, ItemCheck<ListEntry<OnlineState>>>(item => new ItemCheck<ListEntry<OnlineState>>(item));
            // The list is filled once here and never reloaded; each group only changes which
            // entries are checked.
            _onlineStateList.Load(Enum<OnlineState>.GetDisplayList());
        }

        protected override void DisposeObject()
        {
            // Goes through the setter so the handlers are unsubscribed and the group is cleared.
            EditSource = null;
            base.DisposeObject();

        }

        /// <summary>
        /// GroupingParameters
        /// </summary>
        public EditGroupParams EditSource
        {
            get { return _editGroupParams; }
            set
            {
                // Assigning the same instance again does nothing, so the group is not reloaded
                // from storage.
                if (!Object.Equals(_editGroupParams, value))
                {
                    if (_editGroupParams != null)
                    {
                        // Teardown runs in reverse of setup: the selectors and handlers are
                        // detached before Group_Close sets the group to null.
                        _folderSelectMulti.Parameters = null;
                        _tagSelect.Parameters = null;
                        _onlineStateList.CheckChanged -= _onlineStateList_CheckChanged;
                        _locationGroup.PropertyChanged -= _locationGroup_PropertyChanged;
                        Group_Close();
                    }
                    _editGroupParams = value;
                    if (_editGroupParams != null)
                    {
                        // Group_Open must run first. The selector parameters below read Folders
                        // and Tags from the group it sets, and the handlers are subscribed after
                        // it, so the initial LoadStatesMatch triggers neither of them.
                        Group_Open();
                        _folderSelectMulti.Parameters = new FolderSelectMultiParams(_editGroupParams.Document, _locationGroup.Folders, true);
                        _tagSelect.Parameters = new TagSelectParams(_editGroupParams.Document, _locationGroup.Tags, true);
                        _locationGroup.PropertyChanged += _locationGroup_PropertyChanged;
                        _onlineStateList.CheckChanged += _onlineStateList_CheckChanged;
                    }
                }
            }
        }

        public bool HaveLocationGroup => _locationGroup != null;

        /// <summary>
        /// Location Group
        /// </summary>
        public LocationGroup LocationGroup
        {
            get { return _locationGroup; }
            private set
            {
                // Uses reference comparison. On a non-null group the checklist and flag are
                // reloaded from it; on null they keep their previous values. Bindings are notified
                // for the group and the three values derived from it.
                if (_locationGroup != value)
                {
                    _locationGroup = value;
                    if (_locationGroup != null)
                    {
                        LoadStatesMatch();
                    }
                    RaisePropertyChanged(nameof(LocationGroup));
                    RaisePropertyChanged(nameof(HaveLocationGroup));
                    RaisePropertyChanged(nameof(StatesMatchAll));
                    RaisePropertyChanged(nameof(StatesMatchSpecific));
                }
            }
        }

        public FolderSelectMultiModel FolderSelectMulti => _folderSelectMulti;

        public TagSelectModel TagSelect => _tagSelect;

        /// <summary>
        /// StatesMatchAll
        /// </summary>
        public bool StatesMatchAll
        {
            get { return _matchAllStates; }
            set
            {
                // Acts only on a real change. Switching to all writes null to StatesMatch;
                // switching to specific writes the currently checked states, which can be an empty
                // set. The group's PropertyChanged for StatesMatch then brings
                // _locationGroup_PropertyChanged to re-read the checklist.
                if (SetAndNotify(ref _matchAllStates, value))
                {
                    RaisePropertyChanged(nameof(StatesMatchSpecific));
                    _locationGroup.StatesMatch = _matchAllStates ? null : _onlineStateList.GetCheckedItems().Select(item => item.Value).ToHashSet();
                }
            }
        }

        /// <summary>
        /// StatesMatchSpecific
        /// </summary>
        public bool StatesMatchSpecific
        {
            get { return !_matchAllStates; }
            set
            {
                // Both properties share _matchAllStates, so setting true here stores false, and
                // StatesMatchAll is notified as well.
                if (SetAndNotify(ref _matchAllStates, !value))
                {
                    RaisePropertyChanged(nameof(StatesMatchAll));
                }
            }
        }

        public BoundItemCollectionCheck<ListEntry<OnlineState>, ItemCheck<ListEntry<OnlineState>>> OnlineStateList => _onlineStateList;

        private ILocationGroupStore GroupStorage
        {
            get
            {
                // Built on first use from the document's storage, so EditSource must be set by
                // then. The instance is kept for later calls.
                if (_groupStore == null)
                {
                    _groupStore = new VelriTro.Engine.Function.LocationGroupStore.LocationGroupStoreStorage(_editGroupParams.Document.VelriTroStorage);
                }
                return _groupStore;
            }
        }

        /// <summary>
        /// Top level control action trigerring for external access
        /// </summary>
        public bool? CompleteOperation(string parameter)
        {
            // Only "Save" is handled: it saves, fires the update callback and returns true. Any
            // other parameter, null included, returns false without saving.
            switch (parameter)
            {
                case "Save":
                    Group_Save(true);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Check to see if the action is possible
        /// </summary>
        public bool CanCompleteOperation(string parameter)
        {
            // Parameters other than "Save" are always allowed, so a plain close is never blocked.
            // "Save" follows the same name check as the Save command.
            switch (parameter)
            {
                case "Save":
                    return ActionCanSave(null);
            }
            return true;
        }

        /// <summary>
        /// Called when the window containing this view is closing - return of false stops the action.
        /// </summary>
        public bool ConfirmClose()
        {
            bool okToClose = true;

            // If any unsaved changes
            if (_locationGroup.HasChanged())
            {
                MsgActionConfirmSingle confirmSingle = new MsgActionConfirmSingle() { Name = "Confirm Close", Message = "The current Group has changed - would you like to save it?", ShowCancel = true };
                ZoneApplication.Current.Mediator.SendOne(this, confirmSingle);
                if (confirmSingle.Proceed) // Does user want to save 
                {
                    // advise doco
                    okToClose = Group_Save(true);
                }
                else
                {
                    okToClose = !confirmSingle.Cancelled; // False only if the user cancelled - let the user exit without saving
                }
            }
            return okToClose;
        }

        RelayCommand _relayCmdDateHelper;

        /// <summary>
        /// Quick set create date selections
        /// </summary>
        public RelayCommand CommandDateHelper => _relayCmdDateHelper ?? (_relayCmdDateHelper = new RelayCommand(ActionDateHelper, ActionCanDateHelper));

        /// <summary>
        /// The prefix picks which pair of properties is written (Create, LastClick or Publish) and
        /// the suffix picks the values. For example, "LC_YEST" sets LastClickAge 1 and
        /// LastClickOffset 1, and an ANY suffix clears both to null. Unrecognised codes leave the
        /// group untouched.
        /// </summary>
        private void ActionDateHelper(object objParam)
        {
            if (_locationGroup == null) return;
            string parameter = objParam.GetParameter(String.Empty);
            switch (parameter)
            {
                case "CD_ANY":
                    _locationGroup.CreateAge = null;
                    _locationGroup.CreateOffset = null;
                    break;
                case "CD_TODAY":
                    _locationGroup.CreateAge = 1;
                    _locationGroup.CreateOffset = 0;
                    break;
                case "CD_YEST":
                    _locationGroup.CreateAge = 1;
                    _locationGroup.CreateOffset = 1;
                    break;
                case "CD_WEEK":
                    _locationGroup.CreateAge = 7;
                    _locationGroup.CreateOffset = 0;
                    break;
                case "CD_MONTH":
                    _locationGroup.CreateAge = 30;
                    _locationGroup.CreateOffset = 0;
                    break;
                case "LC_ANY":
                    _locationGroup.LastClickAge = null;
                    _locationGroup.LastClickOffset = null;
                    break;
                case "LC_TODAY":
                    _locationGroup.LastClickAge = 1;
                    _locationGroup.LastClickOffset = 0;
                    break;
                case "LC_YEST":
                    _locationGroup.LastClickAge = 1;
                    _locationGroup.LastClickOffset = 1;
                    break;
                case "LC_WEEK":
                    _locationGroup.LastClickAge = 7;
                    _locationGroup.LastClickOffset = 0;
                    break;
                case "LC_MONTH":
                    _locationGroup.LastClickAge = 30;
                    _locationGroup.LastClickOffset = 0;
                    break;
                case "PB_ANY":
                    _locationGroup.PublishAge = null;
                    _locationGroup.PublishOffset = null;
                    break;
                case "PB_TODAY":
                    _locationGroup.PublishAge = 1;
                    _locationGroup.PublishOffset = 0;
                    break;
                case "PB_YEST":
                    _locationGroup.PublishAge = 1;
                    _locationGroup.PublishOffset = 1;
                    break;
                case "PB_WEEK":
                    _locationGroup.PublishAge = 7;
                    _locationGroup.PublishOffset = 0;
                    break;
                case "PB_MONTH":
                    _locationGroup.PublishAge = 30;
                    _locationGroup.PublishOffset = 0;
                    break;
            }
        }

        /// <summary>
        /// Enabled only when a group is loaded and the parameter yields a non-empty string.
        /// </summary>
        private bool ActionCanDateHelper(object objParam)
        {
            if (_locationGroup == null) return false;
            string parameter = objParam.GetParameter(String.Empty);
            return !String.IsNullOrEmpty(parameter);
        }

        RelayCommand _relayCmdSave;

        /// <summary>
        /// Save the grouping selections
        /// </summary>
        public RelayCommand CommandSave => _relayCmdSave ?? (_relayCmdSave = new RelayCommand(ActionSave, ActionCanSave));

        private void ActionSave(object objParam)
        {
            // Saving from the command keeps the dialog open, unlike the "Save" close command.
            Group_Save(false);
        }

        /// <summary>
        /// Only allow save if the name is valid
        /// </summary>
        private bool ActionCanSave(object objParam)
        {
            // No save until EditSource is set. The name is then checked through the caller's
            // callback, and every name passes when no callback was given.
            if (_editGroupParams == null)
            {
                return false;
            }
            return _editGroupParams.CheckNameValid(LocationGroup.Name);
        }

        private void _onlineStateList_CheckChanged(BoundItemCollection<ListEntry<OnlineState>, ItemCheck<ListEntry<OnlineState>>> sender, BoundCheckChangeEventArgs<ListEntry<OnlineState>> args)
        {
            // Ignores the check events raised while LoadStatesMatch syncs the list. In all mode a
            // user tick changes nothing on the group; in specific mode each tick rewrites
            // StatesMatch with the full set of checked states.
            if (_loadingStates) return;
            _locationGroup.StatesMatch = _matchAllStates ? null : _onlineStateList.GetCheckedItems().Select(item => item.Value).ToHashSet();
        }

        private void _locationGroup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only StatesMatch is mirrored back: the checklist and flag are reloaded from the
            // group, and both mode properties are notified.
            switch (e.PropertyName)
            {
                case "StatesMatch":
                    LoadStatesMatch();
                    RaisePropertyChanged(nameof(StatesMatchAll));
                    RaisePropertyChanged(nameof(StatesMatchSpecific));
                    break;
            }
        }


        /// <summary>
        /// Open the view of the group
        /// </summary>
        private void Group_Open()
        {
            // A missing stored group yields a fresh LocationGroup, which a later save stores under
            // the same id.
            LocationGroup loc = GroupStorage.LoadLocationGroup(_editGroupParams.GroupID);
            if (loc == null)
            {
                loc = new LocationGroup();
            }
            LocationGroup = loc;
        }

        private bool Group_Save(bool closeingEdit) 
        {
            // Always reports success. The update callback runs only after SaveLocationGroup
            // returns, so an exception from storage skips it.
            GroupStorage.SaveLocationGroup(_editGroupParams.GroupID, LocationGroup);
            _editGroupParams.NotifyGroupChanged();
            return true;
        }

        /// <summary>
        /// Close the view of the group.
        /// </summary>
        private void Group_Close()
        {
            // Goes through the property so bindings see HaveLocationGroup become false.
            LocationGroup = null;
        }

        private void LoadStatesMatch()
        {
            // The guard stays set while SetCheckedItems runs. The field is assigned directly
            // instead of through StatesMatchAll, so nothing is written back to the group; callers
            // raise the notifications. Example: a StatesMatch holding one state checks only that
            // entry and selects specific mode, while null unchecks every entry and selects all
            // mode.
            _loadingStates = true;
            if (_locationGroup?.StatesMatch != null)
            {
                _onlineStateList.SetCheckedItems(item => _locationGroup.StatesMatch.Contains(item.Value));
                _matchAllStates = false;
            }
            else
            {
                _onlineStateList.SetCheckedItems(item => false);
                _matchAllStates = true;
            }
            _loadingStates = false;
        }

    }
}
