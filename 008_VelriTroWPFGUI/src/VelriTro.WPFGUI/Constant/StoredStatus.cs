/*
 * Four stored-data states, each mapped to an icon by HaveStoredToImageConverter.
 */
namespace VelriTro.WPFGUI.Constant
{
    public enum StoredStatus
    {
        None,
        Checking,
        LocalData,
        Internet
    }
}
