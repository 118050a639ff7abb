/*
 * Code-behind for the delete-link rule editor view. It exposes its DataContext as the delete-rule
 * view model and reports that model's rule through IRuleEditor.
 */
using System.Windows.Controls;
using VelriTro.Engine.Function.AutoFile.Rules;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.WPFGUI.Interfaces;

namespace VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

public partial class RuleEditor_LinkDelete : UserControl, IRuleEditor
{
    public RuleEditor_LinkDelete()
    {
        InitializeComponent();
    }

    public RuleEditor_LinkDeleteModel ViewModel => (RuleEditor_LinkDeleteModel)DataContext;

    Rule_Base IRuleEditor.Rule => ViewModel.Rule;
}
