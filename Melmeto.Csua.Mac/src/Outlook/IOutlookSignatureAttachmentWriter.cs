using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Writes and deletes Outlook signature attachment files.
    /// </summary>
    internal interface IOutlookSignatureAttachmentWriter
    {
        /// <summary>
        /// Expects absolute paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteSignatureAttachments(IReadOnlyCollection<string> attachmentAbsolutePaths);

        [MethodImpl(MethodImplOptions.NoInlining)]
        Task WriteAttachmentAsync(OutlookAttachment attachment, CancellationToken cancel);
    }
}
