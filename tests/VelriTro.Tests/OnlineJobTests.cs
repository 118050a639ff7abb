using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Interface;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Result;
using VelriTro.Engine.AsyncOperation.SiteScan;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Constant;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using Xunit;

namespace VelriTro.Tests
{
    public class OnlineJobTests : IDisposable
    {
        /// <summary>
        /// One site per test instance; every address the tests use comes from its Url, so it
        /// carries this site's port.
        /// </summary>
        private readonly TestSite _site = new TestSite();

        public OnlineJobTests()
        {
            // As the program does at start.
            ZoneApplication.Current.Services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
        }

        /// <summary>
        /// Runs after each test and shuts the site down, which also releases a slow.html reply that
        /// is still waiting.
        /// </summary>
        public void Dispose() => _site.Dispose();

        // ==================== Job 27: link check ==================== //

        [Fact]
        public void LinkCheck_StoresStatusTitleDescriptionMetaIconAndPageImage()
        {
            // The address must already be a stored link before it can be checked, so NewDocument
            // imports it first.
            VelriTroDocument document = NewDocument(_site.Url("page.html"));
            // CheckLinks returns one LinkURL for each address given, so Single holds for one
            // address.
            LinkURL link = CheckLinks(document, _site.Url("page.html")).Single();

            LinkEdit linkEdit = document.VelriTroStorage.LinkEditStorage.OpenLink(link);
            Assert.Equal(OnlineState.Valid, linkEdit.PageOnline.OnlineStatus);
            Assert.Equal("Test Page", linkEdit.Page.Name);
            Assert.Equal("A page to test with.", linkEdit.Page.Description);
            // The keywords meta of page.html is stored under the MetaID "Keywords" with its
            // content unchanged.
            Assert.Contains(document.VelriTroStorage.LinkEditStorage.FetchMeta(link), m => m.MetaID == "Keywords" && m.Value == "alpha, beta");
            List<OnlineImage> images = document.VelriTroStorage.PageImageStorage.FetchImages(link).ToList();
            // The icon comes from the page's rel="icon" link and the image from its og:image meta,
            // and both are stored as absolute addresses on the test site.
            Assert.Contains(images, i => i.ImageType == OnlineImageType.Icon && i.ImageURL.FullPath == _site.Url("icon.png"));
            Assert.Contains(images, i => i.ImageType == OnlineImageType.Image && i.ImageURL.FullPath == _site.Url("image.png"));
            document.Close();
        }

        [Fact]
        public void LinkCheck_MissingSlowAndRedirectedPagesGetTheirStates()
        {
            VelriTroDocument document = NewDocument(_site.Url("missing.html"), _site.Url("slow.html"), _site.Url("redirect"));
            // Three seconds is well under the up to 10 seconds that slow.html holds its reply, so
            // that page ends as a timeout rather than an answer.
            document.LinkCheckManager.Engine.Timeout = TimeSpan.FromSeconds(3);
            CheckLinks(document, _site.Url("missing.html"), _site.Url("slow.html"), _site.Url("redirect"));

            var storage = document.VelriTroStorage.LinkEditStorage;
            // A 4xx answer: the site is there, the page is not; a timeout: neither answered.
            LinkEdit missing = storage.OpenLink(_site.Url("missing.html"));
            Assert.Equal((OnlineState.Valid, OnlineState.Error), (missing.SiteOnline.OnlineStatus, missing.PageOnline.OnlineStatus));
            // The HTTP status of the failed page is kept alongside its Error state.
            Assert.Equal(HttpStatusCode.NotFound, missing.PageOnline.HTTPResponseCode);
            LinkEdit slow = storage.OpenLink(_site.Url("slow.html"));
            Assert.Equal((OnlineState.Error, OnlineState.Error), (slow.SiteOnline.OnlineStatus, slow.PageOnline.OnlineStatus));
            LinkEdit redirected = storage.OpenLink(_site.Url("redirect"));
            Assert.Equal("Test Page", redirected.Page.Name);
            // The redirect is followed: the stored path and name are those of page.html, the
            // target, not of /redirect.
            Assert.Equal("/page.html", redirected.PageOnline.Path);
            document.Close();
        }

