// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Interface
{
    /// <summary>Reads the cells of one record after another from text, and notes the line breaks it met.</summary>
    public interface ICellParser
    {
        /// <summary>Reads the next record into cells (cleared first); false when the text has ended.</summary>
        bool ReadRecord(TextReader reader, List<string> cells);

        /// <summary>The line break most used between records (Native when none was met).</summary>
        LineBreak.Format EstimateRecordBreak();

        /// <summary>The line break most used inside cells (Native when none was met).</summary>
        LineBreak.Format EstimateCellBreak();
    }
}
