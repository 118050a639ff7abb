/*
 * Sync contract for link notes: a push batch capped by a quantity, completion and pulled deletes
 * keyed by ID, pulled updates, and server-version calls.
 */
using System.Collections.Generic;

using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;

namespace VelriTro.Storage.Contract.Interface.Sync.Relation
{
	public interface ILinkNoteStorage
	{
		#region Public - Methods

		VersionSync SyncMaxServerVersion();

		void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion);

		IEnumerable<LinkNoteSync> SyncPushFetch(int quantity);

		/// <summary>
		/// Link notes use long keys, where folders and tags use Guid.
		/// </summary>
		void SyncPushComplete(IEnumerable<long> enumLinkNoteIDs);

		void SyncPullDelete(IEnumerable<long> enumLinkNoteIDs);

		void SyncPullUpdate(IEnumerable<LinkNoteSync> enumLinkNotes);

		#endregion
	}
}
