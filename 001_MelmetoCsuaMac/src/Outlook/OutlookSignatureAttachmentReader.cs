using System.Net.Mail;
using System.Runtime.CompilerServices;
using static System.IO.Path;
using static System.Text.Encoding;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// Reads a signature's image attachments back from their files on disk.
    /// </summary>
    internal sealed class OutlookSignatureAttachmentReader : IOutlookSignatureAttachmentReader {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookSignatureAttachmentReader() {
        }
    
        public System.Threading.Tasks.Task<OutlookAttachment> ReadAttachmentAsync(OutlookProfile profile, string relativePath, System.Threading.CancellationToken cancel) => throw new System.NotImplementedException();

}
}
