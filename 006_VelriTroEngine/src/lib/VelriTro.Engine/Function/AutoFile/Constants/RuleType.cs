namespace VelriTro.Engine.Function.AutoFile.Constants
{
  public enum RuleType
  {
    LinkDelete,
    LinkMove,
    LinkTag
  }
}
