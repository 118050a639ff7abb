/*
 * Tag actions a rule can take: tag, tag and remove others, remove, or remove all.
 */
namespace VelriTro.Engine.Function.AutoFile.Rules.Constants
{
  public enum TagOperation
  {
    Tag,
    TagRemoveOthers,
    Remove,
    RemoveAll
  }

}
