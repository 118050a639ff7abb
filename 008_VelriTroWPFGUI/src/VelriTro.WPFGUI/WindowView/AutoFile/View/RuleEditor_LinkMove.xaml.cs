/*
 * Code-behind that casts its DataContext to RuleEditor_LinkMoveModel and exposes that model's Rule
 * as IRuleEditor.Rule; any other non-null DataContext type makes ViewModel throw.
 */
using WelmeLio.Core.WPFGUI.Visuals;
using System.Windows.Controls;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.WindowView.AutoFile.ViewModel;

namespace VelriTro.WPFGUI.WindowView.AutoFile.View;

/// <summary>
/// Interaction logic for RuleEditor_LinkMove.xaml
/// </summary>
public partial class RuleEditor_LinkMove : UserControl, IRuleEditor
{
    public RuleEditor_LinkMove()
    {
        InitializeComponent();
    }

    public RuleEditor_LinkMoveModel ViewModel => (RuleEditor_LinkMoveModel)DataContext;

    Engine.Function.AutoFile.Rules.Shared.Rule_Base IRuleEditor.Rule => ViewModel.Rule;
}
