using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelriTro.Engine.Actions.Update.Automated;
using VelriTro.Engine.Document;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.AutoFile.Rules;
using VelriTro.Engine.Function.AutoFile.Rules.Constants;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Engine.Function.AutoFilerStore;
using VelriTro.Engine.Function.AutoFilerStore.Helper;
using VelriTro.Engine.Function.AutoFilerStore.Interface;
using VelriTro.Engine.Function.AutoFilerStore.Model;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Interface;
using Xunit;

namespace VelriTro.Tests
{
    public class AutoFileJobTests
    {
        public AutoFileJobTests()
        {
            // As the program does at start.
            ZoneApplication.Current.Services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
        }

        /// <summary>
        /// A fresh temp directory per test keeps each test's document and rule files apart from
        /// other tests.
        /// </summary>
        private static string NewDirectory() => Directory.CreateTempSubdirectory("velritro-autofile").FullName;

        /// <summary>A link filed in the folder Inbox (a link in no folder and no tag is in the recycle bin).</summary>
        private static LinkEdit AddLink(IVelriTroStorage storage, string url, string title, string description = null)
        {
            // All links share one Inbox under Home: the first call creates it and later calls find
            // it.
            Folder inbox = storage.FolderStorage.GetChild(KnownFolder.Home, "Inbox") ?? storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Inbox"));
            LinkEdit link = storage.LinkEditStorage.OpenCreateLink(url, out bool _);
            link.Page.Name = title;
            link.Page.Description = description;
            storage.LinkEditStorage.SaveLink(link);
            storage.LinkFolderStorage.UpdateFolders(link.Page.ID, new[] { inbox.ID }, true);
            // Read back by URL after saving, so the caller gets the stored link with its folder
            // rather than the object edited above.
            return storage.LinkEditStorage.OpenLink(url);
        }

        /// <summary>
        /// Sets the match fields shared by every rule kind and returns the rule typed, so callers
        /// can go on to set kind-specific fields.
        /// </summary>
        private static T Rule<T>(T rule, LinkElement element, ElementComparision comparison, string value) where T : Rule_Base
        {
            rule.LinkMatch.AppliesTo = element;
            rule.LinkMatch.ValueComparison = comparison;
            rule.LinkMatch.ValueCompare = value;
            return rule;
        }

        private static Rule_LinkTag TagRule(string tag, LinkElement element, ElementComparision comparison, string value, TagOperation operation = TagOperation.Tag)
        {
            Rule_LinkTag rule = Rule(new Rule_LinkTag(), element, comparison, value);
            rule.TagsFile.Add(tag);
            rule.Operation = operation;
            return rule;
        }

        private static Rule_LinkMove MoveRule(string folder, LinkElement element, ElementComparision comparison, string value, FolderOperation operation = FolderOperation.MoveTo)
        {
            Rule_LinkMove rule = Rule(new Rule_LinkMove(), element, comparison, value);
            rule.FoldersFile.Add(folder);
            rule.Operation = operation;
            return rule;
        }

        private static AutoFiler RuleSet(params Rule_Base[] rules)
        {
            AutoFiler filer = new AutoFiler();
            foreach (var rule in rules)
            {
                filer.Rules.Add(rule);
            }
            return filer;
        }

        /// <summary>
        /// Starts auto filing and blocks until it ends; a null list of links runs the rules over
        /// the whole document. A failed run fails the test with the tracker's error text.
        /// </summary>
        private static AutoFileLinksResult Run(VelriTroDocument document, FilerExecutor executor, IEnumerable<LinkURL> links = null)
        {
            ITracker<AutoFileLinksResult> tracker = document.AsyncUpdate.StartAutoFileLinks(executor, links, true);
            tracker.Wait();
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            return tracker.Result;
        }

        /// <summary>
        /// Names are sorted so the assertions do not depend on the order storage returns them in.
        /// </summary>
        private static string[] Folders(IVelriTroStorage storage, string url)
            => storage.LinkFolderStorage.FetchFolders(storage.LinkEditStorage.OpenLink(url).Page.ID).Select(f => f.Name).OrderBy(n => n).ToArray();

