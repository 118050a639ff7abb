/*
 * Lists bookmarked URLs from a Firefox database and counts bookmark rows.
 * FirefoxStorage.GetLinkFiles uses CountLinks to decide whether a file is kept.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.FireFox.Contract.Model;

namespace VelriTro.Storage.FireFox.Persistence.Storage
{
	public class LinkStorage
	{
		private readonly IScopeConnection _scopeConnection;

		internal LinkStorage(IScopeConnection scopeConnection)
		{
			_scopeConnection = scopeConnection;
		}

		/// <summary>
		/// Each call opens its own scope on the shared connection.
		/// </summary>
		public IEnumerable<FirefoxLink> FetchAll()
		{
			using (var scopeInstance = _scopeConnection.EnterUpdate())
			{
				return DTOMacro.FetchAll<FirefoxLink>(scopeInstance, _strLinkQuery);
			}
		}

		/// <summary>
		/// Counts every moz_bookmarks row, folders included, not only the rows that FetchAll would
		/// return.
		/// </summary>
		public int CountLinks()
		{
			using (var scopeInstance = _scopeConnection.EnterUpdate())
			{
				return DTOMacro.FetchSingle<Int32>(scopeInstance, _strLinkCount);
			}
		}

		/// <summary>
		/// The inner join to moz_places keeps only entries that point to a place. The self-join
		/// with child.id null keeps entries that have no children. The subquery drops entries whose
		/// parent is a tag folder, meaning a direct child of the root titled Tags in any letter
		/// case.
		/// </summary>
		private const String _strLinkQuery = @"
SELECT
	moz_bookmarks.id			as ID,
	moz_bookmarks.parent		as ParentID,
	moz_bookmarks.title			as Title,
	moz_places.url				as URL,
	moz_bookmarks.dateAdded		as DateAdded,
	moz_bookmarks.lastModified	as DateModified
FROM
	moz_bookmarks
		JOIN moz_places ON moz_bookmarks.fk = moz_places.id
		LEFT JOIN moz_bookmarks child ON moz_bookmarks.id = child.parent
WHERE
	-- End of the branch
	child.id is null AND
    -- System
	hidden = 0 AND
	-- Not a tag
	moz_bookmarks.parent not in
	(
		SELECT 	moz_bookmarks.id
		FROM	moz_bookmarks JOIN moz_bookmarks tagsRoot ON moz_bookmarks.parent = tagsRoot.id AND tagsRoot.title = 'Tags' COLLATE NOCASE
	)";

		private const String _strLinkCount = @"
SELECT
	Count(*)
FROM
	moz_bookmarks";
	}
}
