// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.MVVM.Interface.DragDrop;

namespace WelmeLio.Core.WPFGUI.Behavior.DragDrop.Specialized
{
    /// <summary>
    /// A list box that drags its view model's data (IDragable; removed after a move) and takes drops for its view
    /// model (IDropable), on the item under the pointer when that item is an IDropableElement.
    /// </summary>
    public class DragListBox : ListBox
    {
        private Point _pointDragStart;
        private bool _dragPending;
        private bool _dragging;

        public DragListBox()
        {
            AllowDrop = true;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _pointDragStart = e.GetPosition(this);
            _dragPending = ContainerFromElement(e.OriginalSource as DependencyObject) is ListBoxItem;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (!_dragPending || e.LeftButton != MouseButtonState.Pressed)
            {
                _dragPending = false;
                return;
            }

            Vector vectorMoved = e.GetPosition(this) - _pointDragStart;
            if (Math.Abs(vectorMoved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(vectorMoved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            _dragPending = false;
            IDragable dragable = DataContext as IDragable;
            IDataObject dataObject = dragable?.GetDragData();
            if (dataObject == null)
            {
                return;
            }

            _dragging = true;
            try
            {
                DragDropEffects effects = System.Windows.DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Copy | DragDropEffects.Move);
                if (effects == DragDropEffects.Move)
                {
                    dragable.RemoveDraggedData(dataObject);
                }
            }
            finally
            {
                _dragging = false;
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            e.Effects = DropEffects(e);
            e.Handled = true;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effects = DropEffects(e);
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            e.Effects = DropEffects(e);
            if (e.Effects != DragDropEffects.None)
            {
                ((IDropable)DataContext).DropData(e.Data, DropElement(e));
            }
            e.Handled = true;
        }

        /// <summary>None on the list itself, else as the view model takes the drop.</summary>
        private DragDropEffects DropEffects(DragEventArgs e)
        {
            return _dragging ? DragDropEffects.None : DropEffects(DataContext as IDropable, DropElement(e), e);
        }

        /// <summary>Move where the target takes moves and Ctrl is not held, copy otherwise; none when there is no target or it refuses.</summary>
        public static DragDropEffects DropEffects(IDropable dropable, IDropableElement element, DragEventArgs e)
        {
            if (dropable == null || !dropable.CanDropData(e.Data, element))
            {
                return DragDropEffects.None;
            }

            bool move = dropable.DropSupportsMove() && (e.AllowedEffects & DragDropEffects.Move) != 0
                && (e.KeyStates & DragDropKeyStates.ControlKey) == 0;
            return move ? DragDropEffects.Move : e.AllowedEffects & DragDropEffects.Copy;
        }

        private IDropableElement DropElement(DragEventArgs e)
        {
            return (ContainerFromElement(e.OriginalSource as DependencyObject) as FrameworkElement)?.DataContext as IDropableElement;
        }
    }
}