        private static string[] Tags(IVelriTroStorage storage, string url)
            => storage.LinkTagStorage.FetchTagIDs(storage.LinkEditStorage.OpenLink(url).Page.ID).Select(id => storage.TagStorage.GetItem(id).Name).OrderBy(n => n).ToArray();

        [Fact]
        public void AutoFile_RuleSetsOfDocumentAndFilesRunOnTheWholeDocument()
        {
            string directory = NewDirectory();
            VelriTroDocument document = DocumentMacros.CreateDocument(Path.Combine(directory, "test.linker"));
            IVelriTroStorage storage = document.VelriTroStorage;
            storage.TagStorage.AddItem(Tag.Create("daily", 1));
            AddLink(storage, "https://example.com/news/today", "Today");
            AddLink(storage, "https://example.com/blog", "Daily notes");

            AutoFileStoreStorage documentStore = new AutoFileStoreStorage(storage);
            AutoFilerEntry inDocument = documentStore.AddAutoFilerName("Sort news");
            // Only the first link's URL contains "/news/". No folder News exists yet, so the move
            // rule has to create it.
            documentStore.SaveAutoFiler(inDocument.ID, RuleSet(MoveRule("News", LinkElement.URL, ElementComparision.Contain, "/news/")));
            string rulesDirectory = Directory.CreateDirectory(Path.Combine(directory, "Auto Filer")).FullName;
            AutoFileStoreFileSystem fileStore = new AutoFileStoreFileSystem(rulesDirectory);
            AutoFilerEntry inFile = fileStore.AddAutoFilerName("Tag daily");
            // "Daily notes" starts with "Daily", not "daily", so the title comparison must ignore
            // case for the tag assertion below to hold.
            fileStore.SaveAutoFiler(inFile.ID, RuleSet(TagRule("daily", LinkElement.Title, ElementComparision.StartWith, "daily")));

            // One executor carries the document's rule set and the rule sets stored as files in
            // rulesDirectory.
            AutoFileLinksResult result = Run(document, AutoFilerHelper.CreateAutoFilerExecutor(document, rulesDirectory));

            // MoveTo takes the link out of Inbox.
            Assert.Equal(new[] { "News" }, Folders(storage, "https://example.com/news/today"));
            Assert.Empty(Tags(storage, "https://example.com/news/today"));
            Assert.Equal(new[] { "daily" }, Tags(storage, "https://example.com/blog"));
            // The tag rule leaves the link's folders as they were.
            Assert.Equal(new[] { "Inbox" }, Folders(storage, "https://example.com/blog"));
            // Both links count in the result, and each matched a rule of a different rule set.
            Assert.Equal(2, result.LinkUrls.Length);
            document.Close();
        }

