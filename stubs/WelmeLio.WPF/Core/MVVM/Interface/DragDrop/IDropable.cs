// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Windows;

namespace WelmeLio.Core.MVVM.Interface.DragDrop
{
    /// <summary>A view model that takes data dropped on its view (or on one of its elements).</summary>
    public interface IDropable
    {
        /// <summary>True when a drop may move the data (not only copy it).</summary>
        bool DropSupportsMove();

        bool CanDropData(IDataObject dataObject, IDropableElement element);

        void DropData(IDataObject dataObject, IDropableElement element);
    }

    /// <summary>A view model whose view's selection can be dragged away.</summary>
    public interface IDragable
    {
        /// <summary>The data to drag; null when there is nothing to drag.</summary>
        IDataObject GetDragData();

        /// <summary>The data was moved away: remove it here.</summary>
        void RemoveDraggedData(IDataObject dataObject);
    }
}
