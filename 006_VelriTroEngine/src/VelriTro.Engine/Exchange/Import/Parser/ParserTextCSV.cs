/*
 * Imports delimited text rows as links. Each row is read by a TextDataReader set up from
 * ConfigurationCSV. The source mappings tie a field name to column indexes and decide which cells
 * feed each link field. For every mapped URL cell, a link is added to the buffer target, and its
 * name, metadata, folders and tags are filled from the same row. Text fields that span several
 * columns are joined with a separator. Number and date fields read only the first mapped column
 * and become null when it is missing or unparsable.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WelmeLio.Core.Text.Splitter.Parsed;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Helper;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;
using WelmeLio.Core.WEB.Location;
using VelriTro.Engine.Exchange.Import.Interfaces;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.ExchangeEdit.Configuration;

namespace VelriTro.Engine.Exchange.Import.Parser
{
   public class ParserTextCSV : ParserText
   {
      private readonly ConfigurationCSV _configuration;
      private readonly TextSplitterChars _splitterChars;
      /// <summary>
      /// Field names are matched ignoring case, so a mapping keyed "url" still answers the lookups
      /// for "URL" made by GetValues.
      /// </summary>
      private readonly Dictionary<string, int[]> _sourceMappings = new Dictionary<string, int[]>(System.StringComparer.OrdinalIgnoreCase);

      public ParserTextCSV(ConfigurationCSV configuration, Dictionary<string, int[]> sourceMappings, IBufferTarget parserTarget)
         : base(parserTarget)
      {
         _configuration = configuration;

         // Entries are copied rather than keeping the caller's dictionary, so lookups stay
         // case-insensitive whatever comparer the caller used; keys that differ only in case
         // overwrite one another, and the last one wins.
         foreach (KeyValuePair<string, int[]> pair in sourceMappings)
         {
            _sourceMappings[pair.Key] = pair.Value;
         }

         // Separators used by ProcessList to break folder and tag cells into entries; newline is
         // among them, so Folders or Tags joined from several columns with "\n" in GetValue split
         // back into separate entries.
         _splitterChars = new TextSplitterChars(new[] { ',', ';', '|', '\n', '\r' });
      }
      
      /// <summary>
      /// Places links under the source's offset path, then reads rows until the data ends or the
      /// monitor stops, handling each mapped URL in a row in turn.
      /// </summary>
      public override void ParseText(WelmeLio.Core.Architecture.Interface.IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
      {
         LinkEx linkEx;

         ICellParser cellParser = CellParserFactory.FromTokenSet(_configuration.Delimeters, 128 * 1024);
         TextDataReader csvReader = new TextDataReader(textReader, cellParser, _configuration.HasHeader, _configuration.LinesToSkip);

         FetchHeader(csvReader);

         monitor.SetMessageTemplate(srcSupplier.Name);

         // we want to process the file from the point we are
         Target.MoveTo(srcSupplier.OffsetPath);

         // Running is checked once per row, so a stop request takes effect between rows, never
         // part-way through one.
         while (csvReader.Read() && monitor.Running)
         {
            List<string> lstCells = csvReader.GetValues();

            // work out the url fields from the source mappings
            foreach (string strValue in GetValues("URL", lstCells))
            {
               Url url = new Url(strValue, "http");
               // AddLink may return null for a rejected URL, and then no other fields are set for
               // it; a row with two mapped URL columns gives two links carrying the same name and
               // metadata.
               linkEx = Target.AddLink(url);

               if (linkEx != null)
               {
                  // Several mapped name columns are joined with a space, e.g. cells "Big" and
                  // "News" give "Big News".
                  linkEx.Name = GetValue("Name", lstCells, " ");
                  linkEx.MetaData[MetaID.PageDescription] = GetValue("Description", lstCells, " ");
                  // GetValueInt returns null when no Rating column is mapped or its cell is not a
                  // whole number.
                  linkEx.MetaData.SetValue(MetaID.PageRating, GetValueInt("Rating", lstCells));
                  linkEx.MetaData.SetValue(MetaID.PageExpires, GetValueDate("Expires", lstCells));
                  linkEx.MetaData.SetValue(MetaID.PageLastClick, GetValueDate("Last Click", lstCells));

                  // The lambda is only invoked when the split produced entries, so the folder
                  // collection is not touched for an empty cell.
                  ProcessList(GetValue("Folders", lstCells, "\n"), () => linkEx.Folders);
                  ProcessList(GetValue("Tags", lstCells, "\n"), () => linkEx.Tags);

                  linkEx.MetaData[MetaID.SiteDescription] = GetValue("Site Description", lstCells, " ");
                  linkEx.MetaData.SetValue(MetaID.SiteRating, GetValueInt("Site Rating", lstCells));

                  // Notes keep line structure: several mapped note columns are joined with
                  // newlines rather than spaces.
                  linkEx.MetaData[MetaID.PageNote] = GetValue("Notes", lstCells, "\n");
                  linkEx.MetaData[MetaID.PageNoteSecret] = GetValue("Secret Notes", lstCells, "\n");
               }
            }
         }
      }

      /// <summary>
      /// Collects the header names in column order; returns an empty collection when there is no
      /// reader or no header row.
      /// </summary>
      private ColumnCollection FetchHeader(TextDataReader csvReader)
      {
         ColumnCollection columnCollection = new ColumnCollection();

         if (csvReader != null && csvReader.Headers != null)
         {
            for (int nIndex = 0; nIndex < csvReader.Headers.Count; nIndex += 1)
            {
               columnCollection.Add(csvReader.Headers[nIndex].Name);
            }
         }

         return columnCollection;
      }

      /// <summary>
      /// Splits a cell into entries and adds them in one call; for example "Work;Home" yields two
      /// entries. Returns how many entries were found.
      /// </summary>
      private int ProcessList(string value, System.Func<LinkExLocations> getLocations)
      {
         List<string> lstValues = _splitterChars.Split(value).ToList();

         if (lstValues.Count > 0)
         {
            getLocations.Invoke().Add(lstValues);
         }

         return lstValues.Count;
      }

      /// <summary>
      /// Lazily yields the cells for each mapped index in mapping order. Indexes outside the row
      /// are skipped, so short rows give fewer values, and an unmapped name yields nothing.
      /// </summary>
      private IEnumerable<string> GetValues(string strName, List<string> lstCells)
      {
         int[] anIndexes;
         if (_sourceMappings.TryGetValue(strName, out anIndexes))
         {
            foreach (int nIndex in anIndexes)
            {
               if (nIndex >= 0 && nIndex < lstCells.Count)
               {
                  yield return lstCells[nIndex];
               }
            }
         }
      }

      /// <summary>
      /// Joins the in-range mapped cells, putting the separator only once something is already
      /// appended. So with cells "" and "x" the result is "x", and with indexes {2, 5} on a
      /// four-cell row only cell 2 is used. An unmapped name gives an empty string.
      /// </summary>
      private string GetValue(string strName, List<string> lstCells, string strSeparator)
      {
         int[] anIndexes;
         StringBuilder sb = new StringBuilder();
         if (_sourceMappings.TryGetValue(strName, out anIndexes))
         {
            foreach (int nIndex in anIndexes)
            {
               if (nIndex >= 0 && nIndex < lstCells.Count)
               {
                  if (sb.Length > 0)
                  {
                     sb.Append(strSeparator);
                  }
                  sb.Append(lstCells[nIndex]);
               }
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// For example "42" gives 42, while "4.5" or an empty cell gives null.
      /// </summary>
      private int? GetValueInt(string strName, List<string> lstCells)
      {
         string strValue = GetFirstValue(strName, lstCells);

         int nValue;
         if (!string.IsNullOrEmpty(strValue) &&
             int.TryParse(strValue, out nValue))
         {
            return nValue;
         }

         return null;
      }

      /// <summary>
      /// Parsing uses DateTime.TryParse with its default culture rules; an empty or unrecognised
      /// cell gives null.
      /// </summary>
      private System.DateTime? GetValueDate(string strName, List<string> lstCells)
      {
         string strValue = GetFirstValue(strName, lstCells);

         System.DateTime newTime;
         if (!string.IsNullOrEmpty(strValue) &&
             System.DateTime.TryParse(strValue, out newTime))
         {
            return newTime;
         }

         return null;
      }

      /// <summary>
      /// Looks only at the first mapped index: if that one is out of range the result is empty even
      /// when later indexes would fit.
      /// </summary>
      private string GetFirstValue(string strName, List<string> lstCells)
      {
         int[] anIndexes;
         if (_sourceMappings.TryGetValue(strName, out anIndexes) && anIndexes.Length > 0)
         {
            int nIndex = anIndexes[0];
            if (nIndex >= 0 && nIndex < lstCells.Count)
            {
               return lstCells[nIndex];
            }
         }

         return string.Empty;
      }
   }
}
