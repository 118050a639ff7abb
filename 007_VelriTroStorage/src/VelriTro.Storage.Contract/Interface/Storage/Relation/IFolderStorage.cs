/*
 * Extends the generic Guid-keyed tree storage of Folder with queries over names and children, plus
 * a bulk move of children and a bulk modification update.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Contract.Interface.Storage.Relation
{
    public interface IFolderStorage : ITreeStorage<Guid, Folder>
    {
        /// <summary>
        /// Results are grouped into lists of folders under a string key.
        /// </summary>
        Dictionary<string, List<Folder>> FetchDuplicateName();
        string FindUniqueName(Guid parentID, string strBaseName);
        IEnumerable<Folder> FetchChildren(IEnumerable<Guid> enumParentIDs);
        void MoveChildren(Guid parentFromID, Guid parentToID);
        void UpdateFoldersModified(IEnumerable<Folder> enumFolders);
    }
}
