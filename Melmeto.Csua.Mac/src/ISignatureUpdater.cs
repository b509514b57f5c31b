using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Runs one signature update pass.
    /// </summary>
    internal interface ISignatureUpdater
    {
        /// <summary>
        /// The returned TimeSpan comes from the pass itself and is not derived here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task<TimeSpan> UpdateSignaturesAsync(CancellationToken cancel);
    }
}
