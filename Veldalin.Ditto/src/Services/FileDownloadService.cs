/*
 * Downloads a URL to a local file by streaming the HTTP response body to disk, creating the target
 * directory first. A bearer token from the OAuth session is attached only when the URL's host is
 * in the allow list or is a subdomain of it. Caller cancellation, HttpClient timeouts and failing
 * status codes each become a distinct exception type, so callers can tell them apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Ditto.Exceptions;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.IO;

namespace Veldalin.Ditto.Services
{
    public class FileDownloadService
    {
        private const int DefaultBufferSize = 81920;
        private readonly IOAuthSessionService _oAuthSessionService;

        private static readonly IEnumerable<string> _allowListHosts = new[]
        {
            "service.example",
            "service-two.example",
            "service-test.example"
        };

        /// <summary>
        /// One static client serves every instance, so the ten-minute Timeout applies to every
        /// download.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient
        {
            Timeout = TimeSpan.FromMinutes(10)
        };

        public FileDownloadService(IOAuthSessionService oAuthSessionService)
        {
            _oAuthSessionService = oAuthSessionService;
        }

        /// <summary>
        /// Matches the host exactly or as a subdomain; the leading dot keeps a host such as
        /// xservice.example from matching service.example.
        /// </summary>
        public bool IsAllowListHost(string host)
        {
            return _allowListHosts.Any(h => host == h || host.EndsWith("." + h));
        }

        /// <summary>
        /// Returns the response's Content-Length header, or 0 when it is absent, not a count of
        /// bytes written.
        /// </summary>
        public async Task<long> DownloadUrlAsync(Uri url, string outputFileName, CancellationToken cancelToken)
        {
            var startTime = DateTime.UtcNow;
            try
            {
                cancelToken.ThrowIfCancellationRequested();
                var directoryName = Path2.GetDirectoryName(outputFileName);
                if (!Directory2.Exists(directoryName))
                    Directory2.CreateDirectory(directoryName);

                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    if (IsAllowListHost(url.Host))
                    {
                        var accessToken = _oAuthSessionService.AuthSession?.AccessToken;
                        if (!string.IsNullOrEmpty(accessToken))
                            requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    }
                    
                    // ResponseHeadersRead returns once headers arrive, so the body streams to disk
                    // instead of being buffered in memory.
                    using (var responseMessage = await Client.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, cancelToken).ConfigureAwait(false))
                    {
                        // EnsureSuccessOrThrowFriendly always throws for a non-success code, so
                        // the copy below runs only for success responses.
                        if (!responseMessage.IsSuccessStatusCode)
                        {
                            EnsureSuccessOrThrowFriendly(responseMessage, url);
                        }
                        
                        using (var stream = await responseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            // The long path prefix lets paths beyond the classic length limit be
                            // opened; FileMode.Create overwrites an existing file.
                            using (var fileStream =
                                new FileStream(Constants.LongPathPrefix + outputFileName, FileMode.Create, FileAccess.Write, FileShare.None) /*allow long paths*/)
                            {
                                await stream.CopyToAsync(fileStream, DefaultBufferSize, cancelToken).ConfigureAwait(false);
                                return responseMessage.Content.Headers.ContentLength ?? 0;
                            }
                        }
                    }
                }
            }
            // Use when (cancelToken.IsCancellationRequested) to make sure it's only for internal cancellation
            catch (OperationCanceledException oce) when (cancelToken.IsCancellationRequested)
            {
                // Only the caller's own cancellation reaches here; the new exception carries that
                // token so callers can match it.
                throw new OperationCanceledException("File download canceled", oce, cancelToken);
            }
            catch (TaskCanceledException timeoutException)
            {
                // HttpClient reports its own timeout as a TaskCanceledException.
                var userMessage = Resources.DownloadFileTimeoutFormat(outputFileName);
                BugsnagHelper.Error(timeoutException,
                    ("Method", "FileDownloadService.DownloadUrlAsync"),
                    ("Message", timeoutException.Message),
                    ("User Message", userMessage),
                    ("Download Url", url),
                    ("Output file name", outputFileName));

                // The filter above takes caller cancellation first, so this TimeoutException is
                // raised only when the caller did not cancel.
                throw new TimeoutException(userMessage, timeoutException);
            }
            catch (WebException webException)
            {
                // A canceled web request counts as a timeout only if more than Client.Timeout has
                // passed since the start. For example, 11 minutes against 10 is converted, while 2
                // minutes is rethrown unchanged.
                if (webException.Status == WebExceptionStatus.RequestCanceled)
                    if (DateTime.UtcNow.Subtract(startTime) > Client.Timeout)
                    {
                        var userMessage = Resources.DownloadFileTimeoutFormat(outputFileName);
                        BugsnagHelper.Error(webException,
                            ("Method", "FileDownloadService.DownloadUrlAsync"),
                            ("Message", webException.Message), 
                            ("User Message", userMessage),
                            ("Download Url", url),
                            ("Output file name", outputFileName));

                        throw new TimeoutException(userMessage, webException);
                    }

                throw;
            }
            catch (System.IO.IOException)
            {
                throw;
            }

        }

        // methodology to wrap error for common small file issues
        private static void EnsureSuccessOrThrowFriendly(HttpResponseMessage responseMessage, Uri url)
        {
            // Codes 401, 403, 404 and 410 become FileNotAccessibleException. Any other failing
            // code becomes an HttpRequestException naming the numeric code, its name and the URL,
            // e.g. 503 (ServiceUnavailable). A success code passes both branches without throwing.
            var code = responseMessage.StatusCode;
            switch (code)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.Gone:
                    try
                    {
                        responseMessage.EnsureSuccessStatusCode();
                    }
                    catch (HttpRequestException inner)
                    {
                        throw new FileNotAccessibleException(url, code, inner);
                    }

                    break;
                default:
                    try
                    {
                        responseMessage.EnsureSuccessStatusCode();
                    }
                    catch (HttpRequestException inner)
                    {
                        throw new HttpRequestException($"Response status code does not indicate success: {(int)code} ({code}). Url: \"{url}\".", inner);
                    }

                    break;
            }
        }
    }
}
