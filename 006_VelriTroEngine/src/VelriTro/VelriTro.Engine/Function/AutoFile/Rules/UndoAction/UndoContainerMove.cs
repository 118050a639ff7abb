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
            _intOffset = intIndexTo - intIndexFrom;
            }

        public void Undo()
            {
            int intIndexFromOld = _intIndexFrom;

            _ruleContainer.MoveItem(_intIndexFrom, _intOffset);
            _intOffset = _intIndexFrom - intIndexFromOld;              // Adjust the offset for a reverse move
            _intIndexFrom = intIndexFromOld;                           // and redefine for original start position
            }

        public void Redo()
            {
            int intIndexFromOld = _intIndexFrom;

            _ruleContainer.MoveItem(_intIndexFrom, _intOffset);
            _intOffset = _intIndexFrom - intIndexFromOld;              // Adjust the offset for a reverse move
            _intIndexFrom = intIndexFromOld;                           // and redefine for start position
            }
        }
    }
