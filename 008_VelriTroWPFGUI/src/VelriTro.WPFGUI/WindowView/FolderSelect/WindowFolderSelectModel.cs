/*
 * View model for the folder-selection dialog, wrapping a FolderSelectSingleModel that does the
 * browsing. Assigning Parameters passes the document and AllowNew flag to that inner model through
 * a fresh FolderSelectSingleParams, and clearing it clears the inner model's parameters too. The
 * window calls CanCompleteOperation and then CompleteOperation with the Close command's string.
 * Only Save copies the inner selection back into the caller's FolderSelectParams, so the caller
 * reads the result from the object it passed in.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.Helper;
using System.Windows;
using WelmeLio.Core.MVVM.Extensions;
using VelriTro.Engine.Document;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.Model.DataBind;
using VelriTro.WPFGUI.WindowView.Shared;
using VelriTro.WPFGUI.WindowView.FolderSelect.Params;

namespace VelriTro.WPFGUI.WindowView.FolderSelect
{
    public class WindowFolderSelectModel : VelriTroWindowViewModel
    {
        #region Fields

        FolderSelectParams _folderSelectParams;
        readonly FolderSelectSingleModel _folderSelectSingle;
        RelayCommand _relayCmdExpandFolders;
        #endregion

        #region Constructor
        public WindowFolderSelectModel()
        {
            _folderSelectSingle = new FolderSelectSingleModel();
        }

        protected override void DisposeObject()
        {
            // ------------- Shutdown my things
            Parameters = null;


            // ------------- Cleanup bast things
            base.DisposeObject();
        }

        #endregion

        #region Properties

        public FolderSelectParams Parameters
        {
            get { return _folderSelectParams; }
            set
            {
                if (!Equals(_folderSelectParams, value))
                {
                    if (_folderSelectParams != null)
                    {
                        _folderSelectParams = null;
                    }

                    // Cleared before the new value is applied so the inner model never keeps
                    // parameters from an earlier assignment; a null assignment leaves it cleared.
                    _folderSelectSingle.Parameters = null;

                    _folderSelectParams = value;
                    if (_folderSelectParams != null)
                    {
       
                        _folderSelectSingle.Parameters = new FolderSelectSingleParams(_folderSelectParams.Document, _folderSelectParams.AllowNew);
                    }
                    RaisePropertyChanged(nameof(FolderSelectSingle));
                }
            }
        }
        public FolderSelectSingleModel FolderSelectSingle => _folderSelectSingle;


        public RelayCommand CommandExpandFolders => _relayCmdExpandFolders ?? (_relayCmdExpandFolders = new RelayCommand(ActionExpandFolders, ActionCanExpandFolders));
        #endregion

        #region CommandAction


        void ActionExpandFolders(object objParams)
        {
            // Each level name maps to a depth one greater than its number, e.g. l2 gives
            // ExpandLayers(3) and all gives int.MaxValue; an unrecognised string matches no case
            // and does nothing.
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
        bool ActionCanExpandFolders(object objParam) => true;
        #endregion

        #region Helper

        public bool? CompleteOperation(string parameter)
        {
            switch (parameter)
            {
                case "Save":
                    UpdateReturnParams();
                    return true;
                default:
                    // ------------ Exit or something else
                    return false;
            }

        }

        public bool CanCompleteOperation(string parameter)
        {
            switch (parameter)
            {
                case "Save":
                    // Save is refused until the inner model has parameters to select with.
                    if (_folderSelectSingle.Parameters == null)
                        return false;

                    // With AllowHome, Save is allowed even when no folder is selected, so an empty
                    // FolderSelected can be returned.
                    if(_folderSelectParams.AllowHome)
                        return true;

                    return !string.IsNullOrEmpty(_folderSelectSingle.Parameters.FolderSelected);

                default:
                    // Non-Save parameters, such as exiting, are always allowed.
                    return true;
            }
        }

        void UpdateReturnParams()
        {
            // Copies into the caller's object, which the window later detaches via Parameters =
            // null without resetting this value, so the result survives cleanup.
            _folderSelectParams.FolderSelected = _folderSelectSingle.Parameters.FolderSelected;
        }

        #endregion
    }
}
