/*
 * Result contract for an online acquisition that exposes a read-only PageInfo.
 */
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;

namespace VelriTro.Engine.AsyncOperation.OnlineAquisition.Interface
{
  public interface IResultAnalysisAquired
  {
    PageInfo PageInfo { get; }
  }
}
