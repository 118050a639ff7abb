/*
 * Picks the result object that a finished fetch, probe or failed request turns into, based on the
 * parameter object attached to the task and, for fetches, the response content type. The
 * PageInfoParams, FeedInfoParams and ImageInfoParams types each lead to their own page, feed or
 * image result and error classes.
 */
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using System;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Result;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Factory
{
    public class LinkCheckResultFactory : IResultFactory
    {
        /// <summary>
        /// Page tasks try image first, then any feed or XML content type, and fall back to HTML for
        /// anything else. Feed tasks always get a feed download, whatever the content type.
        /// </summary>
        public ResultFetch CreateFetchResult(IResourceReader resourceReader, object objParam)
        {
            if (objParam is PageInfoParams pageParams)
            {
                if (resourceReader.ContentType.IsImage())
                {
                    return new ResultPageImage(resourceReader, pageParams);
                }

                if (resourceReader.ContentType.IsFeed() ||
                    resourceReader.ContentType.IsXML() ||
                    resourceReader.ContentType.IsXMLApplication())
                {
                    return new ResultPageXML(resourceReader, pageParams);
                }

                return new ResultPageHTML(resourceReader, pageParams);
            }

            if (objParam is FeedInfoParams feedParams)
            {
                return new ResultFeedDownload(resourceReader, feedParams);
            }

            // Image tasks only accept image or binary content. For example, an image URL that
            // returns text/html falls through and yields null.
            if (objParam is ImageInfoParams imageParams)
            {
                if (resourceReader.ContentType.IsImage() ||
                    resourceReader.ContentType.IsBinary())
                {
                    return new ResultImageDownload(resourceReader, imageParams);
                }
            }

            // Reached when the parameter type is not recognised, or for an image task with an
            // unsuitable content type, so callers receive null.
            return null;
        }

        public ResultDetect CreateDetectResult(IResourceReader resourceReader, object objParam)
        {
            return new ResultDetect(resourceReader);
        }

        /// <summary>
        /// Error results follow the same parameter dispatch, and any other parameter falls back to
        /// a plain ResultError.
        /// </summary>
        public ResultError CreateErrorResult(IResourceReader resourceReader, Exception expError,
            ResponseStatus responseStatus, object objParam)
        {
            #region Page

            if (objParam is PageInfoParams pageParams)
            {
                return new ResultPageError(resourceReader, expError, responseStatus, pageParams);
            }

            #endregion

            #region Feed

            if (objParam is FeedInfoParams feedParams)
            {
                return new ResultFeedError(resourceReader, expError, responseStatus, feedParams);
            }

            #endregion

            #region Image

            if (objParam is ImageInfoParams imageParams)
            {
                return new ResultImageError(resourceReader, expError, responseStatus, imageParams);
            }

            #endregion

            return new ResultError(resourceReader, expError, responseStatus);
        }
    }
}
