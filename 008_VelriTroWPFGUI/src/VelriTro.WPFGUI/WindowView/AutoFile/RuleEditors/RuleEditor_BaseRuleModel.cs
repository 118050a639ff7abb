/*
 * Base view model for editors of one rule type. Assigning Parameters detaches the old rule from
 * the header and match-condition child models and attaches the new one. It then updates Rule and
 * runs the ParametersChanging and ParametersChanged hooks around the switch. Derived editors
 * override those hooks to rebuild their own child models.
 */
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.WPFGUI.WindowView.AutoFile.Component;
using VelriTro.WPFGUI.WindowView.AutoFile.Params;

namespace VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

public class RuleEditor_BaseRuleModel<TRule> : RuleEditor_BaseModel where TRule : Rule_Base
{
    private RuleParams<TRule> _ruleParameters;
    private TRule _ruleEdit;

    private readonly ComponentRuleHeaderModel _ruleHeaderModel;
    private readonly ComponentMatchConditionModel _matchConditionModel;

    public RuleEditor_BaseRuleModel()
    {
        _ruleHeaderModel = new ComponentRuleHeaderModel();
        _matchConditionModel = new ComponentMatchConditionModel();
    }

    public TRule Rule
    {
        get => _ruleEdit;
        private set
        {
            // Reassigning the same rule raises no change notification.
            if (Equals(_ruleEdit, value))
            {
                return;
            }

            _ruleEdit = value;
            RaisePropertyChanged("Rule");
        }
    }

    public RuleParams<TRule> Parameters
    {
        get => _ruleParameters;
        set
        {
            if (Equals(_ruleParameters, value))
            {
                return;
            }

            // Runs while Rule still holds the outgoing rule, so overrides can release state tied
            // to it.
            ParametersChanging();
            if (_ruleParameters != null)
            {
                _ruleHeaderModel.Rule = null;
                _matchConditionModel.Rule = null;
            }

            _ruleParameters = value;
            if (_ruleParameters != null)
            {
                _ruleHeaderModel.Rule = _ruleParameters.Rule;
                _matchConditionModel.Rule = _ruleParameters.Rule;
            }

            // Null Parameters also clears Rule.
            Rule = _ruleParameters?.Rule;
            // Runs once Rule and Document reflect the new Parameters, so overrides can build from
            // them.
            ParametersChanged();
        }
    }

    /// <summary>
    /// Null until Parameters is set.
    /// </summary>
    public VelriTroDocument Document => _ruleParameters?.Document;

    public ComponentRuleHeaderModel RuleHeader => _ruleHeaderModel;

    public ComponentMatchConditionModel MatchCondition => _matchConditionModel;

    protected virtual void ParametersChanging()
    {
    }

    protected virtual void ParametersChanged()
    {
    }
}
