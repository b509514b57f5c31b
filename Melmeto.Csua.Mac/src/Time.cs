/*
 * Real clock behind ITime: the local and UTC current time, plus a delay that ends early with a
 * cancellation exception when the token fires.
 */
using System;

namespace Melmeto.Csua.Mac
{
    internal sealed class Time : ITime
    {
        public static readonly DateTimeOffset MacEpoch = DateTimeOffset.FromUnixTimeSeconds(978307200);
        public DateTimeOffset Now => DateTimeOffset.Now;
        public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;

        public System.Threading.Tasks.Task Delay(TimeSpan delay, System.Threading.CancellationToken cancellationToken)
            => System.Threading.Tasks.Task.Delay(delay, cancellationToken);
    }
}
