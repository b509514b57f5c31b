/*
 * Declares a cancellable asynchronous download of signatures for a read-only collection of mail
 * client addresses.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Download
{
    internal interface ISignatureDownloader
    {
        Task DownloadSignaturesAsync(IReadOnlyCollection<MailClientAddress> addresses, CancellationToken cancel);
    }
}
