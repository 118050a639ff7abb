/*
 * Code-behind that treats its DataContext as a RuleEditor_LinkDeleteModel, which it must be, and
 * exposes that model's current rule through IRuleEditor.
 */
using WelmeLio.Core.WPFGUI.Visuals;
using System.Windows.Controls;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.WindowView.AutoFile.ViewModel;

namespace VelriTro.WPFGUI.WindowView.AutoFile.View;

/// <summary>
/// Interaction logic for RuleEditor_LinkDelete.xaml
/// </summary>
public partial class RuleEditor_LinkDelete : UserControl, IRuleEditor
{
    public RuleEditor_LinkDelete()
    {
        InitializeComponent();
    }

    public RuleEditor_LinkDeleteModel ViewModel => (RuleEditor_LinkDeleteModel)DataContext;

    Engine.Function.AutoFile.Rules.Shared.Rule_Base IRuleEditor.Rule => ViewModel.Rule;
}
