/*
 * View model for a window that edits one automatic-filing rule set. Assigning EditSource links the
 * filer's observable rule list to a selectable view list through an adaptor, selects a starting
 * rule and refreshes the title. Choosing a rule resolves an editor panel model for it. Commands
 * add rules seeded from the scratch-pad selection, delete a rule after confirmation, move the
 * selected rules inside one undo batch, undo and redo while reselecting the affected rule, and
 * save. The hosting window calls CanCompleteOperation, CompleteOperation and ConfirmClose, and
 * ConfirmClose asks through the mediator whenever the filer reports unsaved changes.
 */
using System;
using System.Linq;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.AutoFile.Rules;
using VelriTro.Engine.Function.AutoFile.Rules.Helper;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.WPFGUI.WindowView.AutoFile.Mapper;
using VelriTro.WPFGUI.WindowView.AutoFile.Params;
using VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.AutoFile;

public class WindowEditRuleSetModel : VelriTroWindowViewModel
{
   private AutoFileEditParams                                                          _autoFileEditParams;
   private RuleEditor_BaseModel                                                        _objPanelModel;
   private string                                                                      _strInstanceTitle = "Edit Automatic Filing Rules";
   private bool                                                                        _bAddRulesOpen;
   private ItemSelect<Rule_Base>                                                       _ruleEdit;
   /// <summary>
   /// View-side list that wraps each rule in an ItemEdit through the factory passed in the
   /// constructor; it is readonly, and its contents follow the current rule set through
   /// _viewSyncAdaptor.
   /// </summary>
   private readonly BoundItemCollectionSelect<Rule_Base, ItemEdit<Rule_Base>>          _viewRules;
   /// <summary>
   /// Exists only while EditSource is non-null; it keeps _viewRules in step with the filer's Rules
   /// collection.
   /// </summary>
   private ObservableToBoundAdaptor<Rule_Base, ItemEdit<Rule_Base>>                    _viewSyncAdaptor;
   /// <summary>
   /// Scratch-pad text and its selection are bound from the view; ActionAdd uses the selected part
   /// as the match value of a new rule.
   /// </summary>
   private string                                                                      _strScratchText = string.Empty;
   private int                                                                         _intScratchSelStart;
   private int                                                                         _intScratchSelLength;
   private RelayCommand                                                                _relayCmdSetCurrent;
   private RelayCommand                                                                _relayCmdAdd;
   private RelayCommand                                                                _relayCmdDelete;
   private RelayCommand                                                                _relayCmdMove;
   private RelayCommand                                                                _relayCmdSave;
   private RelayCommand                                                                _relayCmdShowAdd;
   private RelayCommand                                                                _relayCmdUndo;
   private RelayCommand                                                                _relayCmdRedo;
   private RelayCommand                                                                _relayCmdShowOption;


   public WindowEditRuleSetModel() {
      _viewRules = new BoundItemCollectionSelect<Rule_Base, ItemEdit<Rule_Base>>(t => new ItemEdit<Rule_Base>(t));
   }

   /// <summary>
   /// Clearing EditSource disposes the sync adaptor before base disposal runs.
   /// </summary>
   protected override void DisposeObject() {
      EditSource = null;
      base.DisposeObject();
   }


   public string InstanceTitle {
      get => _strInstanceTitle;
      set => SetAndNotify(ref _strInstanceTitle, value);
   }

   public AutoFileEditParams EditSource {
      get => _autoFileEditParams;
      set {
         // Reassigning the same params is ignored, so the adaptor is not rebuilt and the current
         // selection is kept.
         if (!Equals(_autoFileEditParams, value)) {
            // The old adaptor is disposed first so the previous rule list stops driving
            // _viewRules.
            if ((_autoFileEditParams != null) && (_viewSyncAdaptor != null)) {
               _viewSyncAdaptor.Dispose();
               _viewSyncAdaptor = null;
            }

            _autoFileEditParams = value;

            if (_autoFileEditParams != null) {
               _viewSyncAdaptor = new ObservableToBoundAdaptor<Rule_Base, ItemEdit<Rule_Base>>(_autoFileEditParams.AutoFiller.Rules,
                                                                                               _viewRules, true);
            }

            // Selects the first rule when nothing is selected, or shows the home panel when the
            // list is empty.
            CheckSelection(0);

            RuleSet_UpdateTitle();

            // RuleSet and ViewRules are computed properties, so their change notifications are
            // raised here by hand.
            RaisePropertyChanged("RuleSet");
            RaisePropertyChanged("ViewRules");

            // Becomes null when the params are cleared.
            ScratchText = _autoFileEditParams?.ScratchText;
         }
      }
   }

