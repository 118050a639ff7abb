/*
 * Reads and writes rows of a Folder table that form a tree through ParentID and a stored Depth,
 * converting between FolderEntity rows and Folder objects with FolderMapper. Most queries take the
 * CRUD operator's SelectStatement and append a WHERE or JOIN clause, and many run inside a scope
 * obtained from EnterUpdate. Depth is always derived from the parent row's stored Depth plus one,
 * or zero when the parent row is not found. Methods that take many IDs send them in chunks of 950
 * per statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.Relation
{
    public class FolderStorage : IFolderStorage, ITreeStorage<Guid, Folder>
    {
        private readonly IScopeConnection                     _scopeConnection;
        private readonly ICRUDOperator<FolderEntity>          _crudOperator;

        internal FolderStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            // Every method shares this one operator; its SelectStatement is the prefix that the
            // custom queries extend.
            _crudOperator    = CRUDOperatorCache.Operator<FolderEntity>(_scopeConnection);
        }

        /// <summary>
        /// The caller owns the returned handle and ends the scope by disposing it.
        /// </summary>
        public IDisposable EnterLargeUpdate()
        {
            return _scopeConnection.EnterUpdate();
        }

        /// <summary>
        /// Lazy: rows are fetched and mapped only as the caller enumerates.
        /// </summary>
        public IEnumerable<Folder> FetchAll()
        {
            foreach (FolderEntity entity in _crudOperator.FetchAll(_scopeConnection))
            {
                Folder dto = FolderMapper.ToDTO(entity);
                yield return dto;
            }
        }

        public Dictionary<string, List<Folder>> FetchDuplicateName()
        {
            // Keys compare case-insensitively under the current culture, so keys that differ only
            // in letter case share one list.
            Dictionary<string, List<Folder>> results = new Dictionary<string, List<Folder>>(StringComparer.CurrentCultureIgnoreCase);

            List<Folder> enumItems;
            string strSQL = _crudOperator.SelectStatement;
            // EXISTS keeps a row only if another row under the same parent has the same name, so
            // unique names never appear; ORDER BY ID puts each group's list in ID order. Example:
            // two "Docs" rows with IDs 1 and 3 under parent P give the key "P/Docs" mapped to the
            // folders with IDs 1 and 3, in that order.
            strSQL       += @"WHERE EXISTS (SELECT 1 FROM Folder fldDup WHERE fldDup.ParentID = Folder.ParentID AND fldDup.Name = Folder.Name AND fldDup.ID <> Folder.ID) ORDER BY ID";

            foreach (FolderEntity entity in _crudOperator.FetchWhere(_scopeConnection, strSQL))
            {
                if (!results.TryGetValue(entity.ParentID + "/" + entity.Name, out enumItems))
                {
                    enumItems       = new List<Folder>();
                    results[entity.ParentID + "/" + entity.Name] = enumItems;
                }

                enumItems.Add(FolderMapper.ToDTO(entity));
            }

            return results;
        }

        public Folder GetItem(Guid itemID)
        {
            Folder result = null;

            // Returns null when no row has this ID.
            FolderEntity entity = _crudOperator.FetchSingle(_scopeConnection, new { ID = itemID });
            if (entity != null)
            {
                result = FolderMapper.ToDTO(entity);
            }

            return result;
        }

        public Folder GetParent(Guid itemID)
        {
            Folder result = null;

            string strSQL = _crudOperator.SelectStatement;
            // The join picks the row whose ID is the child's ParentID, so the result is null for
            // an unknown ID or for a child whose parent row does not exist.
            strSQL       += @"JOIN Folder fldChild ON (fldChild.ParentID = Folder.ID)
                                WHERE fldChild.ID = @ID";

            FolderEntity entity = null;
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                entity = DTOMacro.FetchSingle<FolderEntity>(scopeInstance, strSQL, new { ID = itemID });
            }

            if (entity != null)
            {
                result = FolderMapper.ToDTO(entity);
            }

            return result;
        }

        public Folder GetChild(Guid parentID, string strChildName)
        {
            Folder result = null;

            string strSQL = _crudOperator.SelectStatement;
            // Name is matched exactly as the database compares it, within the one parent.
            strSQL       += @"WHERE ParentID = @ID AND Name = @Name";

            FolderEntity entity = null;
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                entity = DTOMacro.FetchSingle<FolderEntity>(scopeInstance, strSQL, new { ID = parentID, Name = strChildName });
            }

            if (entity != null)
            {
                result = FolderMapper.ToDTO(entity);
            }

            return result;
        }

        /// <summary>
        /// Tries the base name, then "Base - 1", "Base - 2" and so on, with one query per attempt,
        /// and returns the first name that has no match. Example: if "Report" and "Report - 1"
        /// exist, the result is "Report - 2".
        /// </summary>
        public string FindUniqueName(Guid parentID, string strBaseName)
        {
            Folder child;
            string strNewName;
            int    nVersion = 1;

            strNewName = strBaseName;
            child       = GetChild(parentID, strNewName);
            while (child != null)
            {
                strNewName = string.Format("{0} - {1}", strBaseName, nVersion);
                child       = GetChild(parentID, strNewName);
                // Incremented after the lookup, so the next pass builds the next number.
                nVersion++;
            }

            return strNewName;
        }

        public IEnumerable<Folder> FetchChildren(Guid parentID)
        {
            string strSQL = _crudOperator.SelectStatement;
            strSQL       += @"WHERE ParentID = @ID";

            // The scope stays open until enumeration finishes or the enumerator is disposed.
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (FolderEntity entity in DTOMacro.FetchAll<FolderEntity>(scopeInstance, strSQL, new { ID = parentID }))
                {
                    yield return FolderMapper.ToDTO(entity);
                }
            }
        }

        public IEnumerable<Folder> FetchChildren(IEnumerable<Guid> enumParentIDs)
        {
            string strSQL = _crudOperator.SelectStatement;
            strSQL       += "WHERE ParentID IN @parentIDs";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Each chunk of at most 950 IDs becomes its own IN query, and results are yielded
                // chunk by chunk in input order.
                foreach (IEnumerable<Guid> enumPartition in CollectionHelper.Partition(enumParentIDs, 950))
                {
                    foreach (FolderEntity entity in DTOMacro.FetchAll<FolderEntity>(scopeInstance, strSQL, new { parentIDs = enumPartition }))
                    {
                        yield return FolderMapper.ToDTO(entity);
                    }
                }
            }
        }

        public void MoveChildren(Guid parentFromID, Guid parentToID)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Every moved child gets the same depth, one more than the destination's Depth.
                // This statement updates only direct children of the source folder.
                int nDepth     = _GetChildDepth(parentToID);
                string strSQL  = @"UPDATE Folder SET ParentID        = @parentToID, Depth           = @depth, DateModified    = @dateChange WHERE ParentID = @parentFromID";

                DTOMacro.Execute(scopeInstance, strSQL, new
                {
                    parentToID   = parentToID,
                    depth        = nDepth,
                    parentFromID = parentFromID,
                    dateChange   = DateTime.Now
                });
            }
        }

        /// <summary>
        /// Walks upward from the folder, pushing each row and fetching its parent with the same
        /// join as GetParent, until no parent row is found. Popping the stack yields the root
        /// first. Example: for root R, then A, then B, FetchPath(B) pushes B, A, R and yields R, A,
        /// B. An unknown ID yields nothing.
        /// </summary>
        public IEnumerable<Folder> FetchPath(Guid folderID)
        {
            Stack<FolderEntity> stkPath = new Stack<FolderEntity>();

            string strSQL = _crudOperator.SelectStatement;
            strSQL       += @"JOIN Folder fldChild ON (fldChild.ParentID = Folder.ID)
                                WHERE fldChild.ID = @ID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                FolderEntity current = _crudOperator.FetchSingle(_scopeConnection, new { ID = folderID });
                while (current != null)
                {
                    stkPath.Push(current);
                    current = DTOMacro.FetchSingle<FolderEntity>(scopeInstance, strSQL, new { ID = current.ID });
                }
            }

            while (stkPath.Count > 0)
            {
                yield return FolderMapper.ToDTO(stkPath.Pop());
            }
        }
        
        public Folder AddItem(Guid parentID, Folder item)
        {
            // Mutates the caller's object: ParentID and Depth are set before saving, and the same
            // object is returned after UpdateDTO.
            item.ParentID    = parentID;
            item.Depth       = _GetChildDepth(item.ParentID);

            // The lookup key is parent ID plus name, not ID. The first lambda builds a new entity
            // from the item, and the second copies the item onto an entity it is given.
            return FolderMapper.UpdateDTO(_crudOperator.FetchUpdate(_scopeConnection, "ParentID = @parentID AND Name = @name", new { parentID = item.ParentID, name = item.Name },
                      () => FolderMapper.ToEntity(item),
                      dto =>
                      {
                          FolderMapper.UpdateEntity(item, dto);
                      }, true), item);
        }

        public Folder UpdateItem(Folder item)
        {
            // Depth is recomputed from the current ParentID, so moving a folder by changing
            // ParentID also resets its own depth.
            item.Depth = _GetChildDepth(item.ParentID);

            // Here the lookup key is the item's ID.
            return FolderMapper.UpdateDTO(_crudOperator.FetchUpdate(_scopeConnection, new { ID = item.ID },
                () => FolderMapper.ToEntity(item),
                dto =>
                {
                    FolderMapper.UpdateEntity(item, dto);
                }, true), item);
        }

        public void DeleteItem(Folder item)
        {
            // Only the row with this ID is matched; the statement does not touch rows that name it
            // as their parent.
            _crudOperator.DeleteWhere(_scopeConnection, new { ID = item.ID });
        }

        public void UpdateFoldersModified(IEnumerable<Folder> enumFolders)
        {
            string strSQL = @"UPDATE Folder SET
                                DateModified    = @lastModified
                            WHERE
                                ID IN @folderIDs";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (IEnumerable<Folder> enumPartition in CollectionHelper.Partition(enumFolders, 950))
                {
                    // DateTime.Now is read once per chunk, so folders in different chunks can get
                    // slightly different timestamps.
                    DTOMacro.Execute(scopeInstance, strSQL, new 
                    {
                        lastModified = DateTime.Now,
                        folderIDs = enumPartition.Select(p => p.ID)
                    });
                }
            }
        }

        /// <summary>
        /// Opens its own scope for a single lookup; the overload below lets a caller that already
        /// holds a scope reuse it.
        /// </summary>
        private int _GetChildDepth(Guid folderID)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                return _GetChildDepth(scopeInstance, folderID);
            }
        }

        private int _GetChildDepth(IScopeInstance scopeInstance, Guid folderID)
        {
            string strSQL    = @"SELECT Depth FROM Folder WHERE ID = @folderID";
            // A nullable type lets a missing parent row come back as null, which is treated as top
            // level. Example: a parent whose Depth is 2 gives 3; an ID with no row gives 0.
            int? nParentDepth = DTOMacro.ExecuteScalar<int?>(scopeInstance, strSQL, new { folderID = folderID });
            if (nParentDepth != null)
            {
                return nParentDepth.Value + 1;
            }
            else
            {
                return 0;
            }
        }
    }
}
