/*
 * Declares a cancellable asynchronous write of signatures for a read-only collection of Mail
 * accounts.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.MacMail
{
    internal interface IMacMailSignatureWriter
    {
        Task WriteSignaturesAsync(IReadOnlyCollection<MacMailAccount> accounts, CancellationToken cancel);
    }
}
