/*
 * Stores and reads location metadata records keyed by a location type paired with a location ID.
 * It converts between the LocationMeta DTO and LocationMetaEntity rows through mapper extension
 * methods. Every method works through one CRUD operator taken from a cache for the connection
 * given to the constructor, and passes that same connection on each call. Callers can wrap a batch
 * of calls in EnterLargeUpdate and dispose the returned handle when they are done.
 */
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.WEB.Common;
using System.Collections.Generic;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Model.Table;
using System;

namespace VelriTro.Storage.Persistence.Storage.Relation
{
    public class LocationMetaStorage : ILocationMetaStorage
    {
        readonly IScopeConnection _scopeConnection;
        readonly ICRUDOperator<LocationMetaEntity> _crudOperator;

        internal LocationMetaStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection    = scopeConnection;
            // The operator is obtained once per instance here and reused by every method below.
            _crudOperator       = CRUDOperatorCache.Operator<LocationMetaEntity>(_scopeConnection);
        }

        /// <summary>
        /// Exposes the connection's update scope so a caller can group many writes, and disposing
        /// the returned handle ends that scope.
        /// </summary>
        public IDisposable EnterLargeUpdate()
        {
            return _scopeConnection.EnterUpdate();
        }

        public IEnumerable<LocationMeta> FetchAll()
        {
            // This is an iterator, so no rows are read until enumeration starts, and each entity
            // is mapped to a DTO only as the caller reaches it.
            foreach(var entity in _crudOperator.FetchAll(_scopeConnection))
                   yield return entity.ToDTO();
        }

        public LocationMeta GetItem(LocationType locationType, Guid locationID)
        {
            LocationMeta        locationMeta    = null;
            // The property names of the anonymous object act as the match criteria for the
            // two-part key.
            var                 metaEntity      = _crudOperator.FetchSingle(_scopeConnection, new { LocationType = locationType, LocationID = locationID });
            // When no row matches, locationMeta stays null and null is returned.
            if(metaEntity != null)
            {
                locationMeta    = metaEntity.ToDTO();
            }

            return(locationMeta);
        }

        public LocationMeta AddItem(LocationMeta item)
        {
            return  _crudOperator.FetchUpdate(_scopeConnection, 
                        new { LocationType = item.LocationType, LocationID = item.LocationID },
                        ()  => item.ToEntity(),
                        dto => item.UpdateEntity(dto)).UpdateDTO(item);
        }

        public LocationMeta UpdateItem(LocationMeta item)
        {
            // Makes the same call as AddItem, with the same key, entity factory and update lambda,
            // and copies the result back into the passed item through UpdateDTO.
            return  _crudOperator.FetchUpdate(_scopeConnection,
                        new { LocationType = item.LocationType, LocationID = item.LocationID },
                        ()  => item.ToEntity(),
                        dto => item.UpdateEntity(dto)).UpdateDTO(item);
        }

        public void DeleteItem(LocationMeta item)
        {
            _crudOperator.DeleteWhere(_scopeConnection, new { LocationType = item.LocationType, LocationID = item.LocationID });
        }

        public void DeleteByID(LocationType locationType, Guid locationID)
        {
            // Deletes by key without needing a DTO, matching rows the same way DeleteItem does
            // with the key fields of its item.
            _crudOperator.DeleteWhere(_scopeConnection, new { LocationType = locationType, LocationID = locationID });
        }
    }
}
