/*
 * Writes exported links as a delimited table, one header row and then one row per link. The
 * exporter calls OnStartExport first, which fetches the CSV delimiter set, builds the cell
 * formatter and writes the header. Each OnExportLink call then writes a row with the same column
 * order, gated by the same ExportOptions flags. Every cell passes through Output_Cell so that
 * quoting and escaping follow the same rules, and OnFinishedExport closes the storage.
 */
using System;
using WelmeLio.Core.TextTable.Shared;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Export.Storage;
using VelriTro.Engine.Exchange.Model;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.TabularFormat;

namespace VelriTro.Engine.Exchange.Export.TargetEx
{
    /// <summary>
    /// Generates a comma delimited text file containing a heading followed by the web links details.
    /// </summary>
    public class ExternalTargetCSV : ExternalTarget
    {
        #region Instance variables

        /// <summary>
        /// Null until Output_Initialise runs, so Output_Cell only works after OnStartExport.
        /// </summary>
        private CellFormater _fieldProcessor;

        /// <summary>
        /// These stay empty until Output_Initialise copies them from the CSV delimiter set.
        /// </summary>
        private string _strFieldOpen = string.Empty;
        private string _strFieldClose = string.Empty;
        private string _strFieldSeparate = string.Empty;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalTargetCSV"/> class.
        /// </summary>
        public ExternalTargetCSV(LinkStorageText storageText, IExtractSource extraSource, ExportOptions exportOptions)
            : base(storageText, extraSource, exportOptions)
        {
        }

        /// <summary>
        /// Called when [start export].
        /// </summary>
        protected internal override void OnStartExport()
        {
            // This must come first, because every Output_Cell call below depends on the formatter
            // and delimiters it sets.
            Output_Initialise();

            Output_Cell("Name");
            Storage.Output.Write(_strFieldSeparate);

            Output_Cell("URL");
            Storage.Output.Write(_strFieldSeparate);

            Output_Cell("Description");
            Storage.Output.Write(_strFieldSeparate);

            Output_Cell("Rating");
            Storage.Output.Write(_strFieldSeparate);

            Output_Cell("Expires");
            Storage.Output.Write(_strFieldSeparate);

            Output_Cell("Last Click");
            Storage.Output.Write(_strFieldSeparate);

            // The optional columns are gated by the same flags as in OnExportLink, so header and
            // data columns line up.
            if (Options.IncludeTags)
            {
                Output_Cell("Tags");
                Storage.Output.Write(_strFieldSeparate);
            }

            if (Options.IncludeFolders)
            {
                Output_Cell("Folders");
                Storage.Output.Write(_strFieldSeparate);
            }

            if (Options.IncludeNotes)
            {
                Output_Cell("Notes");
                Storage.Output.Write(_strFieldSeparate);
            }

            if (Options.IncludeNotesSecret)
            {
                Output_Cell("Secret Notes");
                Storage.Output.Write(_strFieldSeparate);
            }

            Output_Cell("Site Description");
            Storage.Output.Write(_strFieldSeparate);

            // The last column has no trailing separator, so each row ends with a value and then a
            // line break.
            Output_Cell("Site Rating");

            Storage.Output.WriteLine();

            // Called after the header is written; the base method sets the folder and link counts
            // to zero.
            base.OnStartExport();
        }

        /// <summary>
        /// Called when [enter folder].
        /// </summary>
        /// <param name="folderExport">The folder export.</param>
        protected internal override void OnEnterFolder(string folderExport)
        {
        }

        /// <summary>
        /// Called when [export link].
        /// </summary>
        /// <param name="lnkExport">The LNK export.</param>
        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            Output_Cell(lnkExport.Name);
            Storage.Output.Write(_strFieldSeparate);

            Output_Cell(lnkExport.PageURL);
            Storage.Output.Write(_strFieldSeparate);

            // An absent or empty value writes nothing, which leaves an empty cell between two
            // separators and keeps the columns in place.
            WriteEntry(lnkExport.MetaData.GetValue<string>(MetaID.PageDescription, string.Empty));
            Storage.Output.Write(_strFieldSeparate);

            // The -1 default marks a missing rating, and WriteNumber leaves the cell empty for it.
            WriteNumber(lnkExport.MetaData.GetValue<int>(MetaID.PageRating, -1));
            Storage.Output.Write(_strFieldSeparate);

            WriteDateTime(lnkExport.MetaData.GetValue<DateTime?>(MetaID.PageExpires, default(DateTime?)));
            Storage.Output.Write(_strFieldSeparate);

