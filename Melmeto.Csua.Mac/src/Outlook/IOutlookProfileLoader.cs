/*
 * Declares a cancellable asynchronous load of all Outlook profiles as a read-only collection.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookProfileLoader
    {
        Task<IReadOnlyCollection<OutlookProfile>> LoadOutlookProfilesAsync(CancellationToken cancel);
    }
}
