/*
 * View model for the options dialog. It holds the OptionsParams for the session, shows one option
 * page at a time and decides when saving is possible and how closing goes. Assigning Parameters
 * picks the start page and takes a snapshot of the pending change count. The page commands swap
 * PanelItem, which closes the old page and opens the new one. Closing with pending changes asks
 * the user through the mediator to save, discard or cancel, and the caches are cleared unless the
 * user cancels.
 */
using WelmeLio.Core.MVVM.Helper;

using VelriTro.Engine.Document;
using VelriTro.WPFGUI.WindowView.Shared;
using VelriTro.WPFGUI.WindowView.Options.Constants;
using VelriTro.WPFGUI.WindowView.Options.Pages;
using VelriTro.WPFGUI.WindowView.Options.Params;

using VelriTro.WPFGUI.WindowView.Options.Common;
using VelriTro.WPFGUI.WindowView.Options.Interface;

namespace VelriTro.WPFGUI.WindowView.Options
{
    public class WindowOptionsModel : VelriTroWindowViewModel, ISettingsContainer
    {
        #region Private

        private OptionsParams _optionsParams;
        /// <summary>
        /// Pending change count at the moment Parameters was assigned, or -1 with no parameters;
        /// Save is enabled while the current count is above it.
        /// </summary>
        private int _intChangeCount;
        /// <summary>
        /// The current page, owned by this model; replacing it calls PageClose on the old page.
        /// </summary>
        private ViewModelShared.OptionPageBase _objPanelModel;

        private RelayCommand _relayCmdShowFile;
        private RelayCommand _relayCmdShowMaintenance;
        private RelayCommand _relayCmdShowGeneral;
        private RelayCommand _relayCmdShowStartup;
        private RelayCommand _relayCmdShowAppearance;
        private RelayCommand _relayCmdShowNetwork;
        private RelayCommand _relayCmdShowDefaults;
        private RelayCommand _relayCmdSave;

        #endregion

        public WindowOptionsModel()
        {
        }

        protected override void DisposeObject()
        {
            // Clearing Parameters also sets PanelItem to null, so the current page gets PageClose
            // before disposal continues.
            Parameters = null;
            base.DisposeObject();
        }

        #region Public
        public VelriTroDocument Document
        {
            get
            {
                return _optionsParams?.Document;
            }
        }

        public OptionsParams Parameters
        {
            get { return _optionsParams; }
            set
            {
                // Assigning the same instance again does nothing, so the page and the snapshot
                // stay as they are.
                if (!Equals(_optionsParams, value))
                {
                    _optionsParams = value;

                    if (_optionsParams != null)
                    {
                        OptionPage optionPageStart = _optionsParams.OptionPageStart;

                        // Should not start into doucment page w/o a document!!
                        if (!_optionsParams.HaveDocumentSettings &&
                            (optionPageStart == OptionPage.Doc_Settings || optionPageStart == OptionPage.Doc_Maintenance))
                        {
                            // Document pages need a document cache. For example, a start page of
                            // Doc_Maintenance with no document opens App_General instead.
                            optionPageStart = OptionPage.App_General;
                        }

                        switch (optionPageStart)
                        {
                            case OptionPage.App_General:
                                PanelItem = new OptionPageGeneralModel(this);
                                break;
                            case OptionPage.App_Startup:
                                PanelItem = new OptionPageStartupModel(this);
                                break;
                            case OptionPage.App_Appreance:
                                PanelItem = new OptionPageAppearanceModel(this);
                                break;
                            case OptionPage.App_Network:
                                PanelItem = new OptionPageNetworkModel(this);
                                break;
                            case OptionPage.App_Defaults:
                                PanelItem = new OptionPageDefaultsModel(this);
                                break;
                            case OptionPage.Doc_Settings:
                                PanelItem = new OptionPageDocumentModel(this);
                                break;
                            case OptionPage.Doc_Maintenance:
                                PanelItem = new OptionPageMaintenanceModel(this);
                                break;
                            // A start page not listed here leaves PanelItem as it was.
                            default:
                                break;
                        }
                    }
                    else
                    {
                        PanelItem = null;
                    }

                    // Runs after the page is opened, so any changes a page makes in PageOpen fall
                    // into the snapshot and do not enable Save.
                    SyncChangeCount();
                }
            }
        }

        public ViewModelShared.OptionPageBase PanelItem
        {
            get { return _objPanelModel; }
            set
            {
                // The same-instance check avoids closing and reopening the page already shown.
                if (!Equals(_objPanelModel, value))
                {
                    if (_objPanelModel != null)
                    {
                        // The old page is closed before the new one opens, and the change is
                        // announced only after both steps.
                        _objPanelModel.PageClose();
                    }

                    _objPanelModel = value;

                    if (_objPanelModel != null)
                    {
                        _objPanelModel.PageOpen();
                    }

                    RaisePropertyChanged("PanelItem");
                }
            }
        }

        public IOptionCache DocumentSettings
        {
            // Returns null when no document was given; Parameters must be set first.
            get { return _optionsParams.DocumentSettings; }
        }

        public IOptionCache ApplicationSettings
        {
            get { return _optionsParams.ApplicationSettings; }
        }

        public IOptionCache UserSettings
        {
            get { return _optionsParams.UserSettings; }
        }

        /// <summary>
        /// Any parameter other than "Save", including null, only reports. The result is true when
        /// anything was saved or is still pending, and false with no parameters; it is never null.
        /// </summary>
        public bool? CompleteOperation(string parameter)
        {
            switch (parameter)
            {
                case "Save":
                    Options_Save();
                    break;
            }

            return _optionsParams?.TotalChangeCount > 0;
        }

