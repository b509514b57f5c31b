/*
 * Brings an Outlook profile's signatures in line with the downloaded ones. WriteSignaturesAsync
 * walks the profile's accounts and then the Hx accounts, writing or reusing each rendered
 * signature and collecting each resulting path in one shared keep set; only after all accounts
 * does it remove signatures that were not kept, then delete metadata files left without a
 * signature. A new signature's rows, picture files and signature file are written inside one
 * database transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Melmeto.Csua.Mac.Download;
using Melmeto.Csua.Mac.Properties;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.Outlook
{
    internal sealed class OutlookSignatureWriter : IOutlookSignatureWriter
    {
        /// <summary>
        /// Drops the OBJECT wrapper and keeps its content: &lt;OBJECT data="x"&gt;&lt;img
        /// src="cid:a"&gt;&lt;/OBJECT&gt; becomes &lt;img src="cid:a"&gt;. Without Singleline, .
        /// stops at line breaks, so a tag split over lines is left alone.
        /// </summary>
        private static readonly Regex EmbedImageRegex = new Regex
        (
            @"<OBJECT .*?>(.*?)</OBJECT>"
            , RegexOptions.Compiled
            | RegexOptions.IgnoreCase
            | RegexOptions.Multiline
        );

        private readonly IOutlookSignatureAttachmentWriter _attachmentWriter;
        private readonly IOutlookSignatureFileReader _fileReader;
        private readonly IOutlookSignatureFileWriter _fileWriter;
        private readonly ILogger<OutlookSignatureWriter> _logger;

        public OutlookSignatureWriter
        (
            IOutlookSignatureFileReader fileReader,
            IOutlookSignatureFileWriter fileWriter,
            IOutlookSignatureAttachmentWriter attachmentWriter,
            ILogger<OutlookSignatureWriter> logger
        )
        {
            _fileReader = fileReader;
            _fileWriter = fileWriter;
            _attachmentWriter = attachmentWriter;
            _logger = logger;
        }

        /// <summary>
        /// Reads ids from user_created_signatures_ file names and deletes MinVer_&lt;id&gt; and
        /// &lt;id&gt;_sigMetadata files whose id is not among them. The MetadataFiles folder must
        /// exist, since GetFiles throws when it does not.
        /// </summary>
        private static void CleanOrphanedMetadataFiles(OutlookProfile profile)
        {
            var directory = new DirectoryInfo(Path.Combine
            (
                profile.ProfilePath,
                "roamcache",
                "MetadataFiles"
            ));

            var metadataIds = new HashSet<string>(GetMetadataIds());

            IEnumerable<string> GetMetadataIds()
            {
                // A trailing numeric suffix is dropped: user_created_signatures_AB12_3 and
                // user_created_signatures_AB12 both give AB12, because the lazy group stops before
                // _3.
                return from signatureFile in directory.GetFiles("user_created_signatures_*")
                    let match = Regex.Match(signatureFile.Name, "user_created_signatures_(.+?)(?:_[0-9]+)?$")
                    where match.Success
                    select match.Groups[1].Value;
            }

            // The id set is complete before any file is deleted; MinVer_ files are matched on the
            // text after the prefix, _sigMetadata files on the text before the suffix.
            var orphanedFiles =
                directory.GetFiles().Where(x => x.Name.StartsWith("MinVer_") &&
                                                !metadataIds.Contains(x.Name.Substring("MinVer_".Length)))
                    .Concat(directory.GetFiles().Where(x => x.Name.EndsWith("_sigMetadata") &&
                                                            !metadataIds.Contains(
                                                                x.Name.Substring(0,
                                                                    x.Name.Length - "_sigMetadata".Length))));

            foreach (var file in orphanedFiles)
            {
                file.Delete();
            }
        }
    
        /// <summary>
        /// Writes the downloaded signatures of the profile's accounts and of each Hx account, removes
        /// this agent's signatures that the service no longer sends, and records what each account has.
        /// </summary>
        public async Task WriteSignaturesAsync(OutlookProfile profile, IReadOnlyCollection<OutlookHxAccount> hxAccounts,
            CancellationToken cancel)
        {
            // Shared by all accounts: a path in it is never removed below, whichever account wrote
            // it.
            var keep = new HashSet<string>(StringComparer.Ordinal);
            // Becomes true when any single account's settings ask to remove existing signatures.
            var removeAll = false;

            foreach (var account in profile.Accounts)
            {
                var written = await WriteAccountSignaturesAsync(profile, account, keep, cancel).ConfigureAwait(false);

                // Null means there was no download result or writing failed; WrittenSignatures is
                // then left as it was and only a log entry is made.
                if (written is not null)
                {
                    account.WrittenSignatures = written.Value.Signatures;
                    removeAll |= written.Value.RemoveExisting;
                }
                else
                {
                    account.LogNotUpdated(_logger, Resources.OutlookSignaturesNotUpdatedPostponed, Resources.OutlookSignaturesNotUpdatedError);
                }
            }

            foreach (var account in hxAccounts)
            {
                var written = await WriteAccountSignaturesAsync(profile, account, keep, cancel).ConfigureAwait(false);

                if (written is not null)
                {
                    account.WrittenSignatures[profile] = written.Value.Signatures;
                    removeAll |= written.Value.RemoveExisting;
                }
                else
                {
                    account.LogNotUpdated(_logger, Resources.OutlookSignaturesNotUpdatedPostponedHx, Resources.OutlookSignaturesNotUpdatedErrorHx);
                }
            }

            // This agent's signatures of the updated addresses that were not kept go; with
            // RemoveExistingSignatures, every signature of the profile that was not kept goes.
            var updated = profile.Accounts.Cast<MailClientAddress>().Concat(hxAccounts)
                .Where(account => account.TryGetDownloadResult(out _))
                .Select(account => account.Address.Address)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            // When removeAll is set, the listing also includes signatures not made by this agent,
            // so those can be removed too.
            foreach (var path in _fileReader.ListSignaturePaths(profile, melmetoOnly: !removeAll))
            {
                var metadata = OutlookSignatureFileReader.ReadMetadata(path);

                if (!keep.Contains(path) && (removeAll || updated.Contains(metadata.Address)))
                {
                    await RemoveSignatureAsync(profile, path, cancel).ConfigureAwait(false);
                }
            }

            CleanOrphanedMetadataFiles(profile);
        }

        /// <summary>
        /// Null when the account's download did not succeed, or writing failed (logged).
        /// </summary>
        private async Task<(IReadOnlyCollection<OutlookSignature> Signatures, bool RemoveExisting)?> WriteAccountSignaturesAsync(
            OutlookProfile profile, MailClientAddress account, HashSet<string> keep, CancellationToken cancel)
        {
            // Without a download result nothing is written, and the caller logs the account as not
            // updated.
            if (!account.TryGetDownloadResult(out var response))
            {
                return null;
            }

            try
            {
                var written = new List<OutlookSignature>();

                // Null Signatures counts as none: the result is an empty list, so the account's
                // agent signatures not kept by another account are then removed.
                foreach (var rendered in response.Signatures ?? Array.Empty<RenderedSignature>())
                {
                    var signature = await WriteSignatureAsync(profile, account.Address, rendered, cancel).ConfigureAwait(false);
                    keep.Add(signature.AbsolutePath);
                    written.Add(signature);
                }

                return (written, response.Settings?.RemoveExistingSignatures == true);
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                // Cancellation is not caught and ends the whole run; any other failure is logged
                // with the Hx or the regular message and yields null.
                _logger.LogError(e, account is OutlookHxAccount ? Resources.OutlookSignaturesNotUpdatedErrorHx : Resources.OutlookSignaturesNotUpdatedError,
                    account.Address.Address);
                return null;
            }
        }

        /// <summary>
        /// An existing signature whose name, HTML and pictures are unchanged is left as it is;
        /// otherwise it is replaced by a new file, its pictures and its rows, in one transaction.
        /// </summary>
        private async Task<OutlookSignature> WriteSignatureAsync(OutlookProfile profile, MailAddress address,
            RenderedSignature rendered, CancellationToken cancel)
        {
            // Prefers the text/html body and falls back to the first one; First throws when there
            // are no bodies.
            var body = rendered.Bodies.FirstOrDefault(item => item.ContentType == "text/html") ?? rendered.Bodies.First();
            var html = EmbedImageRegex.Replace(body.Content, "$1");
            var pictures = (rendered.Attachments ?? Array.Empty<RenderedAttachment>()).Where(attachment => attachment.Inline).ToList();
            var existing = await _fileReader.FindSignatureAsync(profile, address, rendered.Id, cancel).ConfigureAwait(false);

            if (existing is not null)
            {
                // Pictures are compared in order, pair by pair, by their bytes, so the same
                // pictures in another order count as a change.
                if (existing.Name == rendered.Name && existing.Html == html && existing.Attachments.Count == pictures.Count
                    && existing.Attachments.Zip(pictures).All(pair => pair.First.Content.SequenceEqual(pair.Second.Content)))
                {
                    return existing;
                }

                // A changed signature is removed entirely before its replacement is written.
                await RemoveSignatureAsync(profile, existing.AbsolutePath, cancel).ConfigureAwait(false);
            }

            var attachments = pictures.Select(picture => new OutlookAttachment(profile, Guid.NewGuid(), picture)).ToList();
            // A fresh uppercase GUID names the file, so a replacement never reuses the removed
            // signature's path.
            var relativePath = $"Signatures/0/{Guid.NewGuid().ToString().ToUpperInvariant()}{Constants.OutlookSignatureExtension}";
            var (connection, transaction) = await profile.Database.BeginTransactionAsync(cancel).ConfigureAwait(false);

            // The transaction is disposed before the connection; disposing it uncommitted rolls it
            // back, so the rows stay only when every step up to CommitAsync succeeds.
            await using (connection)
            await using (transaction)
            {
                var recordId = (int)await profile.Database.WriteSignatureAsync(connection, transaction, relativePath, cancel).ConfigureAwait(false);

                foreach (var attachment in attachments)
                {
                    await profile.Database.WriteAttachmentAsync(connection, transaction, recordId, attachment, cancel).ConfigureAwait(false);
                    await _attachmentWriter.WriteAttachmentAsync(attachment, cancel).ConfigureAwait(false);
                }

                var signature = new OutlookSignature(profile, relativePath, recordId, rendered.Name, html, attachments,
                    new SignatureMetadata(rendered.Id, address.Address));
                await _fileWriter.WriteSignatureAsync(signature, cancel).ConfigureAwait(false);
                await transaction.CommitAsync(cancel).ConfigureAwait(false);
                return signature;
            }
        }

        /// <summary>
        /// Removes a signature file with its metadata, its pictures and its database rows.
        /// </summary>
        private async Task RemoveSignatureAsync(OutlookProfile profile, string absolutePath, CancellationToken cancel)
        {
            // Database rows are keyed by the path relative to the profile's data folder.
            var relativePath = Path.GetRelativePath(profile.DataPath, absolutePath);
            // Attachment files are looked up before the rows are deleted, while the rows still
            // link them to the signature.
            var attachments = await profile.Database.GetAssociatedAttachmentFilesAsync(relativePath, cancel).ConfigureAwait(false);
            await profile.Database.RemoveSignatureAsync(relativePath, cancel).ConfigureAwait(false);
            _attachmentWriter.DeleteSignatureAttachments(attachments);
            await _fileWriter.DeleteSignatureAsync(absolutePath, cancel).ConfigureAwait(false);
        }
    }
}
