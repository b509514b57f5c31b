/*
 * Replaces this agent's Apple Mail signatures for every account whose download succeeded. The run
 * loads AllSignatures.plist and AccountsMap.plist from the newest signatures folder and records
 * the ids of signatures already written for each account and template. It then removes all
 * signatures owned by those accounts and writes each rendered signature as a .mimed file, which
 * the MIME editor turns into the final .mimef. Each written signature is added to both lists, and
 * both lists are saved once at the end. Reusing the recorded ids keeps Mail's existing selections
 * pointing at the rewritten files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Html.Parser;
using Melmeto.Csua.Mac.Properties;
using MimeKit;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Melmeto.Csua.Mac.Download;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.MacMail
{
    using PropertyList;

    /// <summary>
    /// Writes Apple Mail signatures and keeps the signature files and both property lists
    /// consistent with each other.
    /// </summary>
    internal sealed class MacMailSignatureWriter : IMacMailSignatureWriter
    {
        /// <summary>
        /// Matches runs of CR and LF that do not come right after "&lt;" or "&lt;/".
        /// </summary>
        private static readonly Regex AltTextLineBreaksRegex =
            new Regex("(?<!</?)([\r\n]{1,})", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Replaces an OBJECT element with its inner content, so an image wrapped in OBJECT becomes
        /// a plain IMG before parsing. The pattern needs a space after OBJECT, and without
        /// Singleline a match stays on one line.
        /// </summary>
        private static readonly Regex EmbedImageRegex =
            new Regex(@"<OBJECT .*?>(.*?)</OBJECT>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline );

        private readonly IMacMailAccountsMapEditor _accountsMapEditor;
        private readonly IMacMailAllSignaturesEditor _allSignaturesEditor;
        private readonly IImageResizer _imageResizer;
        private readonly ILogger<MacMailSignatureWriter> _logger;
        private readonly IMacMailPaths _paths;
        private readonly IMacMailSignatureMimeEditor _signatureMimeEditor;

        public MacMailSignatureWriter
        (
            IMacMailPaths paths,
            IMacMailSignatureMimeEditor signatureMimeEditor,
            IMacMailAllSignaturesEditor allSignaturesEditor,
            IMacMailAccountsMapEditor accountsMapEditor,
            IImageResizer imageResizer,
            ILogger<MacMailSignatureWriter> logger
        )
        {
            _paths = paths;
            _signatureMimeEditor = signatureMimeEditor;
            _allSignaturesEditor = allSignaturesEditor;
            _accountsMapEditor = accountsMapEditor;
            _imageResizer = imageResizer;
            _logger = logger;
        }

        /// <summary>
        /// Replaces this agent's signatures of each account whose download succeeded; the others
        /// keep theirs.
        /// </summary>
        public Task WriteSignaturesAsync(IReadOnlyCollection<MacMailAccount> accounts, CancellationToken cancel)
        {
            var updated = new List<MacMailAccount>();

            foreach (var account in accounts)
            {
                if (account.EmailAddress.TryGetDownloadResult(out _))
                {
                    updated.Add(account);
                }
                else
                {
                    // Accounts without a download result keep their current signatures and files;
                    // only a log entry is written for them.
                    account.EmailAddress.LogNotUpdated(_logger, Resources.AppleMailSignaturesNotUpdatedPostponed,
                        Resources.AppleMailSignaturesNotUpdatedError);
                }
            }

            var signaturesDirectory = _paths.GetSignaturesDirectory();

            // With no updated account or no signatures folder, nothing is loaded or saved and no
            // account gets WrittenSignatures, so the settings writer skips them all.
            if (updated.Count == 0 || signaturesDirectory is null)
            {
                return Task.CompletedTask;
            }

            var allSignaturesPath = Path.Combine(signaturesDirectory, "AllSignatures.plist");
            var accountsMapPath = Path.Combine(signaturesDirectory, "AccountsMap.plist");
            var allSignatures = _allSignaturesEditor.Load(allSignaturesPath);
            var accountsMap = _accountsMapEditor.Load(accountsMapPath);

            // An existing signature's id is kept for its template and address, so Mail's choice of
            // it still holds once it is written again.
            var existingIds = new Dictionary<(MacMailAccount, Guid), Guid>();

            foreach (var account in updated)
            {
                account.EmailAddress.TryGetDownloadResult(out var response);

                foreach (var rendered in response.Signatures)
                {
                    // A match is a .mimef file whose headers carry this template id and the
                    // account's address.
                    if (_signatureMimeEditor.TryGetSignature(signaturesDirectory, rendered.Id, account.EmailAddress.Address, allSignatures,
                            out var existing))
                    {
                        existingIds[(account, rendered.Id)] = existing.Id;
                    }
                }
            }

            // Removal deletes the .mimef files that TryGetSignature reads, so the ids have to be
            // collected before this call.
            RemoveSignatures(signaturesDirectory, updated, allSignatures, accountsMap);

            foreach (var account in updated)
            {
                try
                {
                    account.EmailAddress.TryGetDownloadResult(out var response);
                    var written = new List<MacMailSignature>();

                    foreach (var rendered in response.Signatures)
                    {
                        // If template T of this account was written earlier as id X, it is written
                        // again as X; otherwise it gets a fresh id.
                        var id = existingIds.TryGetValue((account, rendered.Id), out var existingId) ? existingId : Guid.NewGuid();
                        var signature = WriteSignature(signaturesDirectory, id, account.EmailAddress.Address, rendered);
                        _allSignaturesEditor.AddSignature(allSignatures, signature);
                        _accountsMapEditor.AddSignature(accountsMap, account, signature.Id);
                        written.Add(signature);
                    }

                    // WrittenSignatures is set only after every signature of the account has been
                    // written.
                    account.EmailAddress.WrittenSignatures = written;
                }
                catch (Exception e) when (e is not OperationCanceledException)
                {
                    // Cancellation propagates; any other failure is logged and the next account is
                    // still processed. Entries already added for this account stay in the lists
                    // that are saved below.
                    _logger.LogError(e, Resources.AppleMailSignaturesNotUpdatedError, account.EmailAddress.Address.Address);
                }
            }

            // Both lists are saved only here, after every removal and addition for all accounts.
            _allSignaturesEditor.Save(allSignatures, allSignaturesPath);
            _accountsMapEditor.Save(accountsMap, accountsMapPath);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes the signature's MIME file: its HTML with the pictures it shows, each resized to
        /// the size its IMG gives, and headers naming the template and the address.
        /// </summary>
        private MacMailSignature WriteSignature(string signaturesDirectory, Guid id, MailAddress address, RenderedSignature rendered)
        {
            // The HTML body is preferred; otherwise the first body is used, and an empty Bodies
            // collection throws.
            var body = rendered.Bodies.FirstOrDefault(item => item.ContentType == "text/html") ?? rendered.Bodies.First();
            var document = new HtmlParser().ParseDocument(EmbedImageRegex.Replace(body.Content, "$1"));
            // Attachments are keyed by content id, so a duplicate or null content id throws here.
            var attachments = (rendered.Attachments ?? Array.Empty<RenderedAttachment>()).ToDictionary(attachment => attachment.ContentId);

            foreach (var image in document.Images)
            {
                if (image.AlternativeText is { } alternativeText)
                {
                    // Each run of line breaks becomes one space, so alt text with a line break
                    // between Logo and Company becomes Logo Company.
                    image.AlternativeText = AltTextLineBreaksRegex.Replace(alternativeText, " ");
                }

                // A src of cid:logo, in any letter case, gives the content id logo; any other
                // source gives null, and the image is left as it is.
                var contentId = image.GetAttribute("src")?.StartsWith("cid:", StringComparison.OrdinalIgnoreCase) == true
                    ? image.GetAttribute("src")!.Substring(4)
                    : null;

                // The picture is resized only when its content id has an attachment and the
                // resizer succeeds. The width and height come from the IMG attributes through
                // ParseSize.
                if (contentId is not null && attachments.TryGetValue(contentId, out var attachment)
                    && _imageResizer.TryResizeImage(attachment.Content, ParseSize(image.GetAttribute("width")),
                        ParseSize(image.GetAttribute("height")), out var resized))
                {
                    // The resized data replaces the attachment as a PNG under the same content id,
                    // so logo.jpg becomes logo.png.
                    attachments[contentId] = new RenderedAttachment(resized, "image/png", attachment.ContentId,
                        Path.ChangeExtension(attachment.Name, ".png"), attachment.Inline);
                }
            }

            // The signature keeps the body's inner HTML after the alt text changes, along with the
            // attachments as they stand after resizing.
            var signature = new MacMailSignature(id, rendered.Name, document.Body!.InnerHtml, attachments.Values.ToList(),
                new SignatureMetadata(rendered.Id, address.Address));
            // The HTML part is left empty here; the MIME editor later fills it, and the plain
            // part, from the signature.
            var related = new MultipartRelated { new TextPart("html") { Text = string.Empty } };

            foreach (var attachment in signature.Attachments)
            {
                related.Add(new MimePart(attachment.ContentType)
                {
                    Content = new MimeContent(new MemoryStream(attachment.Content)),
                    ContentId = attachment.ContentId,
                    ContentDisposition = new ContentDisposition(ContentDisposition.Inline),
                    ContentTransferEncoding = ContentEncoding.Base64,
                    FileName = attachment.Name,
                });
            }

            // The alternative body holds a text/plain part and the related part with text/html,
            // which are the two parts the MIME editor requires.
            var message = new MimeMessage { Body = new MultipartAlternative { new TextPart("plain") { Text = string.Empty }, related } };
            // These headers tie the file to its template and address; TryGetSignature and
            // RemoveSignatures read them back.
            message.Headers.Add(MacMailSignatureMimeEditor.TemplateIdHeader, rendered.Id.ToString());
            message.Headers.Add(MacMailSignatureMimeEditor.AddressHeader, address.Address);
            var path = Path.Combine(signaturesDirectory, $"{id}.mimed");
            _logger.LogInformation(Resources.WritingAppleMailSignature, rendered.Name, Path.ChangeExtension(path, ".mimef"));
            // The .mimed file is an intermediate step; the log already names the .mimef path that
            // AddSignature produces from it.
            message.WriteTo(path);

            // The MIME editor fills the HTML and plain text parts and leaves the .mimef file.
            _signatureMimeEditor.AddSignature(signaturesDirectory, signature);
            return signature;
        }

        /// <summary>
        /// A value of 120 gives 120, while 0, -5, auto or a missing attribute gives null.
        /// </summary>
        private static int? ParseSize(string value) => int.TryParse(value, out var size) && size > 0 ? size : null;

        private void RemoveSignatures
        (
            string signaturesDirectory,
            IReadOnlyCollection<MacMailAccount> accounts,
            PList allSignatures,
            PList accountsMap
        )
        {
            // Every signature of the given accounts that has an entry in AllSignatures is removed;
            // the owner is the address its signature file was written for.
            allSignatures.UnpackAttachments(out var allSignatureAttachmentsById);
            // Addresses are compared without regard to letter case.
            var addresses = accounts.Select(account => account.EmailAddress.Address.Address).ToHashSet(StringComparer.OrdinalIgnoreCase);
            // An id is removed when its .mimef file is missing, or when that file's address header
            // is one of these addresses. A file without the header maps to an empty string and is
            // kept.
            var signaturesToRemove = allSignatureAttachmentsById.Keys.Where(signatureId =>
                !File.Exists(Path.Combine(signaturesDirectory, $"{signatureId}.mimef"))
                || addresses.Contains(MimeMessage.Load(Path.Combine(signaturesDirectory, $"{signatureId}.mimef")).Headers[MacMailSignatureMimeEditor.AddressHeader] ?? string.Empty)).ToList();

            foreach (var signatureId in signaturesToRemove)
            {
                // A signature can leave both a folder and a .mimef file named by its id, so both
                // are checked for.
                var signatureDirectory = Path.Combine(signaturesDirectory, signatureId.ToString());

                if (Directory.Exists(signatureDirectory))
                {
                    // The folder is deleted with everything in it.
                    Directory.Delete(signatureDirectory, true);
                }

                var signatureFilePath = Path.Combine(signaturesDirectory, $"{signatureId}.mimef");

                if (File.Exists(signatureFilePath))
                {
                    File.Delete(signatureFilePath);
                }

                // The entry is removed from both property lists, but nothing is saved here; the
                // caller must save them.
                _allSignaturesEditor.RemoveSignature(allSignatures, signatureId);
                _accountsMapEditor.RemoveSignature(accountsMap, signatureId);
            }
        }
    }
}