   /// <summary>
   /// Dereferences the params without a null check; HaveRuleSet is the guarded form that the undo
   /// and redo CanExecute checks use.
   /// </summary>
   public AutoFiler RuleSet => _autoFileEditParams.AutoFiller;

   public bool HaveRuleSet => _autoFileEditParams?.AutoFiller != null;

   public RuleEditor_BaseModel PanelItem {
      get => _objPanelModel;
      set => SetAndNotify(ref _objPanelModel, value);
   }

   public BoundItemCollectionSelect<Rule_Base, ItemEdit<Rule_Base>> ViewRules => _viewRules;

   public ItemSelect<Rule_Base> EditRuleSelected {
      get => _ruleEdit;
      set {
         if (!Equals(_ruleEdit, value)) {
            _ruleEdit     = value;
            RaisePropertyChanged("EditRuleSelected");

            // Every selection change replaces the editor panel; a null selection passes a null
            // model to the factory.
            PanelItem = RuleEditorViewFactory.ResolveModel(_autoFileEditParams.Document, _ruleEdit?.Model);
         }
      }
   }

   public bool AddRulesOpen {
      get => _bAddRulesOpen;
      set => SetAndNotify(ref _bAddRulesOpen, value);
   }

   public string ScratchText {
      get => _strScratchText;
      set => SetAndNotify(ref _strScratchText, value);
   }

   public int ScratchSelStart {
      get => _intScratchSelStart;
      set => SetAndNotify(ref _intScratchSelStart, value);
   }

   public int ScratchSelLength {
      get => _intScratchSelLength;
      set => SetAndNotify(ref _intScratchSelLength, value);
   }


   /// <summary>
   /// Gives a three-way dialog result: "Save" returns true when saving succeeds and null when it
   /// fails, and any other parameter returns false.
   /// </summary>
   public bool? CompleteOperation(string parameter) {
      if (parameter == "Save") {
         if (!RuleSet_Save())
            return null;

         return true;
      }

      return false;
   }

   /// <summary>
   /// "Save" is enabled only when params are loaded and the filer reports changes; any other
   /// parameter is always allowed.
   /// </summary>
   public bool CanCompleteOperation(string parameter) {
      if (parameter == "Save") {
         if (_autoFileEditParams == null)
            return false;

         return _autoFileEditParams.AutoFiller.HasChanged();
      }

      return true;
   }

   /// <summary>
   /// Returns true at once when there are no changes. Otherwise the user is asked with Cancel
   /// shown: Proceed closes only if the save succeeds, declining closes without saving, and Cancel
   /// keeps the window open.
   /// </summary>
   public bool ConfirmClose() {
      bool bProceed = true;

      if (_autoFileEditParams.AutoFiller.HasChanged()) {
         MsgActionConfirmSingle msg = new MsgActionConfirmSingle {
            Name = "Confirm Close",
            Message = "The current filing rules have changed. Would you like to save them?",
            ShowCancel = true
         };

         WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Mediator.SendOne(this, msg);

         if (msg.Proceed) {
            bProceed = RuleSet_Save();
         }
         else {
            bProceed = !msg.Cancelled;
         }
      }

      return bProceed;
   }


   /// <summary>
   /// Each command is created on first access and cached in its field.
   /// </summary>
   public RelayCommand CommandSetCurrent => _relayCmdSetCurrent ?? (_relayCmdSetCurrent = new RelayCommand(ActionSetCurrent));

   public RelayCommand CommandAdd => _relayCmdAdd ?? (_relayCmdAdd = new RelayCommand(ActionAdd));

