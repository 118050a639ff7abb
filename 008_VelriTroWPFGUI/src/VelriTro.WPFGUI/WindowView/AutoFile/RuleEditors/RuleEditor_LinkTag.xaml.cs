/*
 * Code-behind for the tag-link rule editor view. It exposes its DataContext as the tag-rule view
 * model and reports that model's rule through IRuleEditor.
 */
using System.Windows.Controls;
using VelriTro.Engine.Function.AutoFile.Rules;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.WPFGUI.Interfaces;

namespace VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

public partial class RuleEditor_LinkTag : UserControl, IRuleEditor
{
    public RuleEditor_LinkTag()
    {
        InitializeComponent();
    }

    public RuleEditor_LinkTagModel ViewModel => (RuleEditor_LinkTagModel)DataContext;

    Rule_Base IRuleEditor.Rule => ViewModel.Rule;
}
