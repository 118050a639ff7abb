namespace VelriTro.Engine.AsyncOperation.SiteScan.Events
{
  public enum ChangeType
  {
    Added,
    Updated,
    /// <summary>
    /// Alias of Updated, so both names share one value and compare equal.
    /// </summary>
    Modified = Updated,
    // A page the scan found for the first time
    ResultFound = Added
  }
}
