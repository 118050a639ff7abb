// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEBEngine.Versions.Encoding;
using WelmeLio.Core.WEBEngine.Versions.Encoding.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.StateFlow;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Verb;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch
{
    /// <summary>
    /// Runs one request on the calling thread with HttpClient: follows redirects (up to <see cref="MaxRedirects"/>),
    /// applies <see cref="Timeout"/>, asks the factory for the result class and drives it
    /// (initialise, read content, complete). Failures become the factory's error result with a <see cref="ResponseStatus"/>.
    /// </summary>
    public class InternetFetchEngine
    {
        /// <summary>Accept header used when the caller gives none.</summary>
        public const string DefaultAccept = "text/html,application/xhtml+xml,application/xml;q=0.9,image/avif,image/webp,image/*;q=0.8,*/*;q=0.5";

        /// <summary>User agent sent with each request (some sites refuse clients that do not look like a browser).</summary>
        public const string UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/124.0 Safari/537.36";

        private static readonly HttpClient SharedClient = CreateClient();

        private static readonly HashSet<string> SchemesToDo = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ftp", "ftps", "sftp", "file", "news", "nntp", "gopher", "ws", "wss"
        };

        /// <summary>Longest a request may take, from sending it to the end of its content.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>Most redirects followed before the request fails with <see cref="ResponseStatus.Redirect"/>.</summary>
        public int MaxRedirects { get; set; } = 10;

        /// <summary>Maps file names to content types, for answers that declare none (or only application/octet-stream); may be null.</summary>
        public MIMETypeFileMap MIMETypes { get; set; }

        /// <summary>Chooses the encoding of text content.</summary>
        public ITextEncodingDetector EncodingDetector { get; set; } = new TextEncodingDetector();

        /// <summary>
        /// Fetches <paramref name="strURL"/> and returns the result the factory chose (null when the factory wants none).
        /// <paramref name="verb"/> Get reads the content into a fetch result; Head only detects the resource.
        /// </summary>
        public ResultBase Execute(string strURL, string strAccept, object objParams, HTTPVerb verb, IResultFactory resultFactory,
            bool bEnableLogging, CancellationToken cancellation)
        {
            if (resultFactory == null)
            {
                throw new ArgumentNullException(nameof(resultFactory));
            }

            ResourceReader reader = new ResourceReader(strURL);

            using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellation))
            {
                timeout.CancelAfter(Timeout);
                HttpResponseMessage response = null;

                try
                {
                    // ==================== Address ==================== //
                    if (!Uri.TryCreate((strURL ?? string.Empty).Trim(), UriKind.Absolute, out Uri uri))
                    {
                        return Fail(resultFactory, reader, new UriFormatException($"'{strURL}' is not an absolute address."), ResponseStatus.ProtocolUnknown, objParams, bEnableLogging, cancellation);
                    }

                    ResponseStatus schemeStatus = CheckScheme(uri);
                    if (schemeStatus != ResponseStatus.Success)
                    {
                        return Fail(resultFactory, reader, new NotSupportedException($"The scheme '{uri.Scheme}' is not fetched."), schemeStatus, objParams, bEnableLogging, cancellation);
                    }

                    // ==================== Request, following redirects ==================== //
                    response = Send(reader, uri, strAccept, verb, timeout.Token, out Exception redirectError, out ResponseStatus redirectStatus);
                    if (redirectError != null)
                    {
                        return Fail(resultFactory, reader, redirectError, redirectStatus, objParams, bEnableLogging, cancellation);
                    }

                    InferContentType(reader);

                    ResponseStatus status = MapStatusCode(response.StatusCode);
                    if (status != ResponseStatus.Success)
                    {
                        HttpRequestException httpError = new HttpRequestException(
                            $"The server answered {(int)response.StatusCode} {response.ReasonPhrase}.", null, response.StatusCode);
                        return Fail(resultFactory, reader, httpError, status, objParams, bEnableLogging, cancellation);
                    }

                    // ==================== Success: fetch the content ==================== //
                    if (verb == HTTPVerb.Get)
                    {
                        ResultFetch resultFetch = resultFactory.CreateFetchResult(reader, objParams);
                        if (resultFetch != null)
                        {
                            return RunFetch(resultFetch, response, reader, resultFactory, objParams, bEnableLogging, cancellation, timeout.Token);
                        }
                    }

                    // ==================== Success: detect only ==================== //
                    ResultDetect resultDetect = resultFactory.CreateDetectResult(reader, objParams);
                    if (resultDetect != null)
                    {
                        resultDetect.Prepare(bEnableLogging, cancellation);
                        resultDetect.Duration = (int)Math.Min(int.MaxValue, reader.Elapsed.TotalMilliseconds);
                        resultDetect.ProcessTime = reader.Elapsed;
                        Complete(resultDetect, () => resultDetect.RaiseDetectComplete(true));
                    }

                    return resultDetect;
                }
                catch (Exception ex) when (IsTransportError(ex))
                {
                    return Fail(resultFactory, reader, Unwrap(ex, cancellation), MapException(ex, cancellation), objParams, bEnableLogging, cancellation);
                }
                finally
                {
                    response?.Dispose();
                }
            }
        }

        // ==================== Internals ==================== //

        private ResultBase RunFetch(ResultFetch result, HttpResponseMessage response, ResourceReader reader, IResultFactory resultFactory,
            object objParams, bool bEnableLogging, CancellationToken cancellation, CancellationToken timeout)
        {
            result.Prepare(bEnableLogging, timeout);
            result.State = FetchState.Processing;

            try
            {
                result.RaiseFetchInitialise();
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError($"Fetch '{reader.URL}': initialising {result.GetType().Name} failed - {ex.Message}", "Internet Fetch", ex);
            }

            try
            {
                using (Stream content = response.Content.ReadAsStream(timeout))
                {
                    result.ReadContent(content, EncodingDetector);
                }
            }
            catch (Exception ex) when (IsTransportError(ex))
            {
                // The content could not be read: the fetch failed after all.
                result.State = FetchState.Failed;
                return Fail(resultFactory, reader, Unwrap(ex, cancellation), MapException(ex, cancellation), objParams, bEnableLogging, cancellation);
            }
            catch (Exception ex)
            {
                // The content was read but could not be processed; complete with what was gathered.
                AppLog.Output.WriteError($"Fetch '{reader.URL}': processing the content failed - {ex.Message}", "Internet Fetch", ex);
            }

            result.Duration = (int)Math.Min(int.MaxValue, reader.Elapsed.TotalMilliseconds);
            result.ProcessTime = reader.Elapsed;
            result.State = FetchState.Complete;
            Complete(result, result.RaiseFetchComplete);
            return result;
        }

        private ResultBase Fail(IResultFactory resultFactory, ResourceReader reader, Exception error, ResponseStatus status, object objParams,
            bool bEnableLogging, CancellationToken cancellation)
        {
            reader.SetNoAnswer();
            ResultError result = resultFactory.CreateErrorResult(reader, error, status, objParams);
            if (result == null)
            {
                return null;
            }

            result.Prepare(bEnableLogging, cancellation);
            result.Duration = (int)Math.Min(int.MaxValue, reader.Elapsed.TotalMilliseconds);
            result.ProcessTime = reader.Elapsed;
            Complete(result, result.RaiseFetchComplete);
            return result;
        }

        private static void Complete(ResultBase result, Action actComplete)
        {
            try
            {
                actComplete();
            }
            catch (Exception ex)
            {
                result.State = FetchState.Failed;
                AppLog.Output.WriteError($"Fetch '{result.URL}': completing {result.GetType().Name} failed - {ex.Message}", "Internet Fetch", ex);
            }
        }

        private HttpResponseMessage Send(ResourceReader reader, Uri uri, string strAccept, HTTPVerb verb, CancellationToken cancellation,
            out Exception redirectError, out ResponseStatus redirectStatus)
        {
            HashSet<string> visited = new HashSet<string>(StringComparer.Ordinal) { uri.AbsoluteUri };
            HttpMethod method = verb == HTTPVerb.Head ? HttpMethod.Head : HttpMethod.Get;
            redirectError = null;
            redirectStatus = ResponseStatus.Success;

            for (int iHop = 0; ; iHop++)
            {
                reader.SetRequestUri(uri);
                HttpResponseMessage response = SendOne(uri, method, strAccept, cancellation);

                // Some servers refuse HEAD: ask again with GET (the content is not read).
                if (method == HttpMethod.Head &&
                    (response.StatusCode == HttpStatusCode.MethodNotAllowed || response.StatusCode == HttpStatusCode.NotImplemented || response.StatusCode == HttpStatusCode.Forbidden))
                {
                    response.Dispose();
                    method = HttpMethod.Get;
                    response = SendOne(uri, method, strAccept, cancellation);
                }

                reader.SetResponse(response);

                int iStatus = (int)response.StatusCode;
                if (iStatus < 300 || iStatus >= 400 || iStatus == 304)
                {
                    return response;
                }

                // ==================== Redirect ==================== //
                Uri location = response.Headers.Location;
                if (location == null)
                {
                    redirectError = new HttpRequestException($"The server answered {iStatus} without a Location.", null, response.StatusCode);
                    redirectStatus = ResponseStatus.Redirect;
                    return response;
                }

                Uri next = location.IsAbsoluteUri ? location : new Uri(uri, location);
                if (string.IsNullOrEmpty(next.Fragment) && !string.IsNullOrEmpty(uri.Fragment))
                {
                    next = new UriBuilder(next) { Fragment = uri.Fragment.TrimStart('#') }.Uri;
                }

                if (iHop >= MaxRedirects || !visited.Add(next.AbsoluteUri))
                {
                    redirectError = new HttpRequestException($"Too many redirects, or a redirect loop, at '{next.AbsoluteUri}'.", null, response.StatusCode);
                    redirectStatus = ResponseStatus.Redirect;
                    return response;
                }

                ResponseStatus schemeStatus = CheckScheme(next);
                if (schemeStatus != ResponseStatus.Success)
                {
                    reader.SetRequestUri(next);
                    redirectError = new NotSupportedException($"Redirected to the scheme '{next.Scheme}', which is not fetched.");
                    redirectStatus = schemeStatus;
                    return response;
                }

                // 303 (and 301/302 after a POST) turn into GET; we only send GET or HEAD, which are kept.
                response.Dispose();
                uri = next;
            }
        }

        private static HttpResponseMessage SendOne(Uri uri, HttpMethod method, string strAccept, CancellationToken cancellation)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, uri))
            {
                request.Headers.TryAddWithoutValidation("Accept", string.IsNullOrWhiteSpace(strAccept) ? DefaultAccept : strAccept);
                request.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
                request.Headers.TryAddWithoutValidation("Accept-Language", AcceptLanguage());

                return SharedClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellation).GetAwaiter().GetResult();
            }
        }

        private void InferContentType(ResourceReader reader)
        {
            MIMETypeFileMap mimeTypes = MIMETypes;
            if (mimeTypes == null)
            {
                return;
            }

            MIMEType declared = reader.ContentType;
            if (declared != null && !declared.IsEmpty && !(declared.Type == "application" && declared.SubType == "octet-stream"))
            {
                return;
            }

            if (Uri.TryCreate(reader.ResponseURL, UriKind.Absolute, out Uri uri))
            {
                string strFileName = Uri.UnescapeDataString(uri.AbsolutePath);
                if (!string.IsNullOrEmpty(MIMETypeFileMap.ExtensionOf(strFileName)))
                {
                    reader.SetInferredContentType(mimeTypes.FromFileName(strFileName));
                }
            }
        }

        private static string AcceptLanguage()
        {
            string strCulture = System.Globalization.CultureInfo.CurrentUICulture.Name;
            return string.IsNullOrEmpty(strCulture) || strCulture.StartsWith("en", StringComparison.OrdinalIgnoreCase)
                ? "en;q=0.9,*;q=0.5"
                : strCulture + ",en;q=0.8,*;q=0.5";
        }

        private static ResponseStatus CheckScheme(Uri uri)
        {
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                return ResponseStatus.Success;
            }

            return SchemesToDo.Contains(uri.Scheme) ? ResponseStatus.ProtocolToDo : ResponseStatus.ProtocolUnknown;
        }

        /// <summary>The status of an HTTP answer (redirects were followed before this).</summary>
        public static ResponseStatus MapStatusCode(HttpStatusCode statusCode)
        {
            int iStatus = (int)statusCode;

            if (iStatus >= 200 && iStatus < 300)
            {
                return ResponseStatus.Success;
            }

            if (iStatus >= 300 && iStatus < 400)
            {
                return ResponseStatus.Redirect;
            }

            switch (iStatus)
            {
                case 401:
                case 403:
                case 405:
                case 407:
                case 429:
                case 451:
                    return ResponseStatus.ClientFail;
                case 408:
                    return ResponseStatus.ClientTimedOut;
            }

            if (iStatus >= 400 && iStatus < 500)
            {
                return ResponseStatus.ClientError;
            }

            return ResponseStatus.ProtocolError;
        }

        /// <summary>The status of a request that threw (timeouts, DNS, TLS, resets, protocol violations).</summary>
        public static ResponseStatus MapException(Exception ex, CancellationToken cancellation)
        {
            if (ex is OperationCanceledException)
            {
                return cancellation.IsCancellationRequested ? ResponseStatus.Incomplete : ResponseStatus.ClientTimedOut;
            }

            if (ex is TimeoutException)
            {
                return ResponseStatus.ClientTimedOut;
            }

            if (ex is HttpRequestException httpError)
            {
                switch (httpError.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError:
                    case HttpRequestError.ConnectionError:
                    case HttpRequestError.ProxyTunnelError:
                        return ResponseStatus.ConnectionFailure;
                    case HttpRequestError.SecureConnectionError:
                        return ResponseStatus.ConnectionNotSecure;
                    case HttpRequestError.ResponseEnded:
                        return ResponseStatus.ClientAbortedByServer;
                    case HttpRequestError.HttpProtocolError:
                    case HttpRequestError.InvalidResponse:
                    case HttpRequestError.VersionNegotiationError:
                    case HttpRequestError.ConfigurationLimitExceeded:
                        return ResponseStatus.ProtocolError;
                    case HttpRequestError.UserAuthenticationError:
                        return ResponseStatus.ClientFail;
                }

                if (httpError.InnerException != null)
                {
                    return MapException(httpError.InnerException, cancellation);
                }

                return ResponseStatus.ConnectionFailure;
            }

            if (ex is AuthenticationException)
            {
                return ResponseStatus.ConnectionNotSecure;
            }

            if (ex is SocketException socketError)
            {
                switch (socketError.SocketErrorCode)
                {
                    case SocketError.ConnectionReset:
                    case SocketError.ConnectionAborted:
                    case SocketError.Shutdown:
                        return ResponseStatus.ConnectionClosed;
                    case SocketError.TimedOut:
                        return ResponseStatus.ClientTimedOut;
                    default:
                        return ResponseStatus.ConnectionFailure;
                }
            }

            if (ex is IOException)
            {
                return ex.InnerException != null ? MapException(ex.InnerException, cancellation) : ResponseStatus.ConnectionClosed;
            }

            if (ex is UriFormatException)
            {
                return ResponseStatus.ProtocolUnknown;
            }

            return ResponseStatus.ProtocolError;
        }

        private static bool IsTransportError(Exception ex)
        {
            return ex is HttpRequestException || ex is IOException || ex is OperationCanceledException ||
                   ex is TimeoutException || ex is SocketException || ex is AuthenticationException || ex is UriFormatException;
        }

        private static Exception Unwrap(Exception ex, CancellationToken cancellation)
        {
            if (ex is OperationCanceledException && !cancellation.IsCancellationRequested)
            {
                return new TimeoutException("The request timed out.", ex);
            }

            return ex;
        }

        private static HttpClient CreateClient()
        {
            SocketsHttpHandler handler = new SocketsHttpHandler
            {
                AllowAutoRedirect = false,
                AutomaticDecompression = DecompressionMethods.All,
                ConnectTimeout = TimeSpan.FromSeconds(15),
                PooledConnectionLifetime = TimeSpan.FromMinutes(5),
                MaxConnectionsPerServer = 8,
                UseCookies = true,
                CookieContainer = new CookieContainer()
            };

            return new HttpClient(handler, true) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }
    }
}
