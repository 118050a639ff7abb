// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure
{
    /// <summary>
    /// The recorded changes of an editor: pushed changes can be undone and redone, and a storage marker tells whether
    /// the state is the one last saved. Pushing a new change drops what could be redone.
    /// </summary>
    public class UndoStack : IActionContainer
    {
        private readonly ActionUndoBroker _broker;
        private readonly List<IActionUndo> _done = new List<IActionUndo>();
        private readonly List<IActionUndo> _undone = new List<IActionUndo>();
        private IActionUndo _storageMarker;
        private bool _bMarkerSet = true;

        internal UndoStack(ActionUndoBroker broker)
        {
            _broker = broker;
        }

        /// <summary>How many changes can be undone.</summary>
        public int Count => _done.Count;

        public int RedoCount => _undone.Count;

        public bool CanUndo() => _done.Count > 0;

        public bool CanRedo() => _undone.Count > 0;

        /// <summary>The change the next undo takes back (the last one done); null when there is none.</summary>
        public IActionUndo Marker => Top;

        /// <summary>Takes back the last change, through the broker so that what the undo changes is not recorded again.</summary>
        public bool Undo() => _broker.Undo();

        /// <summary>Makes the last undone change again, through the broker (see Undo).</summary>
        public bool Redo() => _broker.Redo();

        public void Push(IActionUndo actionUndo)
        {
            if (actionUndo == null)
            {
                return;
            }

            _done.Add(actionUndo);
            _undone.Clear();
            _broker.OnChanged();
        }

        /// <summary>Records that the current state is the stored one.</summary>
        public void SetStorageMarker()
        {
            _storageMarker = Top;
            _bMarkerSet = true;
        }

        /// <summary>True when the current state is the one marked as stored.</summary>
        public bool AtStorageMarker()
        {
            return _bMarkerSet && ReferenceEquals(_storageMarker, Top);
        }

        public void Clear()
        {
            _done.Clear();
            _undone.Clear();
            _storageMarker = null;
            _bMarkerSet = true;
            _broker.OnChanged();
        }

        internal bool UndoStep()
        {
            if (_done.Count == 0)
            {
                return false;
            }

            IActionUndo action = _done[_done.Count - 1];
            _done.RemoveAt(_done.Count - 1);
            action.Undo();
            _undone.Add(action);
            return true;
        }

        internal bool RedoStep()
        {
            if (_undone.Count == 0)
            {
                return false;
            }

            IActionUndo action = _undone[_undone.Count - 1];
            _undone.RemoveAt(_undone.Count - 1);
            action.Redo();
            _done.Add(action);
            return true;
        }

        private IActionUndo Top => _done.Count > 0 ? _done[_done.Count - 1] : null;
    }

    /// <summary>Runs undo and redo over an UndoStack; while it does, UndoRedo is true so that the changes it makes are not recorded again.</summary>
    public class ActionUndoBroker
    {
        public ActionUndoBroker()
        {
            UndoStack = new UndoStack(this);
        }

        public event EventHandler Changed;

        public UndoStack UndoStack { get; }

        /// <summary>True while an undo or redo is being carried out.</summary>
        public bool UndoRedo { get; private set; }

        public bool CanUndo => UndoStack.CanUndo();

        public bool CanRedo => UndoStack.CanRedo();

        public bool Undo()
        {
            return Run(UndoStack.UndoStep);
        }

        public bool Redo()
        {
            return Run(UndoStack.RedoStep);
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private bool Run(Func<bool> step)
        {
            if (UndoRedo)
            {
                return false;
            }

            bool bDone;
            UndoRedo = true;
            try
            {
                bDone = step();
            }
            finally
            {
                UndoRedo = false;
            }

            if (bDone)
            {
                OnChanged();
            }

            return bDone;
        }
    }
}
