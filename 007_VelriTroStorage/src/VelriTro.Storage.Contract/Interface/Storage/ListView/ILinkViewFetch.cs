/*
 * Extends the generic long-keyed delta list storage of LinkView rows with a folder-inclusion flag
 * and two URL queries.
 */
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.View;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Storage.Contract.Interface.Storage.ListView
{
    public interface ILinkViewFetch : IListDeltaStorage<long, LinkView>
    {
        bool IncludeFolders { get; }
        IEnumerable<LinkURL> FetchAllURLs();
        /// <summary>
        /// The caller sets the size of the request through linkCount.
        /// </summary>
        IEnumerable<LinkBrowse> FetchTopBrowseURLs(int linkCount);
    }
}
