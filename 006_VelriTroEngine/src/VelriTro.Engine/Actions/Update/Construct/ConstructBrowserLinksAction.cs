/*
 * Imports links captured from a browser as JSON files in a watched folder into the landing-zone
 * store, as a background action. Execute reads each *.json file into a BrowserLink and runs its
 * text through an HTML parser. Every parser writes into one in-memory LinkExCollection through a
 * shared BufferTarget. The whole buffer is then written to landing-zone storage in one large
 * update, with DestTags passed along. Files that were processed are deleted after that write,
 * files that failed stay on disk and are only logged, and the result reports the imported count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using VelriTro.Engine.Actions.Update.Construct.Model;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Exchange.Import.Source;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.WEB.Common;

namespace VelriTro.Engine.Actions.Update.Construct
{
    using VelriTro.Engine.Constant;
    using VelriTro.Engine.Exchange.Import.Parser;

    /// <summary>
    /// Inputs to the import: the exchange whose landing-zone storage receives the links, the folder
    /// scanned for *.json files, and the tag string handed to the store update.
    /// </summary>
    public class ConstructBrowserLinksParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string SourceFolder { get; set; }
        public string DestTags { get; set; }
    }

    /// <summary>
    /// Reports how many links the store update imported and always asks for the construct-links
    /// display to be refreshed.
    /// </summary>
    public class ConstructBrowserLinksResult : IRefreshResult, IMessageResult
    {
        public int LinkCount { get; set; }
        public string Message { get; set; }
        public DisplayElements Elements
        {
            get
            {
                return (DisplayElements.ConstructLinks);
            }
        }
    }

    class ConstructBrowserLinksAction : IAsynAction<ConstructBrowserLinksParams, ConstructBrowserLinksResult>
    {
        public void Initialise(Monitor<ConstructBrowserLinksParams, ConstructBrowserLinksResult> monitor)
        {
            monitor.SetMessageTemplate("Browser Links Import: <%Status%>");
        }

        public void Execute(Monitor<ConstructBrowserLinksParams, ConstructBrowserLinksResult> monitor)
        {
            BufferTarget target = null;
            LinkExCollection bufferLinks = new LinkExCollection();
            int iCountImported = 0;
            // Paths whose parsing finished without an exception; only these files are deleted at
            // the end. The comparison ignores case.
            HashSet<string> sources = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Every parser created below gets this same target, so all files feed the single
            // bufferLinks collection that is stored later in one call.
            target = new BufferTarget(bufferLinks);

            // A missing folder is logged as a warning rather than thrown, so the run still
            // finishes and reports zero links.
            if (Directory.Exists(monitor.Parameter.SourceFolder))
            {
                BrowserLink brlnk;

                foreach (string path in Directory.EnumerateFiles(monitor.Parameter.SourceFolder, "*.json"))
                {
                    try
                    {
                        // UTF-8 is the default, but the true flag lets a byte-order mark select a
                        // different encoding.
                        using (StreamReader rdr = new StreamReader(path, System.Text.Encoding.UTF8, true))
                        {
                            brlnk = JSON.DecodeFrom<BrowserLink>(rdr);
                        }

                        // A capture whose text is just its location gets an anchor built from the
                        // URL-encoded location as its text, so the HTML parser has a link element
                        // to pick up.
                        if (string.Equals(brlnk.location, brlnk.text))
                        {
                            brlnk.text = $"<a href=\"{URLHelper.UrlEncode(brlnk.location)}\"></a>";
                        }

                        SourceTextString src = new SourceTextString(new ParserTextHTML(brlnk.location, target), brlnk.text);
                        src.Process(monitor);
                        // A path is recorded only after Process returns, so a file that fails to
                        // decode or parse is never deleted.
                        sources.Add(path);
                    }
                    catch (Exception ex)
                    {
                        // The error is logged per file and the loop moves on, so one bad file does
                        // not stop the others.
                        AppLog.Output.WriteError(ex.Message, "Browser Integration Task", ex);
                    }
                }
            }
            else
            {
                AppLog.Output.WriteWarning($"Monitor folder missing '{monitor.Parameter.SourceFolder}'", "Browser Integration Task");
            }

            AppLog.Output.WriteInformation($"Found '{bufferLinks.Count}' links", "Browser Integration Task");

            // Storage is opened only when at least one link was buffered.
            if (bufferLinks.Count > 0)
            {
                using (VelriTro.Storage.Contract.Interface.Storage.IVelriTroStorage linkStorage = monitor.Parameter.Exchange.LandingZoneStorageOpen())
                {
                    using (linkStorage.EnterLargeLinkUpdate())
                    {
                        // The value returned here, not bufferLinks.Count, becomes the reported
                        // count. An exception here skips the deletion below, so the source files
                        // remain.
                        iCountImported = ImportProcessor.UpdateDataStore(monitor, linkStorage, null, bufferLinks, "Landing Zone", monitor.Parameter.DestTags, false);
                    }
                }
            }

            // Processed files are deleted even when nothing was imported. Delete failures are
            // swallowed, so a locked file is simply left for a later run.
            foreach (string filePath in sources)
            {
                try
                {
                    File.Delete(filePath);
                }
                catch
                {
                    // Handle possible collision with file operations
                }
            }

            // The message stays empty when no link was imported.
            monitor.Result = new ConstructBrowserLinksResult { LinkCount = iCountImported, Message = (iCountImported > 0 ? $"{iCountImported} browser links added to L.Z." : String.Empty) };
        }

        public void Abandon()
        {

        }
    }
}
