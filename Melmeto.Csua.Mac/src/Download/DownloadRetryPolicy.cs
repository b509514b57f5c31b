/*
 * Wraps one HTTP request to the signature service in a Polly policy that retries after network
 * failures and after 502, 503 or 504 replies. ImplementationAsync stores the delegate, context and
 * token in fields, then loops. On each pass OnExecuteAsync sends through TryOnExecuteAsync, which
 * turns an HttpRequestException into a null response and keeps the exception in _networkError. A
 * reply with any other status returns at once. A retryable failure is logged, its response is
 * disposed, and the loop waits NetworkErrorDelay. On the last attempt the final reply is returned,
 * or the kept exception is rethrown.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Configuration;
using Melmeto.Csua.Mac.Properties;
using Microsoft.Extensions.Logging;
using Polly;

namespace Melmeto.Csua.Mac.Download
{
    /// <summary>
    /// Retries one request of the signature service: network errors and 502/503/504 replies, up to
    /// MaxAttempts tries in all, NetworkErrorDelay apart. Any other status is returned at once.
    /// </summary>
    sealed partial class DownloadRetryPolicy: AsyncPolicy<HttpResponseMessage>
    {
        /// <summary>
        /// Gateway error bodies below this size are buffered, so they can still be read after the
        /// connection is given back.
        /// </summary>
        private const long ResponseBufferLimit = 64 * 1024;

        private readonly ILogger<DownloadRetryPolicy> _logger;
        private readonly DownloadOptions _options;
        private readonly HttpRequestMessage _request;
        /// <summary>
        /// These three fields are assigned at the start of each execution and read by
        /// TryOnExecuteAsync, so they must be set before the first send.
        /// </summary>
        private Func<Context, CancellationToken, Task<HttpResponseMessage>> _action;
        private CancellationToken _cancel;
        private Context _context;
        /// <summary>
        /// Holds the exception from the latest send, or null after a send that got a response.
        /// </summary>
        private HttpRequestException _networkError;

        /// <summary>
        /// One policy serves one request; the client factory makes it for that request.
        /// </summary>
        public DownloadRetryPolicy(DownloadOptions options, ILogger<DownloadRetryPolicy> logger, HttpRequestMessage request)
        {
            _options = options;
            _logger = logger;
            _request = request;
        }

        protected override async Task<HttpResponseMessage> ImplementationAsync(
            Func<Context, CancellationToken, Task<HttpResponseMessage>> action, Context context,
            CancellationToken cancellationToken, bool continueOnCapturedContext)
        {
            _action = action;
            _context = context;
            _cancel = cancellationToken;

            // With MaxAttempts 3, attempts 1 and 2 each wait NetworkErrorDelay after failing, and
            // attempt 3 ends the loop whatever its result; a MaxAttempts of 1 or less makes the
            // first failure final.
            for (var attempt = 1; ; attempt++)
            {
                var response = await OnExecuteAsync(_request).ConfigureAwait(continueOnCapturedContext);

                if (response is not null && !IsRetryable(response.StatusCode))
                {
                    return response;
                }

                // Either the exception message or a status line such as "503 Service Unavailable",
                // used only for logging.
                var error = response is null ? _networkError.Message : $"{(int)response.StatusCode} {response.ReasonPhrase}";

                if (attempt >= _options.MaxAttempts)
                {
                    _logger.LogError(Resources.DownloadFailedNotRetrying, error);

                    // A null response means the last try threw, so the kept exception is rethrown
                    // with its original stack trace.
                    if (response is null)
                    {
                        ExceptionDispatchInfo.Throw(_networkError);
                    }

                    // The last retryable reply goes back undisposed, so the caller still sees its
                    // status.
                    return response;
                }

                if (response is null)
                {
                    _logger.LogWarning(_networkError, Resources.DownloadFailedWithNetworkError);
                }
                else
                {
                    _logger.LogWarning(Resources.DownloadFailedWithoutRetryAfter, error);
                    // Disposed before the retry so its connection is released; only the final
                    // reply is kept.
                    response.Dispose();
                }

                // A cancellation during the wait ends the loop with the exception Task.Delay
                // throws.
                await Task.Delay(_options.NetworkErrorDelay, cancellationToken).ConfigureAwait(continueOnCapturedContext);
            }
        }

        private static bool IsRetryable(HttpStatusCode statusCode)
            => statusCode is HttpStatusCode.BadGateway or HttpStatusCode.ServiceUnavailable or HttpStatusCode.GatewayTimeout;

        /// <summary>
        /// Sends the request once; a network error gives null and is kept for the caller.
        /// </summary>
        private async Task<HttpResponseMessage?> TryOnExecuteAsync(HttpRequestMessage request)
        {
            try
            {
                // Cleared first so an exception from an earlier attempt never stands for a later
                // send that got a response.
                _networkError = null;
                // Only HttpRequestException is caught; cancellation and other exceptions reach the
                // caller without a retry.
                return await _action(_context, _cancel).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                _networkError = e;
                return null;
            }
        }

        async Task<HttpResponseMessage?> OnExecuteAsync(HttpRequestMessage request)
        {
            var response = await TryOnExecuteAsync(request);

            // Only 502 and 504 bodies are buffered, not 503. An unknown ContentLength makes the
            // lifted comparison false, so nothing is buffered. A 10 KiB 502 body qualifies; a 100
            // KiB one does not.
            if ((response?.StatusCode == HttpStatusCode.BadGateway ||
                 response?.StatusCode == HttpStatusCode.GatewayTimeout) && 
                response.Content.Headers.ContentLength < ResponseBufferLimit)
            {
                await response.Content.LoadIntoBufferAsync();
            }

            return response;
        }
    }
}
