/*
 * Runs the engine's import and export jobs end to end against real files in temporary folders. An
 * import first extracts a source into a preview collection of links. An import update then writes
 * that collection into a document under a named folder and tags, and the results are read back
 * through the document's storage. The helpers create a document with given tags, wait on a tracker
 * and fail with its error, and turn a link's folders into sorted paths below Home. Tests that
 * replace the landing-zone document put the previous one back before they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using VelriTro.Engine.Actions.Exchange.Import.General;
using VelriTro.Engine.Actions.Exchange.Import.Preview;
using VelriTro.Engine.Actions.Update.Construct;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Export.Helper;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.ExchangeEdit.Configuration;
using VelriTro.Engine.ExchangeEdit.Container;
using VelriTro.Engine.ExchangeEdit.Interface;
using VelriTro.Engine.ExchangeEdit.Macro;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Windows.COMWrapper.Outlook;
using Xunit;

namespace VelriTro.Tests
{
    [Collection("LandingZone")] // DocumentMacrosLZ.LandingZone is one static value
    public class ExchangeJobTests
    {
        /// <summary>
        /// A Netscape bookmark file with one link inside a Dev folder. The tests expect that folder
        /// to be rebuilt below the target folder. The direct-import test removes its newlines to
        /// make a one-line file.
        /// </summary>
        private const string Netscape = "<!DOCTYPE NETSCAPE-Bookmark-file-1>\n<TITLE>Bookmarks</TITLE>\n<DL><p>\n<DT><H3>Dev</H3>\n<DL><p>\n<DT><A HREF=\"https://ns.example.com/\">NS link</A>\n</DL><p>\n</DL><p>\n";

        /// <summary>
        /// xUnit creates a new instance for each test, so the service is registered again before
        /// every test.
        /// </summary>
        public ExchangeJobTests()
        {
            // As the program does at start.
            ZoneApplication.Current.Services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
        }

        /// <summary>
        /// Each test gets its own temporary directory, so documents, source files and inbox files
        /// never collide between tests.
        /// </summary>
        private static string NewFolder() => Directory.CreateTempSubdirectory("velritro-exchange").FullName;

        /// <summary>
        /// The named tags are added before any import, so the tags that imports or exports name
        /// later already exist in the document.
        /// </summary>
        private static VelriTroDocument NewDocument(string folder, params string[] tags)
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(Path.Combine(folder, "test.linker"));
            foreach (string tag in tags)
            {
                document.VelriTroStorage.TagStorage.AddItem(Tag.Create(tag, 1));
            }
            return document;
        }

        /// <summary>
        /// Blocks until the background job ends and fails the test with the job's error text if it
        /// did not succeed; otherwise it returns the job's result. Every job in this class goes
        /// through here except the Outlook one, which is expected to fail.
        /// </summary>
        private static T Run<T>(ITracker<T> tracker)
        {
            tracker.Wait();
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            return tracker.Result;
        }

        /// <summary>The folder paths (below Home) of a stored link.</summary>
        private static string[] FolderPaths(VelriTroDocument document, string url)
        {
            IVelriTroStorage storage = document.VelriTroStorage;
            LinkEdit link = storage.LinkEditStorage.OpenLink(url);
            // A link that was not stored fails here, instead of later as a null reference.
            Assert.NotNull(link);
            // Each folder path is joined with slashes without the Home entry, so a link in
            // Home/Reading/Dev gives "Reading/Dev". The paths are sorted so they compare in a
            // fixed order with the expected arrays.
            return storage.LinkFolderStorage.FetchFolders(link.Page.ID)
                .Select(f => string.Join("/", storage.FolderStorage.FetchPath(f.ID).Where(p => p.ID != KnownFolder.Home).Select(p => p.Name)))
                .OrderBy(p => p).ToArray();
        }

        [Fact]
        public void ImportFiles_PreviewsEveryKindThenImportsIntoTheChosenFolderAndTags()
        {
            string folder = NewFolder();
            string source = Directory.CreateDirectory(Path.Combine(folder, "source")).FullName;
            // The source directory gets one file of each readable kind, and each link's host
            // starts with a label naming its kind, so the preview can be checked per kind.
            File.WriteAllText(Path.Combine(source, "bookmarks.html"), Netscape);
            File.WriteAllText(Path.Combine(source, "page.htm"), "<html><body><a href=\"https://html.example.com/\">Html link</a></body></html>");
            File.WriteAllText(Path.Combine(source, "links.lmd"), "<?xml version=\"1.0\"?><linkman><node type=\"link\"><tit>Linkman</tit><url>https://lmd.example.com/</url></node></linkman>");
            File.WriteAllText(Path.Combine(source, "Shortcut.url"), "[InternetShortcut]\r\nURL=https://url.example.com/\r\n");
            File.WriteAllText(Path.Combine(source, "data.lnkxch"), "<?xml version=\"1.0\"?><Links><Link URL=\"https://xch.example.com/\" Name=\"Exchange\"></Link></Links>");
            // Text files are scanned for addresses inside running text.
            File.WriteAllText(Path.Combine(source, "notes.txt"), "see https://text.example.com/ today");
            // A zip is known by its header, whatever its name.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(source, "packed.bin"), ZipArchiveMode.Create))
            {
                using StreamWriter entry = new StreamWriter(zip.CreateEntry("inner.txt").Open());
                entry.Write("https://zip.example.com/");
            }
            VelriTroDocument document = NewDocument(folder, "imported");

            // A Directory extraction reads every file in the given folder and returns only a
            // preview collection; nothing reaches the document yet.
            LinkExCollection preview = Run(AsyncExchangeShared.StartImportExtract(new[] { source }, null, ImportSource.Directory, null)).Links;
            // The first host label of each link, sorted, must list exactly one link for each file
            // kind, the zip's inner text entry included.
            Assert.Equal(new[] { "html", "lmd", "ns", "text", "url", "xch", "zip" },
                preview.Select(l => new Uri(l.PageURL).Host.Split('.')[0]).OrderBy(h => h));

            // Writes every previewed link into folder Reading and tags it with the existing tag
            // imported.
            Run(document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(preview, true), "Reading", "#imported", null));

            Assert.Equal(new[] { "Reading" }, FolderPaths(document, "https://url.example.com/"));
            // A text file's link lands in a subfolder named after the file, while the shortcut's
            // link goes straight into Reading.
            Assert.Equal(new[] { "Reading/notes.txt" }, FolderPaths(document, "https://text.example.com/"));
            // The Dev folder from the Netscape file is rebuilt below the target folder.
            Assert.Equal(new[] { "Reading/Dev" }, FolderPaths(document, "https://ns.example.com/"));
            LinkEdit link = document.VelriTroStorage.LinkEditStorage.OpenLink("https://url.example.com/");
            Tag tag = document.VelriTroStorage.TagStorage.FindItem("imported");
            // The tag comes from the name given to the import, since none of the source files name
            // it.
            Assert.Contains(tag.ID, document.VelriTroStorage.LinkTagStorage.FetchTagIDs(link.Page.ID));
            document.Close();
        }

        [Fact]
        public void ImportChrome_ReadsEveryRootIntoFoldersOfTheDocument()
        {
            string folder = NewFolder();
            string bookmarks = Path.Combine(folder, "Bookmarks");
            // The Chrome bookmarks text is shared with the browser reader tests.
            File.WriteAllText(bookmarks, BrowserReaderTests.ChromeBookmarks);
            VelriTroDocument document = NewDocument(folder);

            LinkExCollection preview = Run(AsyncExchangeShared.StartImportExtract(new[] { bookmarks }, null, ImportSource.Chrome, null)).Links;
            Run(document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(preview, true), "Chrome", null, null));

            // The bookmark bar root becomes a "Bookmarks bar" folder, with nested Chrome folders
            // kept below it inside the target folder.
            Assert.Equal(new[] { "Chrome/Bookmarks bar/Nested" }, FolderPaths(document, "https://deep.example.com/page"));
            // A link under the synced root lands in a "Synced bookmarks" folder of its own.
            Assert.Equal(new[] { "Chrome/Synced bookmarks" }, FolderPaths(document, "https://mobile.example.com/"));
            Assert.Equal("Example", document.VelriTroStorage.LinkEditStorage.OpenLink("https://example.com/").Page.Name);
            document.Close();
        }

        [Fact]
        public void ImportFirefox_KeepsFoldersTagsAndDescriptions()
        {
            string folder = NewFolder();
            string places = Path.Combine(folder, "places.sqlite");
            // Writes a Firefox places database file for the extraction to read.
            BrowserReaderTests.WritePlaces(places);
            VelriTroDocument document = NewDocument(folder, "news");

            LinkExCollection preview = Run(AsyncExchangeShared.StartImportExtract(new[] { places }, null, ImportSource.Firefox, null)).Links;
            Run(document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(preview, true), "Firefox", null, null));

            // A toolbar folder and its Dev subfolder are kept below the Firefox target folder.
            Assert.Equal(new[] { "Firefox/toolbar/Dev" }, FolderPaths(document, "https://alpha.example.com/"));
            LinkEdit alpha = document.VelriTroStorage.LinkEditStorage.OpenLink("https://alpha.example.com/");
            // The bookmark's title and description both become fields of the stored page.
            Assert.Equal(("Alpha", "The alpha site"), (alpha.Page.Name, alpha.Page.Description));
            // The Firefox tag must resolve to the existing news tag and be the link's only tag.
            Assert.Equal(new[] { document.VelriTroStorage.TagStorage.FindItem("news").ID }, document.VelriTroStorage.LinkTagStorage.FetchTagIDs(alpha.Page.ID));
            document.Close();
        }

        [Fact]
        public void ImportCSV_PreviewsTheTableThenImportsByTheColumnMap()
        {
            string folder = NewFolder();
            string csv = Path.Combine(folder, "links.csv");
            File.WriteAllText(csv, "Name,Address,Tag\nAlpha,https://alpha.example.com/,news\nBeta,https://beta.example.com/,news\n");
            VelriTroDocument document = NewDocument(folder, "news");
            // With HasHeader set, the first line supplies the column names and is not counted as a
            // data row.
            ConfigurationCSV configuration = new ConfigurationCSV { HasHeader = true };
            IAdapter adapter = AdapterMacros.CreateAdaptor(configuration, new FileContainer(csv));

            // The raw text preview is read through CreateEmptyAdaptor, while the parsed table
            // below uses the adapter made above; each reads at most ten rows.
            string text = Run(Background.Messenger.Start<LoadBufferFileAction, LoadBufferFileParams, LoadBufferFileResult>(new LoadBufferFileParams { Source = AdapterMacros.CreateEmptyAdaptor(configuration, new FileContainer(csv)), RowCount = 10 }, null)).FileText;
            Assert.StartsWith("Name,Address,Tag", text);
            Table table = Run(Background.Messenger.Start<LoadBufferTableAction, LoadBufferTableParams, LoadBufferTableResult>(new LoadBufferTableParams { Source = adapter, RowCount = 10 }, null)).Result;
            Assert.Equal(new[] { "Name", "Address", "Tag" }, table.Columns.Select(c => c.Name));
            // Row 1 is the Beta line because the header is not a row, and column 1 is Address.
            Assert.Equal("https://beta.example.com/", table.Rows[1][table.Columns[1]]);

            // Each field is mapped to an array of zero-based column indices: URL from Address,
            // Name from Name and Tags from Tag.
            var map = new Dictionary<string, int[]> { ["URL"] = new[] { 1 }, ["Name"] = new[] { 0 }, ["Tags"] = new[] { 2 } };
            LinkExCollection links = Run(AsyncExchangeShared.StartImportCSV(new[] { csv }, null, configuration, map, null)).Links;
            Run(document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(links, true), "CSV", null, null));

            LinkEdit beta = document.VelriTroStorage.LinkEditStorage.OpenLink("https://beta.example.com/");
            Assert.Equal("Beta", beta.Page.Name);
            Assert.Equal(new[] { "CSV" }, FolderPaths(document, "https://beta.example.com/"));
            // Both rows name the news tag, which already exists, so Beta carries exactly one tag.
            Assert.Single(document.VelriTroStorage.LinkTagStorage.FetchTagIDs(beta.Page.ID));
            document.Close();
        }

        [Fact]
        public void ImportOutlook_ReportsThatOutlookIsNotAvailable()
        {
            // Outlook is expected to be unavailable here, so the job is waited on directly and its
            // failure is checked instead of going through Run.
            var tracker = AsyncExchangeShared.StartImportExtract(new[] { @"\\Mailbox\Inbox" }, null, ImportSource.Outlook, null);
            tracker.Wait();

            // The tracker must report failure and hold an OutlookNotAvailableException as its
            // error.
            Assert.False(tracker.IsSucessful());
            Assert.IsType<OutlookNotAvailableException>(tracker.Error);
        }

        [Fact]
        public void ImportTags_AddsTheListedTags()
        {
            VelriTroDocument document = NewDocument(NewFolder(), "kept");

            // As the Import Tags window makes them: each with a new ID.
            Tag[] tags = { Tag.Create("alpha", 1), Tag.Create("beta", 2) };
            tags[0].ID = Guid.NewGuid();
            tags[1].ID = Guid.NewGuid();

            Run(document.AsyncUpdate.StartImportTags(new ReadOnlySet<Tag>(tags, true), null));

            // The two imported tags are added next to the existing kept tag; sorting by name keeps
            // the expected order fixed.
            Assert.Equal(new[] { "alpha", "beta", "kept" }, document.VelriTroStorage.TagStorage.FetchAll().Select(t => t.Name).OrderBy(n => n));
            document.Close();
        }

        [Fact]
        public void ImportExchange_EncryptsSecretNotesWithTheDocumentsPassword()
        {
            string folder = NewFolder();
            string exchange = Path.Combine(folder, "links.lnkxch");
            // The link has a plain note, a secret note and a tag, and sits in a Work folder of the
            // exchange file.
            File.WriteAllText(exchange, "<?xml version=\"1.0\"?><Links><Folder Name=\"Work\"><Link URL=\"https://secret.example.com/\" Name=\"Secret\">"
                + "<PageNote>plain words</PageNote><PageNoteSecret>hidden words</PageNoteSecret><Tags>alpha</Tags></Link></Folder></Links>");
            VelriTroDocument document = NewDocument(folder, "alpha");
            // The document needs a password so that the secret note can be encrypted on import.
            Assert.True(document.Secrets.SetPassword("pass word"));

            LinkExCollection preview = Run(AsyncExchangeShared.StartImportExtract(new[] { exchange }, null, ImportSource.SingleFile, null)).Links;
            // Empty folder and tag names are passed, so the Work folder is expected directly below
            // Home and no extra tag is added.
            Run(document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(preview, true), string.Empty, string.Empty, null));

            LinkEdit link = document.VelriTroStorage.LinkEditStorage.OpenLink("https://secret.example.com/");
            PageNote note = document.VelriTroStorage.LinkEditStorage.FetchNote(link);
            Assert.Equal("plain words", note.Note);
            // The stored secret bytes must not show the plain words when read as UTF-8, yet must
            // decrypt back to them with the document's password.
            Assert.DoesNotContain("hidden", System.Text.Encoding.UTF8.GetString(note.NoteSecret));
            Assert.Equal("hidden words", document.Secrets.DecryptMessage(note.NoteSecret));
            Assert.Equal(new[] { "Work" }, FolderPaths(document, "https://secret.example.com/"));
            document.Close();
        }

        [Fact]
        public void ImportDirect_OneLineNetscapeExchangeWithABadURLAndChromeWithoutARoot()
        {
            string folder = NewFolder();
            string netscape = Path.Combine(folder, "one-line.html");
            // Removing every newline puts the whole Netscape file on one line, which must still
            // yield its Dev folder.
            File.WriteAllText(netscape, Netscape.Replace("\n", string.Empty));
            string exchange = Path.Combine(folder, "bad.lnkxch");
            // The exchange file holds an unreadable address, a normal link and a self-closing
            // empty link.
            File.WriteAllText(exchange, "<?xml version=\"1.0\"?><Links><Link URL=\"not a link\" Name=\"Bad\"></Link><Link URL=\"https://good.example.com/\" Name=\"Good\"></Link><Link URL=\"https://empty.example.com/\" Name=\"Empty\"/></Links>");
            string chrome = Path.Combine(folder, "Bookmarks");
            // The Chrome file has only the bookmark bar root, so the reader must cope without the
            // other roots.
            File.WriteAllText(chrome, @"{ ""roots"": { ""bookmark_bar"": { ""children"": [ { ""id"": ""2"", ""name"": ""Bar"", ""type"": ""url"", ""url"": ""https://bar.example.com/"" } ], ""id"": ""1"", ""name"": ""Bar"", ""type"": ""folder"" } }, ""version"": 1 }");
            VelriTroDocument document = NewDocument(folder);

            // The direct import extracts and writes in one job into folder Quick, with no separate
            // preview step.
            Run(document.AsyncUpdate.StartImportExtractDirect(new List<string> { netscape, exchange }, null, ImportSource.File, "Quick", true, null));
            Run(document.AsyncUpdate.StartImportExtractDirect(new List<string> { chrome }, null, ImportSource.Chrome, "Quick", true, null));

            Assert.Equal(new[] { "Quick/Dev" }, FolderPaths(document, "https://ns.example.com/"));
            // Good and Empty are checked by name to show that the links listed after the
            // unreadable address were still imported.
            Assert.Equal("Good", document.VelriTroStorage.LinkEditStorage.OpenLink("https://good.example.com/").Page.Name);
            Assert.Equal("Empty", document.VelriTroStorage.LinkEditStorage.OpenLink("https://empty.example.com/").Page.Name);
            // The Chrome import into the same Quick folder sits next to the earlier import and
            // does not replace it.
            Assert.Equal(new[] { "Quick/Bookmarks bar" }, FolderPaths(document, "https://bar.example.com/"));
            document.Close();
        }

        [Fact]
        public void BrowserInbox_HostProcessMessagesLandInTheLandingZoneAndTheirFilesGo()
        {
            string folder = NewFolder();
            // The message is serialized once more, so the frame carries a JSON string whose text
            // is the message object.
            string message = "{\"location\":\"https://inbox.example.com/\",\"text\":\"https://inbox.example.com/\"}";
            // The host process must exit with code 0 and leave exactly one JSON file in the
            // Browser Links folder.
            Assert.Equal(0, HostProcessTests.RunHost(folder, HostProcessTests.Frame(System.Text.Json.JsonSerializer.Serialize(message))).ExitCode);
            string inbox = Path.Combine(folder, "Browser Links");
            Assert.Single(Directory.GetFiles(inbox, "*.json"));
            VelriTroDocument document = NewDocument(folder, "browser");
            // The current landing zone is saved here and restored in the finally block, so later
            // tests see the value they had before.
            VelriTroDocument previous = DocumentMacrosLZ.LandingZone;
            VelriTroDocument landingZone = DocumentMacrosLZ.CreateDocument(Path.Combine(folder, "lz.linker"));
            DocumentMacrosLZ.LandingZone = landingZone;
            // The browser tag is added to the landing-zone document, where the links are written,
            // not to the main document.
            landingZone.VelriTroStorage.TagStorage.AddItem(Tag.Create("browser", 1));
            try
            {
                ConstructBrowserLinksResult result = Run(document.AsyncUpdate.StartConstructBrowserLinks(inbox, "#browser", null));

                // One message gives one link, which must land in the Landing Zone folder of the
                // landing-zone document.
                Assert.Equal(1, result.LinkCount);
                Assert.Equal(new[] { "Landing Zone" }, FolderPaths(landingZone, "https://inbox.example.com/"));
                // Once the link is read in, the inbox folder must hold no files at all.
                Assert.Empty(Directory.GetFiles(inbox));
            }
            finally
            {
                DocumentMacrosLZ.LandingZone = previous;
                landingZone.Close();
                document.Close();
            }
        }

        [Fact]
        public void Export_EachFormatAndSourceToAFileOrAStringAndNetscapeImportsBack()
        {
            string folder = NewFolder();
            VelriTroDocument document = NewDocument(folder, "news");
            IVelriTroStorage storage = document.VelriTroStorage;
            // Builds Home/Reading/Deep so that the folder export below can be checked to include
            // subfolders.
            Folder reading = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Reading"));
            Folder deep = storage.FolderStorage.AddItem(reading.ID, Folder.Create(reading.ID, "Deep"));
            // Creates or opens a link, names and saves it, and places it in a folder only when one
            // is given.
            LinkEdit Add(string url, string name, Folder into)
            {
                LinkEdit link = storage.LinkEditStorage.OpenCreateLink(url, out bool _);
                link.Page.Name = name;
                storage.LinkEditStorage.SaveLink(link);
                if (into != null)
                {
                    storage.LinkFolderStorage.UpdateFolders(link.Page.ID, new[] { into.ID }, true);
                }
                return link;
            }
            LinkEdit alpha = Add("https://a.example.com/", "Alpha", reading);
            alpha.Page.Description = "About alpha";
            storage.LinkEditStorage.SaveLink(alpha);
            // Only Alpha gets the news tag, so the tag export can tell Alpha and Beta apart.
            storage.LinkTagStorage.UpdateTags(alpha.Page.ID, new[] { storage.TagStorage.FindItem("news").ID }, true);
            LinkEdit beta = Add("https://b.example.com/", "Beta", deep);
            // Gamma is placed in Home, outside Reading, so the folder export must leave it out.
            Add("https://c.example.com/", "Gamma", Folder.CreateHome());
            // Stored page content for Alpha is what the Content export is expected to show.
            storage.LinkEditStorage.UpdateContent(alpha, "<p>Stored words</p>", LinkContentType.LocalizedContent);
            // Delta exists only in the landing-zone document, so the landing-zone export must show
            // Delta and not Alpha.
            VelriTroDocument landingZone = DocumentMacrosLZ.CreateDocument(Path.Combine(folder, "lz.linker"));
            LinkEdit delta = landingZone.VelriTroStorage.LinkEditStorage.OpenCreateLink("https://d.example.com/", out bool _);
            delta.Page.Name = "Delta";
            landingZone.VelriTroStorage.LinkEditStorage.SaveLink(delta);
            VelriTroDocument previous = DocumentMacrosLZ.LandingZone;
            DocumentMacrosLZ.LandingZone = landingZone;
            // With no target, each export's text is read from the job's Output.
            string Export(ExportFormat format, ExportSource source, string sourcePath = null, LinkURL[] selected = null, string target = null)
                => Run(document.AsyncUpdate.StartExport(selected, source, sourcePath, target, format, true, new ExportOptions(), null)).Output;

            foreach (ExportFormat format in new[] { ExportFormat.HTML, ExportFormat.XML, ExportFormat.VelriTro, ExportFormat.CSV, ExportFormat.Content })
            {
                string output = Export(format, ExportSource.Document);
                // Every format must contain Alpha; the Content format must also contain Alpha's
                // stored words, and the others must contain Gamma.
                Assert.True(output.Contains("Alpha") && output.Contains(format == ExportFormat.Content ? "Stored words" : "Gamma"), format + ": " + output);
            }
            string bySelection = Export(ExportFormat.CSV, ExportSource.Selection, selected: new[] { new LinkURL(beta) });
            Assert.True(bySelection.Contains("Beta") && !bySelection.Contains("Alpha"), bySelection);
            string byFolder = Export(ExportFormat.CSV, ExportSource.Folder, "Reading");
            // Exporting Reading includes Beta from its Deep subfolder but not Gamma from Home.
            Assert.True(byFolder.Contains("Beta") && !byFolder.Contains("Gamma"), byFolder);
            string byTag = Export(ExportFormat.CSV, ExportSource.Tags, "#news");
            Assert.True(byTag.Contains("Alpha") && !byTag.Contains("Beta"), byTag);
            string fromLandingZone = Export(ExportFormat.CSV, ExportSource.LandingZone);
            // The landing zone is put back before the assertion, so a failed assertion cannot
            // leave the static value changed.
            DocumentMacrosLZ.LandingZone = previous;
            landingZone.Close();
            Assert.True(fromLandingZone.Contains("Delta") && !fromLandingZone.Contains("Alpha"), fromLandingZone);

            string file = Path.Combine(folder, "bookmarks.html");
            // With a target path, the Netscape export writes a file, which is then imported into a
            // new document.
            Export(ExportFormat.HTMLNetScape, ExportSource.Document, target: file);
            VelriTroDocument copy = DocumentMacros.CreateDocument(Path.Combine(folder, "copy.linker"));
            LinkExCollection preview = Run(AsyncExchangeShared.StartImportExtract(new[] { file }, null, ImportSource.File, null)).Links;
            Run(copy.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(preview, true), string.Empty, string.Empty, null));
            // The round trip keeps the Reading/Deep nesting, and Gamma from Home comes back with
            // no folder at all.
            Assert.Equal(new[] { "Reading/Deep" }, FolderPaths(copy, "https://b.example.com/"));
            Assert.Empty(FolderPaths(copy, "https://c.example.com/"));
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, preview.Select(l => l.Name).OrderBy(n => n));
            // Alpha's description comes back as page description metadata in the preview.
            Assert.Equal("About alpha", preview.Single(l => l.Name == "Alpha").MetaData.GetValue<string>(MetaID.PageDescription, string.Empty));
            copy.Close();
            document.Close();
        }
    }
}
