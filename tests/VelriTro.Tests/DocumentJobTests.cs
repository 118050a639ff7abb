/*
 * Drives VelriTroDocument through the engine on real document files, each in its own temporary
 * folder. It covers creating and reopening documents and the capability checks that depend on the
 * first link count and ApplicationMode. It also covers importing a Bookmarks file, pushing links
 * and locations to the Landing Zone and pulling them back, editing a link, the Quick Add Text
 * panel and the link commands. Asynchronous jobs hand back trackers, which Run waits on and checks
 * for success before their results are read. Tests that touch the static
 * DocumentMacrosLZ.LandingZone clear it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VelriTro.Engine.Document;
using VelriTro.Engine.Mapper;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Constant;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.PanelPopup;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Interface;
using Xunit;

namespace VelriTro.Tests
{
    /// <summary>Documents, quick start, Landing Zone and the link commands through the engine (jobs 1-8).</summary>
    [Collection("LandingZone")] // DocumentMacrosLZ.LandingZone is one static value
    public class DocumentJobTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this registration runs before each one.
        /// </summary>
        public DocumentJobTests()
        {
            // As the program does at start.
            ZoneApplication.Current.Services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
        }

        /// <summary>
        /// Every call makes a fresh temporary folder, so tests never collide on a document file.
        /// </summary>
        private static string NewPath(string name = "test.linker") =>
            Path.Combine(Directory.CreateTempSubdirectory("velritro-document").FullName, name);

        /// <summary>
        /// Blocks until the job ends and fails with the job's error text unless it succeeded; only
        /// then is Result read.
        /// </summary>
        private static T Run<T>(ITracker<T> tracker)
        {
            tracker.Wait();
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            return tracker.Result;
        }

        /// <summary>
        /// OpenCreateLink returns the stored link or a new one, and SaveLink writes it; filing into
        /// a folder is what lets these links show in the link count.
        /// </summary>
        private static LinkEdit SaveLink(IVelriTroStorage storage, string url, Folder folder = null)
        {
            LinkEdit link = storage.LinkEditStorage.OpenCreateLink(url, out _);
            storage.LinkEditStorage.SaveLink(link);
            if (folder != null)
                storage.LinkFolderStorage.UpdateFolders(link.Page.ID, new[] { folder.ID }, false);
            return link;
        }

        private static Folder AddFolder(IVelriTroStorage storage, string name) =>
            storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, name));

        /// <summary>
        /// Returns null when the path resolves to no folder; otherwise returns the folder's full
        /// URLs, sorted so comparisons ignore storage order.
        /// </summary>
        private static string[] LinksIn(IVelriTroStorage storage, string path)
        {
            Folder folder = new Location(storage, path, false).FolderNavigator?.Location;
            return folder == null ? null : storage.CreateLinkViewFetchFolder(folder, null).FetchAllURLs().Select(u => u.FullPath).OrderBy(p => p).ToArray();
        }

        // The link count counts links that are in a folder or carry a tag.
        private static void AddLinks(IVelriTroStorage storage, int count)
        {
            // The folder is used without a null check, so passing true must yield "Bulk" even on a
            // fresh document where it does not exist yet.
            Folder folder = new Location(storage, "Bulk", true).FolderNavigator.Location;
            // Numbering starts at the current count so a second call adds new URLs; for example,
            // after 2 links the next batch starts at page2. A null count is taken as 0.
            int first = storage.LinkEditStorage.FetchCount() ?? 0;
            // The whole batch runs inside one large-update scope, which ends when the using block
            // disposes it.
            using (storage.EnterLargeLinkUpdate())
            {
                for (int i = first; i < first + count; i++)
                    SaveLink(storage, $"https://bulk.example.com/page{i}", folder);
            }
        }

        /// <summary>
        /// Subscribes before starting the fetch so an early LinkCountChanged is not missed, waits
        /// up to 30 seconds, then unsubscribes before the event object is disposed.
        /// </summary>
        private static void FetchLinkCount(VelriTroDocument document)
        {
            using ManualResetEventSlim fetched = new ManualResetEventSlim();
            EventHandler handler = (s, e) => fetched.Set();
            document.LinkCountChanged += handler;
            document.StartFetchLinkCount();
            Assert.True(fetched.Wait(TimeSpan.FromSeconds(30)), "link count never fetched");
            document.LinkCountChanged -= handler;
        }

        // Jobs 1, 2: a new document is made, reopened with its links; a damaged or missing file is refused.
        [Fact]
        public void Document_CreatedReopensAndADamagedFileIsRefused()
        {
            string path = NewPath();
            VelriTroDocument document = DocumentMacros.CreateDocument(path);
            // The saved link must survive Close and OpenDocument.
            SaveLink(document.VelriTroStorage, "https://example.com/kept");
            document.Close();

            VelriTroDocument reopened = DocumentMacros.OpenDocument(path);
            Assert.NotNull(reopened.VelriTroStorage.LinkEditStorage.OpenLink("https://example.com/kept"));
            reopened.Close();

            byte[] bytes = File.ReadAllBytes(path);
            // Keeps the first 4096 bytes and overwrites the rest with the pattern (byte)(i * 7),
            // so the file is damaged past its start and opening it must throw.
            for (int i = 4096; i < bytes.Length; i++)
                bytes[i] = (byte)(i * 7);
            string damaged = NewPath("damaged.linker");
            File.WriteAllBytes(damaged, bytes);
            Assert.ThrowsAny<Exception>(() => DocumentMacros.OpenDocument(damaged));

            // A path with no file gives FileNotFoundException rather than a new document.
            Assert.Throws<FileNotFoundException>(() => DocumentMacros.OpenDocument(NewPath("missing.linker")));
        }

        // Unlicensed mode: a document above 500 links at its first count cannot be updated or saved; DEMO lifts it.
        [Fact]
        public void Capabilities_UnlicensedLargeStartIsNotUpdatable()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(NewPath());
            // One link over LARGE_START_LINKS, all filed in Bulk so that they count.
            AddLinks(document.VelriTroStorage, VelriTroDocument.LARGE_START_LINKS + 1);
            Assert.False(document.CanSave());   // count not fetched yet

            FetchLinkCount(document);

            // LinkCount reports the fetched count, LARGE_START_LINKS + 1.
            Assert.Equal(VelriTroDocument.LARGE_START_LINKS + 1, document.LinkCount);
            // The first fetched count is over the limit, so the document is a large start and is
            // view only.
            Assert.True(document.LargeStart);
            Assert.False(document.CanUpdate());
            Assert.False(document.CanUpdateOpen());
            Assert.False(document.CanSave());
            Assert.True(document.CanView());

            // DEMO mode lifts the update and save limits for the same count.
            document.ApplicationMode = ApplicationMode.DEMO;
            Assert.True(document.CanUpdate());
            Assert.True(document.CanSave());
            document.Close();
        }

        // The large start is judged on the first count only: a document that grows past 500 stays updatable but is not saved.
        [Fact]
        public void Capabilities_DocumentGrowingPast500KeepsUpdatingButCannotSave()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(NewPath());
            // A first count of 2 is small, which fixes LargeStart as false for this document.
            AddLinks(document.VelriTroStorage, 2);
            FetchLinkCount(document);
            Assert.True(document.CanUpdate());
            Assert.True(document.CanSave());

            // Adds LARGE_START_LINKS more from page2 onwards, for a total of LARGE_START_LINKS +
            // 2.
            AddLinks(document.VelriTroStorage, VelriTroDocument.LARGE_START_LINKS);
            FetchLinkCount(document);

            Assert.Equal(VelriTroDocument.LARGE_START_LINKS + 2, document.LinkCount);
            Assert.False(document.LargeStart);
            Assert.True(document.CanUpdate());
            // LargeStart stays false, so updates go on, but saving is refused now that the count
            // is over the limit.
            Assert.False(document.CanSave());
            document.Close();
        }

        /// <summary>
        /// Three links in all: Example and Nested/Deep in the bar and Other link in other; synced
        /// is empty.
        /// </summary>
        private const string ChromeBookmarks = @"{ ""version"": 1, ""roots"": {
    ""bookmark_bar"": { ""children"": [
        { ""id"": ""5"", ""name"": ""Example"", ""type"": ""url"", ""url"": ""https://example.com/"" },
        { ""children"": [ { ""id"": ""7"", ""name"": ""Deep"", ""type"": ""url"", ""url"": ""https://deep.example.com/page"" } ], ""id"": ""6"", ""name"": ""Nested"", ""type"": ""folder"" } ],
      ""id"": ""1"", ""name"": ""Bookmarks bar"", ""type"": ""folder"" },
    ""other"": { ""children"": [ { ""id"": ""8"", ""name"": ""Other link"", ""type"": ""url"", ""url"": ""https://other.example.com/"" } ], ""id"": ""2"", ""name"": ""Other bookmarks"", ""type"": ""folder"" },
    ""synced"": { ""children"": [], ""id"": ""3"", ""name"": ""Mobile bookmarks"", ""type"": ""folder"" } } }";

        // Job 4: the quick start imports a browser's Bookmarks file into Import\Chrome, keeping its folders.
        [Fact]
        public void QuickStart_ImportsChromeBookmarksUnderImportChrome()
        {
            string bookmarks = Path.Combine(Directory.CreateTempSubdirectory("velritro-chrome").FullName, "Bookmarks");
            File.WriteAllText(bookmarks, ChromeBookmarks);
            VelriTroDocument document = DocumentMacros.CreateDocument(NewPath("My Bookmarks.linker"));

            // Imports the one Bookmarks file as ImportSource.Google under Import\Chrome and waits
            // for the job.
            Run(document.AsyncUpdate.StartImportExtractDirect(new List<string> { bookmarks }, null, ImportSource.Google, @"Import\Chrome", true, null));

            IVelriTroStorage storage = document.VelriTroStorage;
            // The three bookmarks become three links, and the empty synced root adds none.
            Assert.Equal(3, storage.LinkEditStorage.FetchCount());
            // The bar and nested folder names are kept below the import folder.
            Assert.Equal(new[] { "https://deep.example.com/page" }, LinksIn(storage, @"Import\Chrome\Bookmarks bar\Nested"));
            // A link's page name comes from the bookmark name.
            Assert.Equal("Example", storage.LinkEditStorage.OpenLink("https://example.com/").Page.Name);
            document.Close();
        }
            // Job 5: the Landing Zone is made with its two folders and becomes the one the engine pushes to; links and locations go there and back.
        [Fact]
        public void LandingZone_LinksAndLocationsArePushedToItAndPulledBack()
        {
            // CheckDocument creates the file, and the new document becomes
            // DocumentMacrosLZ.LandingZone.
            VelriTroDocument landingZone = DocumentMacrosLZ.CheckDocument(NewPath("LandingZone.linker"));
            VelriTroDocument document = DocumentMacros.CreateDocument(NewPath());
            try
            {
                Assert.Same(landingZone, DocumentMacrosLZ.LandingZone);
                Assert.True(landingZone.LandingZone);
                IVelriTroStorage lz = landingZone.VelriTroStorage;
                // Assert.Empty fails on null, so both folders must exist and be empty.
                Assert.Empty(LinksIn(lz, DocumentMacrosLZ.FOLDER_QUICK_LINKS));
                Assert.Empty(LinksIn(lz, DocumentMacrosLZ.FOLDER_LANDING_ZONE));

                IVelriTroStorage storage = document.VelriTroStorage;
                Folder work = AddFolder(storage, "Work");
                LinkEdit a = SaveLink(storage, "https://a.example.com/", work);
                SaveLink(storage, "https://b.example.com/", work);

                // With true, the pushed link leaves Work, while b stays there.
                Run(document.AsyncUpdate.StartConstructLinksPush(DocumentMacrosLZ.FOLDER_LANDING_ZONE, "Work", new[] { new LinkURL(a) }, true));
                Assert.Equal(new[] { "https://a.example.com/" }, LinksIn(lz, DocumentMacrosLZ.FOLDER_LANDING_ZONE));
                Assert.Equal(new[] { "https://b.example.com/" }, LinksIn(storage, "Work"));

                LinkEdit inZone = lz.LinkEditStorage.OpenLink("https://a.example.com/");
                // Pulling creates Inbox in the document and takes the link out of the zone folder.
                Run(document.AsyncUpdate.StartConstructLinksPull(DocumentMacrosLZ.FOLDER_LANDING_ZONE, "Inbox", new[] { new LinkURL(inZone) }, true));
                Assert.Equal(new[] { "https://a.example.com/" }, LinksIn(storage, "Inbox"));
                Assert.Empty(LinksIn(lz, DocumentMacrosLZ.FOLDER_LANDING_ZONE));

                // Pushing the Work location with false copies its remaining link into Quick Links
                // and leaves Work as it was.
                Run(document.AsyncUpdate.StartConstructLocationPush(DocumentMacrosLZ.FOLDER_QUICK_LINKS, "Work", false));
                Assert.Equal(new[] { "https://b.example.com/" }, LinksIn(lz, DocumentMacrosLZ.FOLDER_QUICK_LINKS));
                Assert.Equal(new[] { "https://b.example.com/" }, LinksIn(storage, "Work"));
            }
            finally
            {
                document.Close();
                landingZone.Close();
                // Clears the static so later tests in the collection do not see a closed document.
                DocumentMacrosLZ.LandingZone = null;
            }
        }

        // The Landing Zone reopens with its links and folders as they were; a file that cannot be opened is replaced by a new one.
        [Fact]
        public void LandingZone_ReopensAsItWasAndADamagedFileIsReplaced()
        {
            string path = NewPath("LandingZone.linker");
            try
            {
                VelriTroDocument first = DocumentMacrosLZ.CheckDocument(path);
                IVelriTroStorage storage = first.VelriTroStorage;
                // Quick Links is used without a null check, so it must already exist in a new
                // zone.
                SaveLink(storage, "https://kept.example.com/", new Location(storage, DocumentMacrosLZ.FOLDER_QUICK_LINKS, false).FolderNavigator.Location);
                first.Close();

                VelriTroDocument second = DocumentMacrosLZ.CheckDocument(path);
                Assert.Equal(new[] { "https://kept.example.com/" }, LinksIn(second.VelriTroStorage, DocumentMacrosLZ.FOLDER_QUICK_LINKS));
                // Reopened, Home still holds exactly its two folders, so reopening adds none
                // twice.
                Assert.Equal(2, second.VelriTroStorage.FolderStorage.FetchChildren(KnownFolder.Home).Count());
                second.Close();

                // Text makes the file unreadable as a database; CheckDocument must then replace it
                // with a fresh zone instead of throwing, and still set the static.
                File.WriteAllText(path, "not a database");
                VelriTroDocument third = DocumentMacrosLZ.CheckDocument(path);
                Assert.Same(third, DocumentMacrosLZ.LandingZone);
                // The replacement starts empty, so the earlier link is gone.
                Assert.Empty(LinksIn(third.VelriTroStorage, DocumentMacrosLZ.FOLDER_QUICK_LINKS));
                third.Close();
            }
            finally
            {
                // Clears the static even when an assertion above fails.
                DocumentMacrosLZ.LandingZone = null;
            }
        }

        // Job 6: EditLink saves the link, its note, folders and (existing) tags; the edit window fetches them back.
        [Fact]
        public void LinkEdit_SavedWithNoteFoldersTagsAndRatingIsFetchedForEditing()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(NewPath());
            document.VelriTroStorage.TagStorage.AddItem(Tag.Create("news", 1));

            ILinkStorage linkStorage = document.OpenLinkStorage();
            LinkEdit link = linkStorage.OpenCreateLink("https://example.com/story", out bool created);
            Assert.True(created);
            link.Page.Name = "Story";
            link.Page.Description = "About it";
            link.Page.Rating = 4;
            linkStorage.SaveLink(link);
            linkStorage.UpdateNote(link, "remember");
            ContextLink context = new ContextLink(new ContextLocation(document.VelriTroStorage), link);
            context.SetFolderPaths(new[] { @"Reading\Later" }, true);
            context.SetTagNames(new[] { "news" }, true);
            // UpdateLocations applies the folder path and tag name set above; 2 is expected for
            // this one path and one tag.
            Assert.Equal(2, context.UpdateLocations());

            // Fetches the link back, with both flags on, as used for editing.
            var result = Run(document.AsyncRead.StartFetchLinkEdit(new LinkURL("https://example.com/story"), true, true));

            Assert.Equal("Story", result.Link.Page.Name);
            Assert.Equal("About it", result.Link.Page.Description);
            Assert.Equal(4, result.Link.Page.Rating);
            Assert.Equal("remember", result.PageNote.Note);
            // The folder path given with a backslash comes back joined with the platform
            // separator.
            Assert.Equal(new[] { Path.Combine("Reading", "Later") }, result.ListFolders);
            Assert.Equal(new[] { "news" }, result.ListTags);
            document.Close();
        }

        // Job 6: the Quick Add Text panel sends the typed text to the link list once there is text and an updatable document.
        [Fact]
        public void QuickAddText_SendsTheTypedTextWhenTheDocumentMayBeUpdated()
        {
            ZoneArea zone = new ZoneArea(ZoneApplication.Current);
            List<string> sent = new List<string>();
            // Captures each MsgAddLinksText the panel sends through the zone's mediator.
            zone.Mediator.Register<MsgAddLinksText>(sent, (sender, message) => { sent.Add(message.SourceText); return true; });
            PanelQuickAddTextModel panel = new PanelQuickAddTextModel(zone);

            panel.Text = "https://example.com/";
            // There is text but no document yet, so the command is disabled.
            Assert.False(panel.CommandAddText.CanExecute(null));
            // Setting a new document in the zone's Registery enables the command.
            VelriTroDocument document = zone.Registery.Set(DocumentMacros.CreateDocument(NewPath()));
            Assert.True(panel.CommandAddText.CanExecute(null));
            panel.CommandAddText.Execute(null);

            Assert.Equal(new[] { "https://example.com/" }, sent);
            // After sending, the command is disabled again while the document is still set.
            Assert.False(panel.CommandAddText.CanExecute(null));
            document.Close();
        }

        // Job 7: move and add links to a folder, tag and rate them, delete them from a folder view.
        [Fact]
        public void LinkCommands_MoveAddTagRateAndDelete()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(NewPath());
            IVelriTroStorage storage = document.VelriTroStorage;
            Folder work = AddFolder(storage, "Work");
            AddFolder(storage, "Archive");
            Tag tag = storage.TagStorage.AddItem(Tag.Create("later", 1));
            LinkEdit a = SaveLink(storage, "https://a.example.com/", work);
            LinkEdit b = SaveLink(storage, "https://b.example.com/", work);
            LinkEdit c = SaveLink(storage, "https://c.example.com/", work);

            // With true, a leaves Work for Archive; with false, b is added to Archive and stays in
            // Work.
            Run(document.AsyncUpdate.StartMoveLinks("Work", "Archive", new[] { new LinkURL(a) }, true, false));
            Run(document.AsyncUpdate.StartMoveLinks("Work", "Archive", new[] { new LinkURL(b) }, false, false));
            Assert.Equal(new[] { "https://a.example.com/", "https://b.example.com/" }, LinksIn(storage, "Archive"));
            Assert.Equal(new[] { "https://b.example.com/", "https://c.example.com/" }, LinksIn(storage, "Work"));

            // True adds the tag to a and b; false then removes it from b alone.
            Run(document.AsyncUpdate.StartUpdateLinkTags(new[] { new LinkURL(a), new LinkURL(b) }, new[] { tag }, true));
            Run(document.AsyncUpdate.StartUpdateLinkTags(new[] { new LinkURL(b) }, new[] { tag }, false));
            Assert.Equal(new[] { tag.ID }, storage.LinkTagStorage.FetchTagIDs(a.Page.ID));
            Assert.Empty(storage.LinkTagStorage.FetchTagIDs(b.Page.ID));

            Run(document.AsyncUpdate.StartUpdateLinkRating(new[] { new LinkURL(a) }, true, 5));
            Assert.Equal(5, storage.LinkEditStorage.OpenLink(a).Page.Rating);
            // A null rating clears the stored one.
            Run(document.AsyncUpdate.StartUpdateLinkRating(new[] { new LinkURL(a) }, true, null));
            Assert.Null(storage.LinkEditStorage.OpenLink(a).Page.Rating);

            // Deleting through a Work selection removes c from Work.
            Run(document.AsyncUpdate.StartDeleteLinks(new SourceSelection(work, "Work"), new[] { new LinkURL(c) }));
            Assert.Equal(new[] { "https://b.example.com/" }, LinksIn(storage, "Work"));
            document.Close();
        }

        // Job 7: a link's tags, note, page information, stored content and history are cleared on their own.
        [Fact]
        public void LinkCommands_DeleteTagsNotesMetaContentAndLog()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(NewPath());
            IVelriTroStorage storage = document.VelriTroStorage;
            Tag tag = storage.TagStorage.AddItem(Tag.Create("later", 1));
            LinkEdit link = SaveLink(storage, "https://a.example.com/", AddFolder(storage, "Work"));
            ILinkStorage links = storage.LinkEditStorage;
            storage.LinkTagStorage.UpdateTags(link.Page.ID, new[] { tag.ID }, false);
            links.UpdateNote(link, "a note");
            links.AddMeta(link, new[] { new OnlineMeta(link) { MetaID = "description", Value = "about" } });
            links.UpdateContent(link, "<p>page</p>", LinkContentType.Page);
            links.AddLog(link, LinkLogType.System, "something happened");
            LinkURL[] selected = { new LinkURL(link) };

            // Each job clears one kind of data, and the link itself must remain afterwards.
            Run(document.AsyncUpdate.StartDeleteLinksTags(selected));
            Run(document.AsyncUpdate.StartDeleteLinksNotes(selected));
            Run(document.AsyncUpdate.StartDeleteLinksMeta(selected));
            Run(document.AsyncUpdate.StartDeleteLinksContent(selected));
            Run(document.AsyncUpdate.StartDeleteLinksLog(selected));

            Assert.Empty(storage.LinkTagStorage.FetchTagIDs(link.Page.ID));
            Assert.True(string.IsNullOrEmpty(links.FetchNote(link)?.Note));
            Assert.Empty(links.FetchMeta(link));
            Assert.Null(links.FetchContent(link, LinkContentType.Page));
            // Clearing the history leaves one system entry recording it.
            Assert.Equal(new[] { "History cleared." }, links.FetchLog(link).Where(l => l.Type == LinkLogType.System).Select(l => l.Entry));
            Assert.NotNull(links.OpenLink(link));
            document.Close();
        }

        // Job 8: site links and online links take the place of the links (moved) with their folders, tags and note.
        [Fact]
        public void LinkCommands_MakeSiteAndOnlineLinks()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(NewPath());
            IVelriTroStorage storage = document.VelriTroStorage;
            Tag tag = storage.TagStorage.AddItem(Tag.Create("later", 1));
            LinkEdit deep = SaveLink(storage, "https://example.com/deep/page", AddFolder(storage, "Work"));
            storage.LinkTagStorage.UpdateTags(deep.Page.ID, new[] { tag.ID }, false);
            storage.LinkEditStorage.UpdateNote(deep, "kept");

            // The deep page link is replaced by its site link, returned in site.Links.
            var site = Run(document.AsyncUpdate.StartMakeDomainLinks(new[] { new LinkURL(deep) }, true));

            LinkEdit siteLink = storage.LinkEditStorage.OpenLink(site.Links.Single());
            // The site link takes the deep link's place in Work and keeps its tag and note, while
            // the deep URL is gone.
            Assert.Equal(new[] { siteLink.FullPath }, LinksIn(storage, "Work"));
            Assert.Equal(new[] { tag.ID }, storage.LinkTagStorage.FetchTagIDs(siteLink.Page.ID));
            Assert.Equal("kept", storage.LinkEditStorage.FetchNote(siteLink).Note);
            Assert.Null(storage.LinkEditStorage.OpenLink("https://example.com/deep/page"));

            LinkEdit moved = SaveLink(storage, "http://old.example.com/a", storage.FolderStorage.GetChild(KnownFolder.Home, "Work"));
            moved.UpdateOnlineLocation("https://new.example.com/b");   // as the online check records a redirect
            storage.LinkEditStorage.SaveLink(moved);
            LinkEdit neverChecked = SaveLink(storage, "https://unchecked.example.com/c", storage.FolderStorage.GetChild(KnownFolder.Home, "Work"));

            // Only a link with a recorded online location is replaced; the unchecked one stays and
            // is left out of the result.
            var online = Run(document.AsyncUpdate.StartMakeOnlineLinks(new[] { new LinkURL(moved), new LinkURL(neverChecked) }, true));

            Assert.Equal(new[] { "https://new.example.com/b" }, online.Links.Select(l => l.FullPath));
            Assert.Contains("https://new.example.com/b", LinksIn(storage, "Work"));
            Assert.Null(storage.LinkEditStorage.OpenLink("http://old.example.com/a"));
            Assert.NotNull(storage.LinkEditStorage.OpenLink("https://unchecked.example.com/c"));
            document.Close();
        }
    }
}
