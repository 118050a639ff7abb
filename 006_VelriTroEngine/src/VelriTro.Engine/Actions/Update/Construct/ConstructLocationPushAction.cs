/*
 * Copies everything under a link-storage path into a landing-zone folder, and optionally removes
 * it from link storage. Execute resolves the source path into a data source, walking subfolders
 * when the source is a folder. It exports through a direct target into the construct path with
 * default options. The source is deleted only when the run is still going and Move is set. The
 * message reports how many links the target wrote.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Export.Source;
using VelriTro.Engine.Exchange.Export.Target;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Actions.Update.Construct
{
    internal class ConstructLocationPushAction : IAsynAction<ConstructLocationPushParams, ConstructLocationPushResult>
    {
        #region Action Members

        public void Initialise(Monitor<ConstructLocationPushParams, ConstructLocationPushResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        /// <summary>
        /// Unlike the links push, no link list is given: the whole resolved location is exported.
        /// </summary>
        public void Execute(Monitor<ConstructLocationPushParams, ConstructLocationPushResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (var landingZoneStorage = monitor.Parameter.Exchange.LandingZoneStorageOpen())
            using (landingZoneStorage.EnterLargeLinkUpdate())
            {
                var exportSource = CreateSource(linkerStorage, monitor.Parameter);
                var exportTargetExtract = new VelriTro.Engine.Exchange.Export.Common.ExtractSource(linkerStorage, null);
                var exportTarget = new InternalTargetDirect(
                    landingZoneStorage,
                    monitor.Parameter.PathConstruct,
                    exportTargetExtract,
                    ExportOptions.DefaultOptions());
                exportSource.Export(monitor, exportTarget);
                // Checking Running keeps a stopped export from deleting source links. The delete
                // runs inside its own large-update scope on link storage.
                if (monitor.Running && monitor.Parameter.Move)
                {
                    using (linkerStorage.EnterLargeLinkUpdate())
                    {
                        exportSource.DeleteSource();
                    }
                }
                monitor.Result = new ConstructLocationPushResult()
                {
                    Message = $"{exportTarget.LinkCount} links {(monitor.Parameter.Move ? "moved" : "added")} to L.Z.",
                };
            }
        }

        public void Abandon()
        {

        }
        #endregion Action Members

        #region Implementation

        /// <summary>
        /// ExchangeProcessor turns the path into whatever source type fits it.
        /// </summary>
        private InternalSource CreateSource(IVelriTroStorage linkerStorage, ConstructLocationPushParams exportParams)
        {
            var exportSource = VelriTro.Engine.Exchange.ExchangeProcessor.ResolveDataSource(linkerStorage, exportParams.PathSource);
            if (exportSource is InternalSourceFolder fs)
            {
                // Only folder sources get Recurse set, so a folder export includes its subfolders.
                // Other source kinds are returned unchanged.
                fs.Recurse = true;
            }
            return exportSource;
        }
        #endregion Implementation
    }
}