        [Fact]
        public void LinkCheck_BackgroundCheckerChecksNewLinks_OpenGraphDescriptionStandsIn()
        {
            VelriTroDocument document = NewDocument(_site.Url("og.html"));
            // No CheckPages call here: once started, the background checker picks up the newly
            // imported link by itself.
            document.StartServices();

            // The pattern yields null until DateLastCheck is set, which keeps WaitFor polling.
            // og.html has no description meta, so the og:description text is stored as the
            // description.
            LinkEdit linkEdit = WaitFor(() => document.VelriTroStorage.LinkEditStorage.OpenLink(_site.Url("og.html")) is { PageOnline.DateLastCheck: not null } l ? l : null);
            Assert.Equal("Open graph text.", linkEdit.Page.Description);
            document.Close();
        }

        [Fact]
        public void LinkCheck_KeepsTheUsersNameUnlessOverwriting_FeedAndImageLinksByType()
        {
            VelriTroDocument document = NewDocument(_site.Url("page.html"), _site.Url("feed.xml"), _site.Url("image.png"));
            var storage = document.VelriTroStorage.LinkEditStorage;
            LinkEdit mine = storage.OpenLink(_site.Url("page.html"));
            // A name set and saved by the user before any check, which the first check must leave
            // alone.
            mine.Page.Name = "Mine";
            storage.SaveLink(mine);

            // CheckLinks passes false as the last argument of CheckPages, so the stored name
            // "Mine" survives while the feed link takes its channel title.
            CheckLinks(document, _site.Url("page.html"), _site.Url("feed.xml"), _site.Url("image.png"));
            Assert.Equal("Mine", storage.OpenLink(_site.Url("page.html")).Page.Name);
            Assert.Equal("Test Feed", storage.OpenLink(_site.Url("feed.xml")).Page.Name);
            // The image link's picture is fetched after the check has logged, so the test polls
            // for a record that actually holds image data.
            WaitFor(() => document.VelriTroStorage.PageImageStorage.FetchImages(new LinkURL(_site.Url("image.png"))).FirstOrDefault(i => i.HaveImage));

            // The earlier check time is kept so the wait below can tell when the second check has
            // been stored.
            DateTime? lastCheck = storage.OpenLink(_site.Url("page.html")).PageOnline.DateLastCheck;
            // Same link, but true as the last argument: after this check the page title replaces
            // the user's name.
            document.LinkCheckManager.CheckPages(new List<LinkURL> { new LinkURL(_site.Url("page.html")) }, true, true);
            WaitFor(() => storage.OpenLink(_site.Url("page.html")) is var l && l.PageOnline.DateLastCheck != lastCheck ? l : null);
            Assert.Equal("Test Page", storage.OpenLink(_site.Url("page.html")).Page.Name);
            document.Close();
        }

        [Fact]
        public void LinkCheck_AnUnreachableHostDoesNotStopTheChecksThatFollow()
        {
            VelriTroDocument document = NewDocument(_site.Url("page.html"));
            LinkURL page = CheckLinks(document, _site.Url("page.html")).Single();
            var storage = document.VelriTroStorage.LinkEditStorage;
            DateTime? lastCheck = storage.OpenLink(page).PageOnline.DateLastCheck;

            // Binding port 0 gets a free port from the system. Stopping the listener at once
            // leaves nothing there, so a connection to that address is refused.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string refused = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/page.html";
            probe.Stop();
            // A separate AquisitionManager fetches the refused address; its tracker must end
            // within 15 seconds and report failure rather than hang.
            var manager = new VelriTro.Engine.AsyncOperation.OnlineAquisition.AquisitionManager();
            ITracker tracker = manager.FetchAnalysis(refused, null);
            Assert.True(tracker.Wait(15000));
            Assert.False(tracker.IsSucessful());
            manager.Dispose();

            // After the failed fetch, the document's checker must still complete a new check of
            // page.html.
            document.LinkCheckManager.CheckPages(new List<LinkURL> { page }, true, true);
            WaitFor(() => storage.OpenLink(page) is var l && l.PageOnline.DateLastCheck != lastCheck ? l : null);
            document.Close();
        }

