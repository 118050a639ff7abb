/*
 * Applies a fetched feed to every active location that watches its URL, then turns the feed's
 * items into stored links. Execute loads the location-active records for the feed URL. Each record
 * gets a feed config, defaulted if missing, plus the feed's status and check times, and its folder
 * is renamed once the feed first supplies a title. When the feed is live and has items, each item
 * is opened or created as a link. The item is mapped with word cleaning and HTML-to-text
 * conversion, saved with meta, content and a log entry, then added to a view update for every
 * folder involved. The HTML-to-text fields are rebuilt per run and reused for each item.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Cleaner;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Extraction;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.RSS.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.Function.LocationActiveStore;
using VelriTro.Engine.Function.LocationActiveStore.Model;
using VelriTro.Engine.Interfaces;
using VelriTro.Engine.Mapper;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Helper;

namespace VelriTro.Engine.Actions.Update.Automated
{
    /// <summary>
    /// Input: the storage exchange and the fetched feed, with its URL, status and parsed data.
    /// </summary>
    internal class UpdateFeedParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public FeedInfo FeedInfo { get; set; }
    }

    public class UpdateFeedResult : IRefreshResult, IRefreshResultLink
    {
        /// <summary>
        /// Folders are included among the redraw flags because a feed update can rename a
        /// location's folder.
        /// </summary>
        public Constant.DisplayElements Elements
        {
            get
            {
                return Constant.DisplayElements.Folders | Constant.DisplayElements.LinkList | Constant.DisplayElements.LinkView | Constant.DisplayElements.LinkContent;
            }
        }

        public ILinkID[] LinkUrls { get; set; }
    }

    internal class UpdateFeedAction : IAsynAction<UpdateFeedParams, UpdateFeedResult>
    {
        #region Fields
        #region HTML to Text
        /// <summary>
        /// Shared by HTMLToText_Process across every feed item, so HTMLToText_Initialize must run
        /// before the first call. They hold per-run state, which makes one instance unfit for
        /// concurrent Execute calls.
        /// </summary>
        private HTMLParser _htmlReader;
        private StringBuilder _sbTextOutput;
        private ExtractorText _htmlToText;
        #endregion HTML to Text
        #endregion Fields

        #region Action Members

        public void Initialise(Monitor<UpdateFeedParams, UpdateFeedResult> monitor)
        {
            monitor.SetMessageTemplate("Link Update: <%Status%>");
        }

        /// <summary>
        /// Result stays unset only when storage can't be opened. Otherwise it lists every item link
        /// saved, which is empty when the feed is not live or has no items.
        /// </summary>
        public void Execute(Monitor<UpdateFeedParams, UpdateFeedResult> monitor)
        {
            var updatedLinks = new List<ILinkID>();

            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                if (linkerStorage == null)
                {
                    return;
                }

                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    var feed = monitor.Parameter.FeedInfo?.FeedData;

                    var laStorage = new LocationActiveStoreStorage(linkerStorage);
                    // Every location-active record registered for this feed URL is loaded. Each is
                    // updated below, and each record's folder later receives the feed's links.
                    var lrefs = laStorage.LoadLocationActive(monitor.Parameter.FeedInfo.FeedUrl).ToList();
                    ActiveConfigFeed sourceActive = null;
                    var cleanerWord = new TextCleanerWord(" ");
                    HTMLToText_Initialize();
                    foreach (var lref in lrefs)
                    {
                        sourceActive = lref.Config as ActiveConfigFeed;
                        // A record without a feed config gets a default one built from its source
                        // path. It has an empty title and description, with RefreshPeriod Minutes
                        // and RefreshGap 30. The config is stored back on the record so the save
                        // below persists it.
                        if (sourceActive == null)
                        {
                            sourceActive = new ActiveConfigFeed();
                            sourceActive.Path = lref.Record.SourcePath;
                            sourceActive.Title = string.Empty;
                            sourceActive.Description = string.Empty;
                            sourceActive.RefreshPeriod = VelriTro.Engine.Function.LocationActiveStore.Model.ActiveConfigBase.TimePeriod.Minutes;
                            sourceActive.RefreshGap = 30;
                            lref.Config = sourceActive;
                        }

                        // The title is checked before the mapper fills it in, so the folder is
                        // renamed only on the run where an empty title first becomes non-empty.
                        // Later runs leave a user-renamed folder alone.
                        var updateFolderName = string.IsNullOrEmpty(sourceActive.Title);

                        // Update Active Status
                        lref.Record.SourceStatus = monitor.Parameter.FeedInfo.FeedStatus;
                        lref.Record.LastChecked = DateTime.Now;
                        // NextCheck is read from the config before UpdateFeedInformation runs on
                        // it.
                        lref.Record.NextCheck = lref.Config.NextRefresh;

                        // Update Active Feed Config
                        LinkEditMapper.UpdateFeedInformation(sourceActive, feed, (value) => cleanerWord.CleanText(value));

                        // Persist Changes
                        laStorage.SaveLocationActive(lref);

                        // Update Folder Name as well
                        if (updateFolderName && !string.IsNullOrEmpty(sourceActive.Title))
                        {
                            var folder = linkerStorage.FolderStorage.GetItem(lref.Record.FolderID);
                            var cleanName = FolderHelper.CleanFolderName(sourceActive.Title);
                            // The title is cleaned into a folder name, then made unique among
                            // siblings under the same parent, so the rename can't clash with an
                            // existing folder.
                            var validName = linkerStorage.FolderStorage.FindUniqueName(folder.ParentID, cleanName);

                            folder.Name = validName;
                            linkerStorage.FolderStorage.UpdateItem(folder);
                        }
                    }

                    // Items are stored only when the feed parsed items, at least one location
                    // watches it, and its status is Live. A failed or non-live check updates
                    // location status only.
                    if (feed?.Items != null && lrefs.Count > 0 && monitor.Parameter.FeedInfo.FeedStatus == ActiveLocationState.Live)
                    {
                        // One view update per distinct folder. Example: three locations spread
                        // over two folders give two updates, so each item is added once to each of
                        // those two folders.
                        var linkViewUpdates = lrefs.Select(lref => lref.Record.FolderID).Distinct().Select(folderID => linkerStorage.CreateLinkViewUpdateFolder(folderID)).ToList();
                        foreach (var feedItem in feed.Items)
                        {
                            // The item link is trimmed before lookup, so a URL with stray
                            // whitespace matches the same stored link.
                            var newLinkEdit = linkerStorage.LinkEditStorage.OpenCreateLink(feedItem.Link.Trim(), out var created);
                            if (newLinkEdit != null)
                            {
                                LinkEditMapper.UpdateFeedInformation(
                                    newLinkEdit, 
                                    feed, 
                                    feedItem,
                                    (value) => cleanerWord.CleanText(value),
                                    HTMLToText_Process);
                                // After the loop, sourceActive holds the config of the last
                                // location processed, so that location's LinkExpires applies to
                                // every item.
                                newLinkEdit.Page.DateExpires = sourceActive == null ? DateTime.Now.AddDays(30) : sourceActive.LinkExpires;
                                RetryHelper.Execute(() => linkerStorage.LinkEditStorage.SaveLink(newLinkEdit));

                                linkerStorage.LinkEditStorage.AddMeta(newLinkEdit, OnlineMetaMapper.ToFeedMeta(newLinkEdit, feedItem));
                                if (!string.IsNullOrEmpty(feedItem.Content))
                                {
                                    // Content is stored as HTML only when the item carried some.
                                    // An existing link with empty item content keeps its stored
                                    // content.
                                    linkerStorage.LinkEditStorage.UpdateContent(newLinkEdit, feedItem.Content, LinkContentType.HTML);
                                }
                                if (created)
                                {
                                    linkerStorage.LinkEditStorage.AddLog(newLinkEdit, LinkLogType.Create, $"Created from Feed.");
                                }
                                else
                                {
                                    linkerStorage.LinkEditStorage.AddLog(newLinkEdit, LinkLogType.Update, $"Updated from Feed.");
                                }
                                // Each link is added to every folder's view update built above.
                                foreach (var viewUpdate in linkViewUpdates)
                                {
                                    viewUpdate.AddLink(newLinkEdit);
                                }

                                updatedLinks.Add(new VelriTro.Storage.Contract.Structure.LinkURL(newLinkEdit));
                            }
                        }
                    }

                    monitor.Result = new UpdateFeedResult()
                    {
                        LinkUrls = updatedLinks.ToArray()
                    };
                }
            }
        }

        public void Abandon()
        {

        }
        #endregion Action Members

        #region Implementation
        /// <summary>
        /// Creates a new parser, buffer and extractor for each run. HTMLToText_Process depends on
        /// these being set.
        /// </summary>
        private void HTMLToText_Initialize()
        {
            _htmlReader = new HTMLParser();
            _sbTextOutput = new StringBuilder();
            _htmlToText = new ExtractorText();
        }
        /// <summary>
        /// Null or empty input returns null. Otherwise the HTML is parsed into the shared buffer
        /// and the trimmed text is returned.
        /// </summary>
        public string HTMLToText_Process(string strSource)
        {
            if (string.IsNullOrEmpty(strSource))
                return null;

            // The buffer is emptied first so text from the previous feed item doesn't carry into
            // this one.
            _sbTextOutput.Length = 0;
            using (var strRwTextOutput = new StringWriter(_sbTextOutput))
            {
                // The extractor writes into the buffer only while parsing, with a callback that
                // always returns true. Its target is cleared before the writer is disposed.
                _htmlToText.SetTarget(strRwTextOutput);
                _htmlReader.ProcessSource(strSource, _htmlToText, () => { return true; });
                _htmlToText.SetTarget(null);
            }
            // Trim here is an extension on StringBuilder from the text extensions namespace. It
            // runs before the string is taken.
            _sbTextOutput.Trim();
            return _sbTextOutput.ToString();
        }
        #endregion Implementation
    }
}
