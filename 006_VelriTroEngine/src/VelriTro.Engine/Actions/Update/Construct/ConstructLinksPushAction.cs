/*
 * Copies chosen links from a folder of link storage into a landing-zone folder, and optionally
 * removes them from link storage. Execute opens both stores and resolves the source folder as a
 * Location to get its update storage. It then exports the listed links through a direct target
 * into the construct path with default options. The source links are deleted only when the run is
 * still going and Move is set.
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
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.Construct
{
    /// <summary>
    /// PathSource is the link-storage folder read from, and PathConstruct is the landing-zone
    /// folder written to. LinksMove lists the links to take, and Move decides whether they are
    /// removed afterwards.
    /// </summary>
    internal class ConstructLinksPushParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string PathConstruct { get; set; }
        public string PathSource { get; set; }
        public List<LinkURL> LinksMove { get; set; }
        public bool Move { get; set; }
    }

    public class ConstructLinksPushResult : IRefreshResult, IMessageResult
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

    internal class ConstructLinksPushAction : IAsynAction<ConstructLinksPushParams, ConstructLinksPushResult>
    {
        #region Action Members

        public void Initialise(Monitor<ConstructLinksPushParams, ConstructLinksPushResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        /// <summary>
        /// The large-update scope is held on the landing zone, the destination, for the whole
        /// export.
        /// </summary>
        public void Execute(Monitor<ConstructLinksPushParams, ConstructLinksPushResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (var landingZoneStorage = monitor.Parameter.Exchange.LandingZoneStorageOpen())
            using (landingZoneStorage.EnterLargeLinkUpdate())
            {
                // The source path is resolved as a Location with false passed as its third
                // argument. Its update storage gives the export source its view of the folder.
                var pathLocation = new Location(linkerStorage, monitor.Parameter.PathSource, false);
                var exportSource = new InternalSourceList(linkerStorage, pathLocation.CreateUpdateStorage(), monitor.Parameter.LinksMove);

                var exportTargetExtract = new VelriTro.Engine.Exchange.Export.Common.ExtractSource(linkerStorage, null);
                // The extract source reads from link storage, matching the source side of this
                // push.
                var exportTarget = new InternalTargetDirect(landingZoneStorage, monitor.Parameter.PathConstruct, exportTargetExtract, ExportOptions.DefaultOptions());

                exportSource.Export(monitor, exportTarget);

                // Deletion happens only after an export that wasn't stopped. It gets its own
                // large-update scope on link storage, where the deleted links live.
                if (monitor.Running && monitor.Parameter.Move)
                {
                    using (linkerStorage.EnterLargeLinkUpdate())
                    {
                        exportSource.DeleteSource();
                    }
                }
                // The count comes from the target, e.g. "5 links added to L.Z." when Move is
                // false.
                monitor.Result = new ConstructLinksPushResult()
                {
                    Message = $"{exportTarget.LinkCount} links {(monitor.Parameter.Move ? "moved" : "added")} to L.Z.",
                };
            }
        }

        public void Abandon()
        {

        }
        #endregion Action Members
    }
}
