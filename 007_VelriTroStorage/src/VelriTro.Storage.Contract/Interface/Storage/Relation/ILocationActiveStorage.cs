/*
 * Declares storage of LocationActive items keyed by Guid, alongside scheduling queries and check
 * locks that are keyed by path strings.
 */
using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Contract.Interface.Storage.Relation
{
    public interface ILocationActiveStorage
    {
        /// <summary>
        /// Returns an IDisposable, so a caller can wrap a batch of changes in a using block.
        /// </summary>
        IDisposable EnterLargeUpdate();
        IEnumerable<LocationActive> FetchAll();
        LocationActive GetItem(Guid itemID);
        LocationActive AddItem(LocationActive item);
        LocationActive UpdateItem(LocationActive item);
        void DeleteItem(LocationActive item);
        void DeleteByID(Guid folderID);
        IEnumerable<LocationActive> FetchByUrl(string feedUrl);
        IEnumerable<string> GetPathsToCheck();
        TimeSpan TimeToNextCheck();
        DateTime? GetNextCheck();
        void SetCheckLock(string locationPath);
        void SetCheckLock(IEnumerable<string> enumPaths);
        void ClearCheckLocks();
    }
}
