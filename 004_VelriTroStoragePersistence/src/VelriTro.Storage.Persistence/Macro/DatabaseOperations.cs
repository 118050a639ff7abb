/*
 * Creates, migrates, copies and repairs the tables of a page, folder, tag and site store.
 * CheckMigrateTable compares each entity type's schema with the live table and rebuilds the table
 * when they differ. CopyTables moves every row of each table from one connection to another, one
 * row at a time. The RemoveOrphaned, Repair and Cleanup methods run SQL that deletes or fixes rows
 * whose references point at missing rows. Every step opens its own EnterUpdate scope on the
 * connection it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using WelmeLio.Core.Data.FactorySqLite.Helper;
using WelmeLio.Core.Data.Persistance;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Persistance.Helper;
using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Model;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Storage.Relation;

namespace VelriTro.Storage.Persistence.Macro
{
	public static class DatabaseOperations
	{
		/// <summary>
		/// Brings each entity's table up to its current definition, one table after another, and
		/// then drops two tables that have no entity here. A table whose schema already matches is
		/// left alone.
		/// </summary>
		public static void CheckCreateTables(
			[NotNull] IScopeConnection scopeConnection)
		{
			// **********************   Q Page Q   *********************

			CheckMigrateTable<PageEntity>(scopeConnection);

			// **********************   Q Site Q   *********************

			CheckMigrateTable<SiteEntity>(scopeConnection);

			// **********************   Q PageOnline Q   *********************

			CheckMigrateTable<PageOnlineEntity>(scopeConnection);

			// **********************   Q SiteOnline Q   *********************

			CheckMigrateTable<SiteOnlineEntity>(scopeConnection);

			// **********************   Q Folder Q   *********************

			CheckMigrateTable<FolderEntity>(scopeConnection);

			// **********************   Q FolderPage Q   *********************

			CheckMigrateTable<FolderPageEntity>(scopeConnection);

			// **********************   Q Tag Q   *********************

			CheckMigrateTable<TagEntity>(scopeConnection);

			// **********************   Q TagPage Q   *********************

			CheckMigrateTable<TagPageEntity>(scopeConnection);

			// **********************   Q LocationActive Q   *********************

			CheckMigrateTable<LocationActiveEntity>(scopeConnection);

			// **********************   Q LocationGroup Q   *********************

			CheckMigrateTable<LocationGroupEntity>(scopeConnection);

			// **********************   Q LocationMeta Q   *********************

			CheckMigrateTable<LocationMetaEntity>(scopeConnection);

			// **********************   Q PageLog Q   *********************

			CheckMigrateTable<PageLogEntity>(scopeConnection);

			// **********************   Q PageNote Q   *********************

			CheckMigrateTable<PageNoteEntity>(scopeConnection);

			// **********************   Q OnlineMeta Q   *********************

			CheckMigrateTable<OnlineMetaEntity>(scopeConnection);

			// **********************   Q OnlineContent Q   *********************

			CheckMigrateTable<OnlineContentEntity>(scopeConnection);

			// **********************   Q OnlineImage Q   *********************

			CheckMigrateTable<OnlineImageEntity>(scopeConnection);

			// **********************   Q PageImage Q   *********************

			CheckMigrateTable<PageImageEntity>(scopeConnection);

			// **********************   Q Setting Q   *********************

			CheckMigrateTable<SettingEntity>(scopeConnection);

			// **********************   Q AutoFiler Q   *********************

			CheckMigrateTable<AutoFilerEntity>(scopeConnection);

			// **********************   Q CheckLock Q   *********************

			CheckMigrateTable<CheckLockEntity>(scopeConnection);


			// Each drop happens only if the table exists, so running this against a store that
			// never had these tables does nothing.
			CheckDeleteTable(scopeConnection, "OnlineIcon");
			CheckDeleteTable(scopeConnection, "OnlinePageImage");
		}

		/// <summary>
		/// Tables are copied in this order so that Folder, Tag and Page come before FolderPage,
		/// TagPage and the online, log, note and image tables whose rows refer to them. The first
		/// table that fails stops the whole copy, and the rows already copied stay in the target.
		/// </summary>
		public static void CopyTables(
			[NotNull] IScopeConnection scopeConnectionFrom,
			[NotNull] IScopeConnection scopeConnectionTo)
		{
			// ***********************   Q Folder Q   *********************

			CopyTable<FolderEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q Tag Q   *********************

			CopyTable<TagEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q Page Q   *********************

			CopyTable<PageEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q Site Q   *********************

			CopyTable<SiteEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q LocationActive Q   *********************

			CopyTable<LocationActiveEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q LocationGroup Q   *********************

			CopyTable<LocationGroupEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q LocationMeta Q   *********************

			CopyTable<LocationMetaEntity>(scopeConnectionFrom, scopeConnectionTo);

			// *********************   Q FolderPage Q   *********************

			CopyTable<FolderPageEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q TagPage Q   *********************

			CopyTable<TagPageEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q PageOnline Q   *********************

			CopyTable<PageOnlineEntity>(scopeConnectionFrom, scopeConnectionTo);

			// *********************   Q SiteOnline Q   *********************

			CopyTable<SiteOnlineEntity>(scopeConnectionFrom, scopeConnectionTo);

			// ********************   Q PageNote Q   *********************

			CopyTable<PageNoteEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q Setting Q   *********************

			CopyTable<SettingEntity>(scopeConnectionFrom, scopeConnectionTo);

			// ********************   Q AutoFiler Q   *********************
			
			CopyTable<AutoFilerEntity>(scopeConnectionFrom, scopeConnectionTo);

			// **********************   Q PageLog Q   *********************

			CopyTable<PageLogEntity>(scopeConnectionFrom, scopeConnectionTo);

			// *********************   Q OnlineMeta Q   *********************

			CopyTable<OnlineMetaEntity>(scopeConnectionFrom, scopeConnectionTo);

			// ********************   Q OnlineContent Q   *********************

			CopyTable<OnlineContentEntity>(scopeConnectionFrom, scopeConnectionTo);

			// ********************   Q OnlineImage Q   *********************

			CopyTable<OnlineImageEntity>(scopeConnectionFrom, scopeConnectionTo);

			// ********************   Q PageImage Q   *********************

			CopyTable<PageImageEntity>(scopeConnectionFrom, scopeConnectionTo);
		}

		/// <summary>
		/// Returns the scalar from the size statement for TTable's table. It takes an optional raw
		/// SQL condition; if that is null or empty, the statement runs without a WHERE clause.
		/// </summary>
		public static long GetTableSize<TTable>(
			[NotNull] IScopeConnection scopeConnection,
			string filter = null)
		{
			DTOParser dtoParser = new DTOParser();
			Table tableDef = dtoParser.GetTableDefinition<TTable>();

			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				string query = QueryFactory.SelectSizeStatement(tableDef);

				// A filter such as "Depth = 0" turns the query into "...\nWHERE (Depth = 0)". The
				// parentheses keep an OR inside the filter grouped as one condition.
				if (!string.IsNullOrEmpty(filter))
				{
					query += "\nWHERE (" + filter + ")";
				}

				return DTOMacro.ExecuteScalar<long>(scopeInstance, query);
			}
		}

		/// <summary>
		/// Deletes every stored link whose SiteID or PageID no longer matches what a fresh parse of
		/// its FullPath gives. A link whose path fails to parse is deleted too.
		/// </summary>
		public static void RemoveBadLinkIDs(
			[NotNull] IScopeConnection scopeConnection)
		{
			// The scope is never used directly. It stays open around all the reads and deletes
			// below.
			using (IScopeInstance __ = scopeConnection.EnterUpdate())
			{
				LinkIDStorage linkIDStorage = new LinkIDStorage(scopeConnection);
				// Bad links are collected first and deleted only after the loop, so the set being
				// enumerated is not changed while it is read.
				List<LinkURL> removeList = new List<LinkURL>();

				// look for links in LinkID table whose IDs do not match their parsed path
				foreach (LinkURL linkURL in linkIDStorage.GetAllLinks())
				{
					try
					{
						LinkURL linkURLParse = new LinkURL(linkURL.FullPath);

						if (linkURL.SiteID != linkURLParse.SiteID ||
						    linkURL.PageID != linkURLParse.PageID)
						{
							removeList.Add(linkURL);
						}
					}
					catch (Exception)
					{
						removeList.Add(linkURL);
					}
				}

				foreach (LinkURL remove in removeList)
				{
					linkIDStorage.DeleteLinkPage(remove);
				}
			}
		}

		/// <summary>
		/// Empties the CheckLock table completely, whatever state its rows record.
		/// </summary>
		public static void CleanState(
			[NotNull] IScopeConnection scopeConnection)
		{
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				DTOMacro.Execute(
					scopeInstance,
					@"DELETE FROM CheckLock");
			}
		}

		// for folder table, depth needs to be correct
		public static void RepairDepth_Folders(
			[NotNull] IScopeConnection scopeConnection)
		{
			// Works down the tree one level per pass. depth null means the root level, and each
			// pass fixes the children of folders at level depth to depthNext. Example: root A with
			// Depth 3 and its child B with Depth 0. The null pass sets A to 0. The pass with depth
			// 0 sets B to 1. The pass with depth 1 finds nothing, and depth 2 is then greater than
			// the max of 1, so the loop ends.
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				int? depth = null;
				int depthMax = DTOMacro.ExecuteScalar<int>(scopeInstance, @"SELECT MAX(Depth) FROM Folder");

				while ((depth ?? 0) <= depthMax)
				{
					int depthNext = !depth.HasValue ? 0 : depth.Value + 1;

					// When @depth is null, parent.Depth = @depth is never true, so only the IS
					// NULL branch matches. That branch covers folders with no parent row and
					// folders whose parent has a null Depth, and it selects those whose own Depth
					// is not 0.
					List<Guid> childrenWithBadDepth = DTOMacro.FetchAll<Guid>(scopeInstance, @"SELECT child.ID FROM
                                                                            Folder child
                                                                                LEFT JOIN Folder parent ON (child.ParentID = parent.ID)
                                                                        WHERE
                                                                            (   (parent.Depth IS NULL AND @depth IS NULL) OR
                                                                                parent.Depth = @depth )
                                                                            AND
                                                                            (   (parent.Depth IS NULL AND child.Depth <> 0) OR
                                                                                parent.Depth <> child.Depth - 1 )",
						new
						{
							depth = depth
						}).ToList();

					foreach (Guid folderID in childrenWithBadDepth)
					{
						DTOMacro.Execute(
							scopeInstance,
							@"UPDATE Folder SET Depth = @depth WHERE Folder.ID = @folderID",
							new
							{
								folderID = folderID,
								depth = depthNext
							});
					}

					// The maximum is read again because a pass can raise a child's depth. If it
					// were not, deeper levels created by this pass would never be visited.
					depthMax = DTOMacro.ExecuteScalar<int>(scopeInstance, @"SELECT MAX(Depth) FROM Folder");

					depth = depthNext;
				}
			}
		}

		// folder table, parent folder needs to exist
		public static void RemoveOrphaned_Folders(
			[NotNull] IScopeConnection scopeConnection)
		{
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				int count;

				// KnownFolder.Home counts as a valid parent even though it has no Folder row, so
				// top-level folders are never treated as orphans.
				var rootFolders = new
				{
					rootFolders = new[] { KnownFolder.Home }
				};

				count = DTOMacro.ExecuteScalar<int>(scopeInstance,
					@"SELECT COUNT(*) FROM Folder WHERE Folder.ParentID NOT IN @rootFolders AND Folder.ParentID NOT IN (SELECT Folder.ID FROM Folder)",
					rootFolders);

				// Deletes repeat until none are left, because removing a folder orphans its
				// children. Example: A's parent is missing and B sits under A. The first pass
				// deletes A and the count becomes 1. The second pass deletes B and the count
				// becomes 0.
				while (count > 0)
				{
					DTOMacro.Execute(scopeInstance,
						@"DELETE FROM Folder WHERE Folder.ParentID NOT IN @rootFolders AND Folder.ParentID NOT IN (SELECT Folder.ID FROM Folder)",
						rootFolders);

					count = DTOMacro.ExecuteScalar<int>(scopeInstance,
						@"SELECT COUNT(*) FROM Folder WHERE Folder.ParentID NOT IN @rootFolders AND Folder.ParentID NOT IN (SELECT Folder.ID FROM Folder)",
						rootFolders);
				}
			}
		}

		// folderpage table and locationactive table, folder needs to exist
		public static void RemoveOrphaned_FolderLinks(
			[NotNull] IScopeConnection scopeConnection)
		{
			// Removes FolderPage rows whose page or folder is gone, and LocationActive rows whose
			// folder is gone. Home is again accepted as a folder without a row.
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				var rootFolders = new
				{
					rootFolders = new[] { KnownFolder.Home }
				};

				// Runs without the parameter object, since this statement has no @rootFolders.
				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM FolderPage WHERE FolderPage.PageID NOT IN (SELECT Page.ID FROM Page)");

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM FolderPage WHERE (FolderPage.FolderID NOT IN @rootFolders) AND (FolderPage.FolderID NOT IN (SELECT Folder.ID FROM Folder))",
					rootFolders);

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM LocationActive WHERE (LocationActive.FolderID NOT IN @rootFolders) AND (LocationActive.FolderID NOT IN (SELECT Folder.ID FROM Folder))",
					rootFolders);
			}
		}

		// locationactive table, folder needs to exist
		public static void RemoveOrphaned_FolderActives(
			[NotNull] IScopeConnection scopeConnection)
		{
			// Does the same LocationActive delete as the last statement of
			// RemoveOrphaned_FolderLinks, on its own.
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				var rootFolders = new
				{
					rootFolders = new[] { KnownFolder.Home }
				};

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM LocationActive WHERE (LocationActive.FolderID NOT IN @rootFolders) AND (LocationActive.FolderID NOT IN (SELECT Folder.ID FROM Folder))",
					rootFolders);
			}
		}

		// tagpage table, page and tag need to exist
		public static void RemoveOrphaned_TagLinks(
			[NotNull] IScopeConnection scopeConnection)
		{
			// Removes TagPage rows whose page is gone and those whose tag is gone, as two separate
			// deletes.
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM TagPage WHERE TagPage.PageID NOT IN (SELECT Page.ID FROM Page)");

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM TagPage WHERE TagPage.TagID NOT IN (SELECT Tag.ID FROM Tag)");
			}
		}

		// locationmeta table, folder, tag and location group need to exist
		public static void RemoveOrphaned_LocationLinks(
			[NotNull] IScopeConnection scopeConnection)
		{
			// Each delete is limited to one LocationType, so a tag's LocationMeta row is checked
			// only against Tag IDs and never against Folder IDs. Only the folder case also spares
			// KnownFolder.Home.
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				var rootFolders = new
				{
					locationType = LocationType.Folder,
					rootFolders = new[] { KnownFolder.Home }
				};

				var locationTypeTag = new
				{
					locationType = LocationType.Tag
				};

				var locationTypeLocationGroup = new
				{
					locationType = LocationType.LocationGroup
				};

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM LocationMeta WHERE LocationMeta.LocationType = @locationType AND (LocationMeta.LocationID NOT IN @rootFolders) AND (LocationMeta.LocationID NOT IN (SELECT Folder.ID FROM Folder))",
					rootFolders);

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM LocationMeta WHERE LocationMeta.LocationType = @locationType AND LocationMeta.LocationID NOT IN (SELECT Tag.ID FROM Tag)",
					locationTypeTag);

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM LocationMeta WHERE LocationMeta.LocationType = @locationType AND LocationMeta.LocationID NOT IN (SELECT LocationGroup.ID FROM LocationGroup)",
					locationTypeLocationGroup);
			}
		}

		// site and online tables, page needs to exist
		public static void RemoveOrphaned_Link(
			[NotNull] IScopeConnection scopeConnection)
		{
			// The deletes run in order, so that later statements see the rows removed by earlier
			// ones.
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				// Sites that no page refers to are removed first, so the SiteOnline and PageOnline
				// checks against Site that follow also catch rows of those sites.
				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM Site WHERE Site.ID NOT IN (SELECT Page.SiteID FROM Page)");

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM SiteOnline WHERE SiteOnline.PageID NOT IN (SELECT Page.ID FROM Page) OR SiteOnline.SiteID NOT IN (SELECT Site.ID FROM Site)");

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM PageOnline WHERE PageOnline.PageID NOT IN (SELECT Page.ID FROM Page) OR PageOnline.SiteID NOT IN (SELECT Site.ID FROM Site)");

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM PageLog WHERE PageLog.PageID NOT IN (SELECT Page.ID FROM Page)");

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM PageNote WHERE PageNote.PageID NOT IN (SELECT Page.ID FROM Page)");

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM OnlineContent WHERE OnlineContent.PageID NOT IN (SELECT Page.ID FROM Page)");

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM OnlineMeta WHERE OnlineMeta.PageID NOT IN (SELECT Page.ID FROM Page)");

				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM PageImage WHERE PageImage.PageID NOT IN (SELECT Page.ID FROM Page)");

				// Runs after the PageImage delete, so online images are kept only when a remaining
				// PageImage row names them through ImagePageID.
				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM OnlineImage WHERE OnlineImage.PageID NOT IN (SELECT PageImage.ImagePageID FROM PageImage)");
			}
		}

		public static void Maintenance_Cleanup(
			[NotNull] IScopeConnection scopeConnection)
		{
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM OnlineContent WHERE substr(ContentHTML, 1, 3) <> x'1F8B08'"); // not gzip (LIKE never matches a BLOB)

				// Deletes a note only when both Note and NoteSecret are null or zero-length. A row
				// with either one filled in stays.
				DTOMacro.Execute(scopeInstance,
					@"DELETE FROM PageNote WHERE (Note IS NULL OR length(Note)=0) AND (NoteSecret IS NULL OR length(NoteSecret)=0)");
			}
		}

		/// <summary>
		/// Reads all rows from the source through the operator cached for the source connection,
		/// and inserts each into the target through the same operator. It returns the number of
		/// rows inserted.
		/// </summary>
		private static int CopyTable<TTable>(
			[NotNull] IScopeConnection scopeConnectionFrom,
			[NotNull] IScopeConnection scopeConnectionTo)
		{
			int count = 0;

			try
			{
				var operatorForTable = CRUDOperatorCache.Operator<TTable>(scopeConnectionFrom);

				using (IScopeInstance scopeInstance = scopeConnectionTo.EnterUpdate())
				{
					foreach (TTable dto in operatorForTable.FetchAll(scopeConnectionFrom))
					{
						operatorForTable.Insert(scopeConnectionTo, dto);

						count++;
					}
				}
			}
			catch (Exception ex)
			{
				// The message gives the table type and the count of rows already inserted when the
				// failure happened. Those rows are not removed here.
				throw new InvalidOperationException("Copying table " + typeof(TTable).Name + " failed after " + count + " rows", ex);
			}

			return count;
		}

		/// <summary>
		/// The path is: read the definition from TTable. If the table exists and matches, return at
		/// once, without touching indexes. Otherwise purge soft-deleted rows, rename the old table
		/// (for example Page becomes Page_migrate), create the new table, copy the shared columns
		/// across, drop the renamed table and create the defined indexes.
		/// </summary>
		private static void CheckMigrateTable<TTable>(
			[NotNull] IScopeConnection scopeConnection)
		{
			var dtoParser = new DTOParser();
			var tableToSql = new TableToSql(scopeConnection.Factory);

			Table tableDefinition = dtoParser.GetTableDefinition<TTable>();

			Table tableExisting = null;

			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				// The existence check counts any non-null result as "exists". Only then is the
				// live schema read back for comparison.
				if (DTOMacro.ExecuteScalar<string>(scopeInstance, tableToSql.TableExistsStatement(tableDefinition.Name)) != null)
				{
					tableExisting = SchemaExchange.FromTable(scopeInstance.Connection, tableDefinition.Name, scopeConnection.Factory.TypeConverter);

					if (!tableDefinition.IsDifferent(tableExisting))
						return;
				}
			}

			// Runs before the rename, so rows with DateDeleted set are not carried into the
			// rebuilt table. It does nothing for a table that did not exist.
			CheckDeletedRows(scopeConnection, tableExisting);

			string tableMigrate = null;
			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				if (tableExisting != null)
				{
					// tableMigrate stays null when the table is new, which skips the copy-back
					// step below.
					tableMigrate = tableDefinition.Name + "_migrate";
					DTOMacro.Execute(scopeInstance, tableToSql.RenameTableStatement(tableDefinition, tableMigrate));
				}
				DTOMacro.Execute(scopeInstance, tableToSql.CreateTableStatement(tableDefinition));
			}

			if (tableMigrate != null)
			{
				using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
				{
					// The insert statement is built from both the new and the old definitions,
					// because the old table's columns can differ from the new one's.
					DTOMacro.Execute(scopeInstance, tableToSql.MakeInsertIntoStatement(tableDefinition, tableExisting, tableMigrate));
					DTOMacro.Execute(scopeInstance, tableToSql.DeleteTableStatement(tableMigrate));
				}
			}

			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				// Indexes are created only after a create or rebuild. A table that matched
				// returned earlier and never reaches this step.
				if (tableDefinition.Indexes != null)
				{
					foreach (Index index in tableDefinition.Indexes)
					{
						DTOMacro.Execute(scopeInstance, tableToSql.CreateTableIndexStatement(index));
					}
				}
			}
		}
		/// <summary>
		/// Deletes the rows whose DateDeleted is not null, but only for an existing table that has
		/// a DateDeleted field. An error from the delete is caught and dropped, and the migration
		/// continues.
		/// </summary>
		private static void CheckDeletedRows(
			[NotNull] IScopeConnection scopeConnection,
			Table tableExisting)
		{
			if (tableExisting == null)
				return;

			if (!tableExisting.Fields.Contains("DateDeleted"))
				return;

			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				try
				{
					DTOMacro.Execute(scopeInstance,
						"DELETE FROM [" + tableExisting.Name + "] WHERE DateDeleted IS NOT NULL");
				}
				catch (Exception ex)
				{
					// not tracking the error, likely nothing to delete
				}
			}
		}

		/// <summary>
		/// Drops the named table if the existence statement returns a non-null value. Otherwise it
		/// does nothing.
		/// </summary>
		private static void CheckDeleteTable(
			[NotNull] IScopeConnection scopeConnection,
			string tableName)
		{
			var tableToSql = new TableToSql(scopeConnection.Factory);

			using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
			{
				if (DTOMacro.ExecuteScalar<string>(scopeInstance, tableToSql.TableExistsStatement(tableName)) != null)
				{
					DTOMacro.Execute(scopeInstance, tableToSql.DeleteTableStatement(tableName));
				}
			}
		}
	}
}
