using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Polly;

namespace Melmeto.Csua.Mac.Download
{
    sealed partial class DownloadRetryPolicy: AsyncPolicy<HttpResponseMessage>
    {
        /// <summary>
        /// Runs the request. A 502 or 504 reply whose declared length is below ResponseBufferLimit
        /// has its body buffered. If the length header is absent the comparison is false, so the
        /// body is left unbuffered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<HttpResponseMessage?> OnExecuteAsync(HttpRequestMessage request)
        {
            var response = await TryOnExecuteAsync(request);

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
