/*
 * Imports an already built link collection straight into the link storage, with no parsing step.
 * Execute opens the storage and holds a large link update for the whole write. It sizes the
 * monitor's progress by the collection's count and passes the links, the target path and the
 * UseSourcePath flag to ImportProcessor. The count that call returns becomes the result message.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Actions.Exchange.Import.Interactive
{
    internal class ImportDirectParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public LinkExCollection LinkSource { get; set; }

        public string TargetPath { get; set; }

        public bool UseSourcePath { get; set; }
    }

    public class ImportDirectResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }
        /// <summary>
        /// Always reports Display as the element to refresh after this import.
        /// </summary>
        public DisplayElements Elements => DisplayElements.Display;
    }

    internal class ImportDirectAction : IAsynAction<ImportDirectParams, ImportDirectResult>
    {
        public void Initialise(Monitor<ImportDirectParams, ImportDirectResult> monitor)
        {
        }

        public void Execute(Monitor<ImportDirectParams, ImportDirectResult> monitor)
        {
            int imported = 0;

            using (IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    monitor.Initialise("Importing", monitor.Parameter.LinkSource.Count);
                    // No secret manager is passed, and the sixth argument is null where the
                    // file-system import passes its destination tags.
                    imported = ImportProcessor.UpdateDataStore(monitor, linkerStorage, (SecretManager)null, monitor.Parameter.LinkSource, monitor.Parameter.TargetPath, null, monitor.Parameter.UseSourcePath);
                    monitor.SetMessageTemplate("Processed");
                }
            }
            monitor.Result = new ImportDirectResult() { Message = string.Format("{0} links imported", imported) };
        }

        public void Abandon()
        {
        }
    }
}
