/*
 * Top of a rule tree that receives change notices. One notice says a named property on an element
 * is about to take a value. The others report a collection change in a container at a position,
 * and one form also carries a second index.
 */
using WelmeLio.Core.Collections.Events;

namespace VelriTro.Engine.Function.AutoFile.Rules.Interface
{
  public interface IRuleRoot : IRuleElement
  {
    void OnValueChanging(IRuleElement sender, string propertyName, object value);
    void OnContainerChange(IItemContainer sender, CollectionChangeAction changeAction, int intPosition);
    void OnContainerChange(IItemContainer sender, CollectionChangeAction changeAction, int intPosition, int intOtherIndex);
  }
}
