/*
 * Declares synchronous deletion of a whole collection of attachment files by absolute path, and
 * asynchronous writing of one OutlookAttachment.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookSignatureAttachmentWriter
    {
        void DeleteSignatureAttachments(IReadOnlyCollection<string> attachmentAbsolutePaths);

        Task WriteAttachmentAsync(OutlookAttachment attachment, CancellationToken cancel);
    }
}
