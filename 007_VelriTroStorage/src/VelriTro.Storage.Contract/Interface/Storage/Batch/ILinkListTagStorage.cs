/*
 * Declares batch tag operations over sequences of ILinkID, with each tag identified by a Guid.
 */
using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;

namespace VelriTro.Storage.Contract.Interface.Storage.Batch
{
    public interface ILinkListTagStorage
    {
        IEnumerable<LinkTag> FetchTags(IEnumerable<ILinkID> enumLinks);
        void SetTag(IEnumerable<ILinkID> enumLinks, Guid guidTag);
        /// <summary>
        /// Unlike the other members, this takes no link sequence, only a source tag Guid and a
        /// target tag Guid.
        /// </summary>
        void MoveTagPages(Guid guidTagFrom, Guid guidTagTo);
        void ClearTag(IEnumerable<ILinkID> enumLinks, Guid guidTag);
        void ClearTags(IEnumerable<ILinkID> enumLinks);
    }
}
