namespace VelriTro.Engine.Model
{
  /// <summary>
  /// Fixed areas of a document shown as a source section.
  /// </summary>
  public enum LinkAreaType
  {
    NotSet,
    AllLinks,
    NotAssigned,
    RecentFiles
  }
}
