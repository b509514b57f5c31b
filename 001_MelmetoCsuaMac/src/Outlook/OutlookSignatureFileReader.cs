using System.IO;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using static System.IO.Directory;
using static System.IO.Path;
using static System.Text.Encoding;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// Reads signature files from a profile, loading their attachments through the attachment
    /// reader.
    /// </summary>
    internal sealed class OutlookSignatureFileReader : IOutlookSignatureFileReader {
        /// <summary>
        /// Attachments are read through this reader rather than here, keeping file parsing apart
        /// from attachment parsing.
        /// </summary>
        private readonly IOutlookSignatureAttachmentReader _attachmentReader;
        private readonly ILogger<OutlookSignatureFileReader> _logger;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookSignatureFileReader(ILogger<OutlookSignatureFileReader> logger,
                                          IOutlookSignatureAttachmentReader attachmentReader) {
        }
    
        public System.Threading.Tasks.Task<OutlookSignature?> FindSignatureAsync(OutlookProfile profile, MailAddress address, System.Guid templateId, System.Threading.CancellationToken cancel) => throw new System.NotImplementedException();

        public System.Collections.Generic.IReadOnlyCollection<string> ListSignaturePaths(OutlookProfile profile, bool melmetoOnly) => throw new System.NotImplementedException();

}
}
