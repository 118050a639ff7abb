/*
 * Runs folder, tag, view, saved-search, layout, note, cleanup and settings jobs against real
 * document files. Each test creates a document in a new temp folder, seeds it directly through
 * IVelriTroStorage, and starts engine jobs through AsyncUpdate or AsyncRead. Run waits for each
 * job and fails the test with its error. Tests that close the document and reopen it with
 * DocumentMacros.OpenDocument check what was written to the file. Delta fetches reuse the
 * ChangeMonitor that an earlier fetch returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using VelriTro.Engine.Actions.Read;
using VelriTro.Engine.Actions.ReadDelta;
using VelriTro.Engine.AsyncOperation.OnlineCheck;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.LocationGroupStore;
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.Engine.Function.LocationMetaStore;
using VelriTro.Engine.Function.LocationMetaStore.Model;
using VelriTro.Engine.Helper;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Other;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.WEB.Interface;
using Xunit;

namespace VelriTro.Tests
{
    /// <summary>Folders, tags, views, saved searches, layouts, notes, maintenance and settings through the engine (jobs 9-14, 33, 34).</summary>
    public class LocationJobTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this registration happens before each
        /// one.
        /// </summary>
        public LocationJobTests()
        {
            // As the program does at start.
            ZoneApplication.Current.Services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
        }

        /// <summary>
        /// Each document sits in its own temp subdirectory, so tests never share a file.
        /// </summary>
        private static VelriTroDocument NewDocument() =>
            DocumentMacros.CreateDocument(Path.Combine(Directory.CreateTempSubdirectory("velritro-location").FullName, "test.linker"));

        /// <summary>
        /// Waits for the job and puts the job's error into the assertion message, so a failed job
        /// reports its cause. Result is read only after success.
        /// </summary>
        private static T Run<T>(ITracker<T> tracker)
        {
            tracker.Wait();
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            return tracker.Result;
        }

        /// <summary>
        /// Saves a link with no name and no rating.
        /// </summary>
        private static LinkEdit SaveLink(IVelriTroStorage storage, string url, params object[] locations) =>
            SaveRated(storage, url, null, null, locations);

        /// <summary>Saves a link with a name and rating, filed in the given folders and tagged with the given tags.</summary>
        private static LinkEdit SaveRated(IVelriTroStorage storage, string url, string name, int? rating, params object[] locations)
        {
            // OpenCreateLink opens or creates the link for the URL; its out value is ignored here.
            LinkEdit link = storage.LinkEditStorage.OpenCreateLink(url, out _);
            link.Page.Name = name;
            link.Page.Rating = rating;
            storage.LinkEditStorage.SaveLink(link);
            // Locations are untyped: each Folder or Tag is added by a separate call, and any other
            // object is skipped without error.
            foreach (object location in locations)
            {
                if (location is Folder folder)
                    storage.LinkFolderStorage.UpdateFolders(link.Page.ID, new[] { folder.ID }, false);
                else if (location is Tag tag)
                    storage.LinkTagStorage.UpdateTags(link.Page.ID, new[] { tag.ID }, false);
            }
            return link;
        }

        /// <summary>
        /// Returns the stored folder so later calls can use its ID.
        /// </summary>
        private static Folder AddFolder(IVelriTroStorage storage, Guid parentID, string name) =>
            storage.FolderStorage.AddItem(parentID, Folder.Create(parentID, name));

        /// <summary>
        /// Sorted so the assertions do not depend on the order the view returns links.
        /// </summary>
        private static string[] LinksIn(IVelriTroStorage storage, Folder folder) =>
            storage.CreateLinkViewFetchFolder(folder, null).FetchAllURLs().Select(u => u.FullPath).OrderBy(p => p).ToArray();

        [Fact]
        public void Folders_CopyMoveMergeRenameDeleteAndTidyThroughTheEngine()
        {
            VelriTroDocument document = NewDocument();
            IVelriTroStorage storage = document.VelriTroStorage;
            // Layout: Home/Work/Sub holding one link, Home/Archive, and Home/Empty/EmptyChild with
            // no links.
            Folder work = AddFolder(storage, KnownFolder.Home, "Work");
            Folder sub = AddFolder(storage, work.ID, "Sub");
            Folder archive = AddFolder(storage, KnownFolder.Home, "Archive");
            AddFolder(storage, AddFolder(storage, KnownFolder.Home, "Empty").ID, "EmptyChild");
            SaveLink(storage, "https://work.example.com/", sub);

            // Copy is recursive: Archive/Work/Sub holds the link too, the source stays.
            Run(document.AsyncUpdate.StartFolderCopy(work, "Archive"));
            // The copy keeps the source's name and nesting under the destination, here
            // Archive/Work/Sub.
            Folder copied = storage.FolderStorage.GetChild(storage.FolderStorage.GetChild(archive.ID, "Work").ID, "Sub");
            Assert.Equal(new[] { "https://work.example.com/" }, LinksIn(storage, copied));
            Assert.Equal(new[] { "https://work.example.com/" }, LinksIn(storage, sub));

            // A folder is never moved into itself or below itself.
            Run(document.AsyncUpdate.StartFolderMove(work, "Work/Sub"));
            // The job still reports success; the folder just stays under Home.
            Assert.Equal(KnownFolder.Home, storage.FolderStorage.GetItem(work.ID).ParentID);

            // Move onto a name already there renames it and fixes the depth of its children.
            Run(document.AsyncUpdate.StartFolderMove(work, "Archive"));
            // Archive already holds the copied Work, so the moved folder is renamed Work 02 and
            // keeps its ID. If Archive has depth d, Work 02 gets d+1 and Sub d+2.
            Folder moved = storage.FolderStorage.GetChild(archive.ID, "Work 02");
            Assert.Equal(work.ID, moved.ID);
            Assert.Equal((archive.Depth + 1, archive.Depth + 2), (moved.Depth, storage.FolderStorage.GetItem(sub.ID).Depth));

            // Merge moves the links into the destination and deletes the merged folders.
            Run(document.AsyncUpdate.StartFolderMerge(new[] { storage.FolderStorage.GetItem(sub.ID), copied }, "Merged"));
            Folder merged = storage.FolderStorage.GetChild(KnownFolder.Home, "Merged");
            Assert.Equal(new[] { "https://work.example.com/" }, LinksIn(storage, merged));
            Assert.Null(storage.FolderStorage.GetItem(sub.ID));

            // A rename changes the loaded object, and the update job writes it.
            merged.Name = "Kept";
            Run(document.AsyncUpdate.StartFolderUpdate(merged));
            Assert.Equal("Kept", storage.FolderStorage.GetItem(merged.ID).Name);

            Run(document.AsyncUpdate.StartFolderDelete(new[] { storage.FolderStorage.GetItem(archive.ID) }));
            Assert.Null(storage.FolderStorage.GetItem(archive.ID));
            // Deleting Archive also removes Work 02, which now sits below it.
            Assert.Null(storage.FolderStorage.GetItem(moved.ID));

            // Empty folders go, also those that only held empty folders.
            Assert.Equal("2 empty folders removed", Run(document.AsyncUpdate.StartFolderRemoveEmpty()).Message);
            Assert.Equal(new[] { "Kept" }, storage.FolderStorage.FetchChildren(KnownFolder.Home).Select(f => f.Name));
            document.Close();
        }

        [Fact]
        public void Folders_CopyIntoItsOwnSubfolderAndMergeIntoAMergedFolderKeepTheirLinks()
        {
            VelriTroDocument document = NewDocument();
            IVelriTroStorage storage = document.VelriTroStorage;
            Folder work = AddFolder(storage, KnownFolder.Home, "Work");
            Folder sub = AddFolder(storage, work.ID, "Sub");
            SaveLink(storage, "https://work.example.com/", work);
            SaveLink(storage, "https://sub.example.com/", sub);

            // The new copy is not copied again into itself.
            Run(document.AsyncUpdate.StartFolderCopy(work, "Work/Sub"));
            Folder copy = storage.FolderStorage.GetChild(sub.ID, "Work");
            Folder copySub = storage.FolderStorage.GetChild(copy.ID, "Sub");
            Assert.Equal(new[] { "https://work.example.com/" }, LinksIn(storage, copy));
            Assert.Equal(new[] { "https://sub.example.com/" }, LinksIn(storage, copySub));
            // The copied Sub has no children, so the new Work was not copied into itself a second
            // time.
            Assert.Empty(storage.FolderStorage.FetchChildren(copySub.ID));

            // Merged into one of the merged folders: that folder stays, with the links of both.
            Folder news = AddFolder(storage, KnownFolder.Home, "News");
            Folder old = AddFolder(storage, KnownFolder.Home, "Old");
            SaveLink(storage, "https://news.example.com/", news);
            SaveLink(storage, "https://old.example.com/", old);
            // The destination name matches News itself, so News keeps its ID and receives Old's
            // link. Old is deleted.
            Run(document.AsyncUpdate.StartFolderMerge(new[] { news, old }, "News"));
            Assert.Equal(new[] { "https://news.example.com/", "https://old.example.com/" }, LinksIn(storage, storage.FolderStorage.GetItem(news.ID)));
            Assert.Null(storage.FolderStorage.GetItem(old.ID));
            document.Close();
        }

        [Fact]
        public void Folders_RemoveDuplicateJoinsTheirLinksAndChildren()
        {
            VelriTroDocument document = NewDocument();
            IVelriTroStorage storage = document.VelriTroStorage;
            Folder first = AddFolder(storage, KnownFolder.Home, "News");
            Folder second = AddFolder(storage, KnownFolder.Home, "Other");
            // The direct UpdateItem call leaves two folders named News under Home.
            second.Name = "News";
            storage.FolderStorage.UpdateItem(second);
            Folder child = AddFolder(storage, second.ID, "Child");
            SaveLink(storage, "https://a.example.com/", first);
            SaveLink(storage, "https://b.example.com/", second);

            // One folder remains (which one is not checked), holding both links and the other
            // folder's child.
            Run(document.AsyncUpdate.StartFolderRemoveDuplicate());

            Folder kept = storage.FolderStorage.FetchChildren(KnownFolder.Home).Single();
            Assert.Equal(new[] { "https://a.example.com/", "https://b.example.com/" }, LinksIn(storage, kept));
            Assert.Equal(kept.ID, storage.FolderStorage.GetItem(child.ID).ParentID);
            document.Close();
        }

        private static string[] LinksTagged(IVelriTroStorage storage, Tag tag) =>
            storage.CreateLinkViewFetchTags(new[] { tag }, null).FetchAllURLs().Select(u => u.FullPath).OrderBy(p => p).ToArray();

        [Fact]
        public void Tags_RenameMergeDeleteAndTidyThroughTheEngine()
        {
            VelriTroDocument document = NewDocument();
            IVelriTroStorage storage = document.VelriTroStorage;
            // Tag.Create is given a name and a number; each tag is stored through
            // TagStorage.AddItem.
            Tag news = storage.TagStorage.AddItem(Tag.Create("news", 1));
            Tag tech = storage.TagStorage.AddItem(Tag.Create("tech", 2));
            Tag gone = storage.TagStorage.AddItem(Tag.Create("gone", 3));
            storage.TagStorage.AddItem(Tag.Create("unused", 4));
            Tag twin = storage.TagStorage.AddItem(Tag.Create("twin", 5));
            Tag twinToo = storage.TagStorage.AddItem(Tag.Create("other", 6));
            // Renamed directly, so two tags are called twin.
            twinToo.Name = "twin";
            storage.TagStorage.UpdateItem(twinToo);
            // Link a carries every tag except unused; link b carries tech and twin.
            SaveLink(storage, "https://a.example.com/", news, tech, gone, twin, twinToo);
            SaveLink(storage, "https://b.example.com/", tech, twin);

            tech.Name = "technology";
            Run(document.AsyncUpdate.StartTagUpdate(tech));
            Assert.Equal("technology", storage.TagStorage.GetItem(tech.ID).Name);

            // Merge keeps the first tag under the new name, with the links of all.
            Run(document.AsyncUpdate.StartTagMerge(new[] { news, tech }, "reading"));
            Assert.Equal("reading", storage.TagStorage.GetItem(news.ID).Name);
            Assert.Null(storage.TagStorage.GetItem(tech.ID));
            Assert.Equal(new[] { "https://a.example.com/", "https://b.example.com/" }, LinksTagged(storage, news));

            Run(document.AsyncUpdate.StartTagDelete(new[] { gone }));
            Assert.Null(storage.TagStorage.GetItem(gone.ID));

            // A link that carried both merged or both duplicate tags keeps one of each.
            Run(document.AsyncUpdate.StartTagRemoveDuplicate());
            Tag keptTwin = storage.TagStorage.FetchAll().Single(t => t.Name == "twin");
            Assert.Equal(new[] { "https://a.example.com/", "https://b.example.com/" }, LinksTagged(storage, keptTwin));
            // Link a held both twins; after the job it has exactly two tags, reading (news.ID) and
            // the remaining twin. gone was already deleted.
            Assert.Equal(new[] { news.ID, keptTwin.ID }.OrderBy(i => i), storage.LinkTagStorage.FetchTagIDs(storage.LinkEditStorage.OpenLink("https://a.example.com/").Page.ID).OrderBy(i => i));

            // Only unused has no links at this point, hence 1 removed, which leaves reading and
            // twin.
            Assert.Equal("1 empty tags removed", Run(document.AsyncUpdate.StartTagRemoveEmpty(null, true)).Message);
            Assert.Equal(new[] { "reading", "twin" }, storage.TagStorage.FetchAll().Select(t => t.Name).OrderBy(n => n));
            document.Close();
        }

        [Fact]
        public void Views_FetchFolderTagsAndOpenViewsWithAFilterThenOnlyTheDelta()
        {
            VelriTroDocument document = NewDocument();
            IVelriTroStorage storage = document.VelriTroStorage;
            Folder reading = AddFolder(storage, KnownFolder.Home, "Reading");
            Folder inner = AddFolder(storage, reading.ID, "Inner");
            Tag news = storage.TagStorage.AddItem(Tag.Create("news", 1));
            // Alpha has rating 5 and is in Reading and tagged news; Beta has rating 1 and is in
            // Reading; Gamma has rating 3 and is in Reading/Inner and tagged news.
            SaveRated(storage, "https://alpha.example.com/", "Alpha", 5, reading, news);
            SaveRated(storage, "https://beta.example.com/", "Beta", 1, reading);
            SaveRated(storage, "https://gamma.example.com/", "Gamma", 3, inner, news);

            string[] Names(FetchDeltaLinksResult result) => result.LinksUpdate.Select(l => l.DisplayName).OrderBy(n => n).ToArray();
            SourceSelection folderView = new SourceSelection(reading, "Reading");

            // With no ChangeMonitor the fetch returns everything. Gamma is missing because the
            // folder view lists only the links filed directly in Reading.
            FetchDeltaLinksResult all = Run(document.AsyncRead.StartFetchDeltaLinks(folderView, null, null, false));
            Assert.Equal(DeltaChange.All, all.Change);
            Assert.Equal(new[] { "Alpha", "Beta" }, Names(all));
            // The search text "alp" keeps only Alpha.
            Assert.Equal(new[] { "Alpha" }, Names(Run(document.AsyncRead.StartFetchDeltaLinks(folderView, new SourceFilter("alp", null, 0, 5, null, null), null, false))));
            // The news view holds Alpha (5) and Gamma (3); the range 2 to 4 in the filter keeps
            // Gamma only.
            Assert.Equal(new[] { "Gamma" }, Names(Run(document.AsyncRead.StartFetchDeltaLinks(new SourceSelection(new[] { news }), new SourceFilter(null, null, 2, 4, null, null), null, false))));
            // Over all links, the tag list in the filter's last position leaves Beta, the only
            // link not tagged news.
            Assert.Equal(new[] { "Beta" }, Names(Run(document.AsyncRead.StartFetchDeltaLinks(new SourceSelection(OpenType.All), new SourceFilter(null, null, 0, 5, null, new[] { news }), null, false))));
            // A filtered open view names each link's folders by their path.
            LinkView gamma = Run(document.AsyncRead.StartFetchDeltaLinks(new SourceSelection(OpenType.All), new SourceFilter("gam", null, 0, 5, null, null), null, false)).LinksUpdate.Single();
            Assert.Equal(new[] { "Reading/Inner" }, gamma.Folders.Select(f => f.Name));
            FetchDeltaFoldersResult folders = Run(document.AsyncRead.StartFetchDeltaFolders(null, false));
            FetchDeltaTagsResult tags = Run(document.AsyncRead.StartFetchDeltaTags(null, false));

            // A second fetch with the record the first gave back returns only what changed since.
            System.Threading.Thread.Sleep(20);
            SaveRated(storage, "https://delta.example.com/", "Delta", 4, reading);
            storage.TagStorage.AddItem(Tag.Create("later", 2));
            AddFolder(storage, KnownFolder.Home, "Later");

            // Passing the first fetch's ChangeMonitor returns only the new Delta. LinkSync's 3
            // matches the links Reading now holds: Alpha, Beta and Delta.
            FetchDeltaLinksResult delta = Run(document.AsyncRead.StartFetchDeltaLinks(folderView, null, all.ChangeMonitor, true));
            Assert.Equal(DeltaChange.Delta, delta.Change);
            Assert.Equal(new[] { "Delta" }, Names(delta));
            Assert.Equal(3, delta.LinkSync.Count);
            // Reading is in the folder delta too: its link count changed; Home always is.
            Assert.Equal(new[] { "Home", "Later", "Reading" }, Run(document.AsyncRead.StartFetchDeltaFolders(folders.ChangeMonitor, false)).FoldersUpdate.Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(new[] { "later" }, Run(document.AsyncRead.StartFetchDeltaTags(tags.ChangeMonitor, false)).TagsUpdate.Select(t => t.Name));
            document.Close();
        }

        [Fact]
        public void SavedSearches_AddEditListAndDeleteAGroupThatListsItsLinks()
        {
            VelriTroDocument document = NewDocument();
            IVelriTroStorage storage = document.VelriTroStorage;
            Folder reading = AddFolder(storage, KnownFolder.Home, "Reading");
            Tag news = storage.TagStorage.AddItem(Tag.Create("news", 1));
            SaveRated(storage, "https://folder.example.com/", "InFolder", 5, reading);
            SaveRated(storage, "https://news.example.com/", "Tagged", 4, news);
            SaveRated(storage, "https://low.example.com/", "Low", 1, news);
            SaveRated(storage, "https://loose.example.com/", "Loose", 5);

            // As the EditGroup window does: add by name, load, edit, save.
            LocationGroupStoreStorage store = new LocationGroupStoreStorage(storage);
            LocationGroupEntry entry = store.AddLocationGroupName("Daily");
            // Adding a name that already exists returns the existing entry instead of a second
            // one.
            Assert.Equal(entry.ID, store.AddLocationGroupName("Daily").ID);
            LocationGroup group = store.LoadLocationGroup(entry.ID);
            group.Folders.Add("Reading");
            group.Tags.Add("news");
            group.RatingMin = 3;
            store.SaveLocationGroup(entry.ID, group);

            LocationGroup loaded = store.LoadLocationGroup(entry.ID);
            Assert.Equal(("Daily", 3), (loaded.Name, loaded.RatingMin));
            Assert.Equal(new[] { "Reading" }, loaded.Folders);
            Assert.Equal(new[] { "news" }, loaded.Tags);
            FetchDeltaLinksResult links = Run(document.AsyncRead.StartFetchDeltaLinks(new SourceSelection(loaded), null, null, false));
            // InFolder is in Reading and Tagged carries news, and both have a rating of at least
            // 3. Low is rated 1 and Loose is in neither, so both are left out.
            Assert.Equal(new[] { "InFolder", "Tagged" }, links.LinksUpdate.Select(l => l.DisplayName).OrderBy(n => n));

            entry.Name = "Weekly";
            store.UpdateLocationGroupEntry(entry);
            Assert.Equal(new[] { "Weekly" }, store.FetchLocationGroupEntrys().Select(e => e.Name));
            // The first remove succeeds; the second finds nothing and returns false.
            Assert.True(store.RemoveLocationGroupEntry(entry.ID));
            Assert.False(store.RemoveLocationGroupEntry(entry.ID));
            Assert.Null(store.LoadLocationGroup(entry.ID));
            document.Close();
        }

        [Fact]
        public void Layouts_AreKeptPerLocationAndRemovedWhenCleared()
        {
            VelriTroDocument document = NewDocument();
            Folder reading = AddFolder(document.VelriTroStorage, KnownFolder.Home, "Reading");
            LocationMetaStoreStorage store = new LocationMetaStoreStorage(document.VelriTroStorage);
            LocationLayout layout = new LocationLayout { Layout = LinkViewLayout.List_Medium, SortType = LinkViewSort.Rating, SortDirection = ListSortDirection.Descending, GroupType = LinkViewGroup.Status };

            Assert.True(store.SaveLocationLayout(LocationType.Folder, reading.ID, layout));
            layout.SortType = LinkViewSort.Name;
            // A second save for the same folder replaces the first, as the reopened read shows.
            Assert.True(store.SaveLocationLayout(LocationType.Folder, reading.ID, layout));
            document.Close();

            VelriTroDocument reopened = DocumentMacros.OpenDocument(document.FileName);
            store = new LocationMetaStoreStorage(reopened.VelriTroStorage);
            LocationLayout read = store.LoadLocationLayout(LocationType.Folder, reading.ID);
            Assert.Equal((LinkViewLayout.List_Medium, LinkViewSort.Name, ListSortDirection.Descending, LinkViewGroup.Status), (read.Layout, read.SortType, read.SortDirection, read.GroupType));
            // Layouts are kept per location type and ID, so the same ID under Tag has none.
            Assert.Null(store.LoadLocationLayout(LocationType.Tag, reading.ID));

            // Saving null returns false and removes the stored layout.
            Assert.False(store.SaveLocationLayout(LocationType.Folder, reading.ID, null));
            Assert.Null(store.LoadLocationLayout(LocationType.Folder, reading.ID));
            reopened.Close();
        }

        private static LinkNote FetchNote(VelriTroDocument document, LinkEdit link) =>
            Run(document.AsyncRead.StartFetchNotes(new List<LinkURL> { new LinkURL(link) })).Notes.Single();

        [Fact]
        public void Notes_PlainAndSecretNotesWithPasswordChangeReEncryptAndDestroy()
        {
            VelriTroDocument document = NewDocument();
            LinkEdit link = SaveLink(document.VelriTroStorage, "https://example.com/noted");
            SecretManager secrets = document.Secrets;
            // With no password set, authentication fails. SetPassword succeeds only while no
            // password is set.
            Assert.False(secrets.Authenticate("first"));
            Assert.True(secrets.SetPassword("first"));
            Assert.False(secrets.SetPassword("again"));

            // As the notes panel saves: a plain note and a secret one encrypted with the key.
            LinkNote note = FetchNote(document, link);
            note.Note = "plain";
            // The secret text is passed through the manager's encrypt function before it is stored
            // on the note.
            note.UpdateSecretNote("hidden", secrets.EncryptMessage);
            Run(document.AsyncUpdate.StartUpdateLinkNote(note));
            document.Close();

            VelriTroDocument reopened = DocumentMacros.OpenDocument(document.FileName);
            secrets = reopened.Secrets;
            Assert.False(secrets.Authenticate("wrong"));
            Assert.True(secrets.Authenticate("first"));
            note = FetchNote(reopened, link);
            Assert.Equal(("plain", "hidden"), (note.Note, secrets.DecryptMessage(note.NoteSecret)));

            // A password change gives the old key back; the notes are re-encrypted with the new one.
            Assert.Null(secrets.ChangePassword("wrong", "second"));
            byte[] oldKey = secrets.ChangePassword("first", "second");
            // The job receives the old key and the new one, and afterwards the note decrypts with
            // the new key.
            Run(reopened.AsyncUpdate.StartNotesSecretEncrypt(oldKey, secrets.Key));
            // Clear followed by Authenticate shows that the new password now yields a working key.
            secrets.Clear();
            Assert.True(secrets.Authenticate("second"));
            Assert.Equal("hidden", secrets.DecryptMessage(FetchNote(reopened, link).NoteSecret));

            // Removes every secret note and the password hash; the plain note stays and a new
            // password can be set.
            Run(reopened.AsyncUpdate.StartNotesSecretDelete());
            note = FetchNote(reopened, link);
            Assert.Equal(("plain", false), (note.Note, note.HaveNoteSecret));
            Assert.False(secrets.HaveHash);
            Assert.True(secrets.SetPassword("third"));
            reopened.Close();
        }

        [Fact]
        public void Maintenance_EachCleanupFlagClearsOnlyItsDataAndTheSizesShowIt()
        {
            VelriTroDocument document = NewDocument();
            IVelriTroStorage storage = document.VelriTroStorage;
            LinkEdit link = SaveLink(storage, "https://example.com/page", AddFolder(storage, KnownFolder.Home, "Kept"));
            SaveLink(storage, "https://example.com/loose");
            // Seeds each kind of data once: stored page content, a meta value, an icon and a page
            // image of 64 bytes each, and a log entry.
            storage.LinkEditStorage.UpdateContent(link, "<p>stored page</p>", LinkContentType.Page);
            storage.LinkEditStorage.AddMeta(link, new[] { new OnlineMeta(link) { MetaID = "og:title", Value = "Title" } });
            storage.OnlineImageStorage.UpdateImages(new[]
            {
                new OnlineImage("https://example.com/favicon.ico") { ImageType = OnlineImageType.Icon, Image = new byte[64] },
                new OnlineImage("https://example.com/image.png") { ImageType = OnlineImageType.PageImage, Image = new byte[64] },
            }).ToList();
            storage.LinkEditStorage.AddLog(link, LinkLogType.System, "checked");

            // The order of the sizes matches the order of the cleanup flags, so index i belongs to
            // flag i.
            long[] Sizes()
            {
                FetchDataSizesResult sizes = Run(document.AsyncRead.StartFetchDataSizes());
                return new[] { sizes.PageOfflineSize, sizes.PageMetaSize, sizes.PageIconsSize, sizes.PageImagesSize, sizes.HistorySize };
            }

            // Each flag shrinks its own data only (images keep their rows, emptied).
            long[] before = Sizes();
            Assert.All(before, size => Assert.True(size > 0));
            for (int flag = 0; flag < 5; flag++)
            {
                // For example, flag 2 calls StartCleanupData(false, false, true, false, false),
                // and only PageIconsSize must drop.
                Run(document.AsyncUpdate.StartCleanupData(flag == 0, flag == 1, flag == 2, flag == 3, flag == 4));
                long[] after = Sizes();
                for (int i = 0; i < 5; i++)
                    Assert.True(i == flag ? after[i] < before[i] : after[i] == before[i], $"flag {flag}: size {i} went from {before[i]} to {after[i]}");
                // Each step is compared with the sizes left by the previous step.
                before = after;
            }
            Assert.Null(storage.LinkEditStorage.FetchContent(link, LinkContentType.Page));
            // The total counts the links that are filed in a folder or tagged.
            Assert.Equal(1, Run(document.AsyncRead.StartFetchTotalLinkCount()).LinkCount);
            document.Close();
        }

        [Fact]
        public void Settings_LinkCheckOptionsSavedWithTheDocumentAreLoadedWhenReopened()
        {
            VelriTroDocument document = NewDocument();
            LinkCheckManager checker = document.LinkCheckManager;
            checker.LinkCheckNewEnabled = false;
            checker.CheckWindowNew = new CheckWindow(CheckPeriod.BetweenTimes, new TimeSpan(8, 30, 0), new TimeSpan(18, 0, 0));
            checker.LinkCheckBackgroundLapse = TimeSpan.FromDays(7);
            checker.ImageDownloadEnabled = false;
            // SaveSettings writes the manager's options into the document before it is closed.
            document.SaveSettings();
            document.Close();

            VelriTroDocument reopened = DocumentMacros.OpenDocument(document.FileName);
            // The options are read back only after LoadSettings.
            reopened.LoadSettings();
            checker = reopened.LinkCheckManager;
            Assert.Equal((false, CheckPeriod.BetweenTimes, new TimeSpan(8, 30, 0), new TimeSpan(18, 0, 0)),
                (checker.LinkCheckNewEnabled, checker.CheckWindowNew.Period, checker.CheckWindowNew.Start, checker.CheckWindowNew.End));
            // LinkCheckBackgroundEnabled was never set, so the true it reads is its default.
            Assert.Equal((TimeSpan.FromDays(7), false, true), (checker.LinkCheckBackgroundLapse, checker.ImageDownloadEnabled, checker.LinkCheckBackgroundEnabled));
            reopened.Close();
        }

        [Fact]
        public void Settings_ValuesRoundTripInvariantlyAndAnUnreadableValueGivesTheDefault()
        {
            VelriTroDocument document = NewDocument();
            ISettingStorage settings = document.VelriTroStorage.SettingsStorage;

            Assert.True(document.UpdateSetting("Test/Ratio", 1.5));
            // The double is stored as the text "1.5".
            Assert.Equal("1.5", settings.FetchSetting(SettingType.General, "Test/Ratio"));
            Assert.Equal(1.5, document.GetSetting("Test/Ratio", 0.0));
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // Written invariantly, so read back the same on a machine with a decimal comma.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(1.5, document.GetSetting("Test/Ratio", 0.0));
            }
            finally
            {
                // Restored in finally, so the thread's culture does not change even if the
                // assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
            settings.UpdateSetting(SettingType.General, "Test/Period", "betweentimes");
            // The lowercase text "betweentimes" is read as CheckPeriod.BetweenTimes.
            Assert.Equal(CheckPeriod.BetweenTimes, settings.GetValue(SettingType.General, "Test/Period", CheckPeriod.Always));
            settings.UpdateSetting(SettingType.General, "Test/Count", "many");
            // "many" cannot be read as a number, so the default 15 comes back.
            Assert.Equal(15, document.GetSetting("Test/Count", 15));
            Assert.Equal("default", document.GetSetting("Test/Missing", "default"));
            document.Close();
        }
    }
}
