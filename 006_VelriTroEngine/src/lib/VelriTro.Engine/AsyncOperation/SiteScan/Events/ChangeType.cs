namespace VelriTro.Engine.AsyncOperation.SiteScan.Events
{
  public enum ChangeType
  {
    Added,
    Updated,
    Modified = Updated
  }
}