   public RelayCommand CommandDelete
      => _relayCmdDelete ?? (_relayCmdDelete = new RelayCommand(ActionDelete, ActionCanDelete));

   public RelayCommand CommandMove => _relayCmdMove ?? (_relayCmdMove = new RelayCommand(ActionMove, ActionCanMove));
   public RelayCommand CommandSave => _relayCmdSave ?? (_relayCmdSave = new RelayCommand(ActionSave, ActionCanSave));

   public RelayCommand CommandShowAdd => _relayCmdShowAdd ?? (_relayCmdShowAdd = new RelayCommand(ActionShowAdd));

   public ICommand CommandUndo => _relayCmdUndo ?? (_relayCmdUndo = new RelayCommand(ActionUndo, ActionCanUndo));
   public ICommand CommandRedo => _relayCmdRedo ?? (_relayCmdRedo = new RelayCommand(ActionRedo, ActionCanRedo));

   public RelayCommand CommandShowOption
      => _relayCmdShowOption ?? (_relayCmdShowOption = new RelayCommand(ActionShowOption));


   private void ActionSetCurrent(object objParam) {
      if (objParam is ItemSelect<Rule_Base> item) {
         EditRuleSelected = item;
      }
   }

   /// <summary>
   /// The string parameter picks the rule type; an unknown or non-string parameter adds nothing.
   /// </summary>
   private void ActionAdd(object objParam) {
      string strType = objParam as string;
      Rule_Base ruleNew = null;

      switch (strType) {
         case "link_move":
            ruleNew = new Rule_LinkMove();
            break;

         case "link_tag":
            ruleNew = new Rule_LinkTag();
            break;

         case "link_delete":
            ruleNew = new Rule_LinkDelete();
            break;
      }

      if (ruleNew != null) {
         ruleNew.LinkMatch.ValueCompare = ScratchPad_GetSelection();
         _autoFileEditParams.AutoFiller.Rules.Add(ruleNew);
         // Relies on the adaptor having mirrored the Add into _viewRules so that the indexer finds
         // the new rule's wrapper.
         EditRuleSelected = _viewRules[ruleNew];
      }
   }

   private void ActionDelete(object objParam) {
      // ActionCanDelete keeps this command disabled while nothing is selected, so EditRuleSelected
      // is non-null here.
      Rule_Base rule = EditRuleSelected.Model;

      if (rule != null) {
         MsgActionConfirmSingle msg = new MsgActionConfirmSingle {
            Name    = "Confirm Delete Step",
            Message = "Are you sure you want to delete this rule?"
         };

         WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Mediator.SendOne(this, msg);

         if (msg.Proceed) {
            // The index is taken before removal so that CheckSelection can pick the rule that
            // moves into that slot. For example, with three rules, deleting index 2 leaves a count
            // of 2, and Math.Min(2, 1) selects index 1.
            int intExisting = _autoFileEditParams.AutoFiller.Rules.IndexOf(rule);

            _autoFileEditParams.AutoFiller.Rules.RemoveAt(intExisting);

            // The selection is cleared first because CheckSelection acts only when nothing is
            // selected.
            EditRuleSelected = null;

            CheckSelection(intExisting);
         }
      }
   }

   private bool ActionCanDelete(object objParam) {
      return EditRuleSelected != null;
   }

   private void ActionMove(object objParam) {
      string        strType = objParam as string;

      try {
         // Moving several selected rules counts as one undo step; the finally block closes the
         // batch even if a move throws.
         _autoFileEditParams.AutoFiller.EnterUndoBatch();

         switch (strType) {
            case "up":
               // ToList takes a snapshot of the selected indexes before MoveItem shifts positions
               // in the list.
               foreach (int pos in _viewRules.GetSelectedIndexes().ToList()) {
                  _autoFileEditParams.AutoFiller.Rules.MoveItem(pos, -1);
               }

               break;

            case "down":
               foreach (int pos in _viewRules.GetSelectedIndexes(true).ToList()) {
                  _autoFileEditParams.AutoFiller.Rules.MoveItem(pos, 1);
               }

               break;
         }
      }
      finally {
         _autoFileEditParams.AutoFiller.ExitUndoBatch();
      }
   }

