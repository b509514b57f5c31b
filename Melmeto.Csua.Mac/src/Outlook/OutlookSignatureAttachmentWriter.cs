/*
 * Writes signature pictures as files Outlook can read and deletes them again. Each file is a
 * header holding the block tag and the byte length of a MIME part, followed by that part, which
 * carries the picture as inline base64 content. The MIME part is built in memory first because its
 * length must be known before the header is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Properties;
using Microsoft.Extensions.Logging;
using MimeKit;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookSignatureAttachmentWriter : IOutlookSignatureAttachmentWriter {
        public const int BlockTag = 1399275892;
        private readonly ILogger<OutlookSignatureAttachmentWriter> _logger;

        public OutlookSignatureAttachmentWriter(ILogger<OutlookSignatureAttachmentWriter> logger) {
            _logger = logger;
        }

        public async Task WriteAttachmentAsync(OutlookAttachment attachment, CancellationToken cancel) {
            _logger.LogInformation(Resources.WritingFile, attachment.AbsolutePath);
            // Creates the folder first so the file can go into a fresh profile; a path with no
            // folder part makes GetDirectoryName return null and the call throw.
            Directory.CreateDirectory(Path.GetDirectoryName(attachment.AbsolutePath)!);

            // File.Create replaces any existing file at that path.
            await using var stream = File.Create(attachment.AbsolutePath);
            Write(stream, attachment);
        }

        private static void Write(Stream stream, OutlookAttachment attachment) {
            using var mime = new MemoryStream();
            WriteMime(mime, attachment);

            // The block tag 'SgAt' reads 'tAgS' in the file; the length of the MIME part follows it.
            FileUtils.WriteHeader(stream, BlockTag, (int)mime.Length);
            // Rewound because WriteMime leaves the position at the end; without this nothing would
            // be copied after the header.
            mime.Position = 0;
            mime.CopyTo(stream);
        }

        /// <summary>
        /// One inline MIME part: the picture's type with its Mac type and creator, its content id,
        /// and the bytes in base64.
        /// </summary>
        private static void WriteMime(Stream stream, OutlookAttachment attachment) {
            // A missing content type falls back to application/octet-stream, and missing content
            // to zero bytes; the name goes into both the disposition and the content type.
            var part = new MimePart(ContentType.Parse(attachment.ContentType ?? "application/octet-stream")) {
                Content = new MimeContent(new MemoryStream(attachment.Content ?? Array.Empty<byte>())),
                ContentId = attachment.ContentId,
                ContentDisposition = new ContentDisposition(ContentDisposition.Inline),
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = attachment.Name,
            };
            part.ContentType.Name = attachment.Name;
            // These Mac type and creator parameters are the same fixed values for every picture,
            // whatever its content type.
            part.ContentType.Parameters.Add("x-mac-type", "4A504547");
            part.ContentType.Parameters.Add("x-mac-creator", "4F50494D");
            part.WriteTo(stream);
        }

        /// <summary>
        /// Deletes the listed files in order; File.Delete ignores a file that does not exist, but
        /// any exception stops the remaining deletes.
        /// </summary>
        public void DeleteSignatureAttachments(IReadOnlyCollection<string> attachmentAbsolutePaths) {
            foreach (var path in attachmentAbsolutePaths) {
                _logger.LogInformation(Resources.DeletingFile, path);
                File.Delete(path);
            }
        }
    }
}
