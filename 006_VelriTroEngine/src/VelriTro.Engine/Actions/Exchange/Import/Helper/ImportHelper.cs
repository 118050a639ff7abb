/*
 * Builds the import chains that the import actions run. A chain has a source that reads input, a
 * parser that turns text into links, and a BufferTarget that stores them in the caller's
 * LinkExCollection. Each overload wraps the same collection in a new BufferTarget, so chains built
 * one after another for several paths all add into one collection. A caller runs a chain by
 * calling Process on the returned source, which is null when no source fits the inputs.
 */
using WelmeLio.Core.WEB.Location;
using System.IO;
using System.Collections.Generic;
using VelriTro.Engine.Exchange.Import.Interfaces;
using VelriTro.Engine.Exchange.Import.Source;
using VelriTro.Engine.Exchange.Import.Parser;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.ExchangeEdit.Configuration;
using VelriTro.Engine.Actions.Exchange.Import.Interface;
using VelriTro.Engine.Exchange;

namespace VelriTro.Engine.Actions.Exchange.Import.Helper
{
  internal static class ImportHelper
  {
    /// <summary>
    /// Dispatches on the parameters: a non-empty SourceText wins, and ImportSource is then ignored.
    /// </summary>
    internal static ISource CreateStack(string sourcePath, IImportSourceParams extractParams, LinkExCollection linkCollection)
    {
      if (!string.IsNullOrEmpty(extractParams.SourceText))
        return CreateStack(sourcePath, extractParams.SourceText, linkCollection);

      return CreateStack(sourcePath, extractParams.ImportSource, linkCollection);
    }

    /// <summary>
    /// Parses the given text as HTML and keeps sourcePath as the source name. This overload never
    /// returns null.
    /// </summary>
    internal static ISource CreateStack(string sourcePath, string sourceText, LinkExCollection linkCollection)
    {
      // Create parts of chain
      BufferTarget bufferTarget = new BufferTarget(linkCollection);
      IParserText parserText;
      parserText = new ParserTextHTML(sourcePath, bufferTarget);
      return new SourceTextString(parserText, sourcePath, sourceText);
    }

    /// <summary>
    /// CSV chain: the parser takes the configuration and the column mappings, then a text or file
    /// source is put in front of it.
    /// </summary>
    internal static ISource CreateStack(string sourcePath, string sourceText, ConfigurationCSV configuration,
                                        Dictionary<string, int[]> sourceMappings, LinkExCollection linkCollection)
    {
      ISource firstSource = null;
      BufferTarget bufferTarget = new BufferTarget(linkCollection);
      IParserText parserText = null;
      parserText = new ParserTextCSV(configuration, sourceMappings, bufferTarget);
      if (!string.IsNullOrEmpty(sourceText))
      {
        firstSource = new SourceTextString(parserText, sourcePath, sourceText);
      }
      // This check comes after the text check, so a non-empty path replaces the text source. With
      // both empty the result is null.
      if (!string.IsNullOrEmpty(sourcePath))
      {
        firstSource = new SourceTextFile(parserText, sourcePath);
      }
      return firstSource;
    }

    /// <summary>
    /// Works in two switches: the first picks a text parser, the second a source. The Firefox,
    /// Chrome, Edge, Brave and Vivaldi sources get the buffer target directly and no parser.
    /// </summary>
    internal static ISource CreateStack(string sourcePath, ImportSource importSource, LinkExCollection linkCollection)
    {
      ISource firstSource = null;
      BufferTarget bufferTarget = new BufferTarget(linkCollection);
      IParserText parserText = null;
      // Clipboard and WebPage get no parser. Values not listed here, including the browser kinds,
      // ClipboardText and FileText, also leave it null.
      switch (importSource)
      {
        case ImportSource.File:
        case ImportSource.Directory:
          parserText = new ParserTextFileBroker(bufferTarget);
          break;
        case ImportSource.Outlook:
          parserText = new ParserTextString(bufferTarget);
          break;
        case ImportSource.Favorites:
          parserText = new ParserTextFavourite(bufferTarget);
          break;
        case ImportSource.Clipboard:
          break;
        case ImportSource.WebPage:
          break;
      }
      switch (importSource)
      {
        // SourceDirect gets only the buffer target, so the missing parser does not matter for
        // Clipboard.
        case ImportSource.Clipboard:
          firstSource = new SourceDirect(bufferTarget);
          break;
        case ImportSource.File:
          if (parserText != null)
          {
            firstSource = new SourceTextFile(parserText, sourcePath);
          }
          break;
        case ImportSource.Directory:
        // Directory and Favorites share a directory source and differ only in the parser chosen
        // above: the file broker or the favourite parser.
        case ImportSource.Favorites:
          if (parserText != null)
          {
            firstSource = new SourceTextDirectory(parserText, sourcePath, true);
          }
          break;
        case ImportSource.Outlook:
          if (parserText != null)
          {
            firstSource = new SourceOutlook(parserText, sourcePath, true);
          }
          break;
        case ImportSource.Firefox:
          firstSource = new SourceFirefox(bufferTarget, sourcePath);
          break;
        case ImportSource.Chrome:
        case ImportSource.Edge:
        case ImportSource.Brave:
        case ImportSource.Vivaldi:
          firstSource = new SourceChrome(bufferTarget, sourcePath);
          break;


      }

      // WebPage, ClipboardText and FileText reach this point with a null source.
      return firstSource;
    }
  }
}
