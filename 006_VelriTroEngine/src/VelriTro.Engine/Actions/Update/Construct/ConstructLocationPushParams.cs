/*
 * Defines the data types for a construct location push: the exchange, a construct path, a source
 * path and a move flag go in, and the result carries a message and asks for tags, folders and
 * construct links to be refreshed.
 */
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Logging;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.Construct
{
    using VelriTro.Engine.AsyncOperation.GUIOperation;
    using VelriTro.Engine.Constant;

    class ConstructLocationPushParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string PathConstruct { get; set; }
        public string PathSource { get; set; }
        public bool Move { get; set; }
    }

    /// <summary>
    /// Elements combines three display flags, so one refresh covers tags, folders and construct
    /// links.
    /// </summary>
    public class ConstructLocationPushResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        public DisplayElements Elements
        {
            get
            {
                return (DisplayElements.Tags | DisplayElements.Folders | DisplayElements.ConstructLinks);
            }
        }
    }
}
