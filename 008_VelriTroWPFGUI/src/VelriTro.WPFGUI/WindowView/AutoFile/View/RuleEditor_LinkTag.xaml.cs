/*
 * Code-behind that exposes its DataContext, expected to be a RuleEditor_LinkTagModel, as
 * ViewModel, and exposes that model's Rule as the Rule_Base read through IRuleEditor.
 */
using System.Windows.Controls;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.WindowView.AutoFile.ViewModel;

namespace VelriTro.WPFGUI.WindowView.AutoFile.View;

/// <summary>
/// Interaction logic for RuleEditor_LinkTag.xaml
/// </summary>
public partial class RuleEditor_LinkTag : UserControl, IRuleEditor
{
    public RuleEditor_LinkTag()
    {
        InitializeComponent();
    }

    public RuleEditor_LinkTagModel ViewModel => (RuleEditor_LinkTagModel)DataContext;

    Engine.Function.AutoFile.Rules.Shared.Rule_Base IRuleEditor.Rule => ViewModel.Rule;
}
