using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Location.Extras;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Import.Target;
using VelriTro.Engine.Function.LocationActiveStore;
using VelriTro.Engine.Function.LocationActiveStore.Model;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.Links
{
    class LinksMakeActiveParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public List<LinkURL> LinksActive { get; set; }

        public string FolderDest { get; set; }

        public bool FromMeta { get; set; }

        public bool Consolidate { get; set; }
    }

    // ###############################################################################################################
    public class LinksMakeActiveResult : IRefreshResult, IMessageResult, IRefreshResultCheck
    {
        public string Message { get; set; }

        /// <summary>
        /// Fixed flags: new folders appear in the tree and the link list may change, so both always
        /// refresh.
        /// </summary>
        public DisplayElements Elements { get { return DisplayElements.Folders | DisplayElements.LinkList; } }
    }

    // ###############################################################################################################
    class LinksMakeActiveAction : IAsynAction<LinksMakeActiveParams, LinksMakeActiveResult>
    {
        public void Initialise(Monitor<LinksMakeActiveParams, LinksMakeActiveResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        public void Execute(Monitor<LinksMakeActiveParams, LinksMakeActiveResult> monitor)
        {
            using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {
                    // ############################################ 
                    IEnumerable<LinkURL> linksActive;
                    {
                        // In meta mode the given links only supply their "Rss" meta values. The
                        // HashSet merges duplicates across links, so a feed shared by two pages is
                        // processed once.
                        if (monitor.Parameter.FromMeta)
                        {
                            HashSet<LinkURL> info = new HashSet<LinkURL>();
                            foreach (var link in monitor.Parameter.LinksActive)
                            {
                                info.UnionWith(storage.LinkEditStorage.FetchMeta(link, "Rss").Select(meta => new LinkURL(meta.Value)));
                            }

                            linksActive = info;
                        }
                        else
                        {
                            // Without meta mode the caller's list is used as is, duplicates
                            // included.
                            linksActive = monitor.Parameter.LinksActive;
                        }
                    }

                    // ############################################ Process
                    int checkCount = 0;

                    var folderStore = new LocationActiveStoreStorage(storage);
                    // Resolves FolderDest once; every feed folder below is created under, or
                    // matched against, this target's ID.
                    var folderTarget = new DataTargetFolder(storage, monitor.Parameter.FolderDest);

                    foreach (var link in linksActive)
                    {
                        LocationActive locationActive = null;
                        Storage.Contract.Model.Storage.Folder folder = null;

                        // ToList takes a snapshot of the matches first, because DeleteItem is
                        // called on the same storage while looping.
                        foreach (var item in storage.LocationActiveStorage.FetchByUrl(link.FullPath).ToList())
                        {
                            folder = storage.FolderStorage.GetItem(item.FolderID);
                            // Only a location whose folder's parent is the target is reused.
                            // Locations in other folders, or whose folder no longer exists, are
                            // deleted. When several match, the last one in the snapshot is the one
                            // used.
                            if (folder != null && folder.ParentID == folderTarget.FolderTarget.ID)
                            {
                                locationActive = item;
                            }
                            else
                            {
                                storage.LocationActiveStorage.DeleteItem(item);
                            }
                        }

                        // No reusable location: FindUniqueName makes the generated name unique
                        // among the target's children before the folder is stored.
                        if (locationActive == null)
                        {
                            var feedName = MakeFeedName(link.FullPath);
                            var folderName = storage.FolderStorage.FindUniqueName(folderTarget.FolderTarget.ID, feedName);

                            folder = Storage.Contract.Model.Storage.Folder.Create(folderTarget.FolderTarget.ID, folderName);
                            folder.MoveTo(folderTarget.FolderTarget);
                            folder = storage.FolderStorage.AddItem(folderTarget.FolderTarget.ID, folder);

                            // Save Location
                            locationActive = new LocationActive(folder);
                        }


                        // The record is reset on both paths, so a reused location is treated as a
                        // fresh feed: no source path, no check times, and state NoState.
                        var folderRef = new LocationActiveRef(locationActive);
                        folderRef.Record.SourceType = ActiveLocationType.Feed;
                        folderRef.Record.SourcePath = null;
                        folderRef.Record.Configuration = null;
                        folderRef.Record.LastChecked = null;
                        folderRef.Record.NextCheck = null;
                        folderRef.Record.SourceStatus = ActiveLocationState.NoState;
                        var feedConfig = new ActiveConfigFeed();
                        feedConfig.Path = link.FullPath;
                        feedConfig.Title = string.Empty;
                        feedConfig.Description = string.Empty;
                        // RefreshPeriod Minutes with RefreshGap 30 gives a 30-minute refresh
                        // interval.
                        feedConfig.RefreshPeriod = ActiveConfigBase.TimePeriod.Minutes;
                        feedConfig.RefreshGap = 30;

                        folderRef.Config = feedConfig;


                        // checkCount counts only saves that return true, so the message can report
                        // fewer feeds than were processed.
                        if (folderStore.SaveLocationActive(folderRef))
                        {
                            checkCount++;
                        }


                        // Consolidate strips every folder and tag assignment from the link's page,
                        // not just the ones tied to this action.
                        if (monitor.Parameter.Consolidate)
                        {
                            storage.LinkFolderStorage.RemoveFolders(link.PageID);
                            storage.LinkTagStorage.RemoveTags(link.PageID);
                        }
                    }

                    // ############################################ 
                    monitor.Result = new LinksMakeActiveResult()
                    {
                        Message = $"{checkCount} feeds added to '{folderTarget.FolderTarget.Name}'",
                    };
                }
            }
        }

        // ##############
        public void Abandon()
        {
        }

        // ####################################################################
        private string MakeFeedName(string feedLink)
        {
            // #################################
            StringBuilder folderName = new StringBuilder();
            // MakeFeedName builds a readable name from the URL's parts. It skips "www" and "-" and
            // keeps only Long, Refference and Search parts. Parts of any other type add nothing.
            Url fullPath = new Url(feedLink);

            // previous is updated for every part, skipped ones included, so the separator depends
            // on the part just before, whether or not that part was kept.
            PartType previous = PartType.None;
            for (int i = 0; i < fullPath.Parts.Count; i++)
            {
                UrlPart part = fullPath.Parts[i];
                string partNew = null;
                if (!string.Equals(part.Value, "www", StringComparison.OrdinalIgnoreCase)
                     && !string.Equals(part.Value, "-", StringComparison.OrdinalIgnoreCase))
                {
                    switch (part.Type)
                    {
                        case PartType.Long:
                        case PartType.Refference:
                        case PartType.Search:
                            partNew = part.Value;
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(partNew))
                {
                    if (folderName.Length > 0)
                    {
                        // With parts Long "news", Long "org", Refference "rss", the name is
                        // news.org:rss. A dot joins two Long parts, and a colon follows a Long
                        // part when the type changes. A dash follows a Refference or Search part.
                        // Any other previous type adds no separator.
                        switch (previous)
                        {
                            case PartType.Long:
                                folderName.Append(previous != part.Type ? ":" : ".");
                                break;
                            case PartType.Refference:
                            case PartType.Search:
                                folderName.Append("-");
                                break;
                        }
                    }
                    folderName.Append(partNew);
                }
                previous = part.Type;
            }
            // Returns an empty string when no part qualifies.
            return folderName.ToString();
        }
    }
}
