/*
 * Declares the parameter and result types for a folder copy run through the async worker. The
 * parameters carry the exchange, the folder to copy and a destination string. The result carries a
 * message and the folder, and asks only the folder view to redraw.
 */
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Actions.Update.Folder
{
    class FolderCopyParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public VelriTro.Storage.Contract.Model.Storage.Folder FolderCopy { get; set; }
        public string FolderDest { get; set; }
    }

    public class FolderCopyResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        public VelriTro.Storage.Contract.Model.Storage.Folder FolderCopy { get; set; }
        /// <summary>
        /// The display refresh reads Elements to decide which views to redraw; a folder copy
        /// touches only the folder tree.
        /// </summary>
        public DisplayElements Elements => DisplayElements.Folders;
    }
}
