/*
 * These tests check the keychain's per-client token caches and the hand-over of a signed-in MSAL
 * cache. A fake token endpoint signs alice in on a standalone MSAL application, and its serialized
 * cache is saved in the keychain. A service provider's application then reads that cache: it finds
 * the account, logs in with its access token, and removes the account. A second provider then sees
 * no accounts.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Auth;
using Melmeto.Csua.Mac.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Identity.Client;
using Xunit;

namespace Melmeto.Csua.Mac.Tests;

/// <summary>
/// The tests in this class set HOME for the whole process, so they share an xUnit collection named
/// "Home" and do not run in parallel with other classes in that collection that also touch HOME.
/// </summary>
[Collection("Home")]
public class AuthTests
{
    [Fact]
    public void KeyChain_KeepsItemsInTheNativeStore_AnAbsentItemIsAnEmptyCache()
    {
        // A new, empty temporary folder becomes HOME, so tokens saved under an earlier run's HOME
        // are not seen.
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("csua-keychain-").FullName);
        var keyChain = new KeyChain(NullLogger<KeyChain>.Instance);

        // Loading a client that was never saved gives an empty array, not null. The second save of
        // alice's cache replaces the first, so { 4, 5 } comes back. Bob's cache stays empty, and
        // clearing alice's cache empties it again.
        Assert.Empty(keyChain.LoadTokenCache("alice"));
        keyChain.SaveTokenCache("alice", new byte[] { 1, 2, 3 });
        keyChain.SaveTokenCache("alice", new byte[] { 4, 5 });
        Assert.Equal(new byte[] { 4, 5 }, keyChain.LoadTokenCache("alice"));
        Assert.Empty(keyChain.LoadTokenCache("bob"));
        keyChain.ClearTokenCache("alice");
        Assert.Empty(keyChain.LoadTokenCache("alice"));
    }

    /// <summary>
    /// Answers MSAL's token request as the sign-in service does, for alice.
    /// </summary>
    private sealed class TokenEndpoint : HttpMessageHandler, IMsalHttpClientFactory
    {
        public HttpClient GetHttpClient() => new(this);

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Encodes text as base64url without padding, the form JWT segments and MSAL's
            // client_info use.
            static string Encode(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var idToken = Encode("{\"alg\":\"none\"}") + "." + Encode($"{{\"aud\":\"client\",\"iss\":\"https://localhost:8443/tenant/v2.0\",\"iat\":{now},"
                + $"\"exp\":{now + 3600},\"oid\":\"uid\",\"sub\":\"uid\",\"tid\":\"tenant\",\"preferred_username\":\"alice@example.com\",\"ver\":\"2.0\"}}") + ".";
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent($"{{\"token_type\":\"Bearer\",\"scope\":\"user.read\",\"expires_in\":3600,\"access_token\":\"at\","
                    + $"\"refresh_token\":\"rt\",\"id_token\":\"{idToken}\",\"client_info\":\"{Encode("{\"uid\":\"uid\",\"utid\":\"tenant\"}")}\"}}",
                    Encoding.UTF8, "application/json"),
            });
        }
    }

    [Fact]
    public async Task TokenCache_WhatOneApplicationSavedInTheKeyChain_ANewOneReadsAndSignsInWith()
    {
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("csua-keychain-").FullName);
        using var first = TestSupport.CreateServices();
        var options = first.GetRequiredService<AuthenticationOptions>();
        var signedIn = PublicClientApplicationBuilder.Create(options.ClientId).WithAuthority(options.Authority)
            .WithInstanceDiscovery(false).WithHttpClientFactory(new TokenEndpoint()).Build();
        byte[] cache = null;
        // `??=` keeps the first serialized cache whose state has changed. Calls with no change
        // assign null and leave the slot open. After the refresh-token exchange below, it holds
        // alice's tokens.
        signedIn.UserTokenCache.SetAfterAccess(args => cache ??= args.HasStateChanged ? args.TokenCache.SerializeMsalV3() : null);
        // MSAL exposes refresh-token acquisition only through the IByRefreshToken interface. The
        // "rt" token is answered by TokenEndpoint with access token "at".
        await ((IByRefreshToken)signedIn).AcquireTokenByRefreshToken(new[] { "user.read" }, "rt").ExecuteAsync();
        // Stores the cache in the keychain under the client id, the key from which the service
        // provider's own application is expected to read it.
        first.GetRequiredService<IKeyChain>().SaveTokenCache(options.ClientId, cache);

        // The account and the access token "at" must both come from the keychain cache that the
        // separate MSAL application wrote.
        var application = first.GetRequiredService<IPublicClientApplication>();
        var account = Assert.Single(await application.GetAccountsAsync());
        Assert.Equal("alice@example.com", account.Username);
        var token = await first.GetRequiredService<IAuthenticator>().LoginAsync(new MailAddress("alice@example.com"), CancellationToken.None);
        Assert.Equal("at", token.AccessToken);
        // After removing the account, a new service provider finds no accounts, so the removal
        // reached the keychain store.
        await application.RemoveAsync(account);

        using var second = TestSupport.CreateServices();
        Assert.Empty(await second.GetRequiredService<IPublicClientApplication>().GetAccountsAsync());
    }
}
