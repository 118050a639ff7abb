/*
 * Kinds of change to an auto-file rule: added, changed, removed or moved.
 */
namespace VelriTro.Engine.Function.AutoFile.Events
{
  public enum RuleChangeAction
  {
    Added,
    Changed,
    Removed,
    Moved
  }
}
