/*
 * Editor view model for delete-link rules, adding only a title to the shared header and
 * match-condition handling.
 */
using VelriTro.Engine.Function.AutoFile.Rules;

namespace VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

public class RuleEditor_LinkDeleteModel : RuleEditor_BaseRuleModel<Rule_LinkDelete>
{
    public RuleEditor_LinkDeleteModel()
    {
        Title = "Edit Rule: Delete Link";
    }
}
