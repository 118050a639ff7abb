/*
 * Parses exchange-format text into links and imports them into the link storage. Unlike the other
 * interactive imports, the whole parse runs inside the storage's large link update. The exchange
 * parser fills a BufferTarget, progress is sized by the buffered count, and ImportProcessor writes
 * the links under TargetPath. The imported count is reported in the result message.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Exchange.Import.Parser;
using VelriTro.Engine.Exchange.Import.Source;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Actions.Exchange.Import.Interactive
{
    internal class ImportXMLParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public string SourceText { get; set; }

        public string TargetPath { get; set; }
    }

    public class ImportXMLResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }
        public DisplayElements Elements => DisplayElements.Display;
    }

    internal class ImportXMLAction : IAsynAction<ImportXMLParams, ImportXMLResult>
    {
        private SourceTextString _sourceText = null;
        private BufferTarget _internalTarget = null;
        private ParserText _linkParse = null;

        public void Initialise(Monitor<ImportXMLParams, ImportXMLResult> monitor)
        {
        }

        public void Execute(Monitor<ImportXMLParams, ImportXMLResult> monitor)
        {
            LinkExCollection source = new LinkExCollection();
            int imported = 0;

            using (IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    // The parser objects are built inside the update scope, so the storage stays
                    // held through parsing as well as writing.
                    _internalTarget = new BufferTarget(source);
                    _linkParse = new ParserTextExchange(_internalTarget);

                    _sourceText = new SourceTextString(_linkParse, monitor.Parameter.SourceText);

                    monitor.SetMessageTemplate("Importing text");
                    if (_linkParse != null)
                    {
                        _sourceText.Process(monitor);
                        // Initialise has to follow Process, because the number of links is known
                        // only once the text has been parsed.
                        monitor.Initialise("Importing", source.Count);
                        // Tags are passed as null, no secret manager is used, and the last flag is
                        // false.
                        imported = ImportProcessor.UpdateDataStore(monitor, linkerStorage, (SecretManager)null, source, monitor.Parameter.TargetPath, null, false);
                    }
                    monitor.SetMessageTemplate("Done");
                }
            }
            monitor.Result = new ImportXMLResult() { Message = string.Format("{0} links imported", imported) };
        }

        public void Abandon()
        {
        }
    }
}
