/*
 * Declares a cancellable asynchronous signature write for one Outlook profile, given a read-only
 * collection of Hx accounts.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookSignatureWriter
    {
        Task WriteSignaturesAsync(OutlookProfile profile, IReadOnlyCollection<OutlookHxAccount> hxAccounts,
            CancellationToken cancel);
    }
}
