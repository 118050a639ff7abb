/*
 * Reads CSV rows from an adapter's container. OpenSchema must run first: it opens a text reader,
 * builds a TextDataReader from the configured delimiters, header flag and skip count, and returns
 * the header names. FetchRowText then returns one row per call until it yields null. Close writes
 * the estimated line-break formats and the delimiter set back into the adapter's configuration,
 * then releases the readers.
 */
using System.Collections.Generic;
using System.Text;

using WelmeLio.Core.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Helper;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;
using VelriTro.Engine.ExchangeEdit.Adapter;
using VelriTro.Engine.ExchangeEdit.Interface;
using VelriTro.Engine.ExchangeEdit.Shared;
using VelriTro.Engine.ExchangeEdit.Source;
using VelriTro.Engine.ExchangeEdit.Helper;
using ColumnCollection = WelmeLio.Core.TextTable.Storage.TextStoreEditable.ColumnCollection;

namespace VelriTro.Engine.ExchangeEdit.Source
{
    public class SourceCSV : SourceBase
    {
        private readonly AdaptorCSV _adaptor;
        private DelimeterSet _delimeterSet;
        private IReaderText _textReader;
        private TextDataReader _csvReader;
        private long _sourceSize;

        public SourceCSV(AdaptorCSV adaptor)
        {
            _adaptor = adaptor;
        }

        public override long Size
        {
            get { return _sourceSize; }
        }

        public override long Position
        {
            // Reports 0 before OpenSchema, after Close, and when the reader cannot tell its
            // position.
            get { return _textReader == null ? 0 : _textReader.Position ?? 0; }
        }

        public override ColumnCollection OpenSchema()
        {
            Encoding encText = _adaptor.Configuration.CreateEncoding(false);
            _textReader = _adaptor.Container.CreateReader(encText);
            _delimeterSet = _adaptor.Configuration.Delimeters;
            _textReader.Open();

            ICellParser cellerParser = CellParserFactory.FromTokenSet(_delimeterSet, 128 * 1024);

            _csvReader = new TextDataReader(_textReader.Reader, cellerParser, _adaptor.Configuration.HasHeader, _adaptor.Configuration.LinesToSkip);
            // An unknown size from the reader becomes 0.
            _sourceSize = _textReader.Size ?? 0;

            return FetchHeader();
        }

        public override List<string> FetchRowText()
        {
            // Null marks the end of the data.
            return _csvReader.Read() ? _csvReader.GetValues() : null;
        }

        public override void Close()
        {
            if (_csvReader != null)
            {
                // The line-break estimates come from the CSV reader, so they are taken before it
                // is disposed. They are stored in the configuration, where LineSeperator and
                // CellSeperator can be read after reading ends.
                LineBreak.Format lineSperator;
                LineBreak.Format cellSperator;
                _csvReader.EstimateLineBreaks(out lineSperator, out cellSperator);
                _adaptor.Configuration.LineSeperator = lineSperator;
                _adaptor.Configuration.CellSeperator = cellSperator;

                _csvReader.Dispose();
                _csvReader = null;
            }

            if (_textReader != null)
            {
                _textReader.Dispose();
                _textReader = null;
            }

            // If OpenSchema never ran, this stores null, which the Delimeters getter replaces with
            // a fresh CSV default on its next read.
            _adaptor.Configuration.Delimeters = _delimeterSet;
        }

        private ColumnCollection FetchHeader()
        {
            ColumnCollection columnCollection = new ColumnCollection();
            // When the reader reports no headers, the collection comes back empty.
            if (_csvReader?.Headers != null)
                for (int i = 0; i < _csvReader.Headers.Count; i++)
                {
                    columnCollection.Add(_csvReader.Headers[i].Name);
                }

            return columnCollection;
        }

    }
}
