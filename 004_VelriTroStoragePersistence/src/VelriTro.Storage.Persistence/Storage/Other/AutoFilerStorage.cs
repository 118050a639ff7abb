/*
 * Reads and writes auto-filer records through a cached CRUD operator, converting between
 * AutoFilerEntity rows and AutoFilerRef objects with AutoFilerMapper. Single-item reads return
 * null when no row matches. AddItem upserts by name and UpdateItem by ID, and both hand back the
 * item merged with the stored entity through UpdateDTO. Each record also carries a string Value
 * read by FetchData and written by UpdateData. EnterLargeUpdate returns the connection lock, which
 * the caller must dispose to release it.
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
    public class AutoFilerStorage : IAutoFilerStorage
    {
        private readonly IScopeConnection _scopeConnection;
        /// <summary>
        /// Fetched from the shared cache once per instance, for this same connection.
        /// </summary>
        private readonly ICRUDOperator<AutoFilerEntity> _crudOperator;

        internal AutoFilerStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<AutoFilerEntity>(_scopeConnection);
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
        public IEnumerable<AutoFilerRef> FetchAll()
        {
            // An iterator: no query runs until the caller starts enumerating, and each entity is
            // mapped only as it is yielded.
            foreach (AutoFilerEntity dto in _crudOperator.FetchAll(_scopeConnection))
            {
                AutoFilerRef item = AutoFilerMapper.ToDTO(dto);
                yield return item;
            }
        }

        public AutoFilerRef GetItem(Guid id)
        {
            AutoFilerRef item = null;
            AutoFilerEntity dto = _crudOperator.FetchSingle(_scopeConnection, new { id });
            if (dto != null)
            {
                item = AutoFilerMapper.ToDTO(dto);
            }
            return item;
        }
        //--------------------------------------------------
        public AutoFilerRef FindItem(string strName)
        {
            AutoFilerRef item = null;

            string strQuery = _crudOperator.SelectStatement;
            strQuery += "WHERE Name = @Name";

            AutoFilerEntity dto;
            // The name query runs on the scope instance from EnterUpdate, and the scope is
            // disposed before the entity is mapped.
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                dto = scopeInstance.FetchSingle<AutoFilerEntity>(strQuery, new { name = strName });
            }

            if (dto != null)
            {
                item = AutoFilerMapper.ToDTO(dto);
            }
            return item;
        }
        //--------------------------------------------------
        public AutoFilerRef AddItem(AutoFilerRef item)
        {
            // Looks up by name, not ID: the create callback maps a new entity from item, and the
            // update callback copies item onto the row found with that name.
            AutoFilerEntity dto = _crudOperator.FetchUpdate
            (
                _scopeConnection, "Name = @name", new { name = item.Name },
                () => // create entity
                {
                    return AutoFilerMapper.ToEntity(item);
                },
                dto => // update entity
                {
                    AutoFilerMapper.UpdateEntity(item, dto);
                }, true
            );
            return AutoFilerMapper.UpdateDTO(dto, item);
        }
        public AutoFilerRef UpdateItem(AutoFilerRef item)
        {
            // Keyed on item.ID instead of the name, with the same create and update callbacks as
            // AddItem.
            AutoFilerEntity dto = _crudOperator.FetchUpdate
            (
                _scopeConnection, new { id = item.ID },
                () => // create entity
                {
                    return AutoFilerMapper.ToEntity(item);
                },
                dto => // update entity
                {
                    AutoFilerMapper.UpdateEntity(item, dto);
                }, true
            );
            return AutoFilerMapper.UpdateDTO(dto, item);
        }
        public void DeleteItem(AutoFilerRef item)
        {
            // Removes by ID alone; the item's other fields are not consulted.
            _crudOperator.DeleteWhere(_scopeConnection, new { id = item.ID });
        }
        public string FetchData(Guid id)
        {
            // Null is returned both when no row has this id and when the row's Value is null;
            // callers cannot tell these apart.
            string strValue = null;
            using (_scopeConnection.EnterLock()) // ensure that our shutdown cannot interfer
            {
                AutoFilerEntity dto = _crudOperator.FetchSingle(_scopeConnection, new { id });
                if (dto != null)
                {
                    strValue = dto.Value;
                }
            }
            return strValue;
        }
        public void UpdateData(Guid id, string strValue)
        {
            // The scope instance is not used directly; the operator is called on the connection
            // while the update scope is held.
            using (var scopeInstanceUpdate = _scopeConnection.EnterUpdate())
            {
                // Only an update callback is passed, unlike AddItem and UpdateItem, so the only
                // change made is setting Value on the row found by id.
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
