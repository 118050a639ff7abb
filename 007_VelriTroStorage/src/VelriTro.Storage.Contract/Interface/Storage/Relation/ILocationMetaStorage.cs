/*
 * Declares storage of LocationMeta items, addressed by the pair of a LocationType and a Guid
 * rather than by a Guid alone.
 */
using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Contract.Interface.Storage.Relation
{
    public interface ILocationMetaStorage
    {
        /// <summary>
        /// Returns an IDisposable, which a caller can dispose through a using block after many
        /// changes.
        /// </summary>
        IDisposable EnterLargeUpdate();
        IEnumerable<LocationMeta> FetchAll();
        LocationMeta GetItem(LocationType locationType, Guid locationID);
        LocationMeta AddItem(LocationMeta item);
        LocationMeta UpdateItem(LocationMeta item);
        void DeleteItem(LocationMeta item);
        void DeleteByID(LocationType locationType, Guid locationID);
    }
}
