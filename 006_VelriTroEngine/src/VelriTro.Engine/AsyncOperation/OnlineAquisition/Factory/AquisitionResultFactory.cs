/*
 * Chooses, for each response, the result object that will process it, based on the requested kind
 * and the response's content type. Each kind accepts only certain content types, and any other
 * pairing produces no fetch result. Detect and error results are built the same way for every
 * request and ignore the parameter.
 */
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch;
using System;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Extras;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Result;

namespace VelriTro.Engine.AsyncOperation.OnlineAquisition.Factory
{
    public class AquisitionResultFactory : IResultFactory
    {
        public ResultFetch CreateFetchResult(IResourceReader resourceReader, object objParam)
        {
            // Any parameter that is not an AquisitionParams, including null, skips the switch and
            // falls through to null.
            if (objParam is AquisitionParams aquisitionParams)
            {
                // A content type that doesn't match the requested kind breaks out of the switch.
                // For example, a Page request answered with an image type returns null.
                switch (aquisitionParams.AnalysisType)
                {
                    case AquisitionParams.Type.Page:
                        if (resourceReader.ContentType.IsHTML())
                        {
                            // Page uses the library's plain text buffer result rather than a type
                            // from this namespace, and does not pass the params.
                            return new ResultFetchTextBuffer(resourceReader);
                        }
                        break;
                    case AquisitionParams.Type.PageDisplay:
                        if (resourceReader.ContentType.IsHTML())
                        {
                            return new ResultDisplayPageAquired(resourceReader, aquisitionParams);
                        }
                        break;
                    case AquisitionParams.Type.Image:
                        if (resourceReader.ContentType.IsImage())
                        {
                            return new ResultImageAquired(resourceReader, aquisitionParams);
                        }
                        break;
                    // Analysis tests image first, then feed or XML, then HTML, and the first match
                    // wins. A type that passes more than one test goes to the earlier branch.
                    case AquisitionParams.Type.Analysis:
                        if (resourceReader.ContentType.IsImage())
                        {
                            return new ResultAnalysisImageAquired(resourceReader, aquisitionParams);
                        }

                        if (resourceReader.ContentType.IsFeed() || resourceReader.ContentType.IsXML())
                        {
                            return new ResultAnalysisFeedAquired(resourceReader, aquisitionParams);
                        }

                        if (resourceReader.ContentType.IsHTML())
                        {
                            return new ResultAnalysisHTMLAquired(resourceReader, aquisitionParams);
                        }
                        break;
                    case AquisitionParams.Type.Links:
                        if (resourceReader.ContentType.IsHTML())
                        {
                            return new ResultLinksAquired(resourceReader, aquisitionParams);
                        }
                        break;
                }
            }

            // Null is the shared outcome for a parameter that is not an AquisitionParams and for a
            // content type the requested kind does not accept.
            return null;
        }

        /// <summary>
        /// objParam is ignored, so every request kind gets the same plain ResultDetect.
        /// </summary>
        public ResultDetect CreateDetectResult(IResourceReader resourceReader, object objParam)
        {
            return new ResultDetect(resourceReader);
        }

        /// <summary>
        /// objParam is ignored here too; the exception and status are passed straight to
        /// ResultError.
        /// </summary>
        public ResultError CreateErrorResult(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, object objParam)
        {
            return new ResultError(resourceReader, expError, responseStatus);
        }
    }
}
