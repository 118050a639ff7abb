/*
 * Ways to compare a link element with a rule value, including a wildcard match.
 */
namespace VelriTro.Engine.Function.AutoFile.Rules.Constants
{
  public enum ElementComparision
  {
    Equal,
    StartWith,
    EndWith,
    Contain,
    MatchWildCard
  }
}