        // ==================== Job 28: feed folders ==================== //

        [Fact]
        public void Feed_FolderMadeActiveFillsItselfFromTheFeed()
        {
            VelriTroDocument document = NewDocument();
            // Makes the feed address an active location in the "Feeds" folder; the tracker only
            // sets this up, and the feed is read later.
            var tracker = document.AsyncUpdate.StartMakeActiveLinks("Feeds", new[] { new LinkURL(_site.Url("feed.xml")) }, false, false);
            tracker.Wait();
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());

            // Services start after the active location exists; the background reading of the feed
            // is what creates the item links and the folder.
            document.StartServices();
            var storage = document.VelriTroStorage;
            // item2.html is the last item in the feed. SingleOrDefault stays null until that link
            // has been put in a folder, so the wait ends only once the feed has been filed.
            Folder folder = WaitFor(() => storage.LinkEditStorage.OpenLink(_site.Url("item2.html")) is LinkEdit last
                ? storage.LinkFolderStorage.FetchFolders(new LinkURL(last).PageID).SingleOrDefault() : null);

            // The folder takes the channel title of the feed.
            Assert.Equal("Test Feed", folder.Name);
            LinkEdit item = storage.LinkEditStorage.OpenLink(_site.Url("item1.html"));
            Assert.Equal("First item", item.Page.Name);
            // Both items land in the same folder as the one found through item2.
            Assert.Equal(folder.ID, storage.LinkFolderStorage.FetchFolders(new LinkURL(item).PageID).Single().ID);
            document.Close();
        }

        [Fact]
        public void Feed_FolderFromThePagesFeedMeta_NameLeavesOutTheWww()
        {
            VelriTroDocument document = NewDocument(_site.Url("page.html"));
            // The page is checked first, so its stored data includes the rel="alternate" feed
            // link.
            LinkURL page = CheckLinks(document, _site.Url("page.html")).Single();

            // With true as the third argument, the active location is made for the page's feed
            // (feed.xml) instead of the page itself; Assert.Single then shows exactly one was
            // made.
            var tracker = document.AsyncUpdate.StartMakeActiveLinks("Feeds", new[] { page }, true, false);
            tracker.Wait();
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            Assert.Single(document.VelriTroStorage.LocationActiveStorage.FetchByUrl(_site.Url("feed.xml")));

            // No check runs here: the name comes from the address alone.
            tracker = document.AsyncUpdate.StartMakeActiveLinks("Feeds", new[] { new LinkURL("https://www.example.com/feed.xml") }, false, false);
            tracker.Wait();
            LocationActive active = document.VelriTroStorage.LocationActiveStorage.FetchByUrl("https://www.example.com/feed.xml").Single();
            Assert.Equal("example.com", document.VelriTroStorage.FolderStorage.GetItem(active.FolderID).Name);
            document.Close();
        }

        [Fact]
        public void Feed_MissingFeedMarksTheFolderInError()
        {
            VelriTroDocument document = NewDocument();
            // nofeed.xml is not served, so the site answers it with 404.
            document.AsyncUpdate.StartMakeActiveLinks("Feeds", new[] { new LinkURL(_site.Url("nofeed.xml")) }, false, false).Wait();

            document.StartServices();
            // Polls until the background reader has tried the feed and set LastChecked.
            LocationActive active = WaitFor(() => document.VelriTroStorage.LocationActiveStorage.FetchByUrl(_site.Url("nofeed.xml")).SingleOrDefault(a => a.LastChecked != null));
            Assert.Equal(ActiveLocationState.Error, active.SourceStatus);
            // With no channel title to use, the folder is named after the host, here the bare IP
            // address.
            Assert.Equal("127.0.0.1", document.VelriTroStorage.FolderStorage.GetItem(active.FolderID).Name);
            document.Close();
        }

        // ==================== Job 29: icons and page images ==================== //

