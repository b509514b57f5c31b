/*
 * Locates and parses signature files that this agent wrote into a profile. ListSignaturePaths
 * searches the Signatures folder and its subfolders and returns paths in ordinal order.
 * FindSignatureAsync walks those paths, reads the metadata file beside each one, and parses the
 * first whose template id and address match. ReadSignatureAsync skips the file header and reads
 * the tagged properties. It then loads every picture listed in the attachment table through the
 * attachment reader and builds the signature from the record id, name and HTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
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

        public OutlookSignatureFileReader(ILogger<OutlookSignatureFileReader> logger,
                                          IOutlookSignatureAttachmentReader attachmentReader) {
            _logger = logger;
            _attachmentReader = attachmentReader;
        }

        /// <summary>
        /// This agent's signature for the address and template, read back with its pictures.
        /// </summary>
        public async Task<OutlookSignature?> FindSignatureAsync(OutlookProfile profile, MailAddress address, Guid templateId,
                                                                CancellationToken cancel) {
            // The ordinal sort makes the choice repeatable when several files carry the same
            // template and address.
            foreach (var path in ListSignaturePaths(profile, melmetoOnly: true)) {
                // This runs outside the try below, so an exception while reading or parsing the
                // metadata reaches the caller instead of becoming a warning.
                var metadata = ReadMetadata(path);

                // A null metadata makes the null-conditional yield null, which differs from any
                // template id, so the file is skipped. The address comparison ignores case.
                if (metadata?.TemplateId != templateId
                    || !string.Equals(metadata.Address, address.Address, StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }

                // On a read failure the search stops and returns null rather than trying later
                // matching files.
                try {
                    return await ReadSignatureAsync(profile, path, metadata, cancel).ConfigureAwait(false);
                }
                catch (Exception e) when (e is IOException or InvalidDataException) {
                    _logger.LogWarning(e, Melmeto.Csua.Mac.Properties.Resources.UnableToReadSignatureFile, address.Address);
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Every signature file of the profile, or only those with this agent's metadata beside them.
        /// </summary>
        public IReadOnlyCollection<string> ListSignaturePaths(OutlookProfile profile, bool melmetoOnly) {
            // A profile without a Signatures folder yields an empty list instead of an exception
            // from the file search.
            if (!Directory.Exists(profile.SignaturesPath)) {
                return Array.Empty<string>();
            }

            return GetFiles(profile.SignaturesPath, "*" + Constants.OutlookSignatureExtension, SearchOption.AllDirectories)
                .Where(path => !melmetoOnly || File.Exists(ChangeExtension(path, Constants.MetadataExtension)))
                .OrderBy(path => path, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>
        /// The template id and address kept beside a signature file; null when there is none.
        /// </summary>
        internal static SignatureMetadata ReadMetadata(string signaturePath) {
            var metadataPath = ChangeExtension(signaturePath, Constants.MetadataExtension);
            return File.Exists(metadataPath)
                ? JsonConvert.DeserializeObject<SignatureMetadata>(File.ReadAllText(metadataPath))
                : null;
        }

        private async Task<OutlookSignature> ReadSignatureAsync(OutlookProfile profile, string path, SignatureMetadata metadata,
                                                                CancellationToken cancel) {
            Dictionary<Tag, byte[]> properties;

            await using (var stream = File.OpenRead(path)) {
                // The tagged properties begin right after the fixed-length header.
                stream.Seek(FileUtils.HeaderLength, SeekOrigin.Begin);
                properties = FileUtils.ReadProperties(stream);
            }

            var attachments = new List<OutlookAttachment>();

            // A file without an attachment table yields a signature with no pictures.
            if (properties.TryGetValue(Tag.AttachmentTable, out var table)) {
                using var reader = new BinaryReader(new MemoryStream(table));

                // The table is an Int32 count followed by that many records, each an Int32 byte
                // length and then a nested property set. A count of 2 gives two iterations, and a
                // count of 0 gives none.
                for (var count = reader.ReadInt32(); count > 0; count--) {
                    var record = FileUtils.ReadProperties(new MemoryStream(reader.ReadBytes(reader.ReadInt32())));
                    // Only the block id is taken from the record; it names the picture's own file,
                    // and the rest of the attachment comes from that file's MIME part.
                    var blockId = FileUtils.FromBlockId(record[Tag.AttachmentOuterBlockId]);
                    attachments.Add(await _attachmentReader.ReadAttachmentAsync(profile,
                        OutlookAttachment.GetRelativePath(blockId), cancel).ConfigureAwait(false));
                }
            }

            // The path is stored relative to the data folder. The record id comes from its Int32
            // bytes, while the name and HTML are decoded as UTF-16 little-endian, the form
            // Encoding.Unicode uses.
            return new OutlookSignature(profile, GetRelativePath(profile.DataPath, path), BitConverter.ToInt32(properties[Tag.RecordId]),
                Unicode.GetString(properties[Tag.Name]), Unicode.GetString(properties[Tag.Html]), attachments, metadata);
        }
    }
}
