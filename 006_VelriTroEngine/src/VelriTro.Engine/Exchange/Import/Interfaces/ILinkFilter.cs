/*
 * Decides on a single Url with a bool result.
 */
using WelmeLio.Core.WEB.Location;

namespace VelriTro.Engine.Exchange.Import.Interfaces
{
  public interface ILinkFilter
  {
    bool Filter(Url urlLink);
  }
}