        [Fact]
        public void Stores_KeepRuleSetsWithTheirRuleKindsAndSettings()
        {
            string directory = NewDirectory();
            VelriTroDocument document = DocumentMacros.CreateDocument(Path.Combine(directory, "test.linker"));
            // The document store and the file store must round-trip a rule set alike.
            var stores = new IAutoFileStore[] { new AutoFileStoreStorage(document.VelriTroStorage), new AutoFileStoreFileSystem(directory) };
            foreach (var store in stores)
            {
                Rule_LinkDelete delete = Rule(new Rule_LinkDelete(), LinkElement.Description, ElementComparision.EndWith, "spam");
                delete.LinkMatch.InvertComparison = true;
                delete.LinkMatch.StatesMatch = new List<OnlineState> { OnlineState.Missing, OnlineState.Error };
                delete.Enabled = false;
                AutoFiler filer = RuleSet(MoveRule("Work/Docs", LinkElement.URL, ElementComparision.MatchWildCard, "*.pdf", FolderOperation.CopyTo),
                    TagRule("read", LinkElement.Title, ElementComparision.Equal, "Later", TagOperation.Remove), delete);
                filer.UndoEnabled = true;
                filer.Rules[0].Name = "Papers";
                AutoFilerEntry entry = store.AddAutoFilerName("My rules");
                store.SaveAutoFiler(entry.ID, filer);
                // Saving marks the rule set unchanged.
                Assert.False(filer.HasChanged());

                // Looked up by name through the entry list, not through the entry returned on add.
                AutoFiler read = store.LoadAutoFiler(store.FetchAutoFilerEntrys().Single(e => e.Name == "My rules").ID);
                Rule_LinkMove move = Assert.IsType<Rule_LinkMove>(read.Rules[0]);
                Assert.Equal(("Papers", FolderOperation.CopyTo, LinkElement.URL, ElementComparision.MatchWildCard, "*.pdf"),
                    (move.Name, move.Operation, move.LinkMatch.AppliesTo, move.LinkMatch.ValueComparison, move.LinkMatch.ValueCompare));
                Assert.Equal(new[] { "Work/Docs" }, move.FoldersFile);
                Rule_LinkTag tag = Assert.IsType<Rule_LinkTag>(read.Rules[1]);
                Assert.Equal((TagOperation.Remove, "read"), (tag.Operation, tag.TagsFile.Single()));
                Rule_LinkDelete deleteRead = Assert.IsType<Rule_LinkDelete>(read.Rules[2]);
                Assert.Equal((false, true, ElementComparision.EndWith), (deleteRead.Enabled, deleteRead.LinkMatch.InvertComparison, deleteRead.LinkMatch.ValueComparison));
                Assert.Equal(new[] { OnlineState.Missing, OnlineState.Error }, deleteRead.LinkMatch.StatesMatch);
                // Loaded rules are owned by the rule list of the loaded set.
                Assert.Same(read.Rules, read.Rules[0].Owner);
            }
        }

        [Fact]
        public void Stores_FileStoreRenamesRemovesAndReadsACorruptFileAsAnEmptySet()
        {
            string directory = NewDirectory();
            AutoFileStoreFileSystem store = new AutoFileStoreFileSystem(directory);
            AutoFilerEntry entry = store.AddAutoFilerName("First");
            store.SaveAutoFiler(entry.ID, RuleSet(TagRule("x", LinkElement.URL, ElementComparision.Contain, "x")));
            entry.Name = "Renamed";
            store.UpdateAutoFilerEntry(entry);
            Assert.Equal(new[] { "Renamed" }, store.FetchAutoFilerEntrys().Select(e => e.Name));
            Assert.Single(store.LoadAutoFiler(entry.ID).Rules);

            // In the file store an entry's ID is the path of its file. A file that is not valid
            // JSON loads as an empty set rather than failing. Once the entry is removed, loading
            // gives null.
            File.WriteAllText(entry.ID, "{ not json");
            Assert.Empty(store.LoadAutoFiler(entry.ID).Rules);
            Assert.True(store.RemoveAutoFilerEntry(entry.ID));
            Assert.Null(store.LoadAutoFiler(entry.ID));
        }

        [Fact]
        public void Match_ComparisonsInvertOnlineStateAndDisabledRulesPickTheSelectedLinks()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(Path.Combine(NewDirectory(), "test.linker"));
            IVelriTroStorage storage = document.VelriTroStorage;
            string[] tagNames = { "equal", "start", "end", "contain", "wild", "invert", "state", "never" };
            foreach (string name in tagNames)
            {
                storage.TagStorage.AddItem(Tag.Create(name, 1));
            }
            AddLink(storage, "https://a.example/x", "Alpha News", "first");
            LinkEdit missing = AddLink(storage, "https://b.example/y", "Beta", "second item");
            // EnsureOnline comes first so PageOnline is there to take the status.
            missing.EnsureOnline();
            missing.PageOnline.OnlineStatus = OnlineState.Missing;
            storage.LinkEditStorage.SaveLink(missing);
            // The title has two spaces between "news" and "digest", yet the rule "news digest"
            // must match it for the assertion on c to hold.
            AddLink(storage, "https://c.example/z", "Gamma news  digest", "third");
            // Same title and description as b, so it would match "equal" and "end". Its URL is not
            // passed to Run, so it must stay untagged.
            AddLink(storage, "https://d.example/unselected", "Beta", "second item");

