/*
 * These tests cover the signature download path with fakes in place of its services. The
 * downloader locates each address's domain, logs in, and fetches signatures once per address. It
 * records the result on every client that uses that address and sets a status for each address it
 * skips, fails or postpones. The retry policy is tested through PolicyHttpMessageHandler against a
 * counting handler. The locator is tested to fetch the geo-location data once through a memory
 * cache and to match domains ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Auth;
using Melmeto.Csua.Mac.Configuration;
using Melmeto.Csua.Mac.Download;
using Melmeto.Csua.Mac.GeoLocate;
using Melmeto.Csua.Mac.Http;
using Melmeto.Csua.Mac.MacMail;
using Melmeto.Csua.Mac.Outlook;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Identity.Client;
using Xunit;

namespace Melmeto.Csua.Mac.Tests;

public class DownloadTests
{
    /// <summary>
    /// Answers each request through the given function, counting them.
    /// </summary>
    private sealed class FakeHandler : HttpMessageHandler
    {
        /// <summary>
        /// Builds each response, or throws to stand in for a network failure.
        /// </summary>
        private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;

        public FakeHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) => _answer = answer;

        /// <summary>
        /// The number of requests that reached this handler, so a test can count its retries.
        /// </summary>
        public int Requests { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests++;
            return Task.FromResult(_answer(request));
        }
    }

    private sealed class FakeHttpClientFactory : IHttpClientFactory
    {
        private readonly HttpMessageHandler _handler;

        public FakeHttpClientFactory(HttpMessageHandler handler) => _handler = handler;

        /// <summary>
        /// `disposeHandler: false` lets each client be disposed while the shared handler, and its
        /// request count, stay usable.
        /// </summary>
        public HttpClient CreateClient(string name) => new(_handler, disposeHandler: false);
    }

    private sealed class FakeLocator : ISignatureServiceLocator
    {
        /// <summary>
        /// Only example.com, matched ignoring case, has a signature service. Every other domain
        /// gives null, as an unknown domain does.
        /// </summary>
        public Task<Location> GetSignatureServiceLocationAsync(string domain, CancellationToken cancel)
            => Task.FromResult(domain.Equals("example.com", StringComparison.OrdinalIgnoreCase) ? new Location(domain, "https://signatures.test/") : null);
    }

    private sealed class FakeAuthenticator : IAuthenticator
    {
        public Task<AuthenticationResult> LoginAsync(MailAddress address, CancellationToken cancel)
            => Task.FromResult(new AuthenticationResult("token-" + address.User, false, null, DateTimeOffset.MaxValue, DateTimeOffset.MaxValue,
                null, null, null, Array.Empty<string>(), Guid.Empty));
    }

    /// <summary>
    /// A served address gets its signatures; "broken" gets a 500 and "down" a 503 from the service.
    /// </summary>
    private sealed class FakeClientFactory : ISignatureServiceClientFactory, ISignatureServiceClient
    {
        public ISignatureServiceClient CreateSignatureServiceClient(string signatureServiceUri) => this;

        /// <summary>
        /// A served sender's signature content is "sender|token", so the test can see which address
        /// and which token were sent.
        /// </summary>
        public Task<SignatureResponse> GetSignaturesAsync(SignatureRequest request, string accessToken, CancellationToken cancel)
            => request.Sender switch
            {
                "broken@example.com" => throw new HttpStatusCodeException(HttpStatusCode.InternalServerError, "Internal", "500", new[] { "boom" }),
                "down@example.com" => throw new HttpStatusCodeException(HttpStatusCode.ServiceUnavailable, "Unavailable", "503", Array.Empty<string>()),
                _ => Task.FromResult(TestSupport.Response(request.Sender + "|" + accessToken)),
            };
    }

    [Fact]
    public async Task Downloader_RecordsEachAddressOutcome_OnEveryClientOfTheAddress()
    {
        var downloader = new SignatureDownloader(NullLogger<SignatureDownloader>.Instance, new FakeLocator(), new FakeClientFactory(),
            new MachineInfoProvider(new UI.MacInfo()), new FakeAuthenticator());
        var outlook = new OutlookMailAccount { Address = new MailAddress("Alice@Example.com") };
        var mail = new MacMailAddress(new MailAddress("alice@example.com"));
        var elsewhere = new MacMailAddress(new MailAddress("carol@other.org"));
        var broken = new MacMailAddress(new MailAddress("broken@example.com"));
        var down = new MacMailAddress(new MailAddress("down@example.com"));

        // The Outlook and Mail entries share one address in different case. Carol's domain has no
        // service, broken gets a 500, and down gets a 503.
        await downloader.DownloadSignaturesAsync(new MailClientAddress[] { outlook, mail, elsewhere, broken, down }, CancellationToken.None);

        Assert.True(outlook.TryGetDownloadResult(out var outlookResult));
        Assert.True(mail.TryGetDownloadResult(out var mailResult));
        Assert.Same(outlookResult, mailResult);
        Assert.Contains("Alice@Example.com|token-Alice", outlookResult.Signatures.First().Bodies.First().Content);
        Assert.False(elsewhere.TryGetDownloadResult(out _));
        Assert.False(broken.TryGetDownloadResult(out _));
        Assert.False(down.TryGetDownloadResult(out _));
        // An address whose domain has no service is Skipped. A 500 is an Error and a 503 is
        // Postponed, and none of the three gets a result.
        Assert.Equal(UpdateStatus.Skipped, Status(elsewhere));
        Assert.Equal(UpdateStatus.Error, Status(broken));
        Assert.Equal(UpdateStatus.Postponed, Status(down));
    }

    /// <summary>
    /// Reads an address's Status property by reflection and unboxes it as an UpdateStatus.
    /// </summary>
    private static UpdateStatus Status(MailClientAddress address)
        => (UpdateStatus)typeof(MailClientAddress).GetProperty(nameof(MailClientAddress.Status))!.GetValue(address)!;

    /// <summary>
    /// 503 and 502 are retried until MaxAttempts, three requests, and the last response is
    /// returned. A 404 is returned after its one request.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.ServiceUnavailable, 3)]
    [InlineData(HttpStatusCode.BadGateway, 3)]
    [InlineData(HttpStatusCode.NotFound, 1)]
    public async Task RetryPolicy_RetriesGatewayErrorsUpToMaxAttempts_AndReturnsOtherStatusesAtOnce(HttpStatusCode status, int expectedRequests)
    {
        var inner = new FakeHandler(_ => new HttpResponseMessage(status));
        // A 1 ms delay keeps retries from slowing the test.
        var options = new DownloadOptions { MaxAttempts = 3, NetworkErrorDelay = TimeSpan.FromMilliseconds(1) };
        var request = new HttpRequestMessage(HttpMethod.Get, "https://signatures.test/");
        // PolicyHttpMessageHandler runs each send through the retry policy, which wraps the
        // counting handler as its inner handler.
        using var client = new HttpClient(new PolicyHttpMessageHandler(new DownloadRetryPolicy(options, NullLogger<DownloadRetryPolicy>.Instance, request))
            { InnerHandler = inner });

        var response = await client.SendAsync(request);

        Assert.Equal(status, response.StatusCode);
        Assert.Equal(expectedRequests, inner.Requests);
    }

    [Fact]
    public async Task RetryPolicy_RetriesNetworkErrors_ThenThrowsTheLast()
    {
        // Every attempt fails with the same message. After MaxAttempts, two, the last
        // HttpRequestException reaches the caller unchanged.
        var inner = new FakeHandler(_ => throw new HttpRequestException("connection refused"));
        var options = new DownloadOptions { MaxAttempts = 2, NetworkErrorDelay = TimeSpan.FromMilliseconds(1) };
        var request = new HttpRequestMessage(HttpMethod.Get, "https://signatures.test/");
        using var client = new HttpClient(new PolicyHttpMessageHandler(new DownloadRetryPolicy(options, NullLogger<DownloadRetryPolicy>.Instance, request))
            { InnerHandler = inner });

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.SendAsync(request));

        Assert.Equal("connection refused", error.Message);
        Assert.Equal(2, inner.Requests);
    }

    [Fact]
    public async Task Locator_FetchesTheDataOnce_AndMatchesDomainsIgnoringCase()
    {
        // The geo-location data is a JSON array with one domain and its endpoint.
        var handler = new FakeHandler(_ => new HttpResponseMessage(HttpStatusCode.OK)
        {
            Content = new StringContent("[{\"domain\":\"example.com\",\"endpoint\":\"https://eu.signatures.test/\"}]"),
        });
        using var cache = new MemoryCache(new MemoryCacheOptions());
        var locator = new SignatureServiceLocator(new FakeHttpClientFactory(handler), cache,
            new GeoLocateOptions { GeoLocateDataUrl = "https://geo.test/data" });

        // "EXAMPLE.com" matches the lower-case entry. Both this lookup and the miss on other.org
        // use the single download that the memory cache keeps.
        var found = await locator.GetSignatureServiceLocationAsync("EXAMPLE.com", CancellationToken.None);
        var missing = await locator.GetSignatureServiceLocationAsync("other.org", CancellationToken.None);

        Assert.Equal("https://eu.signatures.test/", found.Endpoint);
        Assert.Null(missing);
        // Two lookups, one a miss, made only one request.
        Assert.Equal(1, handler.Requests);
    }
}
