/*
 * Feeds a text grid from a Table. Column and row counts come from the table, and each Present
 * method fills a header or cell presenter with IDs, names and text for the requested position.
 * Assigning a different table to DataSource calls NotifyRefresh. With no table, the counts are
 * zero and the presenters are left as they are. For columns whose type is not LargeText, LeftAlign
 * is cleared in both the header and the cells.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;

namespace VelriTro.WPFGUI.WindowView.ImportText.Model
{
    public class ImportGridModel : TextGridModelSimple
    {
        private Table? _dataSource;

        public Table? DataSource
        {
        get => _dataSource;
            set
            {
                // Assigning the same table again does not trigger a refresh.
                if (!Equals(_dataSource, value))
                {
                    _dataSource = value;
                    NotifyRefresh();
                }
            }
        }

        public override int ColumnCount
        {
            get
            {
                if (_dataSource != null)
                {
                    return _dataSource.Columns.Count;
                }
                return 0;
            }
        }

        public override int RowCount
        {
            get
            {
                if (_dataSource != null)
                {
                    return _dataSource.Rows.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// The grid header is left as the presenter supplies it.
        /// </summary>
        public override void PresentGridHeader(CellPresenterGridHeader presenter)
        {
        }

        public override void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
            if (_dataSource == null)
            {
                return;
            }

            // Column positions outside the range are ignored, which leaves the presenter
            // untouched.
            if (_dataSource.Columns.IsIndexInRange(presenter.Column))
            {
                var tColumn = _dataSource.Columns[presenter.Column];
                presenter.ColumnID   = tColumn.ID;
                presenter.ColumnName = tColumn.Name;


                if (tColumn.ColumnType != TextType.LargeText)
                {
                    presenter.LeftAlign = false;
                }
            }
        }

        public override void PresentRowHeader(CellPresenterRowHeader presenter)
        {
            if (_dataSource == null)
            {
                return;
            }

            // During measurement the base implementation fills the header, and no row ID is set.
            if (presenter.CellStatus.IsMeasurement())
            {
                base.PresentRowHeader(presenter);
                return;
            }
           
            if (_dataSource.Rows.IsIndexInRange(presenter.Row))
            {
                var tRow = _dataSource.Rows[presenter.Row];
                presenter.RowID = tRow.ID;
            }
        }

        public override void PresentCell(CellPresenterCellSimple presenter)
        {
            if (_dataSource == null)
            {
                return;
            }

            var iRow    = presenter.Row;
            var iColumn = presenter.Column;

            // Only the row index is range-checked; the column index is used directly, so it must
            // be in range.
            if (_dataSource.Rows.IsIndexInRange(presenter.Row))
            {
                var tRow    = _dataSource.Rows[iRow];
                var tColumn = _dataSource.Columns[iColumn];
                presenter.ColumnID = tColumn.ID;
                presenter.RowID    = tRow.ID;
                // The cell text is looked up in the row by column object, not by position.
                presenter.CellText = tRow[tColumn];

                if (tColumn.ColumnType != TextType.LargeText)
                {
                    presenter.LeftAlign = false;
                }
            }
        }
    }
}
