using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.MacMail
{
    /// <summary>
    /// Writes downloaded signatures into Apple Mail for the given accounts.
    /// </summary>
    internal interface IMacMailSignatureWriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task WriteSignaturesAsync(IReadOnlyCollection<MacMailAccount> accounts, CancellationToken cancel);
    }
}
