// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.ActionUndoStructure.Interfaces
{
    /// <summary>A change that can be taken back and made again.</summary>
    public interface IActionUndo
    {
        void Undo();

        void Redo();
    }

    /// <summary>Somewhere undoable changes are recorded as they are made.</summary>
    public interface IActionContainer
    {
        int Count { get; }

        void Push(IActionUndo actionUndo);
    }
}
