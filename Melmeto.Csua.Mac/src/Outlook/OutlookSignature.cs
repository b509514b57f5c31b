/*
 * An Outlook signature as stored in a profile: its record id, name, HTML, pictures and metadata.
 * It keeps the file path relative to the profile's data folder, and the constructor joins the two
 * into the absolute path.
 */
using System.Collections.Generic;
using static System.IO.Path;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookSignature {
        public OutlookSignature(OutlookProfile profile, string relativePath, int recordId, string name, string html,
                                IReadOnlyCollection<OutlookAttachment> attachments, SignatureMetadata metadata) {
            Profile = profile;
            RelativePath = relativePath;
            RecordId = recordId;
            Name = name;
            Html = html;
            Attachments = attachments;
            Metadata = metadata;
            // Computed once from profile.DataPath, so a null profile throws here; data folder
            // '/p/Data' and 'Signatures/x' give '/p/Data/Signatures/x', while a rooted relative
            // path replaces the data folder entirely.
            AbsolutePath = Combine(profile.DataPath, relativePath);
        }

        public string AbsolutePath {
            get;
        }

        public IReadOnlyCollection<OutlookAttachment> Attachments {
            get;
        }

        public string Html {
            get;
        }

        public SignatureMetadata Metadata {
            get;
        }

        public string Name {
            get;
        }

        public OutlookProfile Profile {
            get;
        }

        public int RecordId {
            get;
        }

        public string RelativePath {
            get;
        }
    }
}
