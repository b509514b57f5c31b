/*
 * Creates a service client for a given endpoint, taking each HttpClient from the factory under the
 * registered signature-service name so that the settings registered for that name apply.
 */
namespace Melmeto.Csua.Mac.Download
{
    using System.Net.Http;
    using System.Net.Http.Headers;
    using GeoLocate;
    using Microsoft.Extensions.Http;
    using Newtonsoft.Json;
    using Polly;
    using CancellationToken = System.Threading.CancellationToken;

    /// <summary>
    /// Builds service clients from pooled HttpClient instances, sharing one IMacInfo across them.
    /// </summary>
    internal sealed class SignatureServiceClientFactory : ISignatureServiceClientFactory
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IMacInfo _macInfo;

        public SignatureServiceClientFactory(IHttpClientFactory httpClientFactory, IMacInfo macInfo)
        {
            _httpClientFactory = httpClientFactory;
            _macInfo = macInfo;
        }

        /// <summary>
        /// Each call builds a new client on a new HttpClient, so headers one client sets on its
        /// HttpClient do not reach another client.
        /// </summary>
        public ISignatureServiceClient CreateSignatureServiceClient(string signatureServiceUri)
            => new SignatureServiceClient(_httpClientFactory.CreateClient(HostBuilderExtensions.SignatureServiceClientName),
                signatureServiceUri, _macInfo);
    }
}
