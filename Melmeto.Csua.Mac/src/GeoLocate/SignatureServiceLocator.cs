/*
 * Finds the signature service endpoint for a mail domain by downloading a list of domain and
 * endpoint pairs from a configured URL and caching the whole list in memory. The list is cached
 * under the URI as its key, so one download serves lookups for every domain until the entry
 * expires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Melmeto.Csua.Mac.Http;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Melmeto.Csua.Mac.GeoLocate
{
  internal sealed class SignatureServiceLocator : ISignatureServiceLocator
  {
    /// <summary>
    /// Default lifetime of 365 days for cached lookups, counted from insertion because expiry is
    /// absolute relative to now.
    /// </summary>
    private static readonly TimeSpan DefaultCacheExpiryDuration = TimeSpan.FromDays(365);

    private readonly TimeSpan _absoluteExpirationRelativeToNow;
    private readonly IMemoryCache _cache;
    private readonly IHttpClientFactory _httpClientFactory;

    public SignatureServiceLocator(IHttpClientFactory httpClientFactory, IMemoryCache cache, Configuration.GeoLocateOptions geoLocateOptions)
    {
      _httpClientFactory = httpClientFactory;
      _cache = cache;
      // The URL must be absolute, so a relative one makes the Uri constructor throw here, at
      // construction rather than at the first lookup.
      _geoLocateDataUri = new Uri(geoLocateOptions.GeoLocateDataUrl, UriKind.Absolute);
      _absoluteExpirationRelativeToNow = geoLocateOptions.CacheExpiryDuration ?? DefaultCacheExpiryDuration;
    }

    private readonly Uri _geoLocateDataUri;

    /// <summary>
    /// The geo-location data is fetched once and cached; the domain is matched ignoring case.
    /// </summary>
    public async Task<Location> GetSignatureServiceLocationAsync(string domain, CancellationToken cancel)
    {
      var locations = await _cache.GetOrCreateAsync(_geoLocateDataUri, async entry =>
      {
        entry.AbsoluteExpirationRelativeToNow = _absoluteExpirationRelativeToNow;
        // The download uses the cancel token of whichever call creates the cache entry.
        return await _httpClientFactory.CreateClient().GetAsync<IReadOnlyCollection<Location>>(_geoLocateDataUri, cancel)
          .ConfigureAwait(false);
      }).ConfigureAwait(false);

      // Returns null when no domain matches, and the first match wins if the list repeats a
      // domain.
      return locations.FirstOrDefault(location => string.Equals(location.Domain, domain, StringComparison.OrdinalIgnoreCase));
    }
  }
}
