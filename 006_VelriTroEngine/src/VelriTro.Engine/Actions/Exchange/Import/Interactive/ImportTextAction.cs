/*
 * Parses a block of text into links and imports them into the link storage. The disposition picks
 * the parser: the plain-text string parser with its flag false for Text and true for TextLine, or
 * the HTML parser with the anchor location for every other value. The parser fills an in-memory
 * buffer through SourceTextString. Only after parsing has finished is the storage opened under a
 * large link update, the progress sized by the buffered count, and the links written to TargetPath
 * by ImportProcessor. The imported count becomes the result message.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Constant;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Exchange.Import.Interfaces;
using VelriTro.Engine.Exchange.Import.Parser;
using VelriTro.Engine.Exchange.Import.Source;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Actions.Exchange.Import.Interactive
{
    internal class ImportTextParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public string AnchorLocation { get; set; }

        public string SourceText { get; set; }

        public TextDisposition Disposition { get; set; }

        public string TargetPath { get; set; }
    }

    public class ImportTextResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }
        public DisplayElements Elements => DisplayElements.Display;
    }

    internal class ImportTextAction : IAsynAction<ImportTextParams, ImportTextResult>
    {
        private SourceTextString _sourceText = null;
        private BufferTarget _internalTarget = null;
        private IParserText _linkParse = null;

        public void Initialise(Monitor<ImportTextParams, ImportTextResult> monitor)
        {
        }

        public void Execute(Monitor<ImportTextParams, ImportTextResult> monitor)
        {
            LinkExCollection preSource = new LinkExCollection();
            int imported = 0;

            // Every parser choice writes into this one buffer target, so preSource ends up holding
            // whatever the chosen parser produced.
            _internalTarget = new BufferTarget(preSource);

            switch(monitor.Parameter.Disposition)
            {
                case TextDisposition.Text:
                    _linkParse = new ParserTextString(_internalTarget, false);
                    break;
                case TextDisposition.TextLine:
                    _linkParse = new ParserTextString(_internalTarget, true);
                    break;
                // Unknown, HTML and any value outside the enum all fall back to the HTML parser,
                // which is the only one that receives AnchorLocation.
                case TextDisposition.Unknown:
                case TextDisposition.HTML:
                default:
                    _linkParse = new ParserTextHTML(monitor.Parameter.AnchorLocation, _internalTarget);
                    break;
            }
            _sourceText = new SourceTextString(_linkParse, monitor.Parameter.SourceText);

            monitor.SetMessageTemplate("Importing text");
            // Parsing completes before the storage is opened, so the storage is not held while the
            // text is processed.
            _sourceText.Process(monitor);

            using (IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    // Progress is sized by the number of buffered links before the write starts.
                    monitor.Initialise("Importing", preSource.Count);
                    // Tags are passed as null and no secret manager is used.
                    imported = ImportProcessor.UpdateDataStore(monitor, linkerStorage, (SecretManager)null, preSource, monitor.Parameter.TargetPath, null, false);
                    monitor.SetMessageTemplate("Done");
                }
            }
            monitor.Result = new ImportTextResult() { Message = string.Format("{0} links imported", imported) };
        }

        public void Abandon()
        {
        }
    }
}
