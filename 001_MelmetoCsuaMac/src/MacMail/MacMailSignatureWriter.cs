using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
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

        private void RemoveSignatures
        (
            string signaturesDirectory,
            IReadOnlyCollection<MacMailAccount> accounts,
            PList allSignatures,
            PList accountsMap
        )
        {
            // Every signature that has an entry in AllSignatures is removed, not just the ones
            // this program wrote.
            allSignatures.UnpackAttachments(out var allSignatureAttachmentsById);
            var signaturesToRemove = allSignatureAttachmentsById.Keys;

            foreach (var signatureId in signaturesToRemove)
            {
                // A signature can leave both a folder and a .mimef file named by its id, so both
                // are checked for.
                var signatureDirectory = Path.Combine(signaturesDirectory, signatureId.ToString());

                if (Directory.Exists(signatureDirectory))
                {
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
    
        public System.Threading.Tasks.Task WriteSignaturesAsync(IReadOnlyCollection<MacMailAccount> accounts, System.Threading.CancellationToken cancel) => throw new System.NotImplementedException();

}
}
