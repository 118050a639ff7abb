/*
 * Imports links found in a file or a directory into the link storage in two phases. First a
 * text-file parser broker reads the source and feeds a BufferTarget, which collects links into an
 * in-memory collection through a document link filter. Then the storage is opened under a large
 * link update, and ImportProcessor writes the buffered links to the destination folder with the
 * destination tags. Because parsing finishes before the storage is opened, the storage is held
 * only for the write.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Windows;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Exchange.Import.Common;
using VelriTro.Engine.Exchange.Import.Interfaces;
using VelriTro.Engine.Exchange.Import.Parser;
using VelriTro.Engine.Exchange.Import.Source;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Actions.Exchange.Import.Interactive
{
    internal class ImportFileSystemParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public string Source { get; set; }

        public string DestFolder { get; set; }

        public string DestTags { get; set; }
    }

    public class ImportFileSystemResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }
        public DisplayElements Elements => DisplayElements.Display;
    }

    internal class ImportFileSystemAction : IAsynAction<ImportFileSystemParams, ImportFileSystemResult>
    {
        private SourceText _sourceText = null;
        private BufferTarget _internalTarget = null;
        private ParserTextFileBroker _linkParse = null;

        public void Initialise(Monitor<ImportFileSystemParams, ImportFileSystemResult> monitor)
        {
        }

        public void Execute(Monitor<ImportFileSystemParams, ImportFileSystemResult> monitor)
        {
            LinkExCollection preSource = new LinkExCollection();
            int imported = 0;

            // The buffer target must exist before the parser broker that writes into it, and its
            // filter is set before any parsing runs.
            _internalTarget = new BufferTarget(preSource);
            _linkParse = new ParserTextFileBroker(_internalTarget);
            _internalTarget.LinkFilter = new LinkFilterDocument();

            // A path naming an existing directory gets a directory source, and one naming an
            // existing file gets a file source.
            if (System.IO.Directory.Exists(monitor.Parameter.Source))
            {
                _sourceText = new SourceTextDirectory(_linkParse, monitor.Parameter.Source, true);
            }

            if (System.IO.File.Exists(monitor.Parameter.Source))
            {
                _sourceText = new SourceTextFile(_linkParse, monitor.Parameter.Source);
            }

            monitor.SetMessageTemplate("Importing '" + monitor.Parameter.Source + "'");
            // Process runs the parse to completion and fills preSource, whose count then sizes the
            // progress for the write phase.
            _sourceText.Process(monitor);

            using (IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    monitor.Initialise("Importing", preSource.Count);
                    // Links go to DestFolder with DestTags attached, no secret manager is passed,
                    // and the last flag is false, unlike the direct import, which forwards
                    // UseSourcePath.
                    imported = ImportProcessor.UpdateDataStore(monitor, linkerStorage, (SecretManager)null, preSource, monitor.Parameter.DestFolder, monitor.Parameter.DestTags, false);
                    monitor.SetMessageTemplate("Done");
                }
            }
            monitor.Result = new ImportFileSystemResult() { Message = string.Format("{0} links imported", imported) };
        }

        public void Abandon()
        {
        }
    }
}
