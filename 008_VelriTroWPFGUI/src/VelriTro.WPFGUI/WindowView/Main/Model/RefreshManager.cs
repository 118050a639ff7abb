using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Engine.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.WPFGUI.Interfaces;

namespace VelriTro.WPFGUI.WindowView.Main.Model
{
    /// <summary>
    /// Collects what has changed (display elements, and the links they concern) and refreshes each registered view
    /// that shows such an element, no more often than its Frequency (milliseconds), when pumped.
    /// Changes are marked from worker threads while the UI timer pumps, so the views are kept under one lock.
    /// </summary>
    public class RefreshManager
    {
        private sealed class Entry
        {
            public DisplayElements Pending;
            public HashSet<long> PendingLinks;
            public bool AllLinks;
            public DateTime LastRefresh = DateTime.MinValue;
        }

        private readonly Dictionary<IRefreshable, Entry> _views = new Dictionary<IRefreshable, Entry>();

        public void Add(IRefreshable view)
        {
            lock (_views)
            {
                if (view != null && !_views.ContainsKey(view))
                {
                    _views.Add(view, new Entry { Pending = view.Elements, AllLinks = true });
                }
            }
        }

        public void Remove(IRefreshable view)
        {
            lock (_views)
            {
                if (view != null)
                {
                    _views.Remove(view);
                }
            }
        }

        /// <summary>Marks the elements changed for every view but the sender; with links, only views showing one of them.</summary>
        public void MarkForRefresh(IRefreshable sender, DisplayElements elements, IEnumerable<ILinkID> linkUrls = null)
        {
            // Links built into the Landing Zone or Quick Links (browser inbox, pushes) change the link lists that show them.
            if ((elements & DisplayElements.ConstructLinks) != 0)
            {
                elements |= DisplayElements.LinkList;
            }

            lock (_views)
            {
                foreach (KeyValuePair<IRefreshable, Entry> view in _views)
                {
                    DisplayElements wanted = elements & view.Key.Elements;
                    if (view.Key == sender || wanted == DisplayElements.None)
                    {
                        continue;
                    }

                    view.Value.Pending |= wanted;
                    if (linkUrls == null || !(view.Key is IRefreshableLinks))
                    {
                        view.Value.AllLinks = true;
                    }
                    else
                    {
                        (view.Value.PendingLinks ??= new HashSet<long>()).UnionWith(linkUrls.Select(l => l.PageID));
                    }
                }
            }
        }

        /// <summary>Starts the pending refreshes that are due.</summary>
        public void Pump()
        {
            DateTime now = DateTime.Now;
            List<KeyValuePair<IRefreshable, DisplayElements>> due = new List<KeyValuePair<IRefreshable, DisplayElements>>();
            lock (_views)
            {
                foreach (KeyValuePair<IRefreshable, Entry> view in _views)
                {
                    Entry entry = view.Value;
                    if (entry.Pending == DisplayElements.None || (now - entry.LastRefresh).TotalMilliseconds < view.Key.Frequency)
                    {
                        continue;
                    }

                    bool shown = entry.AllLinks || !(view.Key is IRefreshableLinks links)
                        || (links.GetLinkIDs()?.Any(entry.PendingLinks.Contains) ?? false);
                    DisplayElements elements = entry.Pending;
                    entry.Pending = DisplayElements.None;
                    entry.PendingLinks = null;
                    entry.AllLinks = false;
                    if (shown)
                    {
                        entry.LastRefresh = now;
                        due.Add(new KeyValuePair<IRefreshable, DisplayElements>(view.Key, elements));
                    }
                }
            }

            // Started outside the lock: a refresh starts background work whose completion marks again.
            foreach (KeyValuePair<IRefreshable, DisplayElements> view in due)
            {
                view.Key.StartRefresh(view.Value);
            }
        }
    }
}
