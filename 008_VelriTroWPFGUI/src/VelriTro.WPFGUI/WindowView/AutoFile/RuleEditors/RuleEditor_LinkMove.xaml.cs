/*
 * Code-behind for the move-link rule editor view. It exposes its DataContext as the move-rule view
 * model and reports that model's rule through IRuleEditor.
 */
using System.Windows.Controls;
using VelriTro.Engine.Function.AutoFile.Rules;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.WPFGUI.Interfaces;

namespace VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

public partial class RuleEditor_LinkMove : UserControl, IRuleEditor
{
    public RuleEditor_LinkMove()
    {
        InitializeComponent();
    }

    public RuleEditor_LinkMoveModel ViewModel => (RuleEditor_LinkMoveModel)DataContext;

    Rule_Base IRuleEditor.Rule => ViewModel.Rule;
}
