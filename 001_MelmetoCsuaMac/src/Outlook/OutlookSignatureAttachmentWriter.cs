using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// Writes signature image attachments as files and deletes the ones no longer needed.
    /// </summary>
    internal sealed class OutlookSignatureAttachmentWriter : IOutlookSignatureAttachmentWriter {
        private const int BlockTag = 1399275892;
        private readonly ILogger<OutlookSignatureAttachmentWriter> _logger;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookSignatureAttachmentWriter(ILogger<OutlookSignatureAttachmentWriter> logger) {
        }

        /// <summary>
        /// Writes one attachment block to the stream, with its MIME part written separately.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Write(Stream stream, OutlookAttachment attachment) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WriteMime(Stream stream, OutlookAttachment attachment) {
        }

        /// <summary>
        /// Takes absolute paths, so callers resolve them against the profile before calling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteSignatureAttachments(IReadOnlyCollection<string> attachmentAbsolutePaths) {
        }
    
        public System.Threading.Tasks.Task WriteAttachmentAsync(OutlookAttachment attachment, System.Threading.CancellationToken cancel) => throw new System.NotImplementedException();

}
}
