// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Collections.Events
{
    /// <summary>
    /// What changed in a syncable collection. Add (alias Added) is raised after an item is in place, with its index;
    /// Remove (alias Removing) before an item goes, while it is still at its index; Removed after it has gone;
    /// Moved after a move, with the old and the new index; Clear after the collection was emptied.
    /// </summary>
    public enum CollectionChangeAction
    {
        NoChange = 0,
        Add = 1,
        Added = Add,
        Remove = 2,
        Removing = Remove,
        Removed = 3,
        Clear = 4,
        Moved = 5
    }
}