        [Fact]
        public void Images_RefreshStoresAThumbnailOfThePageImage_AMissingImageIsDropped()
        {
            VelriTroDocument document = NewDocument(_site.Url("page.html"), _site.Url("broken.html"));
            // Checking broken.html stores an image record for its og:image, noimage.png, even
            // though the site does not serve that file.
            List<LinkURL> links = CheckLinks(document, _site.Url("page.html"), _site.Url("broken.html"));
            Assert.NotNull(document.VelriTroStorage.OnlineImageStorage.FetchImage(_site.Url("noimage.png")));

            // The refresh fetches the images behind the given links; the wait below covers image
            // data stored after the tracker ends.
            var tracker = document.AsyncUpdate.StartRefreshLinkImage(links);
            tracker.Wait();
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());

            // image.png is 300 by 200 pixels; the stored copy must fit inside 128 by 128, so for
            // example it cannot keep the 300 pixel width.
            OnlineImage image = WaitFor(() => document.VelriTroStorage.OnlineImageStorage.FetchImage(_site.Url("image.png")) is { HaveImage: true } i ? i : null);
            using SKBitmap thumbnail = SKBitmap.Decode(image.Image);
            Assert.True(thumbnail.Width <= 128 && thumbnail.Height <= 128, $"{thumbnail.Width}x{thumbnail.Height}");
            Assert.Equal(ImageOnlineState.Available, image.ImageStatus);
            Assert.True(WaitFor(() => document.VelriTroStorage.OnlineImageStorage.FetchImage(_site.Url("icon.png")) is { HaveImage: true } i ? i : null).HaveImage);
            // noimage.png answers 404, and its image record is removed; the test gives that 20
            // seconds.
            Assert.True(SpinWait.SpinUntil(() => document.VelriTroStorage.OnlineImageStorage.FetchImage(_site.Url("noimage.png")) == null, 20000));
            document.Close();
        }

        // ==================== Job 30: page analysis ==================== //

        [Fact]
        public void Aquisition_AnalysesPageImageAndDisplayPage()
        {
            // Used without a document: each call returns a tracker whose Result is the typed
            // outcome.
            var manager = new VelriTro.Engine.AsyncOperation.OnlineAquisition.AquisitionManager();

            // The analysis reads the title as the page name and keeps meta content keyed by name,
            // here "Description".
            var analysis = Fetch(manager.FetchAnalysis(_site.Url("page.html"), null)) as IResultAnalysisAquired;
            Assert.Equal("Test Page", analysis?.PageInfo.PageName);
            Assert.Equal("A page to test with.", analysis.PageInfo.MetaData["Description"]);

            var image = Fetch(manager.FetchImage(_site.Url("icon.png"), null)) as ResultImageAquired;
            // The icon bytes are returned as fetched: the site's 16 by 16 PNG decodes 16 pixels
            // wide.
            Assert.Equal(16, SKBitmap.Decode(image?.Image).Width);

            var display = Fetch(manager.FetchDisplayPage(_site.Url("page.html"), null)) as ResultDisplayPageAquired;
            // The display fetch returns the page text, which contains the h1 "Welcome".
            Assert.Contains("Welcome", display?.TextBuffer.ToString());
            manager.Dispose();
        }

        [Fact]
        public void Aquisition_AnalysisFollowsTheContentType_MissingPageEndsInError()
        {
            var manager = new VelriTro.Engine.AsyncOperation.OnlineAquisition.AquisitionManager();
            // The result type follows the response's content type: application/rss+xml gives a
            // feed analysis with the channel title as page name.
            var feed = Fetch(manager.FetchAnalysis(_site.Url("feed.xml"), null)) as ResultAnalysisFeedAquired;
            Assert.Equal("Test Feed", feed?.PageInfo.PageName);
            // image/png gives an image analysis result.
            Assert.IsType<ResultAnalysisImageAquired>(Fetch(manager.FetchAnalysis(_site.Url("image.png"), null)));

            // A 404 still ends the tracker within the 15 seconds, but as unsuccessful.
            ITracker tracker = manager.FetchAnalysis(_site.Url("missing.html"), null);
            Assert.True(tracker.Wait(15000));
            Assert.False(tracker.IsSucessful());
            manager.Dispose();
        }

        // ==================== Job 31: page content ==================== //

        [Fact]
        public void Content_CheckStoresThePageContentThatTheContentPanelShows()
        {
            // StartFetchContent itself builds its page in WPF colours (HTMLStyleColors), which do not run here:
            // this reads the stored content as its action does.
            VelriTroDocument document = NewDocument(_site.Url("page.html"));
            List<LinkURL> links = CheckLinks(document, _site.Url("page.html"));

            // The check stored the page content, and it holds the paragraph text of page.html.
            LinkContent content = document.VelriTroStorage.LinkListContentStorage.FetchItems(links).Single();
            Assert.True(content.HasContent());
            Assert.Contains("Welcome to the test page", content.ContentHTML);
            document.Close();
        }

        // ==================== Job 21: links of a web page ==================== //

        [Fact]
        public void PageImport_FetchedPageYieldsItsLinks()
        {
            var manager = new VelriTro.Engine.AsyncOperation.OnlineAquisition.AquisitionManager();
            // FetchPage returns the raw text together with the address that answered.
            var page = Fetch(manager.FetchPage(_site.Url("page.html"), null)) as ResultFetchTextBuffer;
            Assert.NotNull(page);

            // The response address is passed as the base, so the page's relative href
            // "/about.html" comes back as a full address on the test site.
            var tracker = AsyncExchangeShared.StartImportExtract(new[] { page.ResponseURL }, page.TextBuffer.ToString(), ImportSource.WebPage, null);
            tracker.Wait();
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            Assert.Contains(tracker.Result.Links, l => l.PageURL == _site.Url("about.html"));
            manager.Dispose();
        }

        // ==================== Job 22: site crawl ==================== //

        [Fact]
        public void SiteScan_CrawlsTheSiteAndSortsInternalFromExternal()
        {
            // No filter; the scan starts at page.html and follows links from page to page.
            ScanResult result = Scan(new ScanResult(null, true, true));

            Assert.Contains(result, p => p.URL == _site.Url("about.html") && p.Internal && p.State == SitePage.Status.Good);
            // deep.html is linked only from about.html, so the crawl goes past the start page.
            Assert.Contains(result, p => p.URL == _site.Url("deep.html") && p.Internal);
            // Linked by a relative href; the 404 marks it Missing.
            Assert.Contains(result, p => p.URL == _site.Url("missing.html") && p.State == SitePage.Status.Missing);
            // This link uses the IPv4-mapped IPv6 form of the same loopback address. The host
            // string differs, so the page counts as external, and its URL is kept in that form.
            Assert.Contains(result, p => p.URL == _site.Url("other.html").Replace("127.0.0.1", "[::ffff:127.0.0.1]") && !p.Internal);
            // slow.html outlasts the 3 second timeout that Scan sets, so its state stays Unknown
            // rather than Missing.
            Assert.Contains(result, p => p.URL == _site.Url("slow.html") && p.Internal && p.State == SitePage.Status.Unknown);
            // The page links image.png with an img tag and icon.png with a link tag, and neither
            // shows up among the scanned pages.
            Assert.DoesNotContain(result, p => p.URL == _site.Url("icon.png") || p.URL == _site.Url("image.png"));
        }

        [Fact]
        public void SiteScan_WildcardFilterAndInternalOnlyKeepJustTheMatches()
        {
            // The wildcard "*about*" plus false as the last argument narrow the result, and both
            // are needed to get this single entry.
            ScanResult result = Scan(new ScanResult("*about*", true, false));

            // The start page itself does not match the filter, so only about.html remains.
            Assert.Equal(new[] { _site.Url("about.html") }, result.Select(p => p.URL).ToArray());
        }

        // ==================== Helpers ==================== //

        private ScanResult Scan(ScanResult scanResult)
        {
            // One manager per scan; its 3 second timeout is what turns slow.html into Unknown.
            var manager = new SiteScanManager();
            manager.Engine.Timeout = TimeSpan.FromSeconds(3);
            manager.SiteURL = new Url(_site.Url("page.html"), "http");
            manager.Start(scanResult);
            // The scan runs in the background; this waits up to 20 seconds for Running to drop,
            // then the filled ScanResult is read.
            Assert.True(SpinWait.SpinUntil(() => !manager.Running, 20000), "scan did not end");
            manager.Dispose();
            return scanResult;
        }

        private static object Fetch(ITracker tracker)
        {
            // Fails the test if the tracker does not end within 15 seconds; a failed tracker puts
            // its error in the assertion message.
            Assert.True(tracker.Wait(15000), "fetch did not end");
            Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            return tracker.Result;
        }

        private VelriTroDocument NewDocument(params string[] urls)
        {
            // Each call gets its own new temporary directory, so documents never share a file.
            string path = Path.Combine(Directory.CreateTempSubdirectory("velritro-online").FullName, "test.linker");
            VelriTroDocument document = DocumentMacros.CreateDocument(path);
            if (urls.Length > 0)
            {
                // The addresses are joined one per line and imported as plain text into "Sites";
                // without addresses the document stays empty.
                var tracker = document.AsyncUpdate.StartImportText("Sites", null, string.Join("\n", urls), TextDisposition.Text);
                tracker.Wait();
                Assert.True(tracker.IsSucessful(), tracker.Error?.ToString());
            }
            return document;
        }

        /// <summary>The "Check links" command on the links given, waiting until each has been checked and stored.</summary>
        private static List<LinkURL> CheckLinks(VelriTroDocument document, params string[] urls)
        {
            var storage = document.VelriTroStorage.LinkEditStorage;
            // Opening each address gets the stored link, whose IDs the check and the later lookups
            // need.
            List<LinkURL> links = urls.Select(u => new LinkURL(storage.OpenLink(u))).ToList();
            // False as the last argument keeps the names the user gave; the checks are only queued
            // here.
            document.LinkCheckManager.CheckPages(links, true, false);
            // The queued checks run once services start.
            document.StartServices();
            foreach (LinkURL link in links)
            {
                // The check's update writes its log entry after the link, its images, meta and content.
                WaitFor(() => storage.FetchLog(link).Any(l => l.Entry.Contains("from Online check")) ? link : null);
            }
            return links;
        }

        private static T WaitFor<T>(Func<T> probe) where T : class
        {
            T value = null;
            // The probe's value is captured inside the condition, so the non-null value that ended
            // the wait is returned; after 20 seconds the assertion fails.
            Assert.True(SpinWait.SpinUntil(() => (value = probe()) != null, 20000), "timed out waiting");
            return value;
        }

        /// <summary>A small web site on 127.0.0.1: pages, a feed, an icon, an image, a redirect, a 404 and a slow reply.</summary>
        private sealed class TestSite : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            /// <summary>
            /// Cancelled on disposal so a slow.html reply stops waiting at once.
            /// </summary>
            private readonly CancellationTokenSource _stop = new CancellationTokenSource();
            private readonly string _root;

            public TestSite()
            {
                // Port 0 gives a free port; it is released again so the HttpListener can take it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();

                _root = $"http://127.0.0.1:{port}/";
                _listener.Prefixes.Add(_root);
                _listener.Start();
                // Requests are accepted in the background for as long as the listener runs.
                Task.Run(Serve);
            }

            public string Url(string path) => _root + path;

            private async Task Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContextAsync throws once the listener is stopped, and that ends the loop.
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    // Each request is answered on its own task, so slow.html holds up only its own
                    // reply.
                    _ = Task.Run(() => Answer(context));
                }
            }

            private void Answer(HttpListenerContext context)
            {
                HttpListenerResponse response = context.Response;
                try
                {
                    // Only the path selects the answer; any query string is ignored.
                    string path = context.Request.Url.AbsolutePath;
                    switch (path)
                    {
                        case "/page.html":
                            // The links here mix an absolute path, a relative href and an external
                            // host form; the meta and link tags feed the description, keywords,
                            // icon, image and feed tests.
                            Send(response, "text/html; charset=utf-8",
                                "<html><head><title>Test Page</title>" +
                                "<meta name=\"description\" content=\"A page to test with.\">" +
                                "<meta name=\"keywords\" content=\"alpha, beta\">" +
                                "<meta property=\"og:image\" content=\"/image.png\">" +
                                "<link rel=\"icon\" href=\"/icon.png\" type=\"image/png\">" +
                                "<link rel=\"alternate\" type=\"application/rss+xml\" title=\"Feed\" href=\"/feed.xml\">" +
                                "</head><body><h1>Welcome</h1><p>Welcome to the test page, with some words to read.</p>" +
                                "<a href=\"/about.html\">About</a> <a href=\"missing.html\">Missing</a> " +
                                $"<a href=\"http://[::ffff:127.0.0.1]:{new Uri(_root).Port}/other.html\">Other</a>" +
                                "<img src=\"/image.png\"></body></html>");
                            break;
                        case "/about.html":
                            Send(response, "text/html", "<html><head><title>About</title></head><body><a href=\"/deep.html\">Deep</a> <a href=\"/slow.html\">Slow</a> <a href=\"/page.html\">Home</a></body></html>");
                            break;
                        case "/deep.html":
                        // The feed items and deep.html share one small page.
                        case "/item1.html":
                        case "/item2.html":
                            Send(response, "text/html", "<html><head><title>Deep</title></head><body><p>Deep</p></body></html>");
                            break;
                        case "/broken.html":
                            Send(response, "text/html", "<html><head><title>Broken</title><meta property=\"og:image\" content=\"/noimage.png\"></head><body></body></html>");
                            break;
                        case "/og.html":
                            Send(response, "text/html", "<html><head><title>OG</title><meta property=\"og:description\" content=\"Open graph text.\"></head><body></body></html>");
                            break;
                        case "/feed.xml":
                            // The channel and items link back to this site, so the item pages
                            // exist; only the first item has a pubDate.
                            Send(response, "application/rss+xml",
                                "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Test Feed</title><link>" + _root + "</link><description>Feed to test with</description>" +
                                $"<item><title>First item</title><link>{_root}item1.html</link><description>One</description><pubDate>Mon, 01 Dec 2025 10:00:00 GMT</pubDate></item>" +
                                $"<item><title>Second item</title><link>{_root}item2.html</link><description>Two</description></item>" +
                                "</channel></rss>");
                            break;
                        case "/icon.png":
                            Send(response, "image/png", Png(16, 16));
                            break;
                        case "/image.png":
                            Send(response, "image/png", Png(300, 200));
                            break;
                        case "/redirect":
                            // Redirect sets a redirect status and a Location header pointing to
                            // page.html.
                            response.Redirect(_root + "page.html");
                            response.Close();
                            break;
                        case "/slow.html":
                            // Waits up to 10 seconds, or until disposal cancels _stop, before it
                            // answers.
                            _stop.Token.WaitHandle.WaitOne(10000);
                            Send(response, "text/html", "<html><head><title>Slow</title></head></html>");
                            break;
                        default:
                            // Any other path, such as missing.html, nofeed.xml or noimage.png,
                            // gets a 404 with no body.
                            response.StatusCode = 404;
                            response.Close();
                            break;
                    }
                }
                catch (Exception)
                {
                    // the client went away
                }
            }

            private static void Send(HttpListenerResponse response, string contentType, string text) => Send(response, contentType, Encoding.UTF8.GetBytes(text));

            /// <summary>
            /// The length is set before the body is written, and Close ends the response.
            /// </summary>
            private static void Send(HttpListenerResponse response, string contentType, byte[] data)
            {
                response.ContentType = contentType;
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
                response.Close();
            }

            /// <summary>
            /// A PNG of the given size filled with one colour; the tests depend only on its size
            /// and type.
            /// </summary>
            private static byte[] Png(int width, int height)
            {
                using var bitmap = new SKBitmap(width, height);
                bitmap.Erase(SKColors.SteelBlue);
                using SKData data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
                return data.ToArray();
            }

            public void Dispose()
            {
                // Cancelling first frees any waiting slow reply before the listener is stopped.
                _stop.Cancel();
                _listener.Stop();
                _listener.Close();
            }
        }
    }
}
