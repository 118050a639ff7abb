// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid
{
    /// <summary>A read-only grid of the rows and columns of a TextGridModelSimple, headers and cells as the model presents them.</summary>
    public class TextGridControl : DataGrid
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(nameof(Model), typeof(TextGridModelSimple),
            typeof(TextGridControl), new PropertyMetadata(null, OnModelChanged));

        private const double CellPadding = 12;
        private const double MaxAutoSizeWidth = 400;

        private TextGridColorScheme _colorScheme;

        public TextGridControl()
        {
            AutoGenerateColumns = false;
            IsReadOnly = true;
            CanUserSortColumns = false;
            CanUserReorderColumns = false;
            HeadersVisibility = DataGridHeadersVisibility.All;
            ColumnWidth = DataGridLength.Auto;
            RowStyle = new Style(typeof(DataGridRow)) { Setters = { new Setter(DataGridRow.HeaderProperty, new Binding(nameof(TextGridRow.Header))) } };
        }

        public TextGridModelSimple Model
        {
            get => (TextGridModelSimple)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public TextGridColorScheme ColorScheme
        {
            get => _colorScheme;
            set
            {
                _colorScheme = value;
                if (value != null)
                {
                    Background = RowBackground = value.Background;
                    Foreground = value.Foreground;
                    HorizontalGridLinesBrush = VerticalGridLinesBrush = value.GridLines;
                    ColumnHeaderStyle = HeaderStyle(typeof(DataGridColumnHeader), value);
                    RowHeaderStyle = HeaderStyle(typeof(DataGridRowHeader), value);
                    Rebuild();
                }
            }
        }

        private static Style HeaderStyle(Type typeHeader, TextGridColorScheme colorScheme)
        {
            return new Style(typeHeader)
            {
                Setters =
                {
                    new Setter(BackgroundProperty, colorScheme.HeaderBackground),
                    new Setter(ForegroundProperty, colorScheme.HeaderForeground),
                },
            };
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextGridControl grid = (TextGridControl)d;
            if (e.OldValue is TextGridModelSimple modelOld)
            {
                modelOld.Refresh -= grid.Model_Refresh;
                modelOld.AutoSize -= grid.Model_AutoSize;
            }

            if (e.NewValue is TextGridModelSimple modelNew)
            {
                modelNew.Refresh += grid.Model_Refresh;
                modelNew.AutoSize += grid.Model_AutoSize;
            }

            grid.Rebuild();
        }

        private void Model_Refresh(object sender, EventArgs e)
        {
            Rebuild();
        }

        /// <summary>Makes the columns from the column headers and one row item per row; cells are presented when shown.</summary>
        private void Rebuild()
        {
            Columns.Clear();
            TextGridModelSimple model = Model;
            if (model == null)
            {
                ItemsSource = null;
                return;
            }

            int iColumns = model.ColumnCount;
            for (int iColumn = 0; iColumn < iColumns; iColumn++)
            {
                CellPresenterColumnHeader header = new CellPresenterColumnHeader { Column = iColumn };
                model.PresentColumnHeader(header);

                Style styleCell = new Style(typeof(TextBlock)) { Setters = { new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Right) } };
                DataTrigger triggerLeft = new DataTrigger { Binding = new Binding($"[{iColumn}].LeftAlign"), Value = true };
                triggerLeft.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Left));
                styleCell.Triggers.Add(triggerLeft);

                Columns.Add(new DataGridTextColumn
                {
                    Header = string.IsNullOrEmpty(header.ColumnName) ? header.ColumnID.ToString(CultureInfo.CurrentCulture) : header.ColumnName,
                    HeaderStyle = new Style(typeof(DataGridColumnHeader), ColumnHeaderStyle)
                    {
                        Setters = { new Setter(HorizontalContentAlignmentProperty, header.LeftAlign ? HorizontalAlignment.Left : HorizontalAlignment.Right) },
                    },
                    Binding = new Binding($"[{iColumn}].CellText"),
                    ElementStyle = styleCell,
                });
            }

            ItemsSource = Enumerable.Range(0, model.RowCount).Select(iRow => new TextGridRow(model, iRow, iColumns)).ToList();
        }

        /// <summary>Sets each column to the width of its widest text (all rows, measured through the model), and the row headers likewise.</summary>
        private void Model_AutoSize(object sender, bool bIncludeHeaders)
        {
            TextGridModelSimple model = Model;
            if (model == null)
            {
                return;
            }

            if (Columns.Count != model.ColumnCount)
            {
                Rebuild();
            }

            Typeface typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            double dPixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            double MeasureText(string strText) => string.IsNullOrEmpty(strText) ? 0 :
                new FormattedText(strText, CultureInfo.CurrentCulture, FlowDirection, typeface, FontSize, Foreground, dPixelsPerDip).WidthIncludingTrailingWhitespace;

            int iRows = model.RowCount;
            for (int iColumn = 0; iColumn < Columns.Count; iColumn++)
            {
                double dWidth = bIncludeHeaders ? MeasureText(Columns[iColumn].Header as string) : 0;
                for (int iRow = 0; iRow < iRows; iRow++)
                {
                    CellPresenterCellSimple cell = new CellPresenterCellSimple { Row = iRow, Column = iColumn, CellStatus = CellStatus.Measurement };
                    model.PresentCell(cell);
                    dWidth = Math.Max(dWidth, MeasureText(cell.CellText));
                }

                Columns[iColumn].Width = Math.Min(dWidth + CellPadding, MaxAutoSizeWidth);
            }

            if (iRows > 0)
            {
                CellPresenterRowHeader rowHeader = new CellPresenterRowHeader { Row = iRows - 1, CellStatus = CellStatus.Measurement };
                model.PresentRowHeader(rowHeader);
                RowHeaderWidth = MeasureText(rowHeader.RowID.ToString(CultureInfo.CurrentCulture)) + CellPadding;
            }
        }

        /// <summary>One row of the grid: its header and cells, each presented by the model the first time it is shown.</summary>
        private sealed class TextGridRow
        {
            private readonly TextGridModelSimple _model;
            private readonly int _iRow;
            private readonly CellPresenterCellSimple[] _cells;
            private string _strHeader;

            public TextGridRow(TextGridModelSimple model, int iRow, int iColumns)
            {
                _model = model;
                _iRow = iRow;
                _cells = new CellPresenterCellSimple[iColumns];
            }

            public string Header
            {
                get
                {
                    if (_strHeader == null)
                    {
                        CellPresenterRowHeader header = new CellPresenterRowHeader { Row = _iRow };
                        _model.PresentRowHeader(header);
                        _strHeader = header.RowID.ToString(CultureInfo.CurrentCulture);
                    }

                    return _strHeader;
                }
            }

            public CellPresenterCellSimple this[int iColumn]
            {
                get
                {
                    if (_cells[iColumn] == null)
                    {
                        _cells[iColumn] = new CellPresenterCellSimple { Row = _iRow, Column = iColumn };
                        _model.PresentCell(_cells[iColumn]);
                    }

                    return _cells[iColumn];
                }
            }
        }
    }
}