   /// <summary>
   /// Checks whether the current selection can move in the direction named by the string parameter;
   /// any other value disables the command.
   /// </summary>
   private bool ActionCanMove(object objParam) {
      if (_viewRules == null)
         return false;

      string strType = objParam as string;

      switch (strType) {
         case "up":
            return _viewRules.SelectionCanMoveUp();

         case "down":
            return _viewRules.SelectionCanMoveDown();
      }

      return false;
   }

   private void ActionSave(object objParam) {
      RuleSet_Save();
   }

   private bool ActionCanSave(object obj) {
      if (_autoFileEditParams == null)
         return false;

      return _autoFileEditParams.AutoFiller.HasChanged();
   }

   private void ActionShowAdd(object obj) {
      AddRulesOpen = true;
   }

   /// <summary>
   /// Selects the rule that the action at the undo marker touched, then undoes it, so the editor
   /// shows the rule being reverted.
   /// </summary>
   private void ActionUndo(object objParam) {
      Redo_PreProcess(RuleSet.UndoBroker.UndoStack.Marker);
      RuleSet.UndoBroker.UndoStack.Undo();
   }

   private bool ActionCanUndo(object objParam) {
      if (!HaveRuleSet)
         return false;

      return RuleSet.UndoBroker.UndoStack.CanUndo();
   }

   /// <summary>
   /// Selects the rule that the marker action touches both before and after the redo, because the
   /// marker moves during Redo.
   /// </summary>
   private void ActionRedo(object objParam) {
      Redo_PreProcess(RuleSet.UndoBroker.UndoStack.Marker);
      RuleSet.UndoBroker.UndoStack.Redo();
      Redo_PostProcess(RuleSet.UndoBroker.UndoStack.Marker);
   }

   private bool ActionCanRedo(object objParam) {
      if (!HaveRuleSet)
         return false;

      return RuleSet.UndoBroker.UndoStack.CanRedo();
   }

   /// <summary>
   /// Clears the rule selection and shows the home panel in its place.
   /// </summary>
   private void ActionShowOption(object objParam) {
      EditRuleSelected = null;

      PanelItem = new RuleEditor_HomeModel();
   }


   private void RuleSet_UpdateTitle() {
      string strName = this._autoFileEditParams?.Name;

      // A null or empty filer name is shown as "New Filer".
      InstanceTitle = TitleHelper.MakeFileTitle("Edit Automatic Filing Rules", string.IsNullOrEmpty(strName) ? "New Filer" : strName, false);
   }

   private bool RuleSet_Save() {
      return _autoFileEditParams.Save();
   }

   private void Redo_PreProcess(WelmeLio.Core.ActionUndoStructure.Interfaces.IActionUndo undoAction) {

      if (undoAction.GetElement() is Rule_Base rule) {
         _viewRules.SetSelectedItem(rule);
      }
   }

   private void Redo_PostProcess(WelmeLio.Core.ActionUndoStructure.Interfaces.IActionUndo undoAction) {
      if (undoAction.GetElement() is Rule_Base rule) {
         _viewRules.SetSelectedItem(rule);
      }
   }

   /// <summary>
   /// Acts only when nothing is selected: it clamps the requested position to the last rule, or
   /// shows the home panel when there are no rules.
   /// </summary>
   private void CheckSelection(int intPosition) {
      if (_viewRules == null)
         return;

      if (EditRuleSelected == null) {
         if (_viewRules.Count > 0) {
            intPosition      = Math.Min(intPosition, _viewRules.Count - 1);
            EditRuleSelected = _viewRules[intPosition];
         }
         else {
            PanelItem = new RuleEditor_HomeModel();
         }
      }
   }

   /// <summary>
   /// Returns the selected part of the scratch text; empty or null text gives an empty string
   /// whatever the selection values are.
   /// </summary>
   private string ScratchPad_GetSelection() {
      if (string.IsNullOrEmpty(_strScratchText))
         return string.Empty;

      return _strScratchText.Substring(_intScratchSelStart, _intScratchSelLength);
   }

   private bool ScratchPad_HaveSelection() {
      return _intScratchSelLength > 0;
   }
}
