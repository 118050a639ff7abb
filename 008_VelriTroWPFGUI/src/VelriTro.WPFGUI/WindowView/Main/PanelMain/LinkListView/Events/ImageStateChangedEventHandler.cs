/*
 * Handler signature for events that carry an image path and its cache state.
 */
namespace VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView.Events
	{
	public delegate void ImageStateChangedEventHandler(object sender,ImageStateChangedEventArgs e);
	}
