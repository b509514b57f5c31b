/*
 * Puts local and UTC clock reads and a cancellable delay behind one interface.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac
{
    internal interface ITime
    {
        DateTimeOffset Now { get; }

        DateTimeOffset UtcNow { get; }

        Task Delay(TimeSpan delay, CancellationToken cancellationToken);
    }
}
