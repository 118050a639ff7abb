/*
 * Writes rows of a column schema as delimited text. Open creates the writer on first use, using an
 * encoding and line separator from the adaptor's configuration, opens its output, resolves the
 * delimiters and, when the configuration asks for a header, writes the column names as the first
 * row. WriteRow writes one row's cells in schema order, and Close closes the output and drops the
 * writer so a later Open builds a new one. _rowCount covers the header and the data rows and
 * decides whether a line break is needed, which is written before each row after the first.
 */
namespace VelriTro.Engine.ExchangeEdit.Target
{
    using System.Text;
    using WelmeLio.Core.TextTable.Storage.Shared.Interface;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
    using WelmeLio.Core.TextTable.TabularFormat;
    using VelriTro.Engine.ExchangeEdit.Adapter;
    using VelriTro.Engine.ExchangeEdit.Helper;
    using VelriTro.Engine.ExchangeEdit.Interface;
    using VelriTro.Engine.ExchangeEdit.Shared;

    /// <summary>
    /// Represents a CSV target.
    /// </summary>
    public class TargetCSV : TargetBase
    {
        private readonly AdaptorCSV _adaptor;

        /// <summary>
        /// Empty until Output_Initialise copies the configured delimiters into them.
        /// </summary>
        private string _strFieldOpen = string.Empty;
        private string _strFieldClose = string.Empty;
        private string _strFieldSeparate = string.Empty;

        private IWriterText _textStorage;
        /// <summary>
        /// Counts written rows including the header; reset by each Open.
        /// </summary>
        private int _rowCount;
        private CellFormater _fieldProcessor;
        /// <summary>
        /// Read once from the configuration at construction.
        /// </summary>
        private readonly bool _bAlwaysSurround;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetCSV" /> class.
        /// </summary>
        /// <param name="adaptor">The adaptor that created this object.</param>
        public TargetCSV(AdaptorCSV adaptor)
        {
            _adaptor = adaptor;
            _bAlwaysSurround = _adaptor.Configuration.AlwaysSurround;
        }

        /// <summary>
        /// Gets the storage.
        /// </summary>
        public IWriterText Storage
        {
            get { return _textStorage; }
        }
        
        /// <summary>
        /// Gets a value indicating whether to always surround.
        /// </summary>
        public bool AlwaysSurround
        {
            get { return _bAlwaysSurround; }
        }

        /// <summary>
        /// Opens the destination on the specified source schema.
        /// </summary>
        /// <param name="sourceSchema">The source schema.</param>
        public override void Open(IColumnCollection sourceSchema)
        {
            bool bShowHeader = _adaptor.Configuration.HasHeader;
            // Reset here, so the first row after Open never starts with a line break.
            _rowCount = 0;
            Sink_Open();
            Output_Initialise();
            if (bShowHeader)
            {
                // Header cells go through Output_Cell like data, so column names are quoted and
                // escaped the same way.
                for (int cell = 0; cell < sourceSchema.Count; cell++)
                {
                    Column col = sourceSchema[cell];
                    if (cell > 0)
                    {
                        _textStorage.Output.Write(_strFieldSeparate);
                    }

                    Output_Cell(col.Name);
                }

                // Counting the header means the first data row starts on a new line.
                _rowCount += 1;
            }
        }

        /// <summary>
        /// Writes the row to the storage.
        /// </summary>
        /// <param name="sourceSchema">The source schema.</param>
        /// <param name="dataRow">The data row.</param>
        public override void WriteRow(IColumnCollection sourceSchema, Row dataRow)
        {
            // The break goes before the row rather than after it. With a header and two rows the
            // output is header, break, row one, break, row two, with no trailing break.
            if (_rowCount > 0)
            {
                _textStorage.Output.WriteLine();
            }

            for (int cell = 0; cell < sourceSchema.Count; cell++)
            {
                Column col = sourceSchema[cell];
                if (cell > 0)
                {
                    _textStorage.Output.Write(_strFieldSeparate);
                }

                // Each value is looked up by its column object, so the cell order follows the
                // schema, not the row.
                string strValue = dataRow[col];
                Output_Cell(strValue);
            }

            _rowCount += 1;
        }

        /// <summary>
        /// Close the destination.
        /// </summary>
        /// <param name="sourceSchema">The source schema.</param>
        /// <param name="bSuccessful">if set to <c>true</c> if reading was stopping due to hitting a bad record.</param>
        public override void Close(IColumnCollection sourceSchema, bool bSuccessful)
        {
            // Close without a successful Open has no writer to close and returns at once.
            if (_textStorage == null)
            {
                return;
            }

            Sink_Close(bSuccessful);
        }

        private void Output_Initialise()
        {
            _strFieldOpen = _adaptor.Configuration.Delimeters.FieldOpenString;
            _strFieldClose = _adaptor.Configuration.Delimeters.FieldCloseString;
            _strFieldSeparate = _adaptor.Configuration.Delimeters.FieldSeparateString;
            // If only one of the open and close strings is configured, the other mirrors it; an
            // opening quote with no closing string gives the quote on both sides.
            if (_strFieldOpen.Length > 0 && _strFieldClose.Length == 0)
            {
                _strFieldClose = _strFieldOpen;
            }

            if (_strFieldOpen.Length == 0 && _strFieldClose.Length > 0)
            {
                _strFieldOpen = _strFieldClose;
            }
            
            // Built from the delimiters and cell separator, the formatter processes each cell and
            // reports whether it needs surrounding.
            _fieldProcessor = new CellFormater(
                _adaptor.Configuration.Delimeters,
                _adaptor.Configuration.CellSeperator);
        }

        private void Output_Cell(string strContent)
        {
            bool bFieldQuotes;

            // The formatter returns the text to write and, through bFieldQuotes, whether the cell
            // must be enclosed.
            string strText = _fieldProcessor.ProcessString(strContent, out bFieldQuotes);
            // AlwaysSurround overrides the formatter, enclosing every cell even when it does not
            // need it.
            if (_bAlwaysSurround)
            {
                bFieldQuotes = true;
            }

            if (bFieldQuotes)
            {
                _textStorage.Output.Write(_strFieldOpen);
            }

            // A null or empty result writes nothing between the delimiters, so a quoted empty cell
            // is just the open string followed by the close string.
            if (!string.IsNullOrEmpty(strText))
            {
                _textStorage.Output.Write(strText);
            }

            if (bFieldQuotes)
            {
                _textStorage.Output.Write(_strFieldClose);
            }
        }

        private void Sink_Open()
        {
            // An existing writer is reused; only the first Open after construction or Close
            // creates one.
            if (_textStorage == null)
            {
                Encoding encUsed = EncodingHelper.CreateEncoding(_adaptor.Configuration, true);
                _textStorage = _adaptor.Container.CreateWriter(encUsed, _adaptor.Configuration.LineSeperator);
            }

            _textStorage.OutputOpen();
        }

        private void Sink_Close(bool bSuccessful)
        {
            if (_textStorage == null)
            {
                return;
            }

            _textStorage.OutputClose(bSuccessful);
            // Clearing the writer makes a second Close do nothing and makes the next Open create a
            // new writer.
            _textStorage = null;
        }
    }
}
