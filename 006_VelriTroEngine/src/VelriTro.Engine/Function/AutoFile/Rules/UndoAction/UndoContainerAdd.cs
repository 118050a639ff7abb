/*
 * Undo record for an item added to an IItemContainer at a given index. Undo captures the item,
 * then removes it; Redo inserts it back at the same index. A null _ruleElement means the item is
 * currently in the container, which makes repeated Undo or Redo calls no-ops.
 */
using System;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;

namespace VelriTro.Engine.Function.AutoFile.Rules.UndoAction
    {
    public class UndoContainerAdd : IActionUndo
        {
        #region Instance Variables
        private readonly IItemContainer _ruleContainer;
        private readonly int _intIndex;
        /// <summary>
        /// Starts null because the item is present when the record is made; it holds the item only
        /// while undone.
        /// </summary>
        private object _ruleElement;
        #endregion Instance Variables
        public UndoContainerAdd(IItemContainer ruleContainer, int intIndex)
            {
            _ruleContainer = ruleContainer;
            _intIndex = intIndex;
            _ruleElement = null;
            }

        public IItemContainer Container { get { return _ruleContainer; } }
        public int Index { get { return _intIndex; } }
        public object RuleElement {  get { return _ruleElement; } }
        public void Undo()
            {
            if (_ruleElement == null)
                {
                // The item must be read before RemoveAt, or it would be lost.
                _ruleElement = _ruleContainer[_intIndex];
                _ruleContainer.RemoveAt(_intIndex);
                }
            }

        public void Redo()
            {
            if (_ruleElement != null)
                {
                // Clearing the field afterward marks the item as present again.
                _ruleContainer.Insert(_intIndex, _ruleElement);
                _ruleElement = null;
                }
            }
        }
    }
