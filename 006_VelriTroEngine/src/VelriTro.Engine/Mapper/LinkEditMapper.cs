/*
 * Copies the results of online checks and RSS feeds into LinkEdit and feed config objects.
 * UpdateOnlineInformation moves a page check's status, names, description and dates onto the
 * online parts of a LinkEdit. It also removes the metadata keys it used from the PageInfo, so
 * whatever remains there was not consumed. SyncOfflineInformation copies online names and
 * descriptions into the editable Page and Site parts. The feed overloads fill the same fields
 * through caller-supplied text functions, with dates taken by ParseDates.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WEB.RSS.Model;

using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.Function.LocationActiveStore.Model;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Mapper
{
    public static class LinkEditMapper
    {
        /// <summary>
        /// Status, HTTP code and check time are always copied; name, description and date are
        /// copied only when the page was detected and its head was read.
        /// </summary>
        public static LinkEdit UpdateOnlineInformation(this LinkEdit linkEdit, PageInfo pageInfo)
        {
            if (linkEdit == null)
            {
                return null;
            }

            // Runs before PageOnline and SiteOnline are written.
            linkEdit.EnsureOnline();

            linkEdit.PageOnline.OnlineStatus = pageInfo.PageStatus;
            linkEdit.PageOnline.HTTPResponseCode = pageInfo.HTTPResponseCode;
            linkEdit.PageOnline.DateLastCheck = pageInfo.DateLastCheck;

            if (pageInfo.PageStatus == OnlineState.Detected)
            {
                if (pageInfo.HeadDetected)
                {
                    // Modified-Time is tried before Published-Time; if neither parses,
                    // DatePublished keeps its earlier value.
                    DateTime? dTime = ParseDates(pageInfo.MetaData.GetValue("Modified-Time", null), pageInfo.MetaData.GetValue("Published-Time", null));

                    linkEdit.PageOnline.Name = pageInfo.PageName;
                    linkEdit.PageOnline.Description = pageInfo.MetaData.GetValue("Description", null);
                    if (dTime.HasValue)
                    {
                        linkEdit.PageOnline.DatePublished = dTime;
                    }

                    // A blank page name falls back to Title, and a blank description falls back to
                    // Distribution. Each key is removed only when its fallback is used.
                    if (string.IsNullOrWhiteSpace(linkEdit.PageOnline.Name))
                    {
                        linkEdit.PageOnline.Name = pageInfo.MetaData.GetValue("Title", null);
                        pageInfo.MetaData.Remove("Title");
                    }
                    if (string.IsNullOrWhiteSpace(linkEdit.PageOnline.Description))
                    {
                        linkEdit.PageOnline.Description = pageInfo.MetaData.GetValue("Distribution", null);
                        pageInfo.MetaData.Remove("Distribution");
                    }
                }
                linkEdit.PageOnline.ContentType = pageInfo.ContentType;
            }

            linkEdit.SiteOnline.OnlineStatus = pageInfo.SiteStatus;
            if (pageInfo.SiteStatus == OnlineState.Detected)
            {
                if (pageInfo.HeadDetected)
                {
                    linkEdit.SiteOnline.Name = pageInfo.MetaData.GetValue("Site-Name", null);
                }
                // Load time is copied only when the site was detected; a missing PageLoadTime sets
                // it to null.
                linkEdit.PageOnline.LoadTime = (pageInfo.PageLoadTime.HasValue) ? (long?)pageInfo.PageLoadTime.Value : null;
            }

            // These keys are removed whatever the status, so the caller's PageInfo no longer
            // carries them.
            pageInfo.MetaData.Remove("Description");
            pageInfo.MetaData.Remove("Site-Name");

            return linkEdit;
        }

        public static void UpdateOnlineLocation(this LinkEdit linkEdit, string strOnlineURL)
        {
            // An unparseable URL leaves linkEdit unchanged. Otherwise the site part of the URL
            // goes to SiteOnline and the page part goes to PageOnline.
            LinkURL linkURL = LinkURL.TryParse(strOnlineURL);

            if (linkURL != null)
            {
                linkEdit.EnsureOnline();

                linkEdit.SiteOnline.URL = linkURL.SitePath;
                linkEdit.PageOnline.Path = linkURL.PagePath;
            }
        }

        /// <summary>
        /// With bOverwrite false, only empty offline fields are filled; with true, they are
        /// replaced even by empty online values. The site description takes SiteOnline.Name.
        /// </summary>
        public static void SyncOfflineInformation(this LinkEdit linkEdit, bool bOverwrite)
        {
            if (linkEdit.PageOnline != null)
            {
                if (bOverwrite || string.IsNullOrEmpty(linkEdit.Page.Name))
                {
                    linkEdit.Page.Name = linkEdit.PageOnline.Name;
                }
                if (bOverwrite || string.IsNullOrEmpty(linkEdit.Page.Description))
                {
                    linkEdit.Page.Description = linkEdit.PageOnline.Description;
                }
            }

            if (linkEdit.SiteOnline != null)
            {
                if (bOverwrite || string.IsNullOrEmpty(linkEdit.Site.Description))
                {
                    linkEdit.Site.Description = linkEdit.SiteOnline.Name;
                }
            }
        }

        /// <summary>
        /// Returns null if either argument is null; otherwise returns the same configFeed with its
        /// title and description passed through cleanText.
        /// </summary>
        public static ActiveConfigBase UpdateFeedInformation(this ActiveConfigFeed configFeed, Feed feed, Func<string, string> cleanText)
        {
            if (configFeed == null || feed == null)
            {
                return null;
            }

            configFeed.Title = cleanText(feed.Title);
            configFeed.Description = cleanText(feed.Description);

            return configFeed;
        }

        /// <summary>
        /// The site description comes from the feed title through cleanText, and the page name and
        /// description come from the item through extractText. The online part is touched only when
        /// the item's date parses.
        /// </summary>
        public static LinkEdit UpdateFeedInformation(this LinkEdit linkEdit, Feed feed, FeedItem feedItem, Func<string, string> cleanText, Func<string, string> extractText)
        {
            if (linkEdit == null)
            {
                return null;
            }

            DateTime? dTime = ParseDates(feedItem.PublishingDateString);

            linkEdit.Site.Description = cleanText(feed.Title);
            linkEdit.Page.Name = extractText(feedItem.Title);
            linkEdit.Page.Description = extractText(feedItem.Description);
            if (dTime.HasValue)
            {
                linkEdit.EnsureOnline();
                linkEdit.PageOnline.DatePublished = dTime;
            }

            return linkEdit;
        }

        /// <summary>
        /// Returns the first argument that parses, converted to local time, or null if none does.
        /// </summary>
        private static DateTime? ParseDates(params string[] dates)
        {
            foreach (string date in dates)
            {
                DateTimeOffset? tempDate = DateTimeHelper.TryParseDateTimeOffset(date);
                if (tempDate != null)
                {
                    return tempDate.Value.LocalDateTime;
                }
            }

            return null;
        }
    }
}
