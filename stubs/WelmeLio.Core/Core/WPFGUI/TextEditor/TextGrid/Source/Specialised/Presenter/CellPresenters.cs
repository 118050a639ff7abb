// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter
{
    /// <summary>One place of the grid the model is asked to fill; text is left-aligned unless the model says otherwise.</summary>
    public abstract class CellPresenter
    {
        public int Row { get; set; }

        public int Column { get; set; }

        public CellStatus CellStatus { get; set; }

        public bool LeftAlign { get; set; } = true;
    }

    /// <summary>The corner above the row headers.</summary>
    public class CellPresenterGridHeader : CellPresenter
    {
    }

    /// <summary>A column header: the column's name, or its number when it has none.</summary>
    public class CellPresenterColumnHeader : CellPresenter
    {
        public int ColumnID { get; set; }

        public string ColumnName { get; set; }
    }

    /// <summary>A row header: the row's number.</summary>
    public class CellPresenterRowHeader : CellPresenter
    {
        public int RowID { get; set; }
    }

    /// <summary>A cell: its text and the ids of its row and column.</summary>
    public class CellPresenterCellSimple : CellPresenter
    {
        public int ColumnID { get; set; }

        public int RowID { get; set; }

        public string CellText { get; set; }
    }
}
