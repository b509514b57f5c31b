using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Melmeto.Csua.Mac.PropertyList;
using MimeKit;

namespace Melmeto.Csua.Mac.MacMail
{
    /// <summary>
    /// Rewrites the html and plain text parts of a signature MIME file.
    /// </summary>
    internal sealed class MacMailSignatureMimeEditor : IMacMailSignatureMimeEditor
    {
        /// <summary>
        /// Turns an IMG tag that has a cid: src into an Apple attachment OBJECT tag, keeping the
        /// attributes before and after src as groups 1 and 3.
        /// </summary>
        private const string ImgRegexReplacement = @"<OBJECT$1type=""application/x-apple-msg-attachment"" data=""cid:$2""$3></OBJECT>";

        private static readonly Regex ImgRegex = new Regex
        (
            @"<IMG([^>]+?)src=""cid:([^>]+?)""([^>]*?)>",
            RegexOptions.Compiled
            | RegexOptions.IgnoreCase
            | RegexOptions.Multiline
        );

        private readonly IMacMailAllSignaturesEditor _allSignaturesEditor;
        private readonly ILogger<MacMailSignatureMimeEditor> _logger;

        public MacMailSignatureMimeEditor(ILogger<MacMailSignatureMimeEditor> logger, IMacMailAllSignaturesEditor allSignaturesEditor)
        {
            _logger = logger;
            _allSignaturesEditor = allSignaturesEditor;
        }

        public void AddSignature(string signaturesDirectory, MacMailSignature signature)
        {
            // Reads {id}.mimed and writes {id}.mimef. The .mimed file must exist and must hold
            // both a text/html part and a text/plain part, otherwise Open or First throws.
            var mimePath = Path.Combine(signaturesDirectory, $"{signature.Id}.mimed");

            MimeMessage message;

            using (var mimeStream = File.Open(mimePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The stream is closed before the source file is deleted further down.
                message = MimeMessage.Load(mimeStream);
            }

            var htmlPart = message.BodyParts.OfType<TextPart>()
                .First(_ => _.ContentType.MimeType.Equals("text/html", StringComparison.OrdinalIgnoreCase));

            // Both parts use Base64 so that UTF-8 content survives transport.
            htmlPart.ContentTransferEncoding = ContentEncoding.Base64;

            htmlPart.SetText(Encoding.UTF8, signature.Html);

            var plainPart = message.BodyParts.OfType<TextPart>()
                .First(_ => _.ContentType.MimeType.Equals("text/plain", StringComparison.OrdinalIgnoreCase));

            plainPart.ContentTransferEncoding = ContentEncoding.Base64;

            // The plain text part is taken from the HTML, with "&nbsp" sequences removed.
            plainPart.SetText(Encoding.UTF8, signature.Html.HtmlToText().Replace("&nbsp", ""));

            using (var outStream = File.Create(Path.Combine(signaturesDirectory, $"{signature.Id}.mimef")))
            {
                message.WriteTo(outStream);
            }

            // The .mimed source is deleted only after the .mimef file is fully written.
            File.Delete(Path.Combine(signaturesDirectory, $"{signature.Id}.mimed"));
        }

        public void RemoveSignature(string signaturePath)
        {
            File.Delete(signaturePath);
        }
    
        public bool TryGetSignature(string signaturesDirectory, Guid templateId, System.Net.Mail.MailAddress address,
            PropertyList.PList allSignatures, out MacMailSignature existingSignature) => throw new System.NotImplementedException();

}
}
