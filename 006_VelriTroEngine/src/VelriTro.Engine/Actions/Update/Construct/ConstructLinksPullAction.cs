/*
 * Copies chosen links from a landing-zone folder into a folder of link storage, and optionally
 * removes them from the landing zone. Execute opens both stores and builds a source over the
 * listed links in the construct folder. It also builds a direct target that writes into the
 * destination path with default export options. The export is driven by the monitor. The
 * landing-zone copies are deleted only when the run wasn't stopped and Move is set.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Source;
using VelriTro.Engine.Exchange.Export.Target;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.Construct
{
    /// <summary>
    /// PathConstruct is the landing-zone folder read from, and PathDest is the link-storage folder
    /// written to. LinksMove lists the links to take, and Move decides whether they are removed
    /// afterwards.
    /// </summary>
    internal class ConstructLinksPullParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string PathConstruct { get; set; }
        public List<LinkURL> LinksMove { get; set; }
        public string PathDest { get; set; }
        public bool Move { get; set; }
    }

    public class ConstructLinksPullResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        public DisplayElements Elements
        {
            get
            {
                return DisplayElements.Folders | DisplayElements.Tags | DisplayElements.LinkList | DisplayElements.ConstructLinks;
            }
        }
    }

    internal class ConstructLinksPullAction : IAsynAction<ConstructLinksPullParams, ConstructLinksPullResult>
    {
        #region Action Members

        public void Initialise(Monitor<ConstructLinksPullParams, ConstructLinksPullResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        /// <summary>
        /// The large-update scope is held on link storage, the destination, for the whole export.
        /// </summary>
        public void Execute(Monitor<ConstructLinksPullParams, ConstructLinksPullResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (var landingZoneStorage = monitor.Parameter.Exchange.LandingZoneStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                // The landing-zone folder target is built only for its link view, which the export
                // source reads from.
                var importTarget = new DataTargetFolder(landingZoneStorage, monitor.Parameter.PathConstruct);
                var exportSource = new InternalSourceList(landingZoneStorage, importTarget.LinkViewStorage, monitor.Parameter.LinksMove);
                
                var exportTargetExtract = new VelriTro.Engine.Exchange.Export.Common.ExtractSource(landingZoneStorage, null);
                // The extract source reads from the landing zone, matching the source side of this
                // pull.
                var exportTarget = new InternalTargetDirect(linkerStorage, monitor.Parameter.PathDest, exportTargetExtract, ExportOptions.DefaultOptions());

                exportSource.Export(monitor, exportTarget);

                // Checking Running keeps an interrupted export from deleting landing-zone links.
                // The delete gets its own large-update scope on the landing zone.
                if (monitor.Running && monitor.Parameter.Move)
                {
                    using (landingZoneStorage.EnterLargeLinkUpdate())
                    {
                        exportSource.DeleteSource();
                    }
                }
                // The count comes from the target, so it reflects links actually written, e.g. "5
                // links moved from L.Z.".
                monitor.Result = new ConstructLinksPullResult()
                {
                    Message = $"{exportTarget.LinkCount} links {(monitor.Parameter.Move ? "moved" : "added")} from L.Z.",
                };
            }
        }

        public void Abandon()
        {

        }
        #endregion Action Members
    }
}
