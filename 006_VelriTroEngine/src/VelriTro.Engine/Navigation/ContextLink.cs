/*
 * Holds the folder and tag assignments of one edited link and writes them back through a shared
 * ContextLocation. The folder and tag ID sets are fetched from link storage by page ID only when
 * first read. SetFolderPaths and SetTagNames can instead replace them wholesale, resolving names
 * through the ContextLocation and optionally creating folders or tags. UpdateLocations then writes
 * only the sets that were loaded or replaced, and adds the reported change counts to running
 * totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Navigation
{
    public class ContextLink
    {
        private readonly ContextLocation          _contextLocation;
        private readonly LinkEdit                 _linkEdit;
        /// <summary>
        /// Null means not yet loaded or set; UpdateLocations and the count properties rely on that
        /// to leave untouched collections alone.
        /// </summary>
        HashSet<Guid>                             _hsFolders;
        HashSet<Guid>                             _hsTags;

        private int                               _folderChangeCount;
        private int                               _tagChangeCount;

        public ContextLink(ContextLocation contextLocation, LinkEdit linkEdit)
        {
            _contextLocation = contextLocation;
            _linkEdit = linkEdit;
        }

        public LinkEdit Link
        {
            get { return _linkEdit; }
        }

        public HashSet<Guid> LinkFolders
        {
            get
            {
                if (_hsFolders == null)
                    _hsFolders = new HashSet<Guid>(_contextLocation.FolderLinkStorage.FetchFolderIDs(_linkEdit.Page.ID));

                return _hsFolders; 
            }
        }

        public int LinkFolderCount
        {
            get
            {
                // Reading the count never triggers a fetch, so it is 0 until LinkFolders or
                // SetFolderPaths has filled the set.
                if (_hsFolders == null)
                    return 0;
                else
                    return _hsFolders.Count;
            }
        }

        public HashSet<Guid> LinkTags
        {
            get
            {
                if (_hsTags == null)
                    _hsTags = new HashSet<Guid>(_contextLocation.TagLinkStorage.FetchTagIDs(_linkEdit.Page.ID));

                return _hsTags; 
            }
        }

        public int LinkTagCount
        {
            get
            {
                if (_hsTags == null)
                    return 0;
                else
                    return _hsTags.Count;
            }
        }

        public int FolderChangeCount { get { return _folderChangeCount; } }

        public int TagChangeCount { get { return _tagChangeCount; } }

        public bool HasChanges()
        {
            // True only when a set has been loaded or replaced and is non-empty, so a link whose
            // sets were never touched reports false even if storage holds assignments for it.
            return LinkFolderCount > 0 || LinkTagCount > 0;
        }

        public List<OnlineMeta> GetMeta()
        {
            return _contextLocation.LinkStorage.FetchMeta(_linkEdit);
        }

        public IEnumerable<string> GetFolderPaths()
        {
            // Lazy: enumerating loads the folder set if needed, and each ID is resolved to a path
            // through the ContextLocation, which also caches the folder under that path.
            foreach (Guid guidFolder in this.LinkFolders)
            {
                yield return _contextLocation.GetFolderPath(guidFolder);
            }
        }

        public void SetFolderPaths(IEnumerable<string> enumNames, bool bCreate)
        {
            // Replaces the whole set: names that resolve to null (possible when bCreate is false)
            // are dropped, and names resolving to the same folder collapse to one ID.
            _hsFolders = new HashSet<Guid>(enumNames.Select(p => _contextLocation.GetFolder(p, bCreate)).Where(f => f != null).Select(f => f.ID));
        }

        public IEnumerable<string> GetTagNames()
        {
            foreach (Guid guidTag in this.LinkTags)
            {
                yield return _contextLocation.GetTag(guidTag).Name;
            }
        }

        public void SetTagNames(IEnumerable<string> enumNames, bool bCreate)
        {
            // Same replacement rule as SetFolderPaths, applied to tags; with bCreate true, unknown
            // names become new tags in storage.
            _hsTags = new HashSet<Guid>(enumNames.Select(p => _contextLocation.GetTag(p, bCreate)).Where(t => t != null).Select(t => t.ID));
        }

        public int UpdateLocations()
        {
            // A set that is still null was never read or replaced, so it is skipped; counts also
            // add to the per-instance totals across repeated calls.
            int intChanges = 0;

            if (_hsFolders != null)
            {
                int intChangeCount = _contextLocation.FolderLinkStorage.UpdateFolders(_linkEdit.Page.ID, _hsFolders, true);
                intChanges += intChangeCount;
                _folderChangeCount += intChangeCount;
            }

            if (_hsTags != null)
            {
                int intChangeCount = _contextLocation.TagLinkStorage.UpdateTags(_linkEdit.Page.ID, _hsTags, true);
                intChanges += intChangeCount;
                _tagChangeCount += intChangeCount;
            }

            return intChanges;
        }
    }
}
