/*
 * Supplies import text to a parser from a directory tree, a single file that may be a zip archive,
 * or an in-memory string. Process calls start, process and finish in that order, with finish in a
 * finally block so the parser is closed even when processing throws. A directory source builds a
 * file source for each file and passes itself in, so each file reports the directory's current
 * offset path. Closing the shared parser is then left to the directory. Parsers read Name and
 * OffsetPath during ParseText to label progress and to choose the folder for links.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common.MIMETypes;
using VelriTro.Engine.Exchange.Import.Interfaces;

namespace VelriTro.Engine.Exchange.Import.Source
{
   /// <summary>
   /// Base for text sources; subclasses supply the three import steps and may override Name and
   /// OffsetPath, which default to empty strings.
   /// </summary>
   public abstract class SourceText : ISourceText
   {
      private readonly IParserText _parserText;

      protected SourceText(IParserText parserText)
      {
         _parserText = parserText;
      }

      protected internal abstract void OnStartImport(IMonitor monitor);

      protected internal abstract void OnProcess(IMonitor monitor);

      protected internal abstract void OnFinishedImport(IMonitor monitor);

      #region ISourceText Members

      public IParserText Parser
      {
         get { return _parserText; }
      }

      public virtual string Name
      {
         get { return string.Empty; }
      }

      public virtual string OffsetPath
      {
         get { return string.Empty; }
      }

      /// <summary>
      /// The finish step runs whether or not the start or process steps throw, so the parser's
      /// Close is reached on failure as well.
      /// </summary>
      public void Process(IMonitor monitor)
      {
         try
         {
            OnStartImport(monitor);
            OnProcess(monitor);
         }
         finally
         {
            OnFinishedImport(monitor);
         }
      }

      #endregion
   }

   /// <summary>
   /// Walks a directory, optionally with its subdirectories, feeding every file to the shared
   /// parser.
   /// </summary>
   public class SourceTextDirectory : SourceText
   {
      private readonly string _strDirectoryPath;
      private readonly bool _bRecurse;
      /// <summary>
      /// Updated during recursion and read by each child file's OffsetPath, so it must be set
      /// before a subdirectory's files are parsed.
      /// </summary>
      private string _strOffsetPath = string.Empty;

      public SourceTextDirectory(IParserText parserText, string strPathImport, bool bRecurse)
         : base(parserText)
      {
         _strDirectoryPath = strPathImport;
         _bRecurse = bRecurse;
      }

      public override string OffsetPath
      {
         get { return _strOffsetPath; }
      }

      protected internal override void OnStartImport(IMonitor monitor)
      {
      }

      protected internal override void OnProcess(IMonitor monitor)
      {
         ProcessDirectory(monitor, _strDirectoryPath, string.Empty);
      }

      protected internal override void OnFinishedImport(IMonitor monitor)
      {
         Parser.Close();
      }

      /// <summary>
      /// Parses the files of a directory first, then recurses into its subdirectories when
      /// requested. Any exception, for example from an unreadable directory, ends processing of
      /// that directory without an error and returns to the caller.
      /// </summary>
      private void ProcessDirectory(IMonitor monitor, string strDirectoryPath, string strRootPath)
      {
         try
         {
            string[] astrFiles = Directory.GetFiles(strDirectoryPath);

            string strDirectoryPathNext;

            // The monitor is checked before each file, so a stop skips the rest of the files.
            for (int nIndex = 0; nIndex < astrFiles.Length && monitor.Running; nIndex += 1)
            {
               // Passing this directory lets the file read its offset path and leaves closing the
               // parser to the directory.
               SourceTextFile stinBuffer = new SourceTextFile(Parser, this, astrFiles[nIndex]);

               stinBuffer.Process(monitor);
            }

            if (_bRecurse)
            {
               astrFiles = Directory.GetDirectories(strDirectoryPath);

               for (int nIndex = 0; nIndex < astrFiles.Length && monitor.Running; nIndex += 1)
               {
                  strDirectoryPathNext = astrFiles[nIndex];

                  // The offset path is relative to the import root: root\A\B gives "A" and then
                  // "A" + separator + "B".
                  if (string.IsNullOrEmpty(strRootPath))
                  {
                     _strOffsetPath = Path.GetFileName(strDirectoryPathNext);
                  }
                  else
                  {
                     _strOffsetPath = strRootPath + Path.DirectorySeparatorChar + Path.GetFileName(strDirectoryPathNext);
                  }

                  ProcessDirectory(monitor, strDirectoryPathNext, _strOffsetPath);
               }
            }
         }
         catch (Exception)
         {
         }
      }
   }

   /// <summary>
   /// Reads one file and parses it as text, or parses each non-empty entry when the file is a zip
   /// archive.
   /// </summary>
   public class SourceTextFile : SourceText
   {
      private readonly SourceTextDirectory _sourceTextDirectory;
      private readonly string _strPath;
      private string _strArchivePath = string.Empty; // eg: Zip archive folder path.
      private string _strArchiveFile = string.Empty; // eg: Zip archive entry name.

      internal SourceTextFile(IParserText parserText, SourceTextDirectory sourceTextDirectory, string strPath)
         : base(parserText)
      {
         _sourceTextDirectory = sourceTextDirectory;
         _strPath = strPath;
      }

      public SourceTextFile(IParserText parserText, string strPath)
         : base(parserText)
      {
         _sourceTextDirectory = null;
         _strPath = strPath;
      }

      /// <summary>
      /// While an archive entry is being parsed, this is the entry's name; otherwise it is the file
      /// name without its directory.
      /// </summary>
      public override string Name
      {
         get
         {
            if (string.IsNullOrEmpty(_strArchiveFile))
            {
               return Path.GetFileName(_strPath);
            }

            return _strArchiveFile;
         }
      }

      /// <summary>
      /// Built from the directory offset, then, for a zipped entry inside a folder, the archive
      /// file name and the entry's folder. For example, offset "A", file "bm.zip" and entry
      /// "sub/x.csv" give "A\bm.zip\sub/". Entries at the archive root leave only the directory
      /// offset.
      /// </summary>
      public override string OffsetPath
      {
         get
         {
            StringBuilder sbOffset = new StringBuilder();

            if (_sourceTextDirectory != null)
            {
               sbOffset.Append(_sourceTextDirectory.OffsetPath);
            }

            if (!string.IsNullOrEmpty(_strArchivePath))
            {
               if (sbOffset.Length > 0)
               {
                  sbOffset.Append("\\");
               }

               sbOffset.Append(Path.GetFileName(_strPath));
               sbOffset.Append("\\");
               sbOffset.Append(_strArchivePath);
            }

            return sbOffset.ToString();
         }
      }

      #region SourceText Members

      protected internal override void OnStartImport(IMonitor monitor)
      {
      }

      /// <summary>
      /// The file is opened read-only with shared reading allowed. Any failure while opening or
      /// parsing is caught here, so the finish step still follows.
      /// </summary>
      protected internal override void OnProcess(IMonitor monitor)
      {
         try
         {
            using (FileStream fileStream = new FileStream(_strPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
               if (IsFileZIP(fileStream))
               {
                  // Zipped - Allow multiple files.
                  ProcessArchive(monitor, fileStream, true);
               }
               else
               {
                  // Single file, no zip.                  
                  ProcessFile(monitor, fileStream);
               }
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// A file owned by a directory leaves Close to the directory, so the shared parser is closed
      /// once, after the last file.
      /// </summary>
      protected internal override void OnFinishedImport(IMonitor monitor)
      {
         if (_sourceTextDirectory == null)
         {
            Parser.Close();
         }
      }

      #endregion

      /// <summary>
      /// Reads the start of the file and rewinds to byte 0 before returning, so the reader that
      /// follows sees the whole file. The file counts as zipped when the helper recognises a
      /// compressed type from those bytes.
      /// </summary>
      private bool IsFileZIP(FileStream fileStream)
      {
         byte[] cbFileHeader = new byte[30]; // We only read the first 30 bytes since that is the entire header information

         fileStream.Read(cbFileHeader, 0, cbFileHeader.Length);
         // Now reset the stream back to start
         fileStream.Seek(0, SeekOrigin.Begin);

         // Determine the type of the MIME based on the byte header
         // See: http://en.wikipedia.org/wiki/File_format
         MIMETypeDescriptor typeDescriptor = MIMETypeHelper.FromFileHeaderCompressedOnly(cbFileHeader);
         return typeDescriptor != null;
      }

      private void ProcessFile(IMonitor monitor, FileStream fileStream)
      {
         // Text is decoded as UTF-8 unless a byte order mark names another encoding.
         using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8, true))
         {
            Parser.ParseText(monitor, this, streamReader);
         }
      }

      /// <summary>
      /// Parses each entry with a length above zero on its own. The archive path and file are set
      /// before each parse, so Name and OffsetPath describe the current entry, and they keep the
      /// last entry's values after the loop.
      /// </summary>
      private void ProcessArchive(IMonitor monitor, FileStream fileStream, bool bUsePath)
      {
         using (ZipArchive zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read))
         {
            foreach (ZipArchiveEntry zipArchiveEntry in zipArchive.Entries)
            {
               if (zipArchiveEntry.Length > 0)
               {
                  if (bUsePath)
                  {
                     _strArchivePath = zipArchiveEntry.FullName.Substring(0, zipArchiveEntry.FullName.Length - zipArchiveEntry.Name.Length);
                     _strArchiveFile = zipArchiveEntry.Name;
                  }

                  using (StreamReader streamReader = new StreamReader(zipArchiveEntry.Open(), Encoding.UTF8, true))
                  {
                     Parser.ParseText(monitor, this, streamReader);
                  }
               }
            }
         }
      }
   }

   /// <summary>
   /// Feeds an in-memory string to the parser as one source.
   /// </summary>
   public class SourceTextString : SourceText
   {
      private readonly string _strDataName;
      private readonly string _strData;

      public SourceTextString(IParserText parserText, string strData)
         : this(parserText, string.Empty, strData)
      {
      }

      public SourceTextString(IParserText parserText, string strDataName, string strData)
         : base(parserText)
      {
         _strDataName = strDataName;
         _strData = strData;
      }

      public override string Name
      {
         // Falls back to "Text" when no data name was given.
         get
         {
            if (!string.IsNullOrEmpty(_strDataName))
            {
               return _strDataName;
            }

            return "Text";
         }
      }

      /// <summary>
      /// Always the base value, an empty string, so links are placed from the target's root.
      /// </summary>
      public override string OffsetPath
      {
         get { return base.OffsetPath; }
      }

      protected internal override void OnStartImport(IMonitor monitor)
      {
      }

      protected internal override void OnProcess(IMonitor monitor)
      {
         using (StringReader stringReader = new StringReader(_strData))
         {
            Parser.ParseText(monitor, this, stringReader);
         }
      }

      protected internal override void OnFinishedImport(IMonitor monitor)
      {
         Parser.Close();
      }
   }
}