            // Matches every URL, but only links whose online state is Missing, so only b.
            Rule_LinkTag state = TagRule("state", LinkElement.URL, ElementComparision.MatchWildCard, "*");
            state.LinkMatch.StatesMatch = new List<OnlineState> { OnlineState.Missing };
            // Inverted, so the tag goes to the titles without "news". A and c both contain it in
            // some case, which leaves b.
            Rule_LinkTag invert = TagRule("invert", LinkElement.Title, ElementComparision.Contain, "news");
            invert.LinkMatch.InvertComparison = true;
            Rule_LinkTag never = TagRule("never", LinkElement.URL, ElementComparision.MatchWildCard, "*");
            never.Enabled = false;
            FilerExecutor executor = new FilerExecutor(new[] {
                RuleSet(TagRule("equal", LinkElement.Title, ElementComparision.Equal, "beta"), TagRule("start", LinkElement.URL, ElementComparision.StartWith, "https://a."),
                    TagRule("end", LinkElement.Description, ElementComparision.EndWith, "ITEM"), TagRule("contain", LinkElement.Title, ElementComparision.Contain, "news digest")),
                RuleSet(TagRule("wild", LinkElement.URL, ElementComparision.MatchWildCard, "https://?.example/z"), invert, state, never, new Rule_LinkMove()) });
            // Nine rules are given but seven are counted. The disabled rule and the blank
            // Rule_LinkMove are left out.
            Assert.Equal(7, executor.Count);

            Run(document, executor, new[] { "https://a.example/x", "https://b.example/y", "https://c.example/z" }.Select(url => new LinkURL(url)));

            // A's title contains "News", so the inverted rule skips it. Only the URL prefix rule
            // matches.
            Assert.Equal(new[] { "start" }, Tags(storage, "https://a.example/x"));
            // "beta" equals "Beta" and "ITEM" ends "second item", so both comparisons ignore case.
            Assert.Equal(new[] { "end", "equal", "invert", "state" }, Tags(storage, "https://b.example/y"));
            Assert.Equal(new[] { "contain", "wild" }, Tags(storage, "https://c.example/z"));
            Assert.Empty(Tags(storage, "https://d.example/unselected"));
            document.Close();
        }

        [Fact]
        public void Operations_CopyMoveRemoveTagAndDeleteChangeTheLinksPlaces()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(Path.Combine(NewDirectory(), "test.linker"));
            IVelriTroStorage storage = document.VelriTroStorage;
            storage.TagStorage.AddItem(Tag.Create("keep", 1));
            storage.TagStorage.AddItem(Tag.Create("old", 1));
            foreach (string url in new[] { "https://copy.example/", "https://shift.example/", "https://remove.example/", "https://delete.example/" })
            {
                LinkEdit link = AddLink(storage, url, "Link");
                // Every link starts with the tag old, so the checks below show which rules keep it
                // and which drop it.
                storage.LinkTagStorage.UpdateTags(link.Page.ID, new[] { storage.TagStorage.FindItem("old").ID }, true);
            }

            AutoFiler filer = RuleSet(
                MoveRule("Archive/2024", LinkElement.URL, ElementComparision.Contain, "copy", FolderOperation.CopyTo),
                TagRule("keep", LinkElement.URL, ElementComparision.Contain, "copy", TagOperation.Tag),
                MoveRule("Moved", LinkElement.URL, ElementComparision.Contain, "shift", FolderOperation.MoveTo),
                TagRule("keep", LinkElement.URL, ElementComparision.Contain, "shift", TagOperation.TagRemoveOthers),
                MoveRule("Inbox", LinkElement.URL, ElementComparision.Contain, "remove", FolderOperation.RemoveFrom),
                TagRule("old", LinkElement.URL, ElementComparision.Contain, "remove", TagOperation.Remove),
                Rule(new Rule_LinkDelete(), LinkElement.URL, ElementComparision.Contain, "delete"));
            AutoFileLinksResult result = Run(document, new FilerExecutor(filer));

