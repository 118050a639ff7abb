// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised
{
    /// <summary>The content of a text grid: its size, and each header and cell filled in through a presenter when the grid asks.</summary>
    public abstract class TextGridModelSimple
    {
        /// <summary>Raised when the grid must read the size, headers and cells again.</summary>
        public event EventHandler Refresh;

        /// <summary>Raised to fit the columns to their text; the argument says whether the headers count.</summary>
        public event EventHandler<bool> AutoSize;

        public abstract int ColumnCount { get; }

        public abstract int RowCount { get; }

        public virtual void PresentGridHeader(CellPresenterGridHeader presenter)
        {
        }

        /// <summary>By default columns are numbered from 1.</summary>
        public virtual void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
            presenter.ColumnID = presenter.Column + 1;
        }

        /// <summary>By default rows are numbered from 1.</summary>
        public virtual void PresentRowHeader(CellPresenterRowHeader presenter)
        {
            presenter.RowID = presenter.Row + 1;
        }

        public abstract void PresentCell(CellPresenterCellSimple presenter);

        public void AutoSizeColumns(bool bIncludeHeaders)
        {
            AutoSize?.Invoke(this, bIncludeHeaders);
        }

        /// <summary>Shows every header and cell again.</summary>
        public void InvalidateAll()
        {
            NotifyRefresh();
        }

        protected void NotifyRefresh()
        {
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
