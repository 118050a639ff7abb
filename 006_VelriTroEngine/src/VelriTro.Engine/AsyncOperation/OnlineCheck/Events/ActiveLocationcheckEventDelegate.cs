/*
 * Handler signature for active-location check events, with a LinkCheckManager as sender.
 */
namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Events
{
  public delegate void ActiveLocationCheckEventDelegate(LinkCheckManager sender, ActiveLocationCheckEventEventArgs args);
}
