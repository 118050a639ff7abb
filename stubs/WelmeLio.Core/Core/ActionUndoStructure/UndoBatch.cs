// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure
{
    /// <summary>Several changes recorded as one: undone last first, redone in their order.</summary>
    public class UndoBatch : IActionContainer, IActionUndo
    {
        private readonly List<IActionUndo> _actions = new List<IActionUndo>();

        public int Count => _actions.Count;

        public IReadOnlyList<IActionUndo> Actions => _actions;

        public void Push(IActionUndo actionUndo)
        {
            if (actionUndo != null)
            {
                _actions.Add(actionUndo);
            }
        }

        public void Undo()
        {
            for (int i = _actions.Count - 1; i >= 0; i--)
            {
                _actions[i].Undo();
            }
        }

        public void Redo()
        {
            foreach (IActionUndo action in _actions)
            {
                action.Redo();
            }
        }
    }
}
