/*
 * Builds a version summary per location: one row for each live tag and each live folder, giving
 * the ID range, count and server version range of the pages linked to it. Both grouped queries run
 * in one scope. Their rows are copied into LocationSummarySync entries held by a single
 * SummarySync.
 */
using System.Linq;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Contract.Interface.Sync.Relation;
using VelriTro.Storage.Contract.Model.Sync.Version;
using VelriTro.Storage.Persistence.Model.Sync;

namespace VelriTro.Storage.Persistence.Sync.Relation
{
    public class SummaryStorage
        : ISummaryStorage
    {
        private readonly IScopeConnection _scopeConnection;

        internal SummaryStorage
        (
            IScopeConnection scopeConnection
        )
        {
            _scopeConnection = scopeConnection;
        }

        public SummarySync GetVersionSummary()
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Inner joins drop tags with no live TagPage link, so a tag without pages is
                // absent rather than listed with zero counts. Page.DateDeleted is not filtered.
                // Grouping by ID and Name gives one row per tag.
                const string tags = @"
                    SELECT
                        Tag.ID AS LocationID,
                        Tag.Name AS Name,
                        MIN(Page.ID) AS PageIDMin,
                        COUNT(Page.ID) AS PageIDCount,
                        MAX(Page.ID) AS PageIDMax,
                        MIN(Page.ServerVersion) AS PageVersionMin,
                        COUNT(Page.ServerVersion) AS PageVersionCount,
                        MAX(Page.ServerVersion) AS PageVersionMax
                    FROM
                        Tag
                        JOIN TagPage ON TagPage.TagID = Tag.ID
                        JOIN Page ON Page.ID = TagPage.PageID
                    WHERE
                        TagPage.DateDeleted IS NULL AND
                        Tag.DateDeleted IS NULL
                    GROUP BY
                        Tag.ID,
                        Tag.Name";

                // Same shape as the tag query, joined through FolderPage. For a folder linked to
                // pages 4, 7 and 9 with server versions 12, NULL and 15, the row is PageIDMin 4,
                // PageIDCount 3, PageIDMax 9, PageVersionMin 12, PageVersionCount 2 and
                // PageVersionMax 15.
                const string folders = @"
                    SELECT
                        Folder.ID AS LocationID,
                        Folder.Name AS Name,
                        MIN(Page.ID) AS PageIDMin,
                        COUNT(Page.ID) AS PageIDCount,
                        MAX(Page.ID) AS PageIDMax,
                        MIN(Page.ServerVersion) AS PageVersionMin,
                        COUNT(Page.ServerVersion) AS PageVersionCount,
                        MAX(Page.ServerVersion) AS PageVersionMax
                    FROM
                        Folder
                        JOIN FolderPage ON FolderPage.FolderID = Folder.ID
                        JOIN Page ON Page.ID = FolderPage.PageID
                    WHERE
                        FolderPage.DateDeleted IS NULL AND
                        Folder.DateDeleted IS NULL
                    GROUP BY
                        Folder.ID,
                        Folder.Name";

                // ToList materializes each mapped sequence before the using block ends, so none of
                // the mapping is left to run after the scope has closed.
                return new SummarySync()
                {
                    Tags = DTOMacro.FetchAll<LocationVersionSync>(scopeInstance, tags)
                        .Select(tag => new LocationSummarySync()
                        {
                            LocationID = tag.LocationID,
                            Name = tag.Name,
                            PageIDMax = tag.PageIDMax,
                            PageIDMin = tag.PageIDMin,
                            PageIDCount = tag.PageIDCount,
                            MinServerVersion = tag.PageVersionMin,
                            CheckServerVersion = tag.PageVersionCount,
                            MaxServerVersion = tag.PageVersionMax
                        }).ToList(),
                    Folders = DTOMacro.FetchAll<LocationVersionSync>(scopeInstance, folders)
                        .Select(folder =>  new LocationSummarySync()
                        {
                            LocationID = folder.LocationID,
                            Name = folder.Name,
                            PageIDMax = folder.PageIDMax,
                            PageIDMin = folder.PageIDMin,
                            PageIDCount = folder.PageIDCount,
                            MinServerVersion = folder.PageVersionMin,
                            CheckServerVersion = folder.PageVersionCount,
                            MaxServerVersion = folder.PageVersionMax
                        }).ToList()
                };
            }
        }
    }
}
