/*
 * Checks the two browser readers against files built in temporary folders. ChromeStorage parses a
 * JSON Bookmarks file into a BookmarkStore with bookmark_bar, other and synced roots.
 * FirefoxStorage reads links, folder paths, tags and annotations out of a places.sqlite database
 * written by WritePlaces. The lookup tests point XDG_DATA_HOME or XDG_CONFIG_HOME at a temporary
 * home, where .NET on Unix resolves LocalApplicationData and ApplicationData, and restore the
 * variable in finally. The "Environment" collection stops xUnit from running these tests in
 * parallel with others in that collection while the process-wide variables are changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelriTro.Storage.Chrome.Contract.Constants;
using VelriTro.Storage.Chrome.Contract.Model;
using VelriTro.Storage.Chrome.Contract.Model.Common;
using VelriTro.Storage.Chrome.Persistence;
using VelriTro.Storage.FireFox.Contract.Model;
using VelriTro.Storage.FireFox.Persistence;
using Microsoft.Data.Sqlite;
using Xunit;

namespace VelriTro.Tests
{
    [Collection("Environment")]
    public class BrowserReaderTests
    {
        /// <summary>
        /// Fixture with all three roots, a folder nested in the bar, and extra keys (checksum,
        /// sync_metadata, meta_info, date_last_used) that the reader has to tolerate; ids and dates
        /// are quoted digit strings.
        /// </summary>
        internal const string ChromeBookmarks = @"{
  ""checksum"": ""0f1e"", ""version"": 1, ""sync_metadata"": ""CgA="",
  ""roots"": {
    ""bookmark_bar"": { ""children"": [
        { ""date_added"": ""13345678901234567"", ""date_last_used"": ""0"", ""guid"": ""a1"", ""id"": ""5"", ""name"": ""Example"", ""type"": ""url"", ""url"": ""https://example.com/"", ""meta_info"": { ""power_bookmark_meta"": """" } },
        { ""children"": [ { ""id"": ""7"", ""name"": ""Deep"", ""type"": ""url"", ""url"": ""https://deep.example.com/page"" } ],
          ""date_added"": ""13345678901234568"", ""date_modified"": ""0"", ""guid"": ""b2"", ""id"": ""6"", ""name"": ""Nested"", ""type"": ""folder"" } ],
      ""date_added"": ""13345678901234560"", ""guid"": ""r1"", ""id"": ""1"", ""name"": ""Bookmarks bar"", ""type"": ""folder"" },
    ""other"": { ""children"": [ { ""id"": ""8"", ""name"": ""Other link"", ""type"": ""url"", ""url"": ""https://other.example.com/"" } ], ""id"": ""2"", ""name"": ""Other bookmarks"", ""type"": ""folder"" },
    ""synced"": { ""children"": [ { ""id"": ""9"", ""name"": ""Phone"", ""type"": ""url"", ""url"": ""https://mobile.example.com/"" } ], ""id"": ""3"", ""name"": ""Mobile bookmarks"", ""type"": ""folder"" }
  }
}";

        private static IEnumerable<string> Flatten(string path, BookmarkHolder holder)
        {
            foreach (Bookmark bookmark in holder?.children ?? new List<Bookmark>())
            {
                if (bookmark.children != null)
                {
                    foreach (string line in Flatten(path + "/" + bookmark.name, bookmark))
                    {
                        yield return line;
                    }
                }
                else
                {
                    yield return path + " " + bookmark.name + " " + bookmark.url;
                }
            }
        }

        [Fact]
        public void ChromeStorage_ReadsEveryRootAndNestedFolder()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory("velritro-chrome").FullName, "Bookmarks");
            File.WriteAllText(file, ChromeBookmarks);

            BookmarkStore store = ChromeStorage.Open(file).Links;

            // Roots are joined in file order, so the expected lines follow the JSON from top to
            // bottom.
            string[] lines = Flatten("bar", store.roots.bookmark_bar).Concat(Flatten("other", store.roots.other)).Concat(Flatten("synced", store.roots.synced)).ToArray();
            Assert.Equal(new[]
            {
                "bar Example https://example.com/",
                "bar/Nested Deep https://deep.example.com/page",
                "other Other link https://other.example.com/",
                "synced Phone https://mobile.example.com/",
            }, lines);
            // The quoted date_added string must come back as a 64-bit number with all 17 digits
            // intact.
            Assert.Equal(13345678901234567L, store.roots.bookmark_bar.children[0].date_added);
        }

        [Fact]
        public void ChromeStorage_ReadsAFileWithAMissingRoot()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory("velritro-chrome").FullName, "Bookmarks");
            // Only bookmark_bar is present, and its children list is empty.
            File.WriteAllText(file, @"{ ""roots"": { ""bookmark_bar"": { ""children"": [], ""id"": ""1"", ""name"": ""Bar"", ""type"": ""folder"" } }, ""version"": 1 }");

            BookmarkStore store = ChromeStorage.Open(file).Links;

            Assert.Empty(store.roots.bookmark_bar.children);
            // A root absent from the JSON stays null rather than becoming an empty folder.
            Assert.Null(store.roots.other);
            // Opening a file that does not exist returns null instead of throwing.
            Assert.Null(ChromeStorage.Open(file + ".missing"));
        }

        [Fact]
        public void ChromeStorage_FindsBookmarksUnderTheBrowsersProfileFolder()
        {
            string home = Directory.CreateTempSubdirectory("velritro-home").FullName;
            string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // Redirects LocalApplicationData into the temporary home, so the lookup sees only the
            // profile created below.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                string localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The browser's folder segment is appended to LocalApplicationData as one string;
                // "Profile 1" is a named profile folder inside it rather than the default one.
                string profile = Path.Combine(localData + Path.DirectorySeparatorChar + "Microsoft\\Edge\\User Data", "Profile 1");
                Directory.CreateDirectory(profile);
                File.WriteAllText(Path.Combine(profile, "Bookmarks"), ChromeBookmarks);

                // GetLinkFiles must return exactly the one Bookmarks file under that profile.
                Assert.Equal(new[] { Path.Combine(profile, "Bookmarks") }, ChromeStorage.GetLinkFiles(BrowserClass.Edge));
                // No folder exists for the Google browser class in this home, so it reports as
                // absent.
                Assert.False(ChromeStorage.HaveChrome(BrowserClass.Google));
            }
            finally
            {
                // Restores the previous value; a null value removes the variable again if it was
                // unset before.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            }
        }
    
        /// <summary>A places.sqlite as Firefox lays it out: roots, a folder, a tags root with a tag, two links and a description.</summary>
        internal static void WritePlaces(string path)
        {
            using SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Pooling=False");
            // Pooling is off, so disposing the connection releases the file instead of keeping it
            // open in a pool.
            connection.Open();
            using SqliteCommand command = new SqliteCommand(@"
CREATE TABLE moz_places (id INTEGER PRIMARY KEY, url TEXT, title TEXT, hidden INTEGER DEFAULT 0);
CREATE TABLE moz_bookmarks (id INTEGER PRIMARY KEY, type INTEGER, fk INTEGER, parent INTEGER, title TEXT, dateAdded INTEGER, lastModified INTEGER);
CREATE TABLE moz_anno_attributes (id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE moz_items_annos (id INTEGER PRIMARY KEY, item_id INTEGER, anno_attribute_id INTEGER, content TEXT);
INSERT INTO moz_places VALUES (100, 'https://alpha.example.com/', 'Alpha', 0), (101, 'https://beta.example.com/', 'Beta', 0);
INSERT INTO moz_bookmarks VALUES (1, 2, NULL, 0, '', 0, 0), (2, 2, NULL, 1, 'menu', 0, 0), (3, 2, NULL, 1, 'toolbar', 0, 0), (4, 2, NULL, 1, 'tags', 0, 0),
  (5, 2, NULL, 3, 'Dev', 0, 0), (6, 2, NULL, 4, 'news', 0, 0),
  (10, 1, 100, 5, 'Alpha', 1700000000000000, 1700000000000001), (11, 1, 101, 2, 'Beta', 1700000000000000, 1700000000000000), (12, 1, 100, 6, NULL, 0, 0);
INSERT INTO moz_anno_attributes VALUES (1, 'bookmarkProperties/description');
INSERT INTO moz_items_annos VALUES (1, 10, 1, 'The alpha site');", connection);
            // Builds a tree in moz_bookmarks, where type 2 rows are folders and type 1 rows point
            // at moz_places through fk. Root 1 holds menu, toolbar and tags. Dev sits under
            // toolbar, and Alpha (10) sits under Dev. Beta (11) sits under menu. Row 12 points at
            // place 100 from the "news" folder under tags, which makes it a tag on Alpha's URL.
            // The only annotation is a description on item 10.
            command.ExecuteNonQuery();
        }

        [Fact]
        public void FirefoxStorage_ReadsLinksWithFolderPathTagsAndDescription()
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory("velritro-firefox").FullName, "places.sqlite");
            WritePlaces(path);

            FirefoxStorage storage = FirefoxStorage.Open(path);
            // Ordered by ID so the assertion does not depend on query order.
            FirefoxLink[] links = storage.Links.FetchAll().OrderBy(l => l.ID).ToArray();

            // Row 12 shares place 100 but lives under the tags root, so it is not returned as a
            // third link.
            Assert.Equal(new[] { "Alpha https://alpha.example.com/", "Beta https://beta.example.com/" }, links.Select(l => l.Title + " " + l.URL));
            // The path climbs from item 10 through Dev and toolbar and leaves out the untitled
            // root.
            Assert.Equal("toolbar/Dev", storage.Folders.GetPath(10));
            // Alpha's tag comes from row 12, matched through the shared place 100 and the "news"
            // folder under tags.
            Assert.Equal(new[] { "news" }, storage.Tags.FetchNames(10));
            Assert.Empty(storage.Tags.FetchNames(11));
            // The attribute name comes back without its "bookmarkProperties/" prefix.
            Assert.Equal(("description", "The alpha site"), storage.Attributes.Fetch(10).Select(a => (a.Name, a.Value)).Single());
            // Only a lower bound is checked, so CountLinks may count more rows than FetchAll
            // returns.
            Assert.True(storage.Links.CountLinks() >= links.Length);

            // Disposing closes the browser's file.
            storage.Dispose();
            // Each entry in /proc/self/fd links to a file the process has open, so the database
            // path must be absent from their targets once disposed.
            Assert.DoesNotContain(path, new DirectoryInfo("/proc/self/fd").GetFileSystemInfos().Select(fd => fd.LinkTarget));
        }

        [Fact]
        public void FirefoxStorage_FindsPlacesUnderTheProfilesFolder()
        {
            string home = Directory.CreateTempSubdirectory("velritro-home").FullName;
            string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Redirects ApplicationData into the temporary home for the profile lookup.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                string profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "Mozilla\\Firefox\\Profiles", "abc.default");
                Directory.CreateDirectory(profile);
                WritePlaces(Path.Combine(profile, "places.sqlite"));

                // The places.sqlite in the "abc.default" profile must be the only file found.
                Assert.Equal(new[] { Path.Combine(profile, "places.sqlite") }, FirefoxStorage.GetLinkFiles());
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
            }
        }
    }
}
