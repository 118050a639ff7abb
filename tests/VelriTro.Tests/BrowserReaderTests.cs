using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelriTro.Storage.Chrome.Contract.Constants;
using VelriTro.Storage.Chrome.Contract.Model;
using VelriTro.Storage.Chrome.Contract.Model.Common;
using VelriTro.Storage.Chrome.Persistence;
using Xunit;

namespace VelriTro.Tests
{
    [Collection("Environment")]
    public class BrowserReaderTests
    {
        private const string ChromeBookmarks = @"{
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

            string[] lines = Flatten("bar", store.roots.bookmark_bar).Concat(Flatten("other", store.roots.other)).Concat(Flatten("synced", store.roots.synced)).ToArray();
            Assert.Equal(new[]
            {
                "bar Example https://example.com/",
                "bar/Nested Deep https://deep.example.com/page",
                "other Other link https://other.example.com/",
                "synced Phone https://mobile.example.com/",
            }, lines);
            Assert.Equal(13345678901234567L, store.roots.bookmark_bar.children[0].date_added);
        }

        [Fact]
        public void ChromeStorage_ReadsAFileWithAMissingRoot()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory("velritro-chrome").FullName, "Bookmarks");
            File.WriteAllText(file, @"{ ""roots"": { ""bookmark_bar"": { ""children"": [], ""id"": ""1"", ""name"": ""Bar"", ""type"": ""folder"" } }, ""version"": 1 }");

            BookmarkStore store = ChromeStorage.Open(file).Links;

            Assert.Empty(store.roots.bookmark_bar.children);
            Assert.Null(store.roots.other);
            Assert.Null(ChromeStorage.Open(file + ".missing"));
        }

        [Fact]
        public void ChromeStorage_FindsBookmarksUnderTheBrowsersProfileFolder()
        {
            string home = Directory.CreateTempSubdirectory("velritro-home").FullName;
            string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                string localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string profile = Path.Combine(localData + Path.DirectorySeparatorChar + "Microsoft\\Edge\\User Data", "Profile 1");
                Directory.CreateDirectory(profile);
                File.WriteAllText(Path.Combine(profile, "Bookmarks"), ChromeBookmarks);

                Assert.Equal(new[] { Path.Combine(profile, "Bookmarks") }, ChromeStorage.GetLinkFiles(BrowserClass.Edge));
                Assert.False(ChromeStorage.HaveChrome(BrowserClass.Google));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            }
        }
    }
}