            WriteDateTime(lnkExport.MetaData.GetValue<DateTime?>(MetaID.PageLastClick, default(DateTime?)));
            Storage.Output.Write(_strFieldSeparate);

            if (Options.IncludeTags)
            {
                WriteTags(lnkExport);
                Storage.Output.Write(_strFieldSeparate);
            }

            if (Options.IncludeFolders)
            {
                WriteFolders(lnkExport);
                Storage.Output.Write(_strFieldSeparate);
            }

            if (Options.IncludeNotes)
            {
                WriteEntry(lnkExport.MetaData.GetValue<string>(MetaID.PageNote, string.Empty));
                Storage.Output.Write(_strFieldSeparate);
            }

            if (Options.IncludeNotesSecret)
            {
                WriteEntry(lnkExport.MetaData.GetValue<string>(MetaID.PageNoteSecret, string.Empty));
                Storage.Output.Write(_strFieldSeparate);
            }

            WriteEntry(lnkExport.MetaData.GetValue<string>(MetaID.SiteDescription, string.Empty));
            Storage.Output.Write(_strFieldSeparate);

            WriteNumber(lnkExport.MetaData.GetValue<int>(MetaID.SiteRating, -1));

            Storage.Output.WriteLine();

            // Increments LinkCount once the full row has been written.
            base.OnExportLink(lnkExport);
        }

        /// <summary>
        /// Called when [exit folder].
        /// </summary>
        protected internal override void OnExitFolder()
        {
        }

        /// <summary>
        /// Called when [finished export].
        /// </summary>
        protected internal override void OnFinishedExport()
        {
            // The CSV target closes its storage here.
            Storage.Close();
        }

        private void WriteTags(LinkEx lnkExport)
        {
            if (lnkExport.Tags.Count > 0)
            {
                // The tags are joined with commas into one cell, and the formatter decides whether
                // that cell needs quoting.
                Output_Cell(lnkExport.Tags.Compile(","));
            }
        }

        private void WriteFolders(LinkEx lnkExport)
        {
            // The link's folder list is cleared and refilled from ExtraSource on each call, so
            // this changes the LinkEx that was passed in.
            lnkExport.Folders.Clear();
            lnkExport.Folders.Add(ExtraSource.GetFolders(lnkExport.LinkUrl));

            if (lnkExport.Folders.Count > 0)
            {
                Output_Cell(lnkExport.Folders.Compile(","));
            }
        }

        private void WriteEntry(string strValue)
        {
            // Null and empty strings both produce an empty cell.
            if (!string.IsNullOrEmpty(strValue))
            {
                Output_Cell(strValue);
            }
        }

        private void WriteNumber(int intValue)
        {
            // -1 is treated as no value; any other number is written, including zero and other
            // negatives.
            if (intValue != -1)
            {
                // InvariantCulture keeps digits free of locale-specific formatting.
                Output_Cell(intValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        private void WriteDateTime(DateTime? dtValue)
        {
            if (dtValue.HasValue)
            {
                DateTime ditValue = dtValue.Value;
                // The value is converted to UTC before formatting. A value whose Kind is
                // Unspecified is treated as local time here.
                ditValue = ditValue.ToUniversalTime();

                // The "u" format gives the universal sortable form "yyyy-MM-dd HH:mm:ssZ".
                Output_Cell(ditValue.ToString("u"));
            }
        }

        private void Output_Initialise()
        {
            DelimeterSet delimeterSet = DelimeterSet.CreateCSV();

            _strFieldOpen = delimeterSet.FieldOpenString;
            _strFieldClose = delimeterSet.FieldCloseString;
            _strFieldSeparate = delimeterSet.FieldSeparateString;

            // Win32 line breaks are passed to the cell formatter along with the delimiters.
            _fieldProcessor = new CellFormater(delimeterSet, LineBreak.Format.Win32);
        }

        private void Output_Cell(string strContent)
        {
            bool requiresQuote;
            // ProcessString returns the escaped text and reports whether the cell must be wrapped
            // in field delimiters.
            string strCsvContent = _fieldProcessor.ProcessString(strContent, out requiresQuote);

            // The opening and closing delimiters are written as a pair, so a quoted cell with
            // empty content still shows both of them.
            if (requiresQuote)
            {
                Storage.Output.Write(_strFieldOpen);
            }

            if (!string.IsNullOrEmpty(strCsvContent))
            {
                Storage.Output.Write(strCsvContent);
            }

            if (requiresQuote)
            {
                Storage.Output.Write(_strFieldClose);
            }
        }
    }
}
