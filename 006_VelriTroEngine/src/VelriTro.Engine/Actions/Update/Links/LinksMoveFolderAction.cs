/*
 * Adds links to a destination folder, or moves them there from the folder or view given by
 * PathSource. Execute resolves the source view and destination folder once, then handles each link
 * in turn. A link is added to the destination and, depending on Move and Consolidate, removed from
 * its old places. Each link gets its own log entry, and the folder tree and link list refresh
 * afterwards.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Structure;


namespace VelriTro.Engine.Actions.Update.Links
{
    class LinksMoveFolderParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        // ##################
        public List<LinkURL> LinksMove { get; set; }

        // ##################
        public string PathSource { get; set; }

        public string FolderDest { get; set; }

        public bool Move { get; set; }

        /// <summary>
        /// Only matters together with Move: it replaces the remove-from-source step with removal
        /// from all folders.
        /// </summary>
        public bool Consolidate { get; set; }
    }

    // ###############################################################################################################
    public class LinksMoveFolderResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        public DisplayElements Elements { get { return DisplayElements.Folders | DisplayElements.LinkList; } }
    }

    // ###############################################################################################################
    class LinksMoveFolderAction : IAsynAction<LinksMoveFolderParams, LinksMoveFolderResult>
    {
        public void Initialise(Monitor<LinksMoveFolderParams, LinksMoveFolderResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        public void Execute(Monitor<LinksMoveFolderParams, LinksMoveFolderResult> monitor)
        {
            using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {
                    DataTarget sourceView = ExchangeProcessor.ResolveDataTarget(storage, monitor.Parameter.PathSource);

                    DataTargetFolder destFolder = new DataTargetFolder(storage, monitor.Parameter.FolderDest);
                    foreach (LinkURL link in monitor.Parameter.LinksMove)
                    {
                        // Move plus Consolidate clears every folder assignment of the page before
                        // the add below, so the link ends up in the destination folder only.
                        if (monitor.Parameter.Move && monitor.Parameter.Consolidate)
                        {
                            storage.LinkFolderStorage.RemoveFolders(link.PageID);
                        }

                        // The add happens in every mode; with Move false this is a plain copy into
                        // the destination.
                        destFolder.LinkViewStorage.AddLink(link);
                        // A plain move deletes only from the source view. It is skipped when that
                        // view has no link storage, leaving the link in both places.
                        if (monitor.Parameter.Move && !monitor.Parameter.Consolidate && sourceView.LinkViewStorage != null)
                        {
                            sourceView.LinkViewStorage.DeleteLink(link);
                        }
                        // The log names the destination folder and says "moved" or "added"
                        // according to Move.
                        storage.LinkEditStorage.AddLog(link, LinkLogType.IsUpdated, "Link " + (monitor.Parameter.Move ? "moved" : "added") + " to '" + destFolder.FolderTarget.Name + "'.");
                    }

                    // ############################################ 
                    monitor.Result = new LinksMoveFolderResult()
                    {
                        Message = $"{monitor.Parameter.LinksMove.Count} links {(monitor.Parameter.Move ? "moved" : "added")} to '{destFolder.FolderTarget.Name}'.",
                    };
                }
            }
        }

        // ##############
        public void Abandon()
        {
        }
    }
}
