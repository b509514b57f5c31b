using System.IO;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using MimeKit;
using static System.IO.Path;
using static System.Text.Encoding;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// Reads a signature's image attachments back from their files on disk.
    /// </summary>
    internal sealed class OutlookSignatureAttachmentReader : IOutlookSignatureAttachmentReader {
        public OutlookSignatureAttachmentReader() {
        }

        /// <summary>
        /// The picture file named by its path relative to the profile's data folder: the block id
        /// comes from its name, the rest from its MIME part.
        /// </summary>
        public async Task<OutlookAttachment> ReadAttachmentAsync(OutlookProfile profile, string relativePath, CancellationToken cancel) {
            await using var stream = File.OpenRead(Combine(profile.DataPath, relativePath));
            stream.Seek(FileUtils.HeaderLength, SeekOrigin.Begin);

            var part = (MimePart)await MimeEntity.LoadAsync(stream, cancel).ConfigureAwait(false);
            using var content = new MemoryStream();
            await part.Content.DecodeToAsync(content, cancel).ConfigureAwait(false);

            return new OutlookAttachment(profile, System.Guid.Parse(GetFileNameWithoutExtension(relativePath)), content.ToArray(),
                part.ContentType.MimeType, part.ContentId, part.FileName ?? part.ContentType.Name) {
                ContentSize = (int)content.Length,
            };
        }
    }
}
