// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.MVVM.Interface.DragDrop
{
    /// <summary>An item of a view model that data can be dropped on; the drop target hands it to IDropable.DropData.</summary>
    public interface IDropableElement
    {
    }
}
