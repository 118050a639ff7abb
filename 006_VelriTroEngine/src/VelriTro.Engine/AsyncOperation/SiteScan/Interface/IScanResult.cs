using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces;

using VelriTro.Engine.AsyncOperation.SiteScan.Extras;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Interface
{
  // Presented results for both website search and single page scan
  public interface IScanResult : ILinkProcessor
  {
    // Scan report
    ScanResult Report { get; }
  }
}
