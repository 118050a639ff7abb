/*
 * Carries what a tag selection works on: the tag storage that supplies the choosable tags, a
 * sorted list of chosen tag names edited in place, and whether new tags may be added. It also
 * builds a location string from the chosen tags.
 */
using System;
using System.Linq;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using VelriTro.Engine.Collections;
using VelriTro.Engine.Document;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.WPFGUI.Model.DataBind
{
    public class TagSelectParams
    {
        private readonly IListStorageNamed<Guid, Tag> _tagStorage;
        private readonly SyncableSorted<string> _listTagsSelected;
        private readonly bool _bAllowNew;

        public TagSelectParams(VelriTroDocument linkerDocument, bool bAllowNew)
            : this(linkerDocument, new SyncableSorted<string>(), bAllowNew)
        {
        }

        /// <summary>
        /// This overload reads linkerDocument.VelriTroStorage.TagStorage, so linkerDocument must
        /// not be null here.
        /// </summary>
        public TagSelectParams(VelriTroDocument linkerDocument, SyncableSorted<string> listTagsSelected, bool bAllowNew)
            : this(linkerDocument, linkerDocument.VelriTroStorage.TagStorage, listTagsSelected, bAllowNew)
        {
        }

        public TagSelectParams(VelriTroDocument linkerDocument, IListStorageNamed<Guid, Tag> tagStorage, SyncableSorted<string> listTagsSelected, bool bAllowNew)
        {
            _tagStorage = tagStorage;
            _listTagsSelected = listTagsSelected;
            _bAllowNew = bAllowNew;
        }

        public SyncableSorted<string> TagsSelected
        {
            get { return _listTagsSelected; }
        }

        public bool AllowNew
        {
            get { return _bAllowNew; }
        }

        // The document's tags
        public TagCollection FetchTags()
        {
            TagCollection tagCollection = new TagCollection();
            // A fresh collection is filled from storage on each call, so it reflects the tags at
            // the moment it is called.
            tagCollection.AddRange(_tagStorage.FetchAll());
            return tagCollection;
        }

        // Tags as a location ("#tag1|#tag2")
        public string MakeTagPath()
        {
            // Each name is prefixed with '#' and joined with '|', e.g. ["work", "home"] gives
            // "#work|#home".
            return string.Join("|", _listTagsSelected.Select(strTag => "#" + strTag));
        }
    }
}
