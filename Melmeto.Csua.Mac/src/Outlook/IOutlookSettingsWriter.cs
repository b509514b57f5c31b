/*
 * Declares a cancellable asynchronous settings write for one Outlook profile, given a read-only
 * collection of Hx accounts.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookSettingsWriter
    {
        Task WriteSettingsAsync(OutlookProfile profile, IReadOnlyCollection<OutlookHxAccount> hxAccounts,
            CancellationToken cancel);
    }
}
