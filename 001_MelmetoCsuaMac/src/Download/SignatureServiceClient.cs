namespace Melmeto.Csua.Mac.Download
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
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
            // The absolute URI form rejects a relative base address here, so a bad location fails
            // when the client is created.
            _baseUri = new Uri(baseUri, UriKind.Absolute);
        }
    }
}
