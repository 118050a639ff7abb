/*
 * Holds the rule shown by a rule header and raises a Rule change notification only when a
 * different rule is assigned.
 */
using WelmeLio.Core.Common;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;

namespace VelriTro.WPFGUI.WindowView.AutoFile.Component
{
  public class ComponentRuleHeaderModel : NotificationObject
  {
    private Rule_Base _ruleBase;

    // ReSharper disable once EmptyConstructor
    public ComponentRuleHeaderModel()
    {
    }

    public Rule_Base Rule
    {
      get => _ruleBase;
      set
      {
        if (!Equals(_ruleBase, value))
        {
          _ruleBase = value;

          RaisePropertyChanged(nameof(Rule));
        }
      }
    }
  }
}
