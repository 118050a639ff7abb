/*
 * Undo record for an item removed from an IItemContainer at a given index. It must be created
 * while the item is still at that index, because the constructor captures it. Undo reinserts the
 * item; Redo captures it again and removes it. The null-or-not state of _ruleElement prevents
 * doubled Undo or Redo calls.
 */
using System;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;

namespace VelriTro.Engine.Function.AutoFile.Rules.UndoAction
    {
    public class UndoContainerRemove : IActionUndo
        {
        #region Instance Variables
        private readonly IItemContainer _ruleContainer;
        private readonly int _intIndex;
        private object _ruleElement;
        #endregion Instance Variables

        public UndoContainerRemove(IItemContainer ruleContainer, int intIndex)
            {
            _ruleContainer = ruleContainer;
            _intIndex = intIndex;
            // The item is read here, before the removal happens; creating the record after the
            // item has been removed would capture whatever now sits at that index.
            _ruleElement = _ruleContainer[_intIndex];
            }

        public int Index { get { return _intIndex; } }
        public object RuleElement {  get { return _ruleElement; } }
        public void Undo()
            {
            // Non-null means the item is currently out of the container.
            if (_ruleElement != null)
                {
                _ruleContainer.Insert(_intIndex, _ruleElement);
                _ruleElement = null;
                }
            }

        public void Redo()
            {
            // Null means the item is back in the container, so it is captured again before being
            // removed.
            if (_ruleElement == null)
                {
                _ruleElement = _ruleContainer[_intIndex];
                _ruleContainer.RemoveAt(_intIndex);
                }
            }
        }
    }
