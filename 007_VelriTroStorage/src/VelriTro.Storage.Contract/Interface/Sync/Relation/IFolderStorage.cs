/*
 * Sync contract for folders: a push batch capped by a quantity and confirmed by Guid, pulled
 * deletes and updates, and reading or marking server versions.
 */
using System;
using System.Collections.Generic;

using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;

namespace VelriTro.Storage.Contract.Interface.Sync.Relation
{
	public interface IFolderStorage
	{
		#region Public - Methods

		VersionSync SyncMaxServerVersion();

		void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion);

		IEnumerable<FolderSync> SyncPushFetch(int quantity);

		/// <summary>
		/// Completion is keyed by folder Guid, not by the fetched FolderSync objects.
		/// </summary>
		void SyncPushComplete(IEnumerable<Guid> enumFolderIDs);

		void SyncPullDelete(IEnumerable<Guid> enumFolderIDs);

		void SyncPullUpdate(IEnumerable<FolderSync> enumFolders);

		#endregion
	}
}
