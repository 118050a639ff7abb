/*
 * Persists tags through a cached TagEntity CRUD operator and TagMapper, with the same lazy
 * fetch-all, null-on-miss lookups by ID or name, name-keyed AddItem and ID-keyed UpdateItem
 * upserts, and delete by ID as the other storage classes. Two tag-specific operations sit on top:
 * grouping tags whose name is used by more than one row, and stamping a new modified date on a set
 * of tags in batches kept under the database's parameter limit. EnterLargeUpdate returns the
 * connection lock for the caller to dispose.
 */
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.Relation
{
    public class TagStorage : ITagStorage  
    {
        private readonly IScopeConnection _scopeConnection;
        private readonly ICRUDOperator<TagEntity> _crudOperator;

        internal TagStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<TagEntity>(_scopeConnection);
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
        public IEnumerable<Tag> FetchAll()
        {
            foreach (TagEntity dto in _crudOperator.FetchAll(_scopeConnection))
            {
                Tag item = TagMapper.ToDTO(dto);
                yield return item;
            }
        }
        //--------------------------------------------------
        public Dictionary<string,List<Tag>> FetchDuplicateName()
        {
            // Keys compare case-insensitively under the current culture, so names returned by the
            // query that differ only in case share one list.
            var dict = new Dictionary<string, List<Tag>>(StringComparer.CurrentCultureIgnoreCase);

            // Reused by each TryGetValue call; it holds the list for the current row's name.
            List<Tag> lstDuplicates = null;

            string strQuery = _crudOperator.SelectStatement;
            // The subquery keeps names carried by more than one row, and ORDER BY ID fixes the
            // order inside each list. Example: tags A and C named Red and B named Blue yield one
            // entry, Red holding A then C in ID order; Blue is left out.
            strQuery += "WHERE Name IN (SELECT Name FROM Tag GROUP BY Name HAVING COUNT(ID) > 1) ORDER BY ID";
            foreach (TagEntity dto in _crudOperator.FetchWhere(_scopeConnection, strQuery))
            {
                // The first row for a name creates and stores its list; later rows with that name
                // append to it.
                if (!dict.TryGetValue(dto.Name, out lstDuplicates))
                {
                    lstDuplicates = new List<Tag>();
                    dict[dto.Name] = lstDuplicates;
                }
                lstDuplicates.Add(TagMapper.ToDTO(dto));
            }
            return dict;
        }
        //--------------------------------------------------        
        public Tag GetItem(Guid id)
        {
            Tag item = null;
            // Matches on the primary id; with no row the method returns null.
            TagEntity dto = _crudOperator.FetchSingle(_scopeConnection, new { id });
            if (dto != null)
            {
                item = TagMapper.ToDTO(dto);
            }
            return item;
        }
        //--------------------------------------------------
        public Tag FindItem(string strName)
        {
            Tag item = null;

            string strQuery = _crudOperator.SelectStatement;
            strQuery += "WHERE Name = @Name";

            TagEntity dto;
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // The scope is released before mapping, since the using block ends with the fetch.
                dto = scopeInstance.FetchSingle<TagEntity>(strQuery, new { name = strName });
            }

            if (dto != null)
            {
                item = TagMapper.ToDTO(dto);
            }
            return item;
        }
        //--------------------------------------------------
        public Tag AddItem(Tag item)
        {
            // Looked up by name, while UpdateItem below looks up by ID; both pass the same
            // TagMapper callbacks.
            TagEntity dto = _crudOperator.FetchUpdate
            (
                _scopeConnection, "Name = @name", new { name = item.Name },
                () => // create entity
                {
                    return TagMapper.ToEntity(item);
                },
                dto => // update entity
                {
                    TagMapper.UpdateEntity(item, dto);
                }, true
            );
            return TagMapper.UpdateDTO(dto, item);
        }
        public Tag UpdateItem(Tag item)
        {
            TagEntity dto = _crudOperator.FetchUpdate
            (
                _scopeConnection, new { id = item.ID },
                () => // create entity
                {
                    return TagMapper.ToEntity(item);
                },
                dto => // update entity
                {
                    TagMapper.UpdateEntity(item, dto);
                }, true
            );
            return TagMapper.UpdateDTO(dto, item);
        }
        public void DeleteItem(Tag item)
        {
            _crudOperator.DeleteWhere(_scopeConnection, new { id = item.ID });
        }
        public void UpdateTagsModified(IEnumerable<Tag> enumTags)
        {
            // we need to update the modified date of all of the given tags
            string strUpdateTagPage = @"UPDATE Tag SET
                                DateModified    = @lastModified
                            WHERE
                                ID IN @tagIDs";
            // One update scope covers every batch rather than one scope per batch.
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // only do 950 at a time so not to overload the maximum number of params
                var lstEnumTags = enumTags.Partition(950);
                // Example: 2,000 tags split into batches of 950, 950 and 100, giving three UPDATE
                // statements.
                foreach (var enumTagsPart in lstEnumTags)
                {
                    // SQLite only takes 1000 parameters so we need to restrict on the number of in clause:
                    scopeInstance.Execute(strUpdateTagPage, new { lastModified = DateTime.Now, tagIDs = enumTagsPart.Select(p => p.ID) });
                }
            }
        }
    }

    
}
