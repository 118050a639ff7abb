using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
	public partial class LinkBrowse : UserControl
	{
		public LinkBrowse()
		{
			InitializeComponent();
			DataContextChanged += View_DataContextChanged;
		}

		public LinkBrowseModel ViewModel => DataContext as LinkBrowseModel;

		private void View_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is LinkBrowseModel oldModel)
				oldModel.PropertyChanged -= ViewModel_PropertyChanged;
			if (e.NewValue is LinkBrowseModel newModel)
				newModel.PropertyChanged += ViewModel_PropertyChanged;
			ShowDocument();
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(LinkBrowseModel.PageDocument))
				ShowDocument();
		}

		// The HTML the model holds goes to the browser (NavigateToString takes no empty text)
		private void ShowDocument()
		{
			string strHtml = ViewModel?.PageDocument;
			webBrowser.NavigateToString(string.IsNullOrEmpty(strHtml) ? "<html></html>" : strHtml);
		}
	}
}
