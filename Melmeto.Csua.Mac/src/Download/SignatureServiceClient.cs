/*
 * Sends a signature request to one service endpoint. Each call first sets the bearer token and the
 * user agent on the HttpClient's default headers, and then posts the request to the base address.
 */
namespace Melmeto.Csua.Mac.Download
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Http;
    using Newtonsoft.Json;

    internal sealed class SignatureServiceClient : ISignatureServiceClient
    {
        private readonly Uri _baseUri;
        private readonly HttpClient _httpClient;
        private readonly IMacInfo _macInfo;

        public SignatureServiceClient(HttpClient httpClient, string baseUri, IMacInfo macInfo)
        {
            _httpClient = httpClient;
            _macInfo = macInfo;
            // A relative or malformed endpoint throws here, when the client is created.
            _baseUri = new Uri(baseUri, UriKind.Absolute);
        }

        /// <summary>
        /// Posts the request to the located endpoint with the token as bearer and this agent's
        /// version in the user agent.
        /// </summary>
        public Task<SignatureResponse> GetSignaturesAsync(SignatureRequest request, string accessToken, CancellationToken cancel)
        {
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Clearing first stops repeated calls from adding one product entry per call.
            _httpClient.DefaultRequestHeaders.UserAgent.Clear();
            _httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("Csua", _macInfo.CsuaVersion));

            return _httpClient.PostAsync<SignatureResponse>(_baseUri, request, cancel);
        }
    }
}
