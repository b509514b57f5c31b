using System;
using System.Net.Http;
using System.Runtime.CompilerServices;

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

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SignatureServiceLocator(IHttpClientFactory httpClientFactory, IMemoryCache cache, Configuration.GeoLocateOptions geoLocateOptions)
    {
      _httpClientFactory = httpClientFactory;
      _cache = cache;
    }
  }
}