        public bool CanCompleteOperation(string parameter)
        {
            switch (parameter)
            {
                case "Save":
                    // A null Parameters makes the lifted comparison false. Example: a snapshot of
                    // 0 and two edits give 0 < 2, so Save is enabled; after saving the count is 0,
                    // and 0 < 0 disables it.
                    return _intChangeCount < _optionsParams?.ChangeCount;
            }

            return true;
        }

        public bool ConfirmClose()
        {
            bool result = true;

            // Parameters must be set; with no pending changes, closing goes ahead without a
            // prompt.
            if (_optionsParams.ChangeCount > 0)
            {
                var msgAction = new WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages.MsgActionConfirmSingle()
                {
                    Name = "Confirm Close",
                    Message = "The current settings have changed. Would you like to save them?",
                    ShowCancel = true
                };

                // The answer is read from the message after SendOne returns: Proceed saves,
                // otherwise Cancelled decides whether closing goes on.
                WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Mediator.SendOne(this, msgAction);
                if (msgAction.Proceed)
                {
                    Options_Save();
                }
                else
                {
                    result = !msgAction.Cancelled;
                }

                if (result)
                {
                    // Runs after both save and discard, so later reads fetch from the store again.
                    // For example, answering No leaves result true and drops the unsaved values.
                    Options_Clear();
                }
            }

            return result;
        }

        #endregion

        #region Command Bindings
        public RelayCommand CommandShowFile
        {
            // Each command is created on first access and reused; only the two document page
            // commands have a CanExecute check.
            get { return _relayCmdShowFile ?? (_relayCmdShowFile = new RelayCommand(ActionShowFile, CanShowFile)); }
        }

        public RelayCommand CommandShowMaintenance
        {
            get { return _relayCmdShowMaintenance ?? (_relayCmdShowMaintenance = new RelayCommand(ActionShowMaintenance, CanShowMaintenance)); }
        }

        public RelayCommand CommandShowGeneral
        {
            get { return _relayCmdShowGeneral ?? (_relayCmdShowGeneral = new RelayCommand(ActionShowGeneral)); }
        }

        public RelayCommand CommandShowStartup
        {
            get { return _relayCmdShowStartup ?? (_relayCmdShowStartup = new RelayCommand(ActionShowStartup)); }
        }

        public RelayCommand CommandShowAppearance
        {
            get { return _relayCmdShowAppearance ?? (_relayCmdShowAppearance = new RelayCommand(ActionShowAppearance)); }
        }

        public RelayCommand CommandShowNetwork
        {
            get { return _relayCmdShowNetwork ?? (_relayCmdShowNetwork = new RelayCommand(ActionShowNetwork)); }
        }

        public RelayCommand CommandShowDefaults
        {
            get { return _relayCmdShowDefaults ?? (_relayCmdShowDefaults = new RelayCommand(ActionShowDefaults)); }
        }

        public RelayCommand CommandSave
        {
            get { return _relayCmdSave ?? (_relayCmdSave = new RelayCommand(ActionSave, ActionCanSave)); }
        }

        private void ActionShowFile(object objParam)
        {
            // Showing the page already on screen does nothing, so its state is not rebuilt.
            if (PanelItem is OptionPageDocumentModel)
                return;

            PanelItem = new OptionPageDocumentModel(this);
        }

        private bool CanShowFile(object obj)
        {
            if (_optionsParams == null)
                return false;

            // Both document pages are available only when a document cache exists.
            return _optionsParams.HaveDocumentSettings;
        }

        private void ActionShowMaintenance(object objParam)
        {
            if (PanelItem is OptionPageMaintenanceModel)
                return;

            PanelItem = new OptionPageMaintenanceModel(this);
        }

        private bool CanShowMaintenance(object obj)
        {
            if (_optionsParams == null)
                return false;

            return _optionsParams.HaveDocumentSettings;
        }

        private void ActionShowGeneral(object objParam)
        {
            if (PanelItem is OptionPageGeneralModel)
                return;

            PanelItem = new OptionPageGeneralModel(this);
        }

        private void ActionShowStartup(object objParam)
        {
            if (PanelItem is OptionPageStartupModel)
                return;

            PanelItem = new OptionPageStartupModel(this);
        }

        private void ActionShowAppearance(object objParam)
        {
            if (PanelItem is OptionPageAppearanceModel)
                return;

            PanelItem = new OptionPageAppearanceModel(this);
        }

        private void ActionShowNetwork(object objParam)
        {
            if (PanelItem is OptionPageNetworkModel)
                return;

            PanelItem = new OptionPageNetworkModel(this);
        }

        private void ActionShowDefaults(object objParam)
        {
            if (PanelItem is OptionPageDefaultsModel)
                return;

            PanelItem = new OptionPageDefaultsModel(this);
        }

        private void ActionSave(object objParam)
        {
            Options_Save();
        }

        private bool ActionCanSave(object objParam)
        {
            // Same rule as CanCompleteOperation for "Save".
            return _intChangeCount < _optionsParams?.ChangeCount;
        }

        private void Options_Save()
        {
            // Parameters must be set; this method and Options_Clear forward without a null check.
            _optionsParams.Save();
        }


        private void Options_Clear()
        {
            _optionsParams.Clear();
        }

        private void SyncChangeCount()
        {
            if (_optionsParams == null)
            {
                // -1 marks that no parameters are set.
                _intChangeCount = -1;
                return;
            }

            _intChangeCount = _optionsParams.ChangeCount;
        }
        #endregion
    }
}
