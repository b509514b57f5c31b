namespace Melmeto.Csua.Mac.Configuration
{
    using System;

    /// <summary>
    /// A null CacheExpiryDuration keeps the locator's default of 365 days.
    /// </summary>
    internal sealed class GeoLocateOptions
    {
        public TimeSpan? CacheExpiryDuration { get; set; }

        public string GeoLocateDataUrl { get; set; } = default!;
    }
}
