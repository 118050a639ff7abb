/*
 * Copies or moves links to new URLs, keeping the old links' data. For each input link that opens,
 * a caller function derives the new URL from the opened link. When the new URL differs, the target
 * link is opened or created, takes the higher rating and gains the old link's folders and tags
 * without losing its own. The old note is appended after any existing note and a create or update
 * log entry is added. With moveLinks set, the old link and its folder and tag rows are then
 * removed. MoveLinks is an iterator, so nothing runs until the caller enumerates the result, and
 * each link is finished before its new URL is yielded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelriTro.Engine.Mapper;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Shared
{
	internal static class MoveLinkHelper
	{
		/// <summary>
		/// Ensure we are meeting the unique URL constraint
		/// Map existing link data into the new location
		/// Remove old link data
		/// </summary>
		public static IEnumerable<LinkURL> MoveLinks(IEnumerable<LinkURL> enumLinks, Func<LinkEdit, string> funcNewLocation, bool moveLinks, ILinkStorage linkStorage, IFolderLinkStorage folderLinkStorage, ITagLinkStorage tagLinkStorage)
		{
			LinkEdit linkEdit, linkEditNew;
			LinkURL linkURLNew;
			PageNote pageNote, pageNoteNew;
			List<Guid> listFoldersSource, listTagsSource;

			StringBuilder sbNote = new StringBuilder();
			// Stopping enumeration part way leaves the remaining input links untouched.
			foreach (var link in enumLinks)
			{
				// Open currently valid link
				linkEdit = linkStorage.OpenLink(link);
				if (linkEdit != null)
				{
					// Open new link location
					linkURLNew = new LinkURL(funcNewLocation(linkEdit));
					// When the derived URL equals the current link, the link is skipped entirely
					// and nothing is yielded for it.
					if (!linkEdit.Equals(linkURLNew))
					{
						linkEditNew = linkStorage.OpenCreateLink(linkURLNew, out bool bCreated);
						if (linkEditNew != null)
						{
							// Cache folder & tags to apply to new link
							listFoldersSource = folderLinkStorage.FetchFolderIDs(link.PageID).ToList();
							listTagsSource = tagLinkStorage.FetchTagIDs(link.PageID).ToList();

							// The second argument is passed as false.
							LinkEditMapper.SyncOfflineInformation(linkEditNew, false);

							// The higher rating wins and a missing one never replaces a set one:
							// null and 3 give 3, while 2 and 4 give 4.
							linkEditNew.Page.Rating = NullableMax(linkEditNew.Page.Rating, linkEdit.Page.Rating);

							linkStorage.SaveLink(linkEditNew);

							// bCreated from OpenCreateLink decides whether the log entry says
							// created or updated.
							if (bCreated)
							{
								linkStorage.AddLog(linkEditNew, LinkLogType.Created, "Link created from '" + linkEdit.FullPath + "'.");
							}
							else
							{
								linkStorage.AddLog(linkEditNew, LinkLogType.Updated, "Link updated from '" + linkEdit.FullPath + "'.");
							}

							// With reset false the source IDs are passed to the storage calls as
							// additions, so the target keeps folders and tags it already had.
							folderLinkStorage.UpdateFolders(linkEditNew.Page.ID, listFoldersSource, reset: false);
							tagLinkStorage.UpdateTags(linkEditNew.Page.ID, listTagsSource, reset: false);

							pageNote = linkStorage.FetchNote(link);
							if (pageNote != null)
							{
								// The builder is shared by every iteration, so it is cleared
								// before each merged note is built.
								sbNote.Length = 0;
								pageNoteNew = linkStorage.FetchNote(linkEditNew);
								if (pageNoteNew != null)
								{
									sbNote.Append(pageNoteNew.Note);
									// A blank-line separator is added only when the target already
									// had note text: target "A" and source "B" give "A", two line
									// breaks, then "B".
									if (sbNote.Length > 0)
									{
										sbNote.AppendLine();
										sbNote.AppendLine();
									}
								}
								sbNote.Append(pageNote.Note);

								linkStorage.UpdateNote(linkEditNew, sbNote.ToString());
							}

							// Remove old data if moving
							if (moveLinks)
							{
								// delete old link, and folder & tags / notes will cascade
								linkStorage.DeleteLink(link);

								// remove previous folder & tags, leaving only newly applied
								folderLinkStorage.RemoveFolders(link.PageID);
								tagLinkStorage.RemoveTags(link.PageID);
							}

							yield return linkURLNew;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns whichever value is present, or null when both are null; with both present it
		/// returns the larger.
		/// </summary>
		private static int? NullableMax(int? a, int? b)
		{
			if (!a.HasValue)
				return b;

			if (!b.HasValue)
				return a;

			return Math.Max(a.Value, b.Value);
		}
	}
}
