/*
 * Scan result contract that extends IResultBase and carries the scan's LinkScanParams.
 */
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

using VelriTro.Engine.AsyncOperation.SiteScan.Extras;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Interface
{
  public interface IResultScan : IResultBase
  {
    LinkScanParams Params { get; }
  }
}
