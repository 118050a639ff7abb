/*
 * Deletes a set of links from whichever view the user is looking at, and reports which parts of
 * the display must refresh. Execute opens the link storage and enters a large-update scope. It
 * picks a view updater that matches the selection's source type, removes each link through it, and
 * then writes one removal log entry for the batch. The DisplayElements flags returned with the
 * result grow with the view type, so callers redraw folders, tags or both as well as the links.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;


namespace VelriTro.Engine.Actions.Update.Links
{
    class LinksDeleteParams
    {
        /// <summary>
        /// Source of the link storage that Execute opens and disposes within the action.
        /// </summary>
        public AsyncExchangeUpdate Exchange { get; set; }

        // ##################
        public SourceSelection Selection { get; set; }

        // ##################
        public List<LinkURL> Links { get; set; }

    }

    // ###############################################################################################################
    public class LinksDeleteResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }

        public DisplayElements Elements { get; set; }
    }

    // ###############################################################################################################
    class LinksDeleteAction : IAsynAction<LinksDeleteParams, LinksDeleteResult>
    {
        public void Initialise(Monitor<LinksDeleteParams, LinksDeleteResult> monitor)
        {
            // The <%Status%> token in this template is filled in by the monitor while the action
            // runs.
            monitor.SetMessageTemplate("Link(s) Delete: <%Status%>");
        }

        // ##############
        public void Execute(Monitor<LinksDeleteParams, LinksDeleteResult> monitor)
        {
            using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // All deletions and the log entry happen inside this large-update scope, which is
                // disposed before the storage itself.
                using (storage.EnterLargeLinkUpdate())
                {
                    ILinkViewUpdate viewUpdate=null;

                    
                        // Links always refresh; each case below ORs in the extra panes its view
                        // affects.
                        DisplayElements changedElements = DisplayElements.Links;
                        switch (monitor.Parameter.Selection.SourceType)
                        {
                            case ViewType.Folder:
                                viewUpdate = storage.CreateLinkViewUpdateFolder(monitor.Parameter.Selection.Folder);
                                changedElements |= DisplayElements.Folders;
                                break;
                            case ViewType.Tags:
                                viewUpdate = storage.CreateLinkViewUpdateTags(monitor.Parameter.Selection.Tags);
                                changedElements |= DisplayElements.Tags;
                                break;
                            case ViewType.Group:
                                // Group views throw here, before any link is deleted or logged, so
                                // nothing in storage changes for them.
                                throw new System.NotSupportedException($"View {monitor.Parameter.Selection.SourceType} cannot be updated");
                            case ViewType.Construct:
                                viewUpdate = storage.CreateLinkViewUpdateConstruct();
                                break;
                            default:
                                // Any type not listed falls back to the open view; a null OpenType
                                // becomes its default value rather than failing.
                                viewUpdate = storage.CreateLinkViewUpdateOpen(monitor.Parameter.Selection.OpenType.GetValueOrDefault());
                                changedElements |= DisplayElements.Folders | DisplayElements.Tags;
                                break;
                        }
                    
                    if (viewUpdate != null)
                    {
                        foreach (LinkURL link in monitor.Parameter.Links)
                        {
                            viewUpdate.DeleteLink(link);
                        }
                    }
                    // The log is written for the whole input list in one call, not per deleted
                    // link.
                    storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LinkLogType.Removed, "Link deleted.");


                    // ############################################ 
                    monitor.Result = new LinksDeleteResult()
                    {
                        Message = $"{monitor.Parameter.Links.Count} links deleted",
                        Elements = changedElements,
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
