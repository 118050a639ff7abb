/*
 * Rule element that holds untyped child elements by index. It supports removal, insertion and
 * lookup by index, and MoveItem takes an index and an offset.
 */
namespace VelriTro.Engine.Function.AutoFile.Rules.Interface
{
  public interface IItemContainer : IRuleElement
  {
    #region Properties

    int Count { get; }
    object this[int index] { get; }

    #endregion Properties

    #region Methods

    void RemoveAt(int index);
    void Insert(int index, object ruleElement);
    int IndexOf(object ruleElement);
    void MoveItem(int index, int offset);

    #endregion Methods
  }
}
