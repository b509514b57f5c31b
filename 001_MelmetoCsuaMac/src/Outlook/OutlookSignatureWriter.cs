using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Melmeto.Csua.Mac.Download;
using Microsoft.Extensions.Logging;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Cleans Outlook signature metadata that no longer has a matching user-created signature file.
    /// </summary>
    internal sealed class OutlookSignatureWriter : IOutlookSignatureWriter
    {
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
        /// Deletes MinVer_ and _sigMetadata files whose id has no user_created_signatures_ file in
        /// roamcache/MetadataFiles.
        /// </summary>
        private static void CleanOrphanedMetadataFiles(OutlookProfile profile)
        {
            var directory = new DirectoryInfo(Path.Combine
            (
                profile.ProfilePath,
                "roamcache",
                "MetadataFiles"
            ));

            // Ids come from names like user_created_signatures_ABC_3, which gives ABC; a trailing
            // underscore and digits is dropped, and the lazy group keeps it out of the id.
            var metadataIds = new HashSet<string>(GetMetadataIds());

            IEnumerable<string> GetMetadataIds()
            {
                return from signatureFile in directory.GetFiles("user_created_signatures_*")
                    let match = Regex.Match(signatureFile.Name, "user_created_signatures_(.+?)(?:_[0-9]+)?$")
                    where match.Success
                    select match.Groups[1].Value;
            }

            // A MinVer_ file keeps the rest of its name as its id, and a _sigMetadata file keeps
            // what comes before that suffix; either is orphaned when the id is not in the set.
            var orphanedFiles =
                directory.GetFiles().Where(x => x.Name.StartsWith("MinVer_") &&
                                                !metadataIds.Contains(x.Name.Substring("MinVer_".Length)))
                    .Concat(directory.GetFiles().Where(x => x.Name.EndsWith("_sigMetadata") &&
                                                            !metadataIds.Contains(
                                                                x.Name.Substring(0,
                                                                    x.Name.Length - "_sigMetadata".Length))));

            // Deletion runs while the lazy query enumerates, but GetFiles has already taken the
            // full listing, so deletes do not change what is visited.
            foreach (var file in orphanedFiles)
            {
                file.Delete();
            }
        }
    
        public System.Threading.Tasks.Task WriteSignaturesAsync(OutlookProfile profile, IReadOnlyCollection<OutlookHxAccount> hxAccounts, System.Threading.CancellationToken cancel) => throw new System.NotImplementedException();

}
}
