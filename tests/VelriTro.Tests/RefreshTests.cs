/*
 * Tests how the refresh manager brings marked changes to the views registered with it, and how a
 * list row takes a refreshed rating. The nested View records each refresh the manager starts, and
 * Link supplies the IDs that a mark names. Views are registered with Add, and MarkForRefresh
 * records elements, optionally with links. Pump then starts refreshes on matching views, so each
 * test pumps and clears once after registering and checks only the refreshes that follow. One test
 * marks from several threads while another thread adds, pumps and removes views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelriTro.Engine.Actions.Update.Construct;
using VelriTro.Engine.Constant;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.WindowView.Main.Model;
using Xunit;

namespace VelriTro.Tests
{
    /// <summary>How the main window and the Landing Zone / Quick Links lists bring finished work to the screen.</summary>
    public class RefreshTests
    {
        [Fact]
        public void Refresh_LinksBuiltIntoTheLandingZoneRefreshTheLinkListsThatShowThem()
        {
            RefreshManager refreshManager = new RefreshManager();
            View linkList = new View(DisplayElements.Links, 1, 2);
            View folders = new View(DisplayElements.Folders);
            refreshManager.Add(linkList);
            refreshManager.Add(folders);
            // This pump covers the newly added views; clearing afterwards keeps those refreshes
            // out of the checks.
            refreshManager.Pump();
            linkList.Refreshed.Clear();
            folders.Refreshed.Clear();

            // What the browser inbox (and a push of folders or tags) gives back.
            refreshManager.MarkForRefresh(null, new ConstructBrowserLinksResult().Elements);
            refreshManager.Pump();

            Assert.Single(linkList.Refreshed);
            Assert.True((linkList.Refreshed[0] & DisplayElements.Links) != 0);
            // The folders view does not show link elements, so the link result leaves it alone.
            Assert.Empty(folders.Refreshed);
        }

        [Fact]
        public void Refresh_ChangesMarkedFromWorkerThreadsWhileTheTimerPumpsAreNeitherLostNorFatal()
        {
            RefreshManager refreshManager = new RefreshManager();
            View linkList = new View(DisplayElements.Links, 7);
            refreshManager.Add(linkList);
            refreshManager.Pump();
            linkList.Refreshed.Clear();
            // Page IDs 100 to 119, none of which the link list shows.
            List<Link> otherLinks = Enumerable.Range(100, 20).Select(id => new Link(id)).ToList();

            using CancellationTokenSource done = new CancellationTokenSource();
            using ManualResetEventSlim pumping = new ManualResetEventSlim();
            Task ui = Task.Run(() =>
            {
                while (!done.IsCancellationRequested)
                {
                    View panel = new View(DisplayElements.LinkTags);
                    refreshManager.Add(panel);
                    refreshManager.Pump();
                    refreshManager.Remove(panel);
                    // Signals after the first pump so the workers start only once the pumping loop
                    // is running.
                    pumping.Set();
                }
            });
            pumping.Wait();
            // Four workers each mark 20000 times while views come and go on the pumping thread.
            Task[] workers = Enumerable.Range(0, 4).Select(_ => Task.Run(() =>
            {
                for (int i = 0; i < 20000; i++)
                {
                    refreshManager.MarkForRefresh(null, DisplayElements.LinkView, otherLinks);
                }
            })).ToArray();
            Task.WaitAll(workers);
            done.Cancel();
            // Waiting on the task rethrows any exception from the pumping loop, which fails the
            // test.
            ui.Wait();

            // The last mark names one of the list's links: it is refreshed.
            refreshManager.MarkForRefresh(null, DisplayElements.LinkView, new[] { new Link(7) });
            refreshManager.Pump();
            Assert.Contains(DisplayElements.LinkView, linkList.Refreshed);
        }

        [Fact]
        public void Refresh_ARefreshedRatingReachesTheRowWithoutBeingTakenForTheUsersEdit()
        {
            Link link = new Link(1);
            LinkView row = new LinkView(link) { Rating = 2 };
            List<string> notified = new List<string>();
            row.PropertyChanged += (sender, args) => notified.Add(args.PropertyName);

            // Takes the values of a freshly loaded row into the existing row.
            row.UpdateFrom(new LinkView(link) { Rating = 4 });

            Assert.Equal(4, row.RatingView);
            // A binding on RatingView hears its own name or every property; the list stores a user's edit on "RatingView".
            Assert.Contains(notified, name => string.IsNullOrEmpty(name));
            Assert.DoesNotContain(nameof(LinkView.RatingView), notified);
        }

        /// <summary>
        /// Site and page paths are built from fixed values and the page ID.
        /// </summary>
        private sealed class Link : ILinkID
        {
            public Link(long pageID) => PageID = pageID;

            public long PageID { get; }

            public string PagePath => "/" + PageID;

            public string FullPath => SitePath + PagePath;

            public long SiteID => 1;

            public string SitePath => "https://example.com";
        }

        /// <summary>A view as the refresh manager sees it; each refresh it starts is recorded.</summary>
        private sealed class View : IRefreshableLinks
        {
            /// <summary>
            /// Returned by GetLinkIDs; the manager compares them with the links named in a mark.
            /// </summary>
            private readonly long[] _linkIDs;

            public View(DisplayElements elements, params long[] linkIDs)
            {
                Elements = elements;
                _linkIDs = linkIDs;
            }

            public List<DisplayElements> Refreshed { get; } = new List<DisplayElements>();

            public DisplayElements Elements { get; }

            public int Frequency => 0;

            /// <summary>
            /// Handlers are dropped because the link IDs of this view never change.
            /// </summary>
            public event EventHandler LinksIDsChanged { add { } remove { } }

            public IEnumerable<long> GetLinkIDs() => _linkIDs;

            public void StartRefresh(DisplayElements displayElements) => Refreshed.Add(displayElements);
        }
    }
}
