/*
 * Reads a stored link and gathers what an export needs from it: the link mapped into a LinkEx, its
 * folder paths, tag names, plain note, decrypted secret note and localized HTML content. All
 * storage access goes through sub-stores taken from the single IVelriTroStorage passed in, each
 * fetched only when first used. Folder paths are built once per folder ID and then served from a
 * dictionary for the life of the instance. Secret notes are decrypted only when a SecretManager
 * holding a key is present; otherwise they come back empty and are left out of the export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Export.Interfaces;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Mapper;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Exchange.Export.Common
{
    public class ExtractSource : IExtractSource
    {
        private readonly IVelriTroStorage _linkerStorage;
        private readonly SecretManager _secretManager;
        /// <summary>
        /// These four sub-stores stay null until the matching property below first reads them.
        /// </summary>
        private ILinkStorage _linkEditStorage;
        private ITagLinkStorage _tagLinkStorage;
        private IFolderLinkStorage _folderLinkStorage;
        private IFolderStorage _folderStorage;
        /// <summary>
        /// Cache from folder ID to slash-joined path, created on the first GetFolderPath call and
        /// only ever added to, so a path reflects the folder tree as it was when first built by
        /// this instance.
        /// </summary>
        private Dictionary<Guid, string> _dictFolderPaths;

        /// <summary>
        /// secretManager may be null; FetchSecretNote then yields empty secret notes instead of
        /// failing.
        /// </summary>
        public ExtractSource(IVelriTroStorage linkerStorage, SecretManager secretManager)
        {
            _linkerStorage = linkerStorage;
            _secretManager = secretManager;
        }

        /// <summary>
        /// Each of these properties fetches its sub-store from the main storage on first access and
        /// keeps it; a null result is fetched again on the next access.
        /// </summary>
        private ILinkStorage EditLinkStorage
        {
            get
            {
                if (_linkEditStorage == null)
                {
                    _linkEditStorage = _linkerStorage.LinkEditStorage;
                }

                return _linkEditStorage;
            }
        }

        private ITagLinkStorage TagLinkStorage
        {
            get
            {
                if (_tagLinkStorage == null)
                {
                    _tagLinkStorage = _linkerStorage.LinkTagStorage;
                }

                return _tagLinkStorage;
            }
        }

        private IFolderLinkStorage FolderLinkStorage
        {
            get
            {
                if (_folderLinkStorage == null)
                {
                    _folderLinkStorage = _linkerStorage.LinkFolderStorage;
                }

                return _folderLinkStorage;
            }
        }

        private IFolderStorage FolderStorage
        {
            get
            {
                if (_folderStorage == null)
                {
                    _folderStorage = _linkerStorage.FolderStorage;
                }

                return _folderStorage;
            }
        }

        /// <summary>
        /// Opens the link by ID and hands it to the overload below, so a link that cannot be opened
        /// gives a null result.
        /// </summary>
        public LinkEx? GetLinkEx(ILinkID linkID, bool includeFolders, bool includeTags, bool includeNotes, bool includeNotesSecret)
        {
            LinkEdit? linkEdit = EditLinkStorage.OpenLink(linkID);
            return GetLinkEx(linkEdit, includeFolders, includeTags, includeNotes, includeNotesSecret);
        }

        /// <summary>
        /// Core fields come from LinkExMapper; folders, tags and notes are added only when their
        /// flag asks for them, and a null linkEdit returns null.
        /// </summary>
        public LinkEx? GetLinkEx(LinkEdit? linkEdit, bool includeFolders, bool includeTags, bool includeNotes, bool includeNotesSecret)
        {
            LinkEx lnkExport = null;

            if (linkEdit != null)
            {
                lnkExport = new LinkEx(linkEdit.FullPath);
                LinkExMapper.ImportLink(lnkExport, linkEdit);
                if (includeFolders)
                {
                    // Each linked folder becomes a full path such as "Projects/Reading", built
                    // once and then taken from the cache.
                    lnkExport.Folders.Add(GetFolders(linkEdit));
                }

                if (includeTags)
                {
                    // All linked tags are added here; no tag filter is applied on this path.
                    lnkExport.Tags.Add(GetTags(linkEdit).Select(tag => tag.Name));
                }

                // The note is fetched once and serves both the plain and the secret part; nothing
                // is fetched when neither flag is set.
                if (includeNotes | includeNotesSecret)
                {
                    PageNote pageNote = EditLinkStorage.FetchNote(linkEdit);
                    if (pageNote != null)
                    {
                        string strNote;
                        if (includeNotes)
                        {
                            strNote = pageNote.Note;
                            // Null or empty notes are left out of the metadata rather than stored
                            // as empty values.
                            if (!string.IsNullOrEmpty(strNote))
                            {
                                lnkExport.MetaData.SetValue(MetaID.PageNote, strNote);
                            }
                        }

                        if (includeNotesSecret)
                        {
                            // Without a secret manager or key this is empty, so the check below
                            // then skips the secret value.
                            strNote = FetchSecretNote(pageNote);
                            if (!string.IsNullOrEmpty(strNote))
                            {
                                lnkExport.MetaData.SetValue(MetaID.PageNoteSecret, strNote);
                            }
                        }
                    }
                }
            }

            return lnkExport;
        }

        /// <summary>
        /// Returns every tag linked to the page, unfiltered; InternalTarget.FilterTags narrows it
        /// where needed.
        /// </summary>
        public IEnumerable<Tag> GetTags(ILinkID linkEdit) => TagLinkStorage.FetchTags(linkEdit.PageID);

        /// <summary>
        /// Lazily mapped, so storage and the path cache are only touched when the sequence is
        /// enumerated.
        /// </summary>
        public IEnumerable<string> GetFolders(ILinkID linkEdit) => FolderLinkStorage.FetchFolders(linkEdit.PageID).Select(GetFolderPath);

        /// <summary>
        /// Returns an empty string rather than null when the link has no note.
        /// </summary>
        public string GetNote(ILinkID linkEdit)
        {
            PageNote? pageNote = EditLinkStorage.FetchNote(linkEdit);
            if (pageNote != null)
            {
                return pageNote.Note;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same note lookup as GetNote, but the encrypted part goes through FetchSecretNote.
        /// </summary>
        public string GetSecretNote(ILinkID linkEdit)
        {
            PageNote? pageNote = EditLinkStorage.FetchNote(linkEdit);
            if (pageNote != null)
            {
                return FetchSecretNote(pageNote);
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the localized content type is read; an empty string comes back when none is stored.
        /// </summary>
        public string GetContent(ILinkID linkEdit)
        {
            OnlineContent? content = EditLinkStorage.FetchContent(linkEdit, LinkContentType.LocalizedContent);
            if (content != null)
            {
                return content.ContentHTML;
            }

            return string.Empty;
        }

        /// <summary>
        /// On a cache miss the path is built and stored under the folder ID; a later call for the
        /// same folder returns the stored string without touching FolderStorage.
        /// </summary>
        private string GetFolderPath(Folder folderPath)
        {
            string strPath = string.Empty;
            if (_dictFolderPaths == null)
            {
                _dictFolderPaths = new Dictionary<Guid, string>();
            }

            if (!_dictFolderPaths.TryGetValue(folderPath.ID, out strPath))
            {
                strPath = BuildPath(folderPath);

                _dictFolderPaths.Add(folderPath.ID, strPath);
            }

            return strPath;
        }

        /// <summary>
        /// Joins the names from FetchPath with '/', placing a separator only between names, so a
        /// single folder "Inbox" gives "Inbox" and an empty sequence gives "". Name order is
        /// whatever FetchPath returns.
        /// </summary>
        private string BuildPath(Folder folderPath)
        {
            StringBuilder sbResult = new StringBuilder();

            foreach (Folder path in FolderStorage.FetchPath(folderPath.ID))
            {
                if (sbResult.Length > 0)
                {
                    sbResult.Append('/');
                }

                sbResult.Append(path.Name);
            }

            return sbResult.ToString();
        }

        /// <summary>
        /// Both guards return empty instead of throwing, so an export without a key simply omits
        /// secret notes.
        /// </summary>
        private string FetchSecretNote(PageNote pageNote)
        {
            if (_secretManager == null)
            {
                return string.Empty;
            }

            if (!_secretManager.HaveKey)
            {
                return string.Empty;
            }

            return _secretManager.DecryptMessage(pageNote.NoteSecret);
        }
    }
}
