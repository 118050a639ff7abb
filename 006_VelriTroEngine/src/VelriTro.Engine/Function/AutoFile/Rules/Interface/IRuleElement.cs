/*
 * Node in a rule tree that links upward through Parent.
 */
namespace VelriTro.Engine.Function.AutoFile.Rules.Interface
{
  public interface IRuleElement
  {
    IRuleElement Parent { get; }
  }
}
