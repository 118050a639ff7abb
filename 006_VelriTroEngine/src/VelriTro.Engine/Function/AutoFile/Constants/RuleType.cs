namespace VelriTro.Engine.Function.AutoFile.Constants
{
  public enum RuleType
  {
    LinkDelete,
    LinkMove,
    LinkTag,
    /// <summary>
    /// These aliases share values with the Link members, so they compare equal and ToString may
    /// give either name.
    /// </summary>
    Delete = LinkDelete,
    Move = LinkMove,
    Tag = LinkTag,
    Folder = LinkMove,
    // The link goes to no folder: the delete rule (cancel icon in RuleTypeToImageConverter)
    None = LinkDelete
  }
}
