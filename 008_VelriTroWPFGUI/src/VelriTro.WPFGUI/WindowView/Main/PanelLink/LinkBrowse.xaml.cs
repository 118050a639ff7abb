using System.Windows;
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
	/// <summary>The page panel and the content panel: the HTML page their model holds, in a browser.</summary>
	public partial class LinkBrowse : UserControl
	{
		// The HTML goes to the browser whenever it changes (NavigateToString takes no empty text)
		public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached("Html", typeof(string), typeof(LinkBrowse),
			new PropertyMetadata(null, (browser, e) => ((WebBrowser)browser).NavigateToString(string.IsNullOrEmpty((string)e.NewValue) ? "<html></html>" : (string)e.NewValue)));

		public LinkBrowse()
		{
			InitializeComponent();
		}

		public static string GetHtml(WebBrowser browser) => (string)browser.GetValue(HtmlProperty);

		public static void SetHtml(WebBrowser browser, string value) => browser.SetValue(HtmlProperty, value);
	}
}
