namespace VelriTro.WPFGUI.WindowView.Main.Notification.Interface
{
    /// <summary>A message bar shown along the bottom of the main window by the message bar host.</summary>
    public interface IMessageBarItem : System.IDisposable
    {
    }
}
