/*
 * Declares a cancellable asynchronous write of Mail settings for a read-only collection of Mail
 * accounts.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.MacMail
{
    internal interface IMacMailSettingsWriter
    {
        Task WriteSettingsAsync(IReadOnlyCollection<MacMailAccount> accounts, CancellationToken cancel);
    }
}
