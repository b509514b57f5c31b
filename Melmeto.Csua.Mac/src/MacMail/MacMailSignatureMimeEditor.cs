/*
 * Fills Mail's signature MIME files with this agent's signatures and finds them again.
 * AddSignature takes an existing {id}.mimed file, puts the signature's HTML and a plain-text copy
 * into it and saves it as {id}.mimef; TryGetSignature scans the .mimef files for this agent's
 * template and address headers and rebuilds a MacMailSignature, taking its name from
 * AllSignatures. The signature id links the file name to its AllSignatures entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Melmeto.Csua.Mac.PropertyList;
using MimeKit;

namespace Melmeto.Csua.Mac.MacMail
{
    internal sealed class MacMailSignatureMimeEditor : IMacMailSignatureMimeEditor
    {
        /// <summary>
        /// Example: &lt;img alt="a" src="cid:logo" width=1&gt; becomes &lt;OBJECT alt="a"
        /// type="application/x-apple-msg-attachment" data="cid:logo" width=1&gt;&lt;/OBJECT&gt;;
        /// the attributes before and after src stay where they were.
        /// </summary>
        private const string ImgRegexReplacement = @"<OBJECT$1type=""application/x-apple-msg-attachment"" data=""cid:$2""$3></OBJECT>";

        /// <summary>
        /// Matches regardless of case, so lowercase img tags match too; only tags whose src starts
        /// with cid: are changed.
        /// </summary>
        private static readonly Regex ImgRegex = new Regex
        (
            @"<IMG([^>]+?)src=""cid:([^>]+?)""([^>]*?)>",
            RegexOptions.Compiled
            | RegexOptions.IgnoreCase
            | RegexOptions.Multiline
        );

        /// <summary>
        /// Headers of this agent's signature files naming the template and the address they were
        /// made for.
        /// </summary>
        public const string TemplateIdHeader = "X-Melmeto-Template-Id";
        public const string AddressHeader = "X-Melmeto-Address";

        private readonly IMacMailAllSignaturesEditor _allSignaturesEditor;
        private readonly ILogger<MacMailSignatureMimeEditor> _logger;

        public MacMailSignatureMimeEditor(ILogger<MacMailSignatureMimeEditor> logger, IMacMailAllSignaturesEditor allSignaturesEditor)
        {
            _logger = logger;
            _allSignaturesEditor = allSignaturesEditor;
        }

        public void AddSignature(string signaturesDirectory, MacMailSignature signature)
        {
            var mimePath = Path.Combine(signaturesDirectory, $"{signature.Id}.mimed");

            MimeMessage message;

            // The .mimed file must already exist, since FileMode.Open throws otherwise; the stream
            // is closed before anything is written in the same folder.
            using (var mimeStream = File.Open(mimePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                message = MimeMessage.Load(mimeStream);
            }

            // First throws when the message has no text/html part; the same holds for the
            // text/plain part below.
            var htmlPart = message.BodyParts.OfType<TextPart>()
                .First(_ => _.ContentType.MimeType.Equals("text/html", StringComparison.OrdinalIgnoreCase));

            htmlPart.ContentTransferEncoding = ContentEncoding.Base64;

            // Pictures referenced by cid: become Mail's attachment OBJECT tags.
            htmlPart.SetText(Encoding.UTF8, ImgRegex.Replace(signature.Html, ImgRegexReplacement));

            var plainPart = message.BodyParts.OfType<TextPart>()
                .First(_ => _.ContentType.MimeType.Equals("text/plain", StringComparison.OrdinalIgnoreCase));

            plainPart.ContentTransferEncoding = ContentEncoding.Base64;

            // The plain text part is taken from the HTML, with "&nbsp" sequences removed.
            plainPart.SetText(Encoding.UTF8, signature.Html.HtmlToText().Replace("&nbsp", ""));

            // The .mimed file is deleted only after the .mimef file is fully written, so a failure
            // while writing leaves the source file in place.
            using (var outStream = File.Create(Path.Combine(signaturesDirectory, $"{signature.Id}.mimef")))
            {
                message.WriteTo(outStream);
            }

            File.Delete(Path.Combine(signaturesDirectory, $"{signature.Id}.mimed"));
        }

        /// <summary>
        /// This agent's signature file for the template and address, read back with its name from
        /// AllSignatures, its HTML and its pictures.
        /// </summary>
        public bool TryGetSignature(string signaturesDirectory, Guid templateId, MailAddress address,
            PropertyList.PList allSignatures, out MacMailSignature existingSignature)
        {
            existingSignature = null;

            // A missing folder yields no files and so returns false.
            foreach (var path in Directory.Exists(signaturesDirectory) ? Directory.GetFiles(signaturesDirectory, "*.mimef") : Array.Empty<string>())
            {
                var message = MimeMessage.Load(path);

                // The template header must equal the id in Guid's default lowercase hyphenated
                // form exactly, while the address is compared ignoring case; a missing header
                // never matches. The file name must also parse as a Guid, because it becomes the
                // signature id.
                if (message.Headers[TemplateIdHeader] != templateId.ToString()
                    || !string.Equals(message.Headers[AddressHeader], address.Address, StringComparison.OrdinalIgnoreCase)
                    || !Guid.TryParse(Path.GetFileNameWithoutExtension(path), out var id))
                {
                    continue;
                }

                var html = message.BodyParts.OfType<TextPart>()
                    .FirstOrDefault(part => part.ContentType.MimeType.Equals("text/html", StringComparison.OrdinalIgnoreCase))?.Text;
                var attachments = new List<Download.RenderedAttachment>();

                // Every non-text leaf part is returned as an attachment with its decoded bytes,
                // its type, its content id and its file name.
                foreach (var part in message.BodyParts.OfType<MimePart>().Where(part => part is not TextPart))
                {
                    using var content = new MemoryStream();
                    part.Content.DecodeTo(content);
                    attachments.Add(new Download.RenderedAttachment(content.ToArray(), part.ContentType.MimeType, part.ContentId,
                        part.FileName, true));
                }

                // The first matching file wins; later files for the same template and address are
                // not examined.
                existingSignature = new MacMailSignature(id, _allSignaturesEditor.GetSignatureName(allSignatures, id), html,
                    attachments, new SignatureMetadata(templateId, address.Address));
                return true;
            }

            return false;
        }

        public void RemoveSignature(string signaturePath)
        {
            File.Delete(signaturePath);
        }
    }
}
