/*
 * Stores location groups as LocationGroupEntity rows behind a cached CRUD operator, using
 * LocationGroupMapper to convert to and from LocationGroupRef. GetItem and FindItem return null
 * when nothing matches, FetchAll streams mapped rows lazily, and DeleteItem removes by ID. AddItem
 * and UpdateItem upsert, the first matching on name and the second on ID, and both return item
 * merged with the saved entity. FetchData and UpdateData read and set a record's separate Value
 * string. The lock from EnterLargeUpdate lasts until the caller disposes it.
 */
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Interface.Storage.Other;
using VelriTro.Storage.Contract.Model.Other;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.Other
{
    public class LocationGroupStorage : ILocationGroupStorage
    {
        private readonly IScopeConnection _scopeConnection;
        /// <summary>
        /// Obtained from CRUDOperatorCache once, for the connection held above.
        /// </summary>
        private readonly ICRUDOperator<LocationGroupEntity> _crudOperator;

        internal LocationGroupStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<LocationGroupEntity>(_scopeConnection);
        }
        //--------------------------------------------------
        public IDisposable EnterLargeUpdate()
        {
            // enter once for a large update so not to lock/unlock multiple times
            return _scopeConnection.EnterLock();
        }
        //--------------------------------------------------
        /// <summary>
        /// fetch all of the items from the database and only do 1 call
        /// </summary>
        public IEnumerable<LocationGroupRef> FetchAll()
        {
            // The body is deferred: the query starts on the first MoveNext, and stopping
            // enumeration early stops mapping further rows.
            foreach (LocationGroupEntity dto in _crudOperator.FetchAll(_scopeConnection))
            {
                LocationGroupRef item = LocationGroupMapper.ToDTO(dto);
                yield return item;
            }
        }
        //--------------------------------------------------
        public LocationGroupRef GetItem(Guid id)
        {
            LocationGroupRef item = null;
            // Matches on the primary id only; a miss leaves item null.
            LocationGroupEntity dto = _crudOperator.FetchSingle(_scopeConnection, new { id });
            if (dto != null)
            {
                item = LocationGroupMapper.ToDTO(dto);
            }
            return item;
        }
        //--------------------------------------------------
        public LocationGroupRef FindItem(string strName)
        {
            LocationGroupRef item = null;

            string strQuery = _crudOperator.SelectStatement;
            strQuery += "WHERE Name = @Name";

            LocationGroupEntity dto;
            // Held only for the fetch; mapping happens after the update scope is released.
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                dto = scopeInstance.FetchSingle<LocationGroupEntity>(strQuery, new { name = strName });
            }

            if (dto != null)
            {
                item = LocationGroupMapper.ToDTO(dto);
            }
            return item;
        }
        //--------------------------------------------------
        public LocationGroupRef AddItem(LocationGroupRef item)
        {
            // Name is the lookup key here; the callbacks build a new entity from item or overwrite
            // the same-named row with item's fields.
            LocationGroupEntity dto = _crudOperator.FetchUpdate
            (
                _scopeConnection, "Name = @name", new { name = item.Name },
                () => // create entity
                {
                    return LocationGroupMapper.ToEntity(item);
                },
                dto => // update entity
                {
                    LocationGroupMapper.UpdateEntity(item, dto);
                }, true
            );
            // UpdateDTO merges the stored entity back into item, and that result is what callers
            // receive.
            return LocationGroupMapper.UpdateDTO(dto, item);
        }
        public LocationGroupRef UpdateItem(LocationGroupRef item)
        {
            // Same callbacks as AddItem, but the row is located by item.ID, so the name plays no
            // part in the match.
            LocationGroupEntity dto = _crudOperator.FetchUpdate
            (
                _scopeConnection, new { id = item.ID },
                () => // create entity
                {
                    return LocationGroupMapper.ToEntity(item);
                },
                dto => // update entity
                {
                    LocationGroupMapper.UpdateEntity(item, dto);
                }, true
            );
            return LocationGroupMapper.UpdateDTO(dto, item);
        }
        public void DeleteItem(LocationGroupRef item)
        {
            _crudOperator.DeleteWhere(_scopeConnection, new { id = item.ID });
        }
        public string FetchData(Guid id)
        {
            // Stays null when the id has no row or when the row's Value is null.
            string strValue = null;
            using (_scopeConnection.EnterLock()) // ensure that our shutdown cannot interfer
            {
                LocationGroupEntity dto = _crudOperator.FetchSingle(_scopeConnection, new { id });
                if (dto != null)
                {
                    strValue = dto.Value;
                }
            }
            return strValue;
        }
        public void UpdateData(Guid id, string strValue)
        {
            // The scope is held around the call though the instance is never referenced; the
            // operator itself takes the connection.
            using (var scopeInstanceUpdate = _scopeConnection.EnterUpdate())
            {
                // No create callback is supplied here; the update callback only sets Value on the
                // row keyed by id.
                _crudOperator.FetchUpdate
                (
                    _scopeConnection, new { id },
                    dto => // update entity
                    {
                        dto.Value = strValue;
                    }, true
                );
            }
        }
    }
}
