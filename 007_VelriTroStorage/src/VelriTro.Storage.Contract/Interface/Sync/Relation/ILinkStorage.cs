/*
 * Sync contract for links: a push batch capped by a quantity, completion confirmed by key, pulled
 * updates, and server-version calls.
 */
using System.Collections.Generic;

using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;

namespace VelriTro.Storage.Contract.Interface.Sync.Relation
{
	public interface ILinkStorage
	{
		#region Public - Methods

		VersionSync SyncMaxServerVersion();

		void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion);

		IEnumerable<LinkSync> SyncPushFetch(int quantity);

		/// <summary>
		/// Links are confirmed by a LinkKeySync key, and like the page relations this interface has
		/// no pull-delete.
		/// </summary>
		void SyncPushComplete(IEnumerable<LinkKeySync> enumLinkIDs);

		void SyncPullUpdate(IEnumerable<LinkSync> enumLinks);

		#endregion
	}
}