            // CopyTo adds the folder and keeps Inbox. The path "Archive/2024" gives a folder 2024
            // inside a folder Archive.
            Assert.Equal(new[] { "2024", "Inbox" }, Folders(storage, "https://copy.example/"));
            // Tag adds keep and leaves old.
            Assert.Equal(new[] { "keep", "old" }, Tags(storage, "https://copy.example/"));
            Folder year = storage.LinkFolderStorage.FetchFolders(storage.LinkEditStorage.OpenLink("https://copy.example/").Page.ID).Single(f => f.Name == "2024");
            // FetchPath includes Home, which is filtered out here.
            Assert.Equal(new[] { "Archive", "2024" }, storage.FolderStorage.FetchPath(year.ID).Select(f => f.Name).Where(n => n != "Home"));
            // MoveTo leaves Moved as the only folder, and TagRemoveOthers leaves keep as the only
            // tag.
            Assert.Equal(new[] { "Moved" }, Folders(storage, "https://shift.example/"));
            Assert.Equal(new[] { "keep" }, Tags(storage, "https://shift.example/"));
            // RemoveFrom Inbox and Remove old leave the link in no folder and with no tag.
            Assert.Empty(Folders(storage, "https://remove.example/"));
            Assert.Empty(Tags(storage, "https://remove.example/"));
            Assert.Empty(Folders(storage, "https://delete.example/").Concat(Tags(storage, "https://delete.example/")));
            // The deleted link and the one stripped of every folder and tag both end up among the
            // misfits.
            Assert.Equal(new[] { "https://delete.example/", "https://remove.example/" },
                storage.CreateLinkViewFetchOpen(OpenType.Misfits, null).FetchAllURLs().Select(u => u.FullPath).OrderBy(u => u));
            // All four links are in the result, one per rule pair.
            Assert.Equal(4, result.LinkUrls.Length);
            document.Close();
        }

        [Fact]
        public void Operations_RemovingAFolderOrTagTheDocumentLacksChangesNothing()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(Path.Combine(NewDirectory(), "test.linker"));
            IVelriTroStorage storage = document.VelriTroStorage;
            AddLink(storage, "https://example.com/", "Link");

            // Neither a folder Nowhere nor a tag unknown exists in the document.
            Run(document, new FilerExecutor(RuleSet(MoveRule("Nowhere", LinkElement.URL, ElementComparision.Contain, "example", FolderOperation.RemoveFrom),
                TagRule("unknown", LinkElement.URL, ElementComparision.Contain, "example", TagOperation.Remove))));

            Assert.Equal(new[] { "Inbox" }, Folders(storage, "https://example.com/"));
            // Removing a tag the document lacks does not create it.
            Assert.Null(storage.TagStorage.FindItem("unknown"));
            document.Close();
        }

        [Fact]
        public void Content_RuleMatchesTheStoredPageText()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(Path.Combine(NewDirectory(), "test.linker"));
            IVelriTroStorage storage = document.VelriTroStorage;
            storage.TagStorage.AddItem(Tag.Create("physics", 1));
            LinkEdit page = AddLink(storage, "https://example.com/page", "A page");
            // The word sits inside markup in the page text. The rule must find it there.
            storage.LinkEditStorage.UpdateContent(page, "<html><head><title>t</title></head><body><p>All about <b>quantum</b> entanglement</p></body></html>", LinkContentType.Online);
            // "Quantum" appears only in this link's title. A Content rule must not look at the
            // title.
            LinkEdit other = AddLink(storage, "https://example.com/other", "Quantum in the title");
            storage.LinkEditStorage.UpdateContent(other, "<html><body><p>Nothing here</p></body></html>", LinkContentType.Online);

            Run(document, new FilerExecutor(RuleSet(TagRule("physics", LinkElement.Content, ElementComparision.Contain, "quantum"))));

            Assert.Equal(new[] { "physics" }, Tags(storage, "https://example.com/page"));
            Assert.Empty(Tags(storage, "https://example.com/other"));
            document.Close();
        }

        /// <summary>Opens a stored rule set for editing as the rule set editor does (AutoFileEditParams).</summary>
        private static AutoFiler OpenForEdit(VelriTroDocument document, params Rule_Base[] rules)
        {
            AutoFileStoreStorage store = new AutoFileStoreStorage(document.VelriTroStorage);
            AutoFilerEntry entry = store.AddAutoFilerName("Default");
            store.SaveAutoFiler(entry.ID, RuleSet(rules));
            // The set is saved and loaded back, so it starts unchanged. Undo is enabled only after
            // loading, so only the edits that follow go on the undo stack.
            AutoFiler filer = store.LoadAutoFiler(entry.ID);
            filer.UndoEnabled = true;
            return filer;
        }

        [Fact]
        public void Edit_UndoAndRedoTakeBackAndRemakeAValueATargetAndARuleRemoved()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(Path.Combine(NewDirectory(), "test.linker"));
            AutoFiler filer = OpenForEdit(document, TagRule("a", LinkElement.URL, ElementComparision.Contain, "old"), MoveRule("Inbox", LinkElement.URL, ElementComparision.Contain, "b"));
            Rule_LinkTag first = (Rule_LinkTag)filer.Rules[0];
            Rule_LinkMove second = (Rule_LinkMove)filer.Rules[1];
            Assert.False(filer.HasChanged());

            // Three edits of different kinds: a match value, a folder target and a removed rule.
            // Each is one undo step.
            first.LinkMatch.ValueCompare = "new";
            second.FoldersFile.Add("Extra");
            filer.Rules.RemoveAt(0);
            Assert.True(filer.HasChanged());

            // As the editor's Undo command does, three times.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(filer.UndoBroker.UndoStack.CanUndo());
                filer.UndoBroker.UndoStack.Undo();
            }
            Assert.Equal(new Rule_Base[] { first, second }, filer.Rules);
            Assert.Equal("old", first.LinkMatch.ValueCompare);
            Assert.Equal(new[] { "Inbox" }, second.FoldersFile);
            // Undoing every edit makes the set unchanged again.
            Assert.False(filer.HasChanged());
            Assert.False(filer.UndoBroker.UndoStack.CanUndo());

            while (filer.UndoBroker.UndoStack.CanRedo())
            {
                filer.UndoBroker.UndoStack.Redo();
            }
            Assert.Equal(new Rule_Base[] { second }, filer.Rules);
            // Extra comes before Inbox although it was added after it.
            Assert.Equal(new[] { "Extra", "Inbox" }, second.FoldersFile);
            Assert.Equal("new", first.LinkMatch.ValueCompare);
            Assert.True(filer.HasChanged());
            document.Close();
        }

        [Fact]
        public void Edit_MovingRulesDownIsUndoneAndRedone()
        {
            VelriTroDocument document = DocumentMacros.CreateDocument(Path.Combine(NewDirectory(), "test.linker"));
            AutoFiler filer = OpenForEdit(document, TagRule("a", LinkElement.URL, ElementComparision.Contain, "a"), TagRule("b", LinkElement.URL, ElementComparision.Contain, "b"),
                TagRule("c", LinkElement.URL, ElementComparision.Contain, "c"), TagRule("d", LinkElement.URL, ElementComparision.Contain, "d"));
            string Order() => string.Concat(filer.Rules.Select(rule => ((Rule_LinkTag)rule).TagsFile.Single()));

            // As the editor's Move down command does with the first two rules selected.
            filer.EnterUndoBatch();
            // MoveItem takes a rule's index and how many places to move it, down when positive.
            filer.Rules.MoveItem(1, 1);
            filer.Rules.MoveItem(0, 1);
            filer.ExitUndoBatch();
            Assert.Equal("cabd", Order());

            filer.UndoBroker.UndoStack.Undo();
            Assert.Equal("abcd", Order());
            filer.UndoBroker.UndoStack.Redo();
            Assert.Equal("cabd", Order());
            filer.UndoBroker.UndoStack.Undo();
            Assert.Equal("abcd", Order());

            // Outside a batch one move is one step, and a negative offset moves up: d goes from
            // the last place to the first.
            filer.Rules.MoveItem(3, -3);
            Assert.Equal("dabc", Order());
            filer.UndoBroker.UndoStack.Undo();
            Assert.Equal("abcd", Order());
            document.Close();
        }
    }
}
