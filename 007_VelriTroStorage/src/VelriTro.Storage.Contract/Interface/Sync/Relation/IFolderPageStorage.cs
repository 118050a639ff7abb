/*
 * Sync contract for folder-page relations: fetch a push batch capped by a quantity, confirm the
 * pushed items, apply pulled updates, and read or mark server versions.
 */
using System.Collections.Generic;

using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;

namespace VelriTro.Storage.Contract.Interface.Sync.Relation
{
	public interface IFolderPageStorage
	{
		#region Public - Methods

		VersionSync SyncMaxServerVersion();

		void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion);

		IEnumerable<FolderPageSync> SyncPushFetch(int quantity);

		/// <summary>
		/// Completion takes the relation objects themselves, not keys, and this interface has no
		/// pull-delete call.
		/// </summary>
		void SyncPushComplete(IEnumerable<FolderPageSync> enumFolderPages);

		void SyncPullUpdate(IEnumerable<FolderPageSync> enumFolderPages);

		#endregion
	}
}
