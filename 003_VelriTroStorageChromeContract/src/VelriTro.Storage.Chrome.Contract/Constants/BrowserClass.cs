/*
 * Names the browser kinds; Google shares Chrome's value 0, so the two compare equal.
 */
namespace VelriTro.Storage.Chrome.Contract.Constants
{
    public enum BrowserClass
    {
        Chrome,
        Edge,
        Brave,
        Vivaldi,
        Google = Chrome
    }
}
