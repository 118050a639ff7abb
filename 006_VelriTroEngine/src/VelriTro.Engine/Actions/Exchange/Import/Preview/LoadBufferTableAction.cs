/*
 * Loads rows from an adapter's tabular source into an in-memory Table for preview. The schema read
 * from the source becomes the table's columns. Rows of text are then fetched and copied cell by
 * cell until the source runs out, the monitor stops or the row limit is reached. The table and the
 * adapter's configuration form the result.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using System;
using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.Actions.Exchange.Import.Preview
{
    public class LoadBufferTableParams
    {
        public IAdapter Source { get; set; }

        public int RowCount { get; set; }
    }

    public class LoadBufferTableResult
    {
        public Table Result { get; set; }

        public IConfiguration Configuration { get; set; }
    }

    public class LoadBufferTableAction : IAsynAction<LoadBufferTableParams, LoadBufferTableResult>
    {
        public void Initialise(Monitor<LoadBufferTableParams, LoadBufferTableResult> monitor)
        {
        }

        public void Execute(Monitor<LoadBufferTableParams, LoadBufferTableResult> monitor)
        {
            ColumnCollection collection = null;
            Table table = null;
            Row rowEx = null;
            int rowCount = 0;

            monitor.SetMessageTemplate("Loading row <%TaskPosition%>");
            using (ISource reader = monitor.Parameter.Source.CreateSource())
            {
                collection = reader.OpenSchema();

                table = new Table(collection);

                System.Collections.Generic.List<string> rowText;
                // The loop ends when FetchRowText returns null or when the monitor is no longer
                // running.
                while ((rowText = reader.FetchRowText()) != null && monitor.Running == true)
                {
                    rowEx = table.CreateRow();
                    table.Rows.Add(rowEx);

                    //copy the columns that are required into memory
                    for (int col = 0; col < Math.Min(table.Columns.Count, rowText.Count); col++)
                    {
                        // Only the first min(column count, field count) cells are filled. A row
                        // with 5 fields against 3 columns drops 2 fields, and a row with 2 fields
                        // leaves the third column unset.
                        Column column = collection[col];
                        rowEx[column] = rowText[col];
                    }
                    rowCount++;

                    // A RowCount of 0 or less means no limit. With RowCount 3 the third row is
                    // added before the break, and progress is not updated for that final row.
                    if (monitor.Parameter.RowCount > 0 && rowCount >= monitor.Parameter.RowCount)
                    {
                        break;
                    }
                    monitor.UpdateProgress(rowCount);
                }
            }

            monitor.Result = new LoadBufferTableResult()
            {
                Result = table,
                Configuration = monitor.Parameter.Source.Configuration
            };

            monitor.SetMessageTemplate("Loaded");
        }

        public void Abandon()
        {
        }
    }
}
