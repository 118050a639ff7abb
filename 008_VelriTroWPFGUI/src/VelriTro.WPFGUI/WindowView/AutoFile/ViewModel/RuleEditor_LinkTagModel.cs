/*
 * Tag-link counterpart of the move-link editor model. It offers a tag operation list and a tag
 * selector bound to the rule's TagsFile and the document.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Common;
using VelriTro.Engine.Function.AutoFile.Rules;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.Model.DataBind;

namespace VelriTro.WPFGUI.WindowView.AutoFile.ViewModel;

public class RuleEditor_LinkTagModel : RuleEditor_BaseRuleModel<Rule_LinkTag>
{
    private readonly TagSelectModel _tagSelect;

    public RuleEditor_LinkTagModel() : base()
    {
        Title = "Edit Rule: Tag Link";

        _tagSelect = new TagSelectModel();
    }

    public IEnumerable<ListEntry<TagOperation>> OperationList => Enum<TagOperation>.GetDisplayList();

    public TagSelectModel TagSelect
        => _tagSelect;

    /// <summary>
    /// Called before Rule changes, so this checks the old rule and unbinds the selector from it.
    /// </summary>
    protected override void ParametersChanging()
    {
        if (Rule is not null)
            _tagSelect.Parameters = null;

        base.ParametersChanging();
    }
    /// <summary>
    /// Called after Rule changes. The selector is rebound only when a new rule exists.
    /// </summary>
    protected override void ParametersChanged()
    {
        if (Rule is not null)
            _tagSelect.Parameters = new TagSelectParams(Document, Rule.TagsFile, true);

        RaisePropertyChanged(nameof(TagSelect));

        base.ParametersChanged();
    }
}
