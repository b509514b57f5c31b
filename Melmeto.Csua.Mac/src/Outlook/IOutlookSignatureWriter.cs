using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Writes signatures for one Outlook profile and its Hx accounts.
    /// </summary>
    internal interface IOutlookSignatureWriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task WriteSignaturesAsync(OutlookProfile profile, IReadOnlyCollection<OutlookHxAccount> hxAccounts,
            CancellationToken cancel);
    }
}
