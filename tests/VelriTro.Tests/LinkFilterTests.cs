using System.Runtime.CompilerServices;
using VelriTro.Storage.Contract.Constant;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.PanelMain;
using WelmeLio.Core.Architecture.ZoneManager;
using Xunit;

namespace VelriTro.Tests
{
    /// <summary>The search panel's filter (job 11) as the main window's source panel makes it.</summary>
    public class LinkFilterTests
    {
        [Fact]
        public void Filter_ChangesReachTheListOnlyWhenEnabled_RatingRangeStaysOrdered_ResetSendsOneChange()
        {
            // The filter sends MsgSourceFilterChanged through this zone's mediator, and the
            // handler counts each one it receives, so the asserts below can check how many changes
            // reached the list.
            ZoneArea zone = new ZoneArea(ZoneApplication.Current);
            ChangeCounter owner = new ChangeCounter();
            zone.Mediator.Register<MsgSourceFilterChanged>(owner, (sender, message) => { owner.Changes++; return true; });
            // The source panel's folder page takes drag-and-drop data (WPF's IDataObject), which does not load here:
            // the filter is made as the panel makes it, for a panel in the zone without its other pages.
            LinkSourceViewModel panel = (LinkSourceViewModel)RuntimeHelpers.GetUninitializedObject(typeof(LinkSourceViewModel));
            panel.Zone = zone;
            LinkSourceViewModelFilter filter = new LinkSourceViewModelFilter(panel);

            filter.Search = string.Empty;
            Assert.False(filter.HaveFilter);
            filter.Search = "alpha";
            Assert.Equal(0, owner.Changes);
            Assert.True(filter.HaveFilter && !filter.FilterActive);
            filter.Enabled = true;
            Assert.Equal(1, owner.Changes);
            Assert.True(filter.FilterActive);

            // Raising the minimum above the maximum lifts the maximum with it: a maximum of 2 and
            // then a minimum of 4 gives (4, 4).
            filter.RatingMax = 2;
            filter.RatingMin = 4;
            Assert.Equal((4, 4), (filter.RatingMin, filter.RatingMax));
            filter.OnlineState = OnlineState.Error;
            // The counter is zeroed here so that only the reset is counted. The reset changes the
            // search, the state and both ratings, yet exactly one message is expected.
            owner.Changes = 0;

            filter.CommandReset.Execute("all");
            Assert.Equal(1, owner.Changes);
            Assert.Equal((string.Empty, null, 0, 5), (filter.Search, filter.OnlineState, filter.RatingMin, filter.RatingMax));
            Assert.False(filter.HaveFilter);
        }

        private sealed class ChangeCounter
        {
            public int Changes;
        }
    }
}
