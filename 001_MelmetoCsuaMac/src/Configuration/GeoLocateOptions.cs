namespace Melmeto.Csua.Mac.Configuration
{
    using System;

    /// <summary>
    /// A null CacheExpiryDuration leaves expiry unset.
    /// </summary>
    internal sealed class GeoLocateOptions
    {
        public TimeSpan? CacheExpiryDuration { get; set; }

        public string GeoLocateDataUrl { get; set; } = default!;
    }
}
