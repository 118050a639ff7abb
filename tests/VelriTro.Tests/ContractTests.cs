/*
 * Checks the storage contract's value types and helpers without opening a document. It covers
 * LinkURL splitting, its hashed site and page IDs and its equality, and the name and path cleaners
 * in FolderHelper, Tag and LocationGroupHelper. It also covers the list comparisons in TagHelper
 * and FolderHelper, and TextSplitterTag. Every expectation is a literal, so any change to
 * cleaning, splitting or hashing shows up here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Model.Other;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using Xunit;

namespace VelriTro.Tests
{
    public class ContractTests
    {
        [Fact]
        public void LinkURL_IDsAreStableFNVHashesOfSiteAndWholeURL()
        {
            LinkURL link = new LinkURL("https://example.com/a/b?x=1");

            Assert.Equal("https://example.com", link.SitePath);
            Assert.Equal("/a/b?x=1", link.PagePath);
            // The IDs are fixed literals, so hashing must give the same numbers on every run.
            Assert.Equal(23465445034092147L, link.SiteID);
            Assert.Equal(3416421022442463707L, link.PageID);

            // Rebuilding from FullPath must give an equal value with the same hash code.
            LinkURL samePage = new LinkURL(link.FullPath);
            LinkURL otherPage = new LinkURL("https://example.com/c");
            Assert.True(link.Equals(samePage));
            Assert.Equal(link.GetHashCode(), samePage.GetHashCode());
            // The same host keeps SiteID, while a different path changes PageID and makes Equals
            // false.
            Assert.Equal(link.SiteID, otherPage.SiteID);
            Assert.NotEqual(link.PageID, otherPage.PageID);
            Assert.False(link.Equals(otherPage));
        }

        [Fact]
        public void LinkURL_TakesHttpWithoutSchemeAndRefusesWhatIsNoURL()
        {
            // Text without a scheme is taken as http.
            Assert.Equal("http://example.com/page", LinkURL.TryParse("example.com/page").FullPath);
            Assert.Null(LinkURL.TryParse(string.Empty));
            Assert.Null(LinkURL.TryParse(null));
            // The constructor throws on a URL with no host, while TryParse returns null for empty
            // or null input.
            Assert.Throws<FormatException>(() => new LinkURL("http://"));
        }

        [Fact]
        public void Names_DropSeparatorsAndPathCharactersAndFoldSpaces()
        {
            // "/", "|" and "#" are dropped, runs of spaces fold into one, and the ends are
            // trimmed.
            Assert.Equal("My Folder", FolderHelper.CleanFolderName("  My   /Folder|# "));
            // The edit variant folds the tab and spaces into one space but keeps the trailing
            // space.
            Assert.Equal("My Folder ", FolderHelper.CleanFolderNameEdit("My \t Folder "));
            // Backslashes and doubled slashes become one "/", and the double space folds.
            Assert.Equal("a/b/c d", FolderHelper.CleanFolderPath("a\\b//c  d"));
            // Spaces around the separator are dropped.
            Assert.Equal("a/b", FolderHelper.CleanFolderPathEdit("a / b"));
            // The Name setter cleans as well: the backslash and braces go, and the ends are
            // trimmed.
            Assert.Equal("news tech", new Tag { Name = " news\\ {tech} " }.Name);
            Assert.Equal("Group", LocationGroupHelper.CleanLocationGroupName("[Group]"));
        }

        [Fact]
        public void TagAndFolderLists_CompareByIDColourAndNameIgnoringCase()
        {
            Guid id = Guid.NewGuid();
            Tag tag = new Tag { ID = id, Name = "News", DisplayColor = 3 };

            // The same ID and colour, with names differing only in case, count as equal; a
            // different colour does not.
            Assert.True(TagHelper.ListEquals(new List<Tag> { tag }, new List<Tag> { new Tag { ID = id, Name = "news", DisplayColor = 3 } }));
            Assert.False(TagHelper.ListEquals(new List<Tag> { tag }, new List<Tag> { new Tag { ID = id, Name = "News", DisplayColor = 4 } }));
            // A list never equals null, but two nulls are equal.
            Assert.False(TagHelper.ListEquals(new List<Tag> { tag }, null));
            Assert.True(FolderHelper.ListEquals(null, null));
            // Folders with the same name but different IDs differ.
            Assert.False(FolderHelper.FolderEquals(new FolderList(id) { Name = "A" }, new FolderList(Guid.NewGuid()) { Name = "A" }));
        }

        [Fact]
        public void TextSplitterTag_SplitsAtSeparatorsAndInvalidCharacters()
        {
            // Commas, semicolons, "|", "#", "/" and line breaks split the text; the empty piece
            // between the two line breaks is dropped, and the inner space of "dev ops" is kept.
            string[] tags = new TextSplitterTag().Split("news, tech;  dev ops|x#y\r\n\r\n/z").ToArray();

            Assert.Equal(new[] { "news", "tech", "dev ops", "x", "y", "z" }, tags);
        }
    }
}
