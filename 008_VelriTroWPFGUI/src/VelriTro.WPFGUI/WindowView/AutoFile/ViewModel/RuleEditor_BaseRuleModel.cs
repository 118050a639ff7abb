/*
 * Generic editor model that takes a RuleParams bundle, shares its rule with a header component and
 * a match-condition component, and exposes the rule and its document for binding. Assigning
 * Parameters drives all of this. Subclasses react through two hooks that run around the swap.
 */
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.WPFGUI.WindowView.AutoFile.Component;
using VelriTro.WPFGUI.WindowView.AutoFile.Params;

namespace VelriTro.WPFGUI.WindowView.AutoFile.ViewModel;

public class RuleEditor_BaseRuleModel<TRule> : RuleEditor_BaseModel
    where TRule : Rule_Base
{
    private RuleParams<TRule> _ruleParameters;

    private readonly ComponentRuleHeaderModel _ruleHeaderModel;
    private readonly ComponentMatchConditionModel _matchConditionModel;

    public RuleEditor_BaseRuleModel()
    {
        _ruleHeaderModel = new ComponentRuleHeaderModel();
        _matchConditionModel = new ComponentMatchConditionModel();
    }

    private TRule _ruleEdit;
    public TRule Rule
    {
        get => _ruleEdit;
        private set
        {
            if (!Equals(_ruleEdit, value))
            {
                _ = _ruleEdit;
                _ruleEdit = value;
                _ = _ruleEdit;
                RaisePropertyChanged(nameof(Rule));
            }
        }
    }

    public RuleParams<TRule> Parameters
    {
        get => _ruleParameters;
        set
        {
            if (!Equals(_ruleParameters, value))
            {
                // Runs while Rule still holds the previous rule, so overrides can tear down any
                // state tied to it.
                ParametersChanging();

                // Detaches both components from the old rule before the new one is attached.
                if (_ruleParameters is not null)
                {
                    _ruleHeaderModel.Rule = null;
                    _matchConditionModel.Rule = null;
                }

                _ruleParameters = value;

                if (_ruleParameters is not null)
                {
                    _ruleHeaderModel.Rule = _ruleParameters.Rule;
                    _matchConditionModel.Rule = _ruleParameters.Rule;
                }

                // Null parameters leave Rule null. The Rule setter raises PropertyChanged only
                // when the value differs.
                Rule = _ruleParameters?.Rule;

                // Runs after Rule holds the new rule, or null.
                ParametersChanged();
            }
        }
    }

    public VelriTroDocument Document => _ruleParameters?.Document;

    public ComponentRuleHeaderModel RuleHeader => _ruleHeaderModel;
    public ComponentMatchConditionModel MatchCondition => _matchConditionModel;

    protected virtual void ParametersChanging() { }
    protected virtual void ParametersChanged() { }
}
