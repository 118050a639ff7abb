/*
 * Handler signature for page update events, with an untyped sender and PageUpdateEventArgs.
 */
using VelriTro.Engine.AsyncOperation.SiteScan.Events;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Events
{
  public delegate void PageUpdateEventHandler(object sender, PageUpdateEventArgs e);
}
