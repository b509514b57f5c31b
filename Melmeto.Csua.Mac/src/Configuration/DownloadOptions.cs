/*
 * An attempt count, a network-error delay and a timeout, all zero until bound.
 */
namespace Melmeto.Csua.Mac.Configuration
{
    using System;

    internal sealed class DownloadOptions
    {
        public int MaxAttempts { get; set; }

        public TimeSpan NetworkErrorDelay { get; set; }

        public TimeSpan Timeout { get; set; }
    }
}
