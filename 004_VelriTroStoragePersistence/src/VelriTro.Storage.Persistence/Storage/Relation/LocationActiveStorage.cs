/*
 * Keeps LocationActive rows keyed by folder ID, mapping stored entities to and from LocationActive
 * objects through LocationActiveMapper, and runs a check cycle over their source paths. Every
 * method works through the same scope connection, and the plain CRUD calls go through an operator
 * taken from CRUDOperatorCache for that connection. The check queries leave out rows whose
 * SourceStatus is Checking, so a path locked by SetCheckLock stays out of GetPathsToCheck and
 * GetNextCheck until ClearCheckLocks sets it back to Off and clears its NextCheck.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.Relation
{
    public class LocationActiveStorage : ILocationActiveStorage
    {
        readonly IScopeConnection _scopeConnection;
        readonly ICRUDOperator<LocationActiveEntity> _crudOperator;

        internal LocationActiveStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<LocationActiveEntity>(_scopeConnection);
        }

        /// <summary>
        /// Hands the caller the disposable scope from EnterUpdate; the caller must dispose it to
        /// leave the scope.
        /// </summary>
        public IDisposable EnterLargeUpdate() => _scopeConnection.EnterUpdate();

        public IEnumerable<LocationActive> FetchAll()
        {
            // The method is an iterator, so the query runs only when the caller enumerates the
            // result, not when FetchAll is called.
            foreach (var eLocationActive in _crudOperator.FetchAll(_scopeConnection))
            {
                var dLocationActive = LocationActiveMapper.ToDTO(eLocationActive);
                yield return dLocationActive;
            }
        }

        public LocationActive GetItem(Guid itemID)
        {
            LocationActive currLocationActive = null;
            // The item ID is matched against folderID; if no row matches, the method returns null.
            var eLocationActive = _crudOperator.FetchSingle(_scopeConnection, new { folderID = itemID });

            if (eLocationActive != null)
            {
                currLocationActive = LocationActiveMapper.ToDTO(eLocationActive);
            }

            return currLocationActive;
        }

        public LocationActive AddItem(LocationActive item)
        {
            // Looks up the row by FolderID and passes FetchUpdate two callbacks: one builds an
            // entity from item with ToEntity, the other copies item onto a fetched entity with
            // UpdateEntity.
            var eLocationActive = _crudOperator.FetchUpdate(
                _scopeConnection,
                new { folderID = item.FolderID },
                () => LocationActiveMapper.ToEntity(item),
                dto => LocationActiveMapper.UpdateEntity(item, dto),
                true);

            // UpdateDTO copies the values of the stored entity back onto item, and that same item
            // is returned.
            return LocationActiveMapper.UpdateDTO(eLocationActive, item);
        }

        public LocationActive UpdateItem(LocationActive item)
        {
            // This is the same call as in AddItem, so the two methods act the same.
            var eLocationActive = _crudOperator.FetchUpdate(
                _scopeConnection,
                new { folderID = item.FolderID },
                () => LocationActiveMapper.ToEntity(item),
                dto => LocationActiveMapper.UpdateEntity(item, dto),
                true);

            return LocationActiveMapper.UpdateDTO(eLocationActive, item);
        }

        public void DeleteItem(LocationActive item)
        {
            // Only FolderID is used to pick rows; the other fields of item play no part in the
            // delete.
            _crudOperator.DeleteWhere(_scopeConnection, new { folderID = item.FolderID });
        }

        public void DeleteByID(Guid folderID)
        {
            _crudOperator.DeleteWhere(_scopeConnection, new { folderID });
        }

        public IEnumerable<LocationActive> FetchByUrl(string feedUrl)
        {
            // Adds a WHERE clause to the operator's own select, binding feedUrl as a parameter for
            // an exact match on SourcePath.
            var selectSql = _crudOperator.SelectStatement +
                " WHERE SourcePath = @feedUrl";

            foreach (var eLocationActive in _crudOperator.FetchWhere(_scopeConnection, selectSql, new { feedUrl }))
            {
                yield return LocationActiveMapper.ToDTO(eLocationActive);
            }
        }

        public IEnumerable<string> GetPathsToCheck()
        {
            // DISTINCT returns a path once even if several folders share it. A NULL NextCheck
            // counts as due, and LIMIT 10 caps each batch. Example: with the time at 09:05, a row
            // that is Off with NextCheck 09:00 is returned, while a Checking row is skipped
            // whatever its NextCheck.
            const string selectSql = @"SELECT DISTINCT
                                SourcePath
                            FROM
                                LocationActive
                            WHERE
                                SourceStatus <> @sourceStatus AND
                                (
                                    NextCheck IS NULL OR
                                    NextCheck <= @checkDate
                                )
                            LIMIT 10";

            dynamic searchParams = new ExpandoObject();
            searchParams.sourceStatus = ActiveLocationState.Checking;
            // checkDate is local time from DateTime.Now, so NextCheck is compared against the
            // local clock.
            searchParams.checkDate = DateTime.Now;

            // Because this is an iterator, the scope stays open until enumeration ends or the
            // enumerator is disposed.
            using (var dbInst = _scopeConnection.EnterUpdate())
            {
                foreach (string locationPath in DTOMacro.FetchAll<string>(dbInst, selectSql, searchParams))
                {
                    yield return locationPath;
                }
            }
        }

        public TimeSpan TimeToNextCheck()
        {
            var nextCheck = GetNextCheck();
            // NULL comes back only when no row is outside the Checking state, since MIN over no
            // rows gives NULL; the caller then gets TimeSpan.MaxValue.
            if (nextCheck == null) return TimeSpan.MaxValue;

            // The result is negative when a check is overdue. Example: NextCheck 10:00 at 10:15
            // gives minus 15 minutes.
            return nextCheck.GetValueOrDefault() - DateTime.Now;
        }

        public DateTime? GetNextCheck()
        {
            // IFNULL treats a row with no NextCheck as due now, so such a row makes the minimum at
            // most the current time.
            const string selectSql = @"SELECT
                                                MIN(IFNULL(NextCheck, @checkDate))
                                            FROM
                                                LocationActive
                                            WHERE
                                                SourceStatus <> @sourceStatus";

            dynamic searchParams = new ExpandoObject();
            searchParams.sourceStatus = ActiveLocationState.Checking;
            searchParams.checkDate = DateTime.Now;

            using (var dbInst = _scopeConnection.EnterUpdate())
            {
                var nextCheck = DTOMacro.FetchSingle<DateTime?>(dbInst, selectSql, searchParams);

                return nextCheck;
            }
        }

        public void SetCheckLock(string locationPath)
        {
            // Marks every row with this path as Checking and stamps DateModified; NextCheck is
            // left as it was.
            const string updateSql = @"UPDATE LocationActive SET
                                                SourceStatus    = @sourceStatus,
                                                DateModified    = @lastModified
                                            WHERE
                                                SourcePath = @sourcePath";

            dynamic update = new ExpandoObject();
            update.sourceStatus = ActiveLocationState.Checking;
            update.sourcePath = locationPath;
            update.lastModified = DateTime.Now;

            using (var dbInst = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(dbInst, updateSql, update);
            }
                
        }

        public void SetCheckLock(IEnumerable<string> enumPaths)
        {
            // The batch form of SetCheckLock locks all the given paths in one statement.
            const string updateSql = @"UPDATE LocationActive SET
                                                SourceStatus    = @sourceStatus,
                                                DateModified    = @lastModified
                                            WHERE
                                                SourcePath IN @sourcePaths";

            dynamic update = new ExpandoObject();
            update.sourceStatus = ActiveLocationState.Checking;
            update.sourcePaths = enumPaths;
            update.lastModified = DateTime.Now;

            using (var dbInst = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(dbInst, updateSql, update);
            }

        }

        public void ClearCheckLocks()
        {
            // Every Checking row goes back to Off with NextCheck cleared. Its path then counts as
            // due at once in both GetPathsToCheck and GetNextCheck.
            const string updateSql = @"UPDATE LocationActive SET
                                                SourceStatus    = @sourceStatus,
                                                NextCheck       = NULL,
                                                DateModified    = @lastModified
                                            WHERE
                                                SourceStatus    = @sourceStatusChecking";

            dynamic update = new ExpandoObject();
            update.sourceStatus = ActiveLocationState.Off;
            update.sourceStatusChecking = ActiveLocationState.Checking;
            update.lastModified = DateTime.Now;

            using (var dbInst = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(dbInst, updateSql, update);
            }
        }
    }
}
