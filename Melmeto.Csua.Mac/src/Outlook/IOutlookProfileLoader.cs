using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Loads every Outlook profile found.
    /// </summary>
    internal interface IOutlookProfileLoader
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task<IReadOnlyCollection<OutlookProfile>> LoadOutlookProfilesAsync(CancellationToken cancel);
    }
}
