/*
 * Stores string settings keyed by a type and name pair through a cached SettingEntity CRUD
 * operator. Reads run under the connection lock and give null or an empty dictionary when nothing
 * matches. Writes treat a null or empty value as a delete, so a blank value is never written; any
 * other value is upserted, with OnlineMapper.CreateSetting building the row when none exists.
 * Single writes hold an update scope, and UpdateAllSettings holds the lock for its whole batch.
 */
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Interface.Storage.Other;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.Other
{
    public class SettingStorage : ISettingStorage
    {
        private readonly IScopeConnection _scopeConnection;
        private readonly ICRUDOperator<SettingEntity> _crudOperator;

        internal SettingStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<SettingEntity>(_scopeConnection);
        }

        /// <summary>
        /// Returns null both when the setting is absent and when its stored Value is null.
        /// </summary>
        public string FetchSetting(string strType, string strName)
        {
            string strValue = null;
            using (_scopeConnection.EnterLock()) // ensures that shutdown does not interfer
            {
                SettingEntity dto = _crudOperator.FetchSingle(_scopeConnection, new { type = strType, name = strName });
                if (dto != null)
                {
                    strValue = dto.Value;
                }
            }
            return strValue;
        }
        public Dictionary<string, string> FetchAllSettings(string strType)
        {
            // Keys ignore case and assignment overwrites, so rows differing only in case collapse
            // to one entry holding the later row's value: Theme=dark then theme=light leaves one
            // key holding light.
            var dic = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            using (_scopeConnection.EnterLock()) // ensures that shutdown does not interfer
            {
                string strQuery = _crudOperator.SelectStatement;
                strQuery += "WHERE Type = @type";
                // Every row of strType is returned; no name filter applies.
                foreach (SettingEntity dto in _crudOperator.FetchWhere(_scopeConnection, strQuery, new { type = strType }))
                {
                    dic[dto.Name] = dto.Value;
                }
            }
            return dic;
        }
        /// <summary>
        /// Returns true only after a non-blank write; a blank value deletes the row and returns
        /// false whether or not one existed.
        /// </summary>
        public bool UpdateSetting(string strType, string strName, string strValue)
        {
            bool blnUpdated = false;
            using (_scopeConnection.EnterUpdate())
            {
                // IsNullOrEmpty is the only test, so a value made of spaces is stored, not
                // deleted.
                if (string.IsNullOrEmpty(strValue))
                {
                    // delete this entry since the value is blank
                    _crudOperator.DeleteWhere(_scopeConnection, new { type = strType, name = strName });
                }
                else
                {
                    _crudOperator.FetchUpdate
                    (
                        _scopeConnection, new { type = strType, name = strName },
                        () => // create entity
                        {
                            // The create callback gets only type and name; strValue is applied
                            // solely in the update callback.
                            return OnlineMapper.CreateSetting(strType, strName);
                        },
                        dto => // update entity
                        {
                            dto.Value = strValue;
                        }, true
                     );
                    blnUpdated = true;
                }
            } // release lock
            return blnUpdated;
        }
        public void DeleteSetting(string strType, string strName)
        {
            using (_scopeConnection.EnterUpdate())
            {
                _crudOperator.DeleteWhere(_scopeConnection, new { type = strType, name = strName });
            }
        }
        public int UpdateAllSettings(string strType, Dictionary<string, string> dictionarySettings)
        {
            // Counts writes only: blank entries are deleted but not counted, so {a:1, b:'', c:3}
            // deletes b and returns 2.
            int iSuccessful = 0;
            using (_scopeConnection.EnterLock()) // ensure that only 1 thread is using it so not to interfer with backup and save
            {
                // dictionarySettings must not be null, since enumerating null throws before
                // anything is written.
                foreach (KeyValuePair<string, string> kvp in dictionarySettings)
                {
                    if (string.IsNullOrEmpty(kvp.Value))
                    {
                        // delete this entry since the value is blank
                        _crudOperator.DeleteWhere(_scopeConnection, new { type = strType, name = kvp.Key });
                    }
                    else
                    {
                        _crudOperator.FetchUpdate
                        (
                            _scopeConnection, new { type = strType, name = kvp.Key },
                            () => // create entity
                            {
                                return OnlineMapper.CreateSetting(strType, kvp.Key);
                            },
                            dto => // update entity
                            {
                                dto.Value = kvp.Value;
                            }, true
                        );
                        iSuccessful++;
                    }
                }
            } // release lock            
            return iSuccessful;
        }
    }
}
