/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

public partial class Options_Home : UserControl
{
    public Options_Home()
    {
        InitializeComponent();
    }
}
