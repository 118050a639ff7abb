/*
 * Tests the storage layer against real SQLite files, one new file per test. CreateDocument and
 * OpenDocument build a VelriTroStorage the way the program does: they create or open the file, run
 * CheckCreateTables, then wrap the connection. Each test writes through the storage objects and
 * reads back through them. The schema test also looks at the file directly through Query on its
 * own connection, to check tables, columns and indexes that the storage API does not expose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Other;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Storage;
using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.Data.Model.Common;
using Xunit;

namespace VelriTro.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// Each call makes a new temporary subdirectory and returns a file path inside it, so tests
        /// never share a document. The file itself is not created here.
        /// </summary>
        private static string NewPath() => Path.Combine(Directory.CreateTempSubdirectory("velritro-doc").FullName, "test.linker");

        /// <summary>Creates a document as the program does: a new file, its tables, the storage on it.</summary>
        private static VelriTroStorage CreateDocument(string path)
        {
            SQLiteScopeConnection scope = SQLiteScopeConnection.CreateDataBase(path);
            // The tables are checked or created before the storage is built on the connection, so
            // a fresh file has its full schema when the first call arrives.
            DatabaseOperations.CheckCreateTables(scope);
            return new VelriTroStorage(scope);
        }

        /// <summary>
        /// Same steps as CreateDocument but on an existing file. Running CheckCreateTables on open
        /// is what brings an older table layout up to date, as the first test checks.
        /// </summary>
        private static VelriTroStorage OpenDocument(string path)
        {
            SQLiteScopeConnection scope = SQLiteScopeConnection.OpenDataBase(path);
            DatabaseOperations.CheckCreateTables(scope);
            return new VelriTroStorage(scope);
        }

        /// <summary>
        /// Reads the file on a separate raw connection and returns each row as its columns joined
        /// by '|'. Pooling is off so the connection really closes on dispose and does not keep the
        /// file open. Statements that return no rows give an empty list, which is how the schema
        /// test runs its DROP/CREATE/INSERT script.
        /// </summary>
        private static List<string> Query(string path, string sql)
        {
            using SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Pooling=False");
            connection.Open();
            using SqliteCommand command = new SqliteCommand(sql, connection);
            using SqliteDataReader reader = command.ExecuteReader();
            List<string> rows = new List<string>();
            while (reader.Read())
            {
                // Convert.ToString turns DBNull into an empty string, so a row ('kept', NULL)
                // comes out as "kept|".
                rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i)))));
            }
            return rows;
        }

        [Fact]
        public void Document_CreatesEveryTableAndMigratesAnOlderLayoutKeepingItsRows()
        {
            string path = NewPath();
            CreateDocument(path).Dispose();

            // Counts every table entry in sqlite_master, so adding or dropping a table in the
            // schema changes this expected number.
            Assert.Equal(20, Query(path, "SELECT name FROM sqlite_master WHERE type = 'table'").Count);
            // Only indexes with SQL text are checked, which leaves out SQLite's automatic key
            // indexes. Each checked index name must begin with the name of its table.
            Assert.All(Query(path, "SELECT name || '|' || tbl_name FROM sqlite_master WHERE type = 'index' AND sql IS NOT NULL"),
                row => Assert.StartsWith(row.Split('|')[1], row.Split('|')[0]));

            // An older Tag table: DisplayColor missing, a DateDeleted column with one deleted row.
            Query(path, "DROP TABLE Tag; CREATE TABLE Tag (ID GUID PRIMARY KEY, Name VARCHAR(100), DateCreated DATETIME, DateModified DATETIME, DateDeleted DATETIME);"
                + "INSERT INTO Tag VALUES (X'01000000000000000000000000000000', 'kept', '2020-01-01 00:00:00', NULL, NULL);"
                + "INSERT INTO Tag VALUES (X'02000000000000000000000000000000', 'gone', '2020-01-01 00:00:00', NULL, '2021-01-01 00:00:00');");

            // Opening the file runs the migration on the hand-built Tag table. Only the row
            // without a DateDeleted value comes back.
            using (VelriTroStorage storage = OpenDocument(path))
            {
                Assert.Equal(new[] { "kept" }, storage.TagStorage.FetchAll().Select(tag => tag.Name));
            }
            // The schema is read after the storage is disposed: the migrated table has gained
            // DisplayColor and lost DateDeleted.
            Assert.Contains(Query(path, "SELECT name FROM pragma_table_info('Tag')"), column => column == "DisplayColor");
            Assert.DoesNotContain(Query(path, "SELECT name FROM pragma_table_info('Tag')"), column => column == "DateDeleted");

            // Copying the tables into another document brings the rows; a copy that meets rows already there fails.
            string copyPath = NewPath();
            // Both connections are open at once: one on the migrated document and one on a brand
            // new file.
            using (SQLiteScopeConnection copyFrom = SQLiteScopeConnection.OpenDataBase(path))
            using (SQLiteScopeConnection copyTo = SQLiteScopeConnection.CreateDataBase(copyPath))
            {
                // The target gets its tables first, because CopyTables copies rows into existing
                // tables.
                DatabaseOperations.CheckCreateTables(copyTo);
                DatabaseOperations.CopyTables(copyFrom, copyTo);
                Assert.Equal(new[] { "kept" }, Query(copyPath, "SELECT Name FROM Tag"));
                // Copying again meets the rows from the first copy and throws. ThrowsAny also
                // accepts any type derived from InvalidOperationException.
                Assert.ThrowsAny<InvalidOperationException>(() => DatabaseOperations.CopyTables(copyFrom, copyTo));
            }
        }

        [Fact]
        public void Link_SavesWithRatingNoteTagsAndFoldersThenDeletes()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());
            Tag tag = storage.TagStorage.AddItem(Tag.Create("news", 1));
            // AddItem takes the parent ID, and the new folder is created with that same parent.
            Folder folder = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Reading"));

            // The URL is not stored yet, so the call makes a new link and sets created to true.
            LinkEdit link = storage.LinkEditStorage.OpenCreateLink("https://example.com/article", out bool created);
            link.Page.Name = "Article";
            link.Page.Description = "A description";
            link.Page.Rating = 4;
            // The page fields are saved first. The note, tags and folders are then written against
            // the page's ID.
            storage.LinkEditStorage.SaveLink(link);
            storage.LinkEditStorage.UpdateNote(link, "my note");
            storage.LinkTagStorage.UpdateTags(link.Page.ID, new[] { tag.ID }, true);
            storage.LinkFolderStorage.UpdateFolders(link.Page.ID, new[] { folder.ID }, true);

            // Opening the URL again reads the link back from the file rather than reusing the
            // object in memory.
            LinkEdit read = storage.LinkEditStorage.OpenLink("https://example.com/article");
            Assert.True(created);
            // The cast to int? makes the expected tuple's type match the one built from the page's
            // nullable Rating, so Assert.Equal compares like with like.
            Assert.Equal(("Article", "A description", (int?)4), (read.Page.Name, read.Page.Description, read.Page.Rating));
            Assert.Equal("my note", storage.LinkEditStorage.FetchNote(read).Note);
            Assert.Equal(new[] { tag.ID }, storage.LinkTagStorage.FetchTagIDs(read.Page.ID));
            Assert.Equal(new[] { "Reading" }, storage.LinkFolderStorage.FetchFolders(read.Page.ID).Select(f => f.Name));
            Assert.Equal(1, storage.LinkEditStorage.FetchCount());

            // After the delete, OpenLink returns null for the URL instead of creating it.
            storage.LinkEditStorage.DeleteLink(read);
            Assert.Null(storage.LinkEditStorage.OpenLink("https://example.com/article"));
        }

        [Fact]
        public void Folders_TreePathRenameMoveAndDuplicatesUnderOneParent()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());
            Folder work = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
            Folder docs = storage.FolderStorage.AddItem(work.ID, Folder.Create(work.ID, "Docs"));
            Folder home = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Home stuff"));
            // A second "Docs" under a different parent is not a duplicate, because duplicate names
            // are counted per parent.
            storage.FolderStorage.AddItem(home.ID, Folder.Create(home.ID, "Docs"));

            // FetchPath lists the folders from the top down and includes the Home root, which is
            // filtered out here, leaving Work then Docs.
            Assert.Equal(new[] { "Work", "Docs" }, storage.FolderStorage.FetchPath(docs.ID).Select(f => f.Name).Where(n => n != "Home"));
            Assert.Empty(storage.FolderStorage.FetchDuplicateName());
            Folder extra = storage.FolderStorage.AddItem(work.ID, Folder.Create(work.ID, "Extra"));
            extra.Name = "Docs";
            // Renaming Extra to "Docs" gives Work two children with the same name. They show up as
            // one group holding 2 folders.
            storage.FolderStorage.UpdateItem(extra);
            Assert.Equal(2, storage.FolderStorage.FetchDuplicateName().Single().Value.Count);

            docs.Name = "Papers";
            storage.FolderStorage.UpdateItem(docs);
            // GetChild looks a folder up by its parent and name, so it finds the renamed folder
            // under its new name.
            Assert.Equal("Papers", storage.FolderStorage.GetChild(work.ID, "Papers").Name);

            // Work's two children, Papers and the renamed Extra, move under Home, which already
            // held one folder. That leaves Work empty and Home with 1 + 2 = 3 children.
            storage.FolderStorage.MoveChildren(work.ID, home.ID);
            Assert.Empty(storage.FolderStorage.FetchChildren(work.ID));
            Assert.Equal(3, storage.FolderStorage.FetchChildren(home.ID).Count());
        }

        [Fact]
        public void Deltas_CountLinksAndASecondReadReturnsOnlyWhatChanged()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());
            Tag tag = storage.TagStorage.AddItem(Tag.Create("first", 1));
            LinkEdit link = storage.LinkEditStorage.OpenCreateLink("https://example.com/", out _);
            storage.LinkEditStorage.SaveLink(link);
            storage.LinkTagStorage.UpdateTags(link.Page.ID, new[] { tag.ID }, true);

            Folder folder = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Reading"));
            storage.LinkFolderStorage.UpdateFolders(link.Page.ID, new[] { folder.ID }, true);

            // A monitor built from null asks for a full read. After the read the same monitor is
            // passed into DeltaRecord to mark where the next read starts.
            DeltaMonitor monitor = new DeltaMonitor(null);
            List<TagView> all = storage.TagFetch.FetchAll(monitor).ToList();
            Assert.Equal(1, all.Single().LinkCount);
            // Each view carries how many links point at it: the one tagged link, and the one link
            // filed in the folder.
            Assert.Equal(1, storage.FolderFetch.FetchAll(new DeltaMonitor(null)).Single(f => f.ID == folder.ID).LinkCount);

            // The pause puts the next write at a later time than the first read, so the delta read
            // can tell the old tag from the new one.
            System.Threading.Thread.Sleep(20);
            storage.TagStorage.AddItem(Tag.Create("second", 2));
            // Only the tag added after the first read is returned. "first" is left out because it
            // has not changed.
            List<TagView> delta = storage.TagFetch.FetchAll(new DeltaMonitor(new DeltaRecord(monitor))).ToList();
            Assert.Equal(new[] { "second" }, delta.Select(t => t.Name));
        }

        [Fact]
        public void LinkViews_FetchAFolderWithAFilterAndUpdateItsLinks()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());
            Folder folder = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Reading"));
            foreach ((string url, string name, int rating) in new[] { ("https://a.example.com/", "Alpha", 5), ("https://b.example.com/", "Beta", 1) })
            {
                LinkEdit link = storage.LinkEditStorage.OpenCreateLink(url, out _);
                link.Page.Name = name;
                link.Page.Rating = rating;
                storage.LinkEditStorage.SaveLink(link);
                // A new folder update view is made for each link. Each one adds that link to the
                // same folder.
                storage.CreateLinkViewUpdateFolder(folder).AddLink(link);
            }

            // The names are sorted, so the asserts do not depend on the order the storage returns.
            // A null filter returns every link in the folder.
            List<string> Names(ListFilterQP filter) => storage.CreateLinkViewFetchFolder(folder, filter).FetchAll(new DeltaMonitor(null)).Select(l => l.DisplayName).OrderBy(n => n).ToList();

            Assert.Equal(new[] { "Alpha", "Beta" }, Names(null));
            // The search "bet" matches "Beta" despite the different case, and Beta's rating of 1
            // lies within the range. Alpha fails the search.
            Assert.Equal(new[] { "Beta" }, Names(new ListFilterQP { Search = "bet", RatingMax = 5 }));
            // A range of 3 to 5 keeps Alpha (rating 5) and drops Beta (rating 1).
            Assert.Equal(new[] { "Alpha" }, Names(new ListFilterQP { RatingMin = 3, RatingMax = 5 }));

            // Removing the link through the folder view takes it out of the folder. Beta stays.
            storage.CreateLinkViewUpdateFolder(folder).DeleteLink(storage.LinkEditStorage.OpenLink("https://a.example.com/"));
            Assert.Equal(new[] { "Beta" }, Names(null));
        }

        [Fact]
        public void Settings_UpdateFetchAndDelete()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());

            // The first write of a key returns true. The second write replaces the value, and its
            // result is not checked.
            Assert.True(storage.SettingsStorage.UpdateSetting(SettingType.General, "Theme", "Dark"));
            storage.SettingsStorage.UpdateSetting(SettingType.General, "Theme", "Light");
            Assert.Equal("Light", storage.SettingsStorage.FetchSetting(SettingType.General, "Theme"));
            storage.SettingsStorage.DeleteSetting(SettingType.General, "Theme");
            Assert.Null(storage.SettingsStorage.FetchSetting(SettingType.General, "Theme"));
        }

        [Fact]
        public void CheckQueue_GivesUncheckedLinksUntilTheyAreLocked()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());
            LinkEdit link = storage.LinkEditStorage.OpenCreateLink("https://example.com/check", out _);
            storage.LinkEditStorage.SaveLink(link);

            // A link that has just been saved is waiting to be checked, so it is returned by the
            // queue.
            Assert.Equal(new[] { link.FullPath }, storage.GetUncheckedLinks().Select(l => l.FullPath));
            // Setting the loading status takes the link out of the queue. Resetting it puts the
            // link back.
            storage.SetLoadingStatus(link);
            Assert.Empty(storage.GetUncheckedLinks());
            storage.ResetLoadingStatus(link);
            Assert.Single(storage.GetUncheckedLinks());
        }
    
        [Fact]
        public void LinkViews_TagsOpenViewAndGroupSelectTheirLinks()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());
            Tag news = storage.TagStorage.AddItem(Tag.Create("news", 1));
            Tag tech = storage.TagStorage.AddItem(Tag.Create("tech", 2));
            Folder folder = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Reading"));
            LinkEdit Save(string url, int rating)
            {
                LinkEdit link = storage.LinkEditStorage.OpenCreateLink(url, out _);
                link.Page.Rating = rating;
                storage.LinkEditStorage.SaveLink(link);
                return link;
            }
            // inFolder is in the folder and tagged "tech", tagged has only "news", and loose has
            // neither.
            LinkEdit inFolder = Save("https://folder.example.com/", 5);
            LinkEdit tagged = Save("https://news.example.com/", 1);
            LinkEdit loose = Save("https://loose.example.com/", 3);
            storage.CreateLinkViewUpdateFolder(folder).AddLink(inFolder);
            storage.CreateLinkViewUpdateTags(new[] { news }).AddLink(tagged);
            storage.CreateLinkViewUpdateTags(new[] { tech }).AddLink(inFolder);

            List<string> Paths(ILinkViewFetch fetch) => fetch.FetchAll(new DeltaMonitor(null)).Select(l => l.FullPath).OrderBy(p => p).ToList();

            Assert.Equal(new[] { tagged.FullPath }, Paths(storage.CreateLinkViewFetchTags(new[] { news }, null)));
            // All returns links that have a folder or a tag, so loose is left out. Misfits returns
            // only the link with neither.
            Assert.Equal(new[] { inFolder.FullPath, tagged.FullPath }, Paths(storage.CreateLinkViewFetchOpen(OpenType.All, null)));
            Assert.Equal(new[] { loose.FullPath }, Paths(storage.CreateLinkViewFetchOpen(OpenType.Misfits, null)));
            // A group selects links in any of its folders or with any of its tags, within the
            // rating range. Here inFolder (5) and tagged (1) both fall within the maximum of 5.
            Assert.Equal(new[] { inFolder.FullPath, tagged.FullPath }, Paths(storage.CreateLinkViewFetchGroup(
                new LocationGroupCompiled { Folders = new HashSet<Guid> { folder.ID }, Tags = new HashSet<Guid> { news.ID }, RatingMax = 5 }, null)));
            // Raising the minimum to 4 drops tagged, whose rating is 1, and keeps inFolder, whose
            // rating is 5.
            Assert.Equal(new[] { inFolder.FullPath }, Paths(storage.CreateLinkViewFetchGroup(
                new LocationGroupCompiled { Folders = new HashSet<Guid> { folder.ID }, Tags = new HashSet<Guid> { news.ID }, RatingMin = 4, RatingMax = 5 }, null)));

            storage.CreateLinkViewUpdateTags(new[] { news }).DeleteLink(tagged);
            Assert.Empty(Paths(storage.CreateLinkViewFetchTags(new[] { news }, null)));
        }

        [Fact]
        public void NamedLists_LocationGroupsAndAutoFilersKeepNamesAndData()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());

            LocationGroupRef group = storage.LocationGroupStorage.AddItem(new LocationGroupRef { Name = "Daily" });
            // The data is stored as plain text under the group's ID, separate from its name, and
            // FetchData returns it unchanged.
            storage.LocationGroupStorage.UpdateData(group.ID, "{\"Folders\":[]}");
            // FindItem looks the group up by its name.
            Assert.Equal(group.ID, storage.LocationGroupStorage.FindItem("Daily").ID);
            Assert.Equal("{\"Folders\":[]}", storage.LocationGroupStorage.FetchData(group.ID));
            storage.LocationGroupStorage.DeleteItem(group);
            Assert.Empty(storage.LocationGroupStorage.FetchAll());

            AutoFilerRef filer = storage.AutoFilerStorage.AddItem(new AutoFilerRef { Name = "Sort news" });
            filer.Name = "Sort all";
            // Renaming goes through UpdateItem. The data is written separately by UpdateData, and
            // each is read back on its own.
            storage.AutoFilerStorage.UpdateItem(filer);
            storage.AutoFilerStorage.UpdateData(filer.ID, "rules");
            Assert.Equal(new[] { "Sort all" }, storage.AutoFilerStorage.FetchAll().Select(f => f.Name));
            Assert.Equal("rules", storage.AutoFilerStorage.FetchData(filer.ID));
        }

        [Fact]
        public void LocationMeta_KeepsALayoutPerLocation()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());
            // A random ID with no folder behind it is enough, since meta entries are keyed by
            // location type and ID alone.
            Guid folderID = Guid.NewGuid();

            storage.LocationMetaStorage.AddItem(new LocationMeta(LocationType.Folder, folderID) { Layout = "list" });
            LocationMeta meta = storage.LocationMetaStorage.GetItem(LocationType.Folder, folderID);
            meta.Layout = "grid";
            storage.LocationMetaStorage.UpdateItem(meta);

            Assert.Equal("grid", storage.LocationMetaStorage.GetItem(LocationType.Folder, folderID).Layout);
            // The same ID under the Tag type finds nothing, so the type is part of the key.
            Assert.Null(storage.LocationMetaStorage.GetItem(LocationType.Tag, folderID));
            storage.LocationMetaStorage.DeleteByID(LocationType.Folder, folderID);
            Assert.Empty(storage.LocationMetaStorage.FetchAll());
        }

        [Fact]
        public void Images_StoreAnIconAndAPageImageOfALink()
        {
            using VelriTroStorage storage = CreateDocument(NewPath());
            LinkEdit link = storage.LinkEditStorage.OpenCreateLink("https://example.com/page", out _);
            storage.LinkEditStorage.SaveLink(link);

            // An icon is stored with its bytes and read back by its URL.
            storage.OnlineImageStorage.UpdateImage(new OnlineImage("https://example.com/favicon.ico")
                { ImageType = OnlineImageType.Icon, ImageStatus = ImageOnlineState.Available, Image = new byte[] { 1, 2, 3 } });
            Assert.Equal(new byte[] { 1, 2, 3 }, storage.OnlineImageStorage.FetchImage("https://example.com/favicon.ico").Image);

            OnlineImage picture = new OnlineImage("https://example.com/picture.jpg") { ImageType = OnlineImageType.PageImage };
            // The result is enumerated with ToList, so the call completes even if the sequence it
            // returns is produced lazily. The picture is stored without image bytes.
            storage.OnlineImageStorage.UpdateImages(new[] { picture }).ToList();
            // Ties the stored picture to the link.
            storage.PageImageStorage.UpdateImages(link, new[] { picture }, true);
            // The link between picture and page can be read both ways: the picture from the page,
            // and the page from the picture URL.
            Assert.Equal(new[] { picture.ImageURL.FullPath }, storage.PageImageStorage.FetchImages(link).Select(i => i.ImageURL.FullPath));
            Assert.Equal(new[] { link.FullPath }, storage.PageImageStorage.FetchImageLinks(picture.ImageURL).Select(l => l.FullPath));
        }
    }
}
