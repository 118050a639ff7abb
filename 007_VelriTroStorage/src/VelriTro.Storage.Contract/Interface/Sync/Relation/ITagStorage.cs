/*
 * Sync contract for tags: a push batch capped by a quantity and confirmed by Guid, pulled deletes
 * and updates, and server-version calls.
 */
using System;
using System.Collections.Generic;

using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;

namespace VelriTro.Storage.Contract.Interface.Sync.Relation
{
	public interface ITagStorage
	{
		#region Public - Methods

		VersionSync SyncMaxServerVersion();

		void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion);

		IEnumerable<TagSync> SyncPushFetch(int quantity);

		/// <summary>
		/// Tags, like folders, are keyed by Guid for both completion and pulled deletes.
		/// </summary>
		void SyncPushComplete(IEnumerable<Guid> enumTagIDs);

		void SyncPullDelete(IEnumerable<Guid> enumTagIDs);

		void SyncPullUpdate(IEnumerable<TagSync> enumTags);

		#endregion
	}
}
