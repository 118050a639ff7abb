/*
 * Folder actions a rule can take: move, copy, remove from one folder, or remove from all.
 */
namespace VelriTro.Engine.Function.AutoFile.Rules.Constants
{
  public enum FolderOperation
  {
    MoveTo,
    CopyTo,
    RemoveFrom,
    RemoveAll
  }
}
