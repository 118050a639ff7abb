using WelmeLio.Core.WPFGUI.Visuals;
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.AutoFile.View;

/// <summary>
/// Interaction logic for Options_Home.xaml
/// </summary>
public partial class Options_Home : UserControl
{
    /// <summary>
    /// Only loads the XAML; no view model is assigned here.
    /// </summary>
    public Options_Home()
    {
        InitializeComponent();
    }
}
