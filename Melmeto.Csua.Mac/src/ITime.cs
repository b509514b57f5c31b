using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Clock and delay abstraction, so timing-dependent code can be driven without real waiting.
    /// </summary>
    internal interface ITime
    {
        /// <summary>
        /// Local time, carrying the machine's UTC offset.
        /// </summary>
        DateTimeOffset Now { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        DateTimeOffset UtcNow { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        /// <summary>
        /// Waits for the given span unless the token is cancelled first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task Delay(TimeSpan delay, CancellationToken cancellationToken);
    }
}
