/*
 * Handler signature for link check events, with a LinkCheckManager as sender.
 */
namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Events
{
  public delegate void LinkCheckEventDelegate(LinkCheckManager sender, LinkCheckEventEventArgs args);
}
