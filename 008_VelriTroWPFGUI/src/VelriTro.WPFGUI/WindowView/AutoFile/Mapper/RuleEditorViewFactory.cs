/*
 * Turns an engine rule into the editor view model that edits it. A null rule gives null. A Delete,
 * Move or Tag rule type gives the matching editor model, with Parameters wrapping the document and
 * the rule cast to its concrete class. Any other rule type gives null. Setting Parameters is what
 * hands the rule to the model's header and match-condition parts.
 */
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.AutoFile.Rules;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.WPFGUI.WindowView.AutoFile.Params;
using VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

namespace VelriTro.WPFGUI.WindowView.AutoFile.Mapper;

public static class RuleEditorViewFactory
{
    public static RuleEditor_BaseModel ResolveModel(VelriTroDocument linkerDocument, Rule_Base ruleBase)
    {
        if (ruleBase == null)
        {
            return null;
        }

        switch (ruleBase.RuleType)
        {
            case Engine.Function.AutoFile.Constants.RuleType.Delete:

                // The cast uses as, so a rule whose RuleType disagrees with its class reaches the
                // editor as a null rule rather than throwing here.
                var ruleLinkDelete = ruleBase as Rule_LinkDelete;

                return new RuleEditor_LinkDeleteModel
                {
                    Parameters = new RuleParams<Rule_LinkDelete>(linkerDocument, ruleLinkDelete)
                };

            case Engine.Function.AutoFile.Constants.RuleType.Move:

                var ruleLinkMove = ruleBase as Rule_LinkMove;

                return new RuleEditor_LinkMoveModel
                {
                    Parameters = new RuleParams<Rule_LinkMove>(linkerDocument, ruleLinkMove)
                };

            case Engine.Function.AutoFile.Constants.RuleType.Tag:

                var ruleLinkTag = ruleBase as Rule_LinkTag;

                return new RuleEditor_LinkTagModel
                {
                    Parameters = new RuleParams<Rule_LinkTag>(linkerDocument, ruleLinkTag)
                };
        }

        // Rule types with no editor model fall through to here.
        return null;
    }
}
