/*
 * Turns read-only query projections into view DTOs: LinkNote, LinkContent, LinkView and
 * LinkBrowse, plus a Tag and a FolderList taken from the joined tag and folder columns of a
 * LinkViewConstruct. Every method returns null for a null construct. The LinkNote, LinkContent and
 * LinkView mappers pass the construct itself to the DTO constructor before setting the remaining
 * properties. LinkBrowse is built with a parameterless constructor and copies its site and page
 * IDs explicitly. Stored HTML arrives as a compressed byte array and is turned back into a string
 * only in the LinkContent mapping.
 */
using System.IO.Compression;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Other;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Model.View;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Model.View;

namespace VelriTro.Storage.Persistence.Mapper
{
    public static class LinkViewMapper
    {
        #region LinkNote ConverstionStorage
        internal static LinkNote ToDTO(LinkNoteConstruct entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new LinkNote(entity)
            {
                Name            = entity.Name,
                Note            = entity.Note,
                NoteSecret      = entity.NoteSecret,
                DateModified    = entity.DateModified
            };
        }
        #endregion

        #region LinkContent ConverstionStorage
        internal static LinkContent ToDTO(LinkContentConstruct entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new LinkContent(entity)
            {
                OnlineSitePath  = entity.OnlineSitePath,
                OnlinePagePath  = entity.OnlinePagePath,
                Name            = entity.Name,

                // deflate decompress content
                ContentHTML     = DataHelper.GzipByteArrayToString(entity.ContentHTML)
            };
        }
        #endregion

        #region LinkView ConverstionStorage
        /// <summary>
        /// Copies the joined page, image, status and date columns one to one; no value is converted
        /// here.
        /// </summary>
        internal static LinkView ToDTO(LinkViewConstruct entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new LinkView(entity)
            {
                Name = entity.Name,
                Description = entity.Description,

                HasNote = entity.HasNote,
                HasContent = entity.HasContent,

                Rating = entity.Rating,

                BrowserID = entity.BrowserID,
                OpenMode = entity.OpenMode,
                Expires = entity.Expires,
                LastClick = entity.LastClick,

                Created = entity.Created,
                Modified = entity.Modified,
                Published = entity.Published,

                IconImagePath       = entity.IconImagePath,
                IconImageStatus     = entity.IconImageStatus,

                PageImagePath       = entity.PageImagePath,
                PageImageStatus     = entity.PageImageStatus,  

                PageStatus          = entity.PageStatus,
                ContentTypeName     = entity.ContentTypeName,
                LastCheck           = entity.LastCheck
            };
        }

        /// <summary>
        /// A row without a tag has a null TagID, which yields null rather than an empty Tag. A
        /// missing color becomes 0, and TagName is copied as given, so it may be null.
        /// </summary>
        internal static Tag ToTag(LinkViewConstruct entity)
        {
            if (entity?.TagID == null)
            {
                return null;
            }

            return new Tag()
            {
                ID = entity.TagID.Value,
                Name = entity.TagName,
                DisplayColor = entity.TagColor ?? 0
            };
        }

        /// <summary>
        /// The Home check comes before the name check, so Home always gets the fixed name "Home".
        /// Example: FolderID is KnownFolder.Home and FolderName is null, which gives a FolderList
        /// named "Home"; any other FolderID with a null FolderName gives null.
        /// </summary>
        internal static FolderList ToViewFolder(LinkViewConstruct entity)
        {
            if ((entity == null) || (entity.FolderID == null))
            {
                return null;
            }

            if (entity.FolderID == KnownFolder.Home)
            {
                return new FolderList(KnownFolder.Home)
                {
                    Name = "Home"
                };
            }

            // A folder other than Home needs a name from the query, otherwise no FolderList is
            // returned.
            if (entity?.FolderName == null) { return null; }

            return new FolderList(entity.FolderID.Value)
            {
                Name = entity.FolderName
            };

        }
        #endregion

        #region LinkBrowse ConverstionStorage
        /// <summary>
        /// Copies only the paths, IDs, browser and open mode that are needed to open the link.
        /// </summary>
        public static LinkBrowse ToDTO(LinkBrowseConstruct entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new LinkBrowse()
            {
                SitePath = entity.SitePath,
                SiteID = entity.SiteID,
                PagePath = entity.PagePath,
                PageID = entity.PageID,
                BrowserID = entity.BrowserID,
                OpenMode = entity.OpenMode
            };
        }
        #endregion

    }
}
