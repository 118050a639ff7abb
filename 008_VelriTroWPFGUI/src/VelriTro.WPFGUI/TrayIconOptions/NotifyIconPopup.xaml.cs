using System.Windows.Controls;

namespace VelriTro.WPFGUI.TrayIconOptions
{
	/// <summary>
	/// Interaction logic for NotifyIconPopup.xaml
	/// </summary>
	public partial class NotifyIconPopup : UserControl
	{
		public NotifyIconPopup()
		{
			// Loads the XAML content; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
