/*
 * Groups a version summary and one sync storage per entity or relation kind behind a single
 * disposable handle, so callers can reach all of them through one object and release it with
 * Dispose.
 */
using System;

using VelriTro.Storage.Contract.Interface.Sync.Relation;

namespace VelriTro.Storage.Contract.Interface.Sync
{
	public interface IVelriTroSync : IDisposable
	{
		#region Public - Methods

		/// <summary>
		/// Returns another handle of the same interface; the contract does not say which resources
		/// it shares with this one.
		/// </summary>
		IVelriTroSync Clone();

		#endregion

		#region Public - Properties

		ISummaryStorage SummaryStorage { get; }
		ITagStorage TagStorage { get; }
		IFolderStorage FolderStorage { get; }

		ITagPageStorage TagPageStorage { get; }
		IFolderPageStorage FolderPageStorage { get; }
		ILinkStorage LinkStorage { get; }
		ILinkNoteStorage LinkNoteStorage { get; }

		#endregion

		#region Maintenance Concerns (DO NOT CALL IN NORMAL SYNC SCENARIOS!)

		void CleanOrphanedFolders();
		void CleanOrphanedTags();
		void CleanOrphanedLinks();

		#endregion
	}
}
