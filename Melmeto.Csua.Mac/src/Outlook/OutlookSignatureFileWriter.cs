/*
 * Writes and deletes Outlook signature files, each with a JSON metadata file beside it. A
 * signature file is a header with the signature type code and the Mac creator, then property
 * records. These hold the record id, the name and HTML as UTF-16, a table of picture references
 * and the modified time. They also hold a version table giving each of these version 1, and file
 * version 1. The picture bytes are not in this file; the table only names each picture's block,
 * content id, media type and file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Properties;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookSignatureFileWriter : IOutlookSignatureFileWriter {
        /// <summary>
        /// Written both in the file header and in every picture record.
        /// </summary>
        private const int MacCreator = 1330661709;
        private readonly ILogger<OutlookSignatureFileWriter> _logger;
        private readonly ITime _time;

        public OutlookSignatureFileWriter(ITime time, ILogger<OutlookSignatureFileWriter> logger) {
            _time = time;
            _logger = logger;
        }

        /// <summary>
        /// The four-letter type code of a signature file, 'CRiS' as the file holds it.
        /// </summary>
        private static readonly int SignatureTypeCode = BitConverter.ToInt32(Encoding.ASCII.GetBytes("CRiS"));

        /// <summary>
        /// Deletes the signature file and the metadata file beside it.
        /// </summary>
        public Task DeleteSignatureAsync(string path, CancellationToken cancel) {
            _logger.LogInformation(Resources.DeletingFile, path);
            File.Delete(path);
            // The metadata file shares the signature's path with its extension swapped;
            // File.Delete ignores a file that does not exist.
            File.Delete(Path.ChangeExtension(path, Constants.MetadataExtension));
            // The work is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes the signature file, then beside it the metadata file that marks it as this agent's.
        /// </summary>
        public async Task WriteSignatureAsync(OutlookSignature signature, CancellationToken cancel) {
            _logger.LogInformation(Resources.WritingOutlookSignature, signature.Name, signature.AbsolutePath);
            Directory.CreateDirectory(Path.GetDirectoryName(signature.AbsolutePath)!);

            // The signature stream is closed before the metadata is written, so metadata is
            // written only after the signature file is complete, and a failure writing the
            // signature skips it.
            await using (var stream = File.Create(signature.AbsolutePath)) {
                Write(stream, signature);
            }

            // Serialized with Json.NET's default settings; the cancellation token applies only to
            // this write.
            await File.WriteAllTextAsync(Path.ChangeExtension(signature.AbsolutePath, Constants.MetadataExtension),
                JsonConvert.SerializeObject(signature.Metadata), cancel).ConfigureAwait(false);
        }

        private void Write(Stream stream, OutlookSignature signature) {
            // Null attachments count as none, so the table then holds just a count of 0.
            var attachments = signature.Attachments ?? Array.Empty<OutlookAttachment>();
            var properties = new Dictionary<Tag, byte[]> {
                [Tag.RecordId] = BitConverter.GetBytes(signature.RecordId),
                [Tag.Name] = Encoding.Unicode.GetBytes(signature.Name ?? string.Empty),
                [Tag.Html] = Encoding.Unicode.GetBytes(signature.Html ?? string.Empty),
                [Tag.AttachmentTable] = AttachmentTable(attachments),
                [Tag.ModifiedTime] = BitConverter.GetBytes((_time.UtcNow - Time.MacEpoch).TotalSeconds),
            };
            // Built after the other five properties and from their keys alone, so it covers record
            // id, name, HTML, attachment table and modified time, but neither itself nor the file
            // version.
            properties[Tag.VersionTable] = VersionTable(properties.Keys);
            // A freshly written signature always starts at file version 1, unlike an account file,
            // whose stored version goes up on each save.
            properties[Tag.Version] = BitConverter.GetBytes(1L);

            // The header comes first, with the type code and creator that mark the file as a
            // signature, then the property records.
            FileUtils.WriteHeader(stream, SignatureTypeCode, MacCreator);
            FileUtils.WriteProperties(stream, properties);
        }

        /// <summary>
        /// The count of pictures, then one nested record per picture naming its block.
        /// </summary>
        private static byte[] AttachmentTable(IReadOnlyCollection<OutlookAttachment> attachments) {
            using var stream = new MemoryStream();
            // The count comes first, then each record prefixed by its byte length, so a reader can
            // step from record to record; two pictures give count 2 followed by two
            // length-and-record pairs.
            stream.Write(attachments.Count);

            foreach (var attachment in attachments) {
                // A missing content id, media type or name becomes an empty value; the id and type
                // are ASCII, the file name UTF-16.
                var record = FileUtils.ToNestedRecord(new Dictionary<Tag, byte[]> {
                    [Tag.AttachmentOuterBlockId] = FileUtils.ToBlockId(attachment.BlockId),
                    [Tag.AttachmentOuterContentId] = Encoding.ASCII.GetBytes(attachment.ContentId ?? string.Empty),
                    [Tag.AttachmentOuterMediaType] = Encoding.ASCII.GetBytes(attachment.ContentType ?? string.Empty),
                    [Tag.AttachmentOuterFileName] = Encoding.Unicode.GetBytes(attachment.Name ?? string.Empty),
                    [Tag.AttachmentOuterMacCreator] = BitConverter.GetBytes(MacCreator),
                    [Tag.AttachmentOuterFlags] = new byte[] { 1 },
                });
                stream.Write(record.Length);
                stream.Write(record);
            }

            return stream.ToArray();
        }

        /// <summary>
        /// Version 1 for each property written.
        /// </summary>
        private static byte[] VersionTable(IEnumerable<Tag> tags) {
            using var stream = new MemoryStream();

            // Sorted by tag value so the table order does not depend on dictionary order; each
            // entry is the tag followed by version 1.
            foreach (var tag in tags.OrderBy(tag => tag)) {
                stream.Write(tag);
                stream.Write(1);
            }

            return stream.ToArray();
        }
    }
}
