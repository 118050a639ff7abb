/*
 * Loads the first lines of an adapter's text for preview, together with the content type and
 * encoding the reader reports. The adapter creates a text reader, and a TextDataReader with a line
 * cell parser reads it row by row. Each row's first field is appended to a builder, or an empty
 * line when the row has no fields, up to RowCount rows.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Direct;
using WelmeLio.Core.WEB.Common.MIMETypes;
using System.Text;
using VelriTro.Engine.ExchangeEdit.Interface;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace VelriTro.Engine.Actions.Exchange.Import.Preview
{
    public class LoadBufferFileParams
    {
        public IAdapter Source { get; set; }

        public int RowCount { get; set; }
    }

    public class LoadBufferFileResult
    {
        public string FileText { get; set; }

        public EncodingSupported FileEncoding { get; set; }

        public MIMEType ContentType { get; set; }
    }

    public class LoadBufferFileAction : IAsynAction<LoadBufferFileParams, LoadBufferFileResult>
    {
        public void Initialise(Monitor<LoadBufferFileParams, LoadBufferFileResult> monitor)
        {
        }

        public void Execute(Monitor<LoadBufferFileParams, LoadBufferFileResult> monitor)
        {
            StringBuilder fileText = new StringBuilder();

            monitor.SetMessageTemplate("Processing");
            monitor.Result = new LoadBufferFileResult();

            // ContentType and the encoding are read from the reader inside this block, before it
            // is disposed.
            using (IReaderText reader = monitor.Parameter.Source.CreateReader(true))
            {
                using (TextDataReader loadReader = new TextDataReader(reader.Reader, new CellParserLine(), false))
                {
                    // Read is evaluated before the limit test, so with RowCount 0 or less one row
                    // is read and nothing is appended. With RowCount 2 and five lines, rows 0 and
                    // 1 are kept and the third Read ends the loop.
                    for (int rowCount = 0; loadReader.Read() && rowCount < monitor.Parameter.RowCount; rowCount++)
                    {
                        // A row without fields becomes an empty line, so a blank source line still
                        // takes up a line in the preview.
                        if (loadReader.FieldCount > 0)
                        {
                            fileText.AppendLine(loadReader[0]);
                        }
                        else
                        {
                            fileText.AppendLine();
                        }
                    }
                }
                monitor.Result.ContentType = reader.ContentType;
                monitor.Result.FileEncoding = DecodeEncoding(reader.EncodingDocument);
            }
            monitor.Result.FileText = fileText.ToString();
            monitor.SetMessageTemplate("Processed");
        }

        public void Abandon()
        {
        }
    }
}
