/*
 * Keeps online images keyed by the page ID of a link and converts between OnlineImage DTOs and
 * OnlineImageEntity rows. Single reads and deletes run under the connection's lock, and writes run
 * inside its update scope. The two bulk methods skip the CRUD operator and send SQL through
 * DTOMacro. UpdateImages marks rows as holding an image, ClearAllImages blanks every row of one
 * image type, and ClearLoadLocks returns rows left in the Loading state to None.
 */
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.WEB.Common;
using System;
using System.Collections.Generic;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.Relation
{
    public class OnlineImageStorage : IOnlineImageStorage
    {
        readonly IScopeConnection                       _scopeConnection;
        readonly ICRUDOperator<OnlineImageEntity>       _crudOpOnlineImage;

        internal OnlineImageStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection    = scopeConnection;
            _crudOpOnlineImage  = CRUDOperatorCache.Operator<OnlineImageEntity>(_scopeConnection);
        }

        public OnlineImage FetchImage(string imagePath)
        {
            // Wrapping the plain path in a LinkURL makes both overloads look rows up by the same
            // page ID.
            return FetchImage(new LinkURL(imagePath));
        }

        public OnlineImage FetchImage(ILinkID linkID)
        {
            using (_scopeConnection.EnterLock())
                return _crudOpOnlineImage.FetchSingle(_scopeConnection, new { PageID = linkID.PageID }).ToDTO();
        }

        public void UpdateImage(OnlineImage onlineImage)
        {
            // The factory lambda builds an entity from the image URL, while the update lambda has
            // OnlineMapper copy this DTO's fields into the stored entity.
            using (_scopeConnection.EnterUpdate())
                _crudOpOnlineImage.FetchUpdate(_scopeConnection,
                        new { PageID = onlineImage.ImageURL.PageID },
                        ()  => onlineImage.ImageURL.CreateOnlineImage(),
                        dto => OnlineMapper.UpdateEntity(onlineImage, dto));
        }

        public void DeleteImage(ILinkID linkID)
        {
            using (_scopeConnection.EnterLock())
                _crudOpOnlineImage.DeleteWhere(_scopeConnection, new { PageID = linkID.PageID });
        }

        public void ClearAllImages(OnlineImageType imageType)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // One statement sets status 0 and drops the stored image for every row of the
                // given type, and @imageType binds to the ExpandoObject property of the same name
                // set below.
                var cmdText             = $"UPDATE OnlineImage SET ImageStatus=0, Image=NULL WHERE ImageType = @imageType";
                dynamic cmdParams       = new System.Dynamic.ExpandoObject();
                cmdParams.imageType     = imageType;    

                DTOMacro.Execute(scopeInstance, cmdText, cmdParams);
            }
        }

        public IEnumerable<OnlineImage> UpdateImages(IEnumerable<OnlineImage> onlineImages)
        {
            // Because this is an iterator, the update scope opens only when the caller starts
            // enumerating and closes when enumeration ends or the enumerator is disposed, so
            // images that are never enumerated are never written.
            using (_scopeConnection.EnterUpdate())
                foreach (var onlineImage in onlineImages)
                    yield return  _crudOpOnlineImage.FetchUpdate(_scopeConnection,
                            new { PageID = onlineImage.ImageURL.PageID },
                            ()  => onlineImage.ImageURL.CreateOnlineImage(onlineImage.Image),
                            dto =>
                            {
                                dto.ImageType   = onlineImage.ImageType;
                                // An image already stored is kept, and the incoming image is used
                                // only when the row had none.
                                dto.Image       = dto.Image ?? onlineImage.Image;
                                // If the incoming Image is non-null, the status becomes Image; if
                                // it is null, the stored status is left as it was, even when the
                                // row already holds an image.
                                dto.ImageStatus = (onlineImage.Image != null) ? ImageOnlineState.Image : dto.ImageStatus;
                            }).ToDTO();
        }

        public void ClearLoadLocks()
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Only rows still marked Loading are reset to None, and their modified date is
                // stamped.
                var cmdText             = @"UPDATE OnlineImage SET
                                                ImageStatus     = @imageStatus,
                                                DateModified    = @lastModified
                                            WHERE
                                                ImageStatus     = @imageStatusLoading";
                dynamic cmdParams       = new System.Dynamic.ExpandoObject();
                cmdParams.imageStatus   = ImageOnlineState.None;
                cmdParams.imageStatusLoading = ImageOnlineState.Loading;
                // DateTime.Now stamps the reset rows with local time, not UTC.
                cmdParams.lastModified  = DateTime.Now;

                DTOMacro.Execute(scopeInstance, cmdText, cmdParams);
            }
        }
    }
}
