/*
 * Reads and replaces a link's tag IDs and resolves tag names to Tag objects during import,
 * creating missing tags on request. The link-tag store and a name-to-tag cache are set up together
 * on first use, and each lookup result, including a null miss, is cached by name.
 */
using System;
using System.Collections.Generic;
using VelriTro.Engine.Shared;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Exchange.Import.Common
{
    public class TagWriter
    {
        private readonly IVelriTroStorage _linkerStorage;
        private ITagLinkStorage _tagLinkStorage;
        private Dictionary<string, Tag> _dictTagsLoaded;

        public TagWriter(IVelriTroStorage linkerStorage)
        {
            _linkerStorage = linkerStorage;
        }

        public HashSet<Guid> GetLinkTags(ILinkIDEquate linkId)
        {
            // Returns a fresh set, so callers can change it and hand it back to UpdateLinkTags.
            return new HashSet<Guid>(TagLinkStorage.FetchTagIDs(linkId.PageID));
        }

        public int UpdateLinkTags(ILinkIDEquate linkId, HashSet<Guid> setTags)
        {
            return TagLinkStorage.UpdateTags(linkId.PageID, setTags, true);
        }

        private ITagLinkStorage TagLinkStorage
        {
            get
            {
                CheckTagResources();
                return _tagLinkStorage;
            }
        }

        public Tag GetTag(string strName, bool bCreate)
        {
            Tag tag = null;

            CheckTagResources();

            // A cached null is looked up again when bCreate is true, so an earlier GetTag(name,
            // false) that found nothing does not block creating the tag later; with bCreate false
            // a cached miss returns null without a storage query.
            if (!_dictTagsLoaded.TryGetValue(strName, out tag) | (bCreate && tag == null))
            {
                tag = _linkerStorage.TagStorage.FindItem(strName);
                if (bCreate && tag == null)
                {
                    // A new tag gets a random display color and is stored before being cached.
                    tag = Tag.Create(strName, DisplayColorCollection.Instance.GetRandomColor());
                    _linkerStorage.TagStorage.AddItem(tag);
                }

                _dictTagsLoaded[strName] = tag;
            }

            return tag;
        }

        private void CheckTagResources()
        {
            if (_tagLinkStorage == null)
            {
                _tagLinkStorage = _linkerStorage.LinkTagStorage;

                // Created together with the store so GetTag can rely on the cache after
                // CheckTagResources.
                _dictTagsLoaded = new Dictionary<string, Tag>();
            }
        }
    }
}
