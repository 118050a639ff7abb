/*
 * Undo record for moving an item within an IItemContainer. It stores the start index and the
 * signed distance moved; Redo repeats the move and Undo moves the item back by the same distance.
 * There is no state guard, so each call moves again.
 */
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;

namespace VelriTro.Engine.Function.AutoFile.Rules.UndoAction
    {
    public class UndoContainerMove : IActionUndo
        {
        #region Instance Variables
        private readonly IItemContainer _ruleContainer;
        private int _intIndexFrom;
        private int _intOffset;
        #endregion Instance Variables

        public UndoContainerMove(IItemContainer vwTarget, int intIndexFrom, int intIndexTo)
            {
            _ruleContainer = vwTarget;
            _intIndexFrom = intIndexFrom;
            // Example: moving from 2 to 5 stores offset 3, so Redo calls MoveItem(2, 3) and Undo
            // calls MoveItem(5, -3).
            _intOffset = intIndexTo - intIndexFrom;
            }

        public void Undo()
            {
            _ruleContainer.MoveItem(_intIndexFrom + _intOffset, -_intOffset);    // Reverse move: from where the item went back to its start
            }

        public void Redo()
            {
            _ruleContainer.MoveItem(_intIndexFrom, _intOffset);
            }
        }
    }
