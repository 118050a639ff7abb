/*
 * Sync contract for tag-page relations: a push batch capped by a quantity, confirming the pushed
 * items, applying pulled updates, and server-version calls.
 */
using System.Collections.Generic;

using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;

namespace VelriTro.Storage.Contract.Interface.Sync.Relation
{
	public interface ITagPageStorage
	{
		#region Public - Methods

		VersionSync SyncMaxServerVersion();

		void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion);

		IEnumerable<TagPageSync> SyncPushFetch(int quantity);

		/// <summary>
		/// As with folder pages, completion takes the relation objects themselves and no
		/// pull-delete exists.
		/// </summary>
		void SyncPushComplete(IEnumerable<TagPageSync> enumTagPages);

		void SyncPullUpdate(IEnumerable<TagPageSync> enumTagPages);

		#endregion
	}
}
