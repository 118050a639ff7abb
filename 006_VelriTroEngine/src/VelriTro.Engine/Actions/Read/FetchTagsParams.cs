/*
 * Declares the input and output shapes for fetching the tags of several links: a list of link URLs
 * in, and the tags keyed by Guid out.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using System;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Read
{
    internal class FetchTagsParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public List<LinkURL> PageIDs { get; set; }
    }

    public class FetchTagsResult
    {
        public Dictionary<Guid, LinkTag> Tags { get; set; }
    }
}
