/*
 * Declares note access for links given as ILinkIDEquate, with a single-link fetch beside a
 * multi-link fetch and a multi-link delete.
 */
using System.Collections.Generic;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;

namespace VelriTro.Storage.Contract.Interface.Storage.Batch
{
    public interface ILinkListNoteStorage
    {
        LinkNote FetchItem(ILinkIDEquate linkUrl);
        IEnumerable<LinkNote> FetchItems(IEnumerable<ILinkIDEquate> enumLinks);
        void DeleteItems(IEnumerable<ILinkIDEquate> enumLinks);
    }
}
