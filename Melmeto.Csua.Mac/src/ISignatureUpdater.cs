/*
 * Declares a cancellable asynchronous signature update whose result is a TimeSpan.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac
{
    internal interface ISignatureUpdater
    {
        Task<TimeSpan> UpdateSignaturesAsync(CancellationToken cancel);
    }
}
