/*
 * Declares reading one attachment asynchronously from a path relative to an Outlook profile.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookSignatureAttachmentReader
    {
        Task<OutlookAttachment> ReadAttachmentAsync(OutlookProfile profile, string relativePath,
            CancellationToken cancel);
    }
}
