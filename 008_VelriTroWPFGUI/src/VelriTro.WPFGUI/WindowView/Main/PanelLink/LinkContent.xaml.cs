using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
	public partial class LinkContent : UserControl
	{
		public LinkContent()
		{
			InitializeComponent();
			DataContextChanged += View_DataContextChanged;
		}

		public LinkContentModel ViewModel => DataContext as LinkContentModel;

		private void View_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is LinkContentModel oldModel)
				oldModel.PropertyChanged -= ViewModel_PropertyChanged;
			if (e.NewValue is LinkContentModel newModel)
				newModel.PropertyChanged += ViewModel_PropertyChanged;
			ShowDocument();
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(LinkContentModel.ContentDocument))
				ShowDocument();
		}

		// The HTML the model holds goes to the browser (NavigateToString takes no empty text)
		private void ShowDocument()
		{
			string strHtml = ViewModel?.ContentDocument;
			webBrowser.NavigateToString(string.IsNullOrEmpty(strHtml) ? "<html></html>" : strHtml);
		}
	}
}
