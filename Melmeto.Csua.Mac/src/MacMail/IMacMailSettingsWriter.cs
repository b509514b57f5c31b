using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.MacMail
{
    /// <summary>
    /// Writes Apple Mail settings for the given accounts.
    /// </summary>
    internal interface IMacMailSettingsWriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        Task WriteSettingsAsync(IReadOnlyCollection<MacMailAccount> accounts, CancellationToken cancel);
    }
}
