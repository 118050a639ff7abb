/*
 * Connects a rule's link-match settings to editable UI state: a checklist of online states, a
 * match-all/match-specific pair, and on/off switches for which link elements (title, URL,
 * description, content) the rule applies to. Assigning Rule detaches handlers from the old rule,
 * reloads the checklist and mode from the new rule's StatesMatch, then attaches handlers to the
 * new one. Edits flow both ways. Checking a state or switching mode writes StatesMatch, where null
 * means any state and a list means only those states. A PropertyChanged from LinkMatch reloads the
 * checks and re-raises the element properties, and _loadingStates keeps that reload from writing
 * back.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Storage.Contract.Constant;
using WelmeLio.Core.Text.Common;


namespace VelriTro.WPFGUI.WindowView.AutoFile.Component
{
  public class ComponentMatchConditionModel : NotificationObject
  {
    private Rule_Base                                                                                   _ruleBase;
    private readonly BoundItemCollectionCheck<ListEntry<OnlineState>, ItemCheck<ListEntry<OnlineState>>> _onlineStateList;
    /// <summary>
    /// Starts as true, meaning any state, which matches what LoadStatesMatch sets when a rule has
    /// no StatesMatch list.
    /// </summary>
    private          bool                                                                               _matchAllStates = true;
    /// <summary>
    /// Pairs each invert value with its display text, false showing "Does" and true "Does Not", for
    /// a selector that binds to InvertList.
    /// </summary>
    private readonly List<KeyValuePair<bool, string>>                                                   _listInvert;
    private bool                                                                                        _loadingStates;

    public ComponentMatchConditionModel()
    {
      _listInvert    = new List<KeyValuePair<bool, string>> {new KeyValuePair<bool, string>(false, "Does"), new KeyValuePair<bool, string>(true, "Does Not")};
      _onlineStateList = new BoundItemCollectionCheck<ListEntry<OnlineState>, ItemCheck<ListEntry<OnlineState>>>(item => new ItemCheck<ListEntry<OnlineState>>(item));
      // One check item per OnlineState display entry is created once here; later rule changes only
      // toggle the checks.
      _onlineStateList.Load(Enum<OnlineState>.GetDisplayList());
    }


    public Rule_Base Rule
    {
      get => _ruleBase;
      set
      {
        // Assigning the same rule again does nothing, so handlers are never attached twice.
        if (!Equals(_ruleBase, value))
        {
          if (_ruleBase != null)
          {
            _onlineStateList.CheckChanged          -= _onlineStateList_CheckChanged;
            _ruleBase.LinkMatch.PropertyChanged    -= _ruleBase_PropertyChanged;
          }

          _ruleBase = value;
          // Runs while CheckChanged is detached, so resetting the checks writes into neither rule;
          // with a null rule it clears all checks and falls back to match-all.
          LoadStatesMatch();
          if (_ruleBase != null)
          {
            _ruleBase.LinkMatch.PropertyChanged    += _ruleBase_PropertyChanged;
            _onlineStateList.CheckChanged          += _onlineStateList_CheckChanged;
          }

          // LoadStatesMatch sets _matchAllStates directly without notifying, so both mode
          // properties are raised here.
          RaisePropertyChanged(nameof(StatesMatchAll));
          RaisePropertyChanged(nameof(StatesMatchSpecific));
          RaisePropertyChanged(nameof(Rule));
        }
      }
    }

    public bool StatesMatchAll
    {
      get => _matchAllStates;
      set
      {
        // StatesMatchAll and StatesMatchSpecific share one field, so a change to one must also
        // notify the other.
        if (this.SetAndNotify(ref _matchAllStates, value, nameof(StatesMatchAll)))
        {
          RaisePropertyChanged(nameof(StatesMatchSpecific));
          // In match-all mode the rule gets null; otherwise it gets a new list of the checked
          // values, e.g. two checked states give a two-item list.
          _ruleBase.LinkMatch.StatesMatch = _matchAllStates ? null : _onlineStateList.GetCheckedItems().Select(item => item.Value).ToList();          
        }
      }
    }

    public bool StatesMatchSpecific
    {
      get => !_matchAllStates;
      set
      {
        // Stores the inverse because the shared field records match-all.
        if (this.SetAndNotify(ref _matchAllStates, !value, nameof(StatesMatchSpecific)))
        {
          RaisePropertyChanged(nameof(StatesMatchAll));
          _ruleBase.LinkMatch.StatesMatch = _matchAllStates ? null : _onlineStateList.GetCheckedItems().Select(item => item.Value).ToList();
        }
      }
    }


    public bool ElementTitle
    {
      get
      {
        if (_ruleBase == null)
        {
          return false;
        }
        // Reads one bit of the AppliesTo flags; with no rule every element reads as off.
        return _ruleBase.LinkMatch.AppliesTo.HasFlag(LinkElement.Title);
      }
      set
      {
        if (_ruleBase == null)
        {
          return;
        }
        // Notifies only when SetFlag reports that the bit actually changed.
        if (SetFlag(LinkElement.Title, value))
        {
          RaisePropertyChanged(nameof(ElementTitle));
        }

      }
    }

    public BoundItemCollectionCheck<ListEntry<OnlineState>, ItemCheck<ListEntry<OnlineState>>> OnlineStateList
    {
      get => _onlineStateList;
    }

    public bool ElementURL
    {
      get
      {
        if (_ruleBase == null)
        {
          return false;
        }
        return _ruleBase.LinkMatch.AppliesTo.HasFlag(LinkElement.URL);
      }
      set
      {
        if (_ruleBase == null)
        {
          return;
        }
        if (SetFlag(LinkElement.URL, value))
        {
          RaisePropertyChanged(nameof(ElementURL));
        }

      }
    }

    public bool ElementDescription
    {
      get
      {
        if (_ruleBase == null)
        {
          return false;
        }
        return _ruleBase.LinkMatch.AppliesTo.HasFlag(LinkElement.Description);
      }
      set
      {
        if (_ruleBase == null)
        {
          return;
        }
        if (SetFlag(LinkElement.Description, value))
        {
          RaisePropertyChanged(nameof(ElementDescription));
        }
      }
    }

    public bool ElementContent
    {
      get
      {
        if (_ruleBase == null)
        {
          return false;
        }
        return _ruleBase.LinkMatch.AppliesTo.HasFlag(LinkElement.Content);
      }
      set
      {
        if (_ruleBase == null)
        {
          return;
        }
        if (SetFlag(LinkElement.Content, value))
        {
          RaisePropertyChanged(nameof(ElementContent));
        }

      }
    }

    public IEnumerable<KeyValuePair<bool, string>>                 InvertList     => _listInvert;
    public IEnumerable<ListEntry<ElementComparision>>              ComparisionList => Enum<ElementComparision>.GetDisplayList();

    /// <summary>
    /// Ignores check changes made by LoadStatesMatch; in match-all mode it still writes null, so
    /// the checked boxes never narrow the rule.
    /// </summary>
    private void _onlineStateList_CheckChanged(BoundItemCollection<ListEntry<OnlineState>, ItemCheck<ListEntry<OnlineState>>> sender, BoundCheckChangeEventArgs<ListEntry<OnlineState>> args)
    {
      if (_loadingStates)
      {
        return;
      }
      _ruleBase.LinkMatch.StatesMatch = _matchAllStates ? null : _onlineStateList.GetCheckedItems().Select(item => item.Value).ToList();
    }

    private void _ruleBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only a StatesMatch change needs the checklist rebuilt; the element properties are raised
      // for any change because AppliesTo may be the one that changed.
      if (e.PropertyName == "StatesMatch")
      {
        LoadStatesMatch();
        RaisePropertyChanged(nameof(StatesMatchAll));
        RaisePropertyChanged(nameof(StatesMatchSpecific));
      }
      RaisePropertyChanged(nameof(ElementTitle));
      RaisePropertyChanged(nameof(ElementURL));
      RaisePropertyChanged(nameof(ElementDescription));
      RaisePropertyChanged(nameof(ElementContent));
    }


    /// <summary>
    /// Chooses the mode from null versus non-null, so an empty, non-null list gives specific mode
    /// with nothing checked.
    /// </summary>
    private void LoadStatesMatch()
    {
      _loadingStates = true;
      if (_ruleBase?.LinkMatch?.StatesMatch       != null)
      {
        _onlineStateList.SetCheckedItems(item => _ruleBase.LinkMatch.StatesMatch.Contains(item.Value));
        _matchAllStates = false;
      }
      else
      {
        _onlineStateList.SetCheckedItems(item => false);
        _matchAllStates = true;
      }
      _loadingStates = false;
    }

    /// <summary>
    /// Returns true only when the requested state differs from the current bit. With AppliesTo =
    /// Title|URL, setting URL on returns false, while setting Content on ORs it in and returns
    /// true.
    /// </summary>
    private bool SetFlag(LinkElement linkElement, bool bSet)
    {      
      if (((_ruleBase.LinkMatch.AppliesTo & linkElement) != 0) != bSet)
      {
        if (bSet)
        {
          _ruleBase.LinkMatch.AppliesTo |= linkElement;
        }
        else
        {
          // Clearing ANDs with the complement so only this element's bits are removed.
          _ruleBase.LinkMatch.AppliesTo &= ~linkElement;
        }
        return true;
      }
      return false;
    }
  }
}
