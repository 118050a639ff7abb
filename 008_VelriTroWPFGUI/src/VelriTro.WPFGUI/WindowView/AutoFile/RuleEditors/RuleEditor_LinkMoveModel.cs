/*
 * Editor view model for move-link rules. Besides the shared parts, it lists the FolderOperation
 * choices and holds a folder selector bound to the current rule's FoldersFile. The selector is
 * rebuilt whenever Parameters changes.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Common;
using VelriTro.Engine.Function.AutoFile.Rules;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.WPFGUI.ComponentView;
using VelriTro.WPFGUI.Model.DataBind;

namespace VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

public class RuleEditor_LinkMoveModel : RuleEditor_BaseRuleModel<Rule_LinkMove>
{
    private readonly FolderSelectMultiModel _folderSelectMulti;

    public RuleEditor_LinkMoveModel()
    {
        Title = "Edit Rule: Move Link";
        _folderSelectMulti = new FolderSelectMultiModel();
    }

    public IEnumerable<ListEntry<FolderOperation>> OperationList => Enum<FolderOperation>.GetDisplayList();

    public FolderSelectMultiModel FolderSelectMulti => _folderSelectMulti;

    protected override void ParametersChanging()
    {
        // Rule is still the outgoing rule here, so the selector is detached only when a rule was
        // attached.
        if (Rule != null)
        {
            _folderSelectMulti.Parameters = null;
        }

        base.ParametersChanging();
    }

    protected override void ParametersChanged()
    {
        if (Rule != null)
        {
            // A fresh selector parameter set is made for each new rule; with a null rule the
            // selector keeps no parameters.
            _folderSelectMulti.Parameters =
                new FolderSelectMultiParams(Document, Rule.FoldersFile, true);
        }

        // Raised even when Rule is null, so bindings re-read the selector after it is cleared.
        RaisePropertyChanged("FolderSelectMulti");

        base.ParametersChanged();
    }
}
