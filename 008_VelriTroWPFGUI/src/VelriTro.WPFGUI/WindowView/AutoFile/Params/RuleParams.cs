/*
 * Pairs a rule of one concrete type with its document, so an editor model receives both through a
 * single Parameters value; both are fixed at construction.
 */
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;

namespace VelriTro.WPFGUI.WindowView.AutoFile.Params;

public class RuleParams<TRule> where TRule : Rule_Base
{
    private readonly VelriTroDocument _linkerDocument;
    private readonly TRule _ruleEdit;

    public RuleParams(VelriTroDocument linkerDocument, TRule ruleEdit)
    {
        _linkerDocument = linkerDocument;
        _ruleEdit = ruleEdit;
    }

    public VelriTroDocument Document => _linkerDocument;

    public TRule Rule => _ruleEdit;
}
